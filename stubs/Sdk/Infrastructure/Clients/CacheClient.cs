// Stand-in for the server maker's SDK library, which can't be had here.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Providers;

namespace Zendedex.SecretServer.Sdk.Infrastructure.Clients
{
    /// <summary>
    /// Answers plain reads from the server or from encrypted copies in the config directory, as
    /// the saved CacheSettings say.
    /// </summary>
    public class CacheClient : ICacheClient
    {
        private readonly SdkClientConfigProvider _configProvider;

        public CacheClient(SdkClientConfigProvider configProvider)
        {
            _configProvider = configProvider;
        }

        public void Bust() => _configProvider.DeleteCachedSecrets();

        internal async Task<ApiResponse<T>> GetAsync<T>(string key, Func<Task<ApiResponse<T>>> fromServer)
        {
            var settings = _configProvider.LoadCacheSettings();
            var path = Path.Combine(_configProvider.CacheDirectory, key);
            var cached = settings.Strategy != CacheStrategy.Never && File.Exists(path);
            var fresh = cached && (settings.Minutes == 0 ||
                                   File.GetLastWriteTimeUtc(path).AddMinutes(settings.Minutes) > DateTime.UtcNow);

            if (fresh && settings.Strategy >= CacheStrategy.CacheThenServer)
            {
                return FromCache<T>(path);
            }

            var response = await fromServer();

            if (response.IsSuccessStatusCode)
            {
                if (settings.Strategy != CacheStrategy.Never)
                {
                    _configProvider.WriteEncrypted(path, response.Content);
                }

                return response;
            }

            var fallback = settings.Strategy == CacheStrategy.ServerThenCache ||
                           settings.Strategy == CacheStrategy.CacheThenServerAllowExpired;

            return cached && fallback ? FromCache<T>(path) : response;
        }

        private ApiResponse<T> FromCache<T>(string path) =>
            new ApiResponse<T>(HttpStatusCode.OK, "OK", _configProvider.ReadEncrypted(path));
    }
}
