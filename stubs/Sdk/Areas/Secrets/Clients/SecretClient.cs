// Stand-in for the server maker's SDK library, which can't be had here.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Zendedex.SecretServer.Sdk.Areas.Secrets.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Clients;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Providers;

namespace Zendedex.SecretServer.Sdk.Areas.Secrets.Clients
{
    /// <summary>
    /// Reads secrets with a fresh access token; the plain reads go through the cache, the
    /// restricted ones always to the server.
    /// </summary>
    public class SecretClient : ISecretClient
    {
        private readonly ISdkClientConfigProvider _configProvider;
        private readonly IOAuthClient _oAuthClient;
        private readonly CacheClient _cacheClient;

        public SecretClient(ISdkClientConfigProvider configProvider, IOAuthClient oAuthClient, CacheClient cacheClient)
        {
            _configProvider = configProvider;
            _oAuthClient = oAuthClient;
            _cacheClient = cacheClient;
        }

        public Task<ApiResponse<SecretModel>> GetSecretAsync(int id, object args, CancellationToken cancellationToken) =>
            _cacheClient.GetAsync($"{id}", () =>
                SendAsync<SecretModel>(HttpMethod.Get, $"secrets/{id}", null, cancellationToken));

        public Task<ApiResponse<SecretModel>> GetSecretRestrictedAsync(int id, SecretRestrictedArgs args, CancellationToken cancellationToken) =>
            SendAsync<SecretModel>(HttpMethod.Post, $"secrets/{id}/restricted", args, cancellationToken);

        public Task<ApiResponse<dynamic>> GetSecretFieldAsync(int id, string slug, object args, CancellationToken cancellationToken) =>
            _cacheClient.GetAsync($"{id}.{Uri.EscapeDataString(slug)}", () =>
                SendAsync<dynamic>(HttpMethod.Get, $"secrets/{id}/fields/{Uri.EscapeDataString(slug)}", null, cancellationToken));

        public Task<ApiResponse<dynamic>> GetSecretFieldRestrictedAsync(int id, string slug, SecretRestrictedArgs args, CancellationToken cancellationToken) =>
            SendAsync<dynamic>(HttpMethod.Post, $"secrets/{id}/fields/{Uri.EscapeDataString(slug)}/restricted", args, cancellationToken);

        private async Task<ApiResponse<T>> SendAsync<T>(HttpMethod method, string path, object body, CancellationToken cancellationToken)
        {
            var token = await _oAuthClient.GetAccessTokenAsync(cancellationToken);

            if (!token.IsSuccessStatusCode)
            {
                return new ApiResponse<T>(token.StatusCode, token.ReasonPhrase, token.Content);
            }

            var request = new HttpRequestMessage(method, SdkHttp.Url(_configProvider, $"api/v1/{path}"));
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Model.AccessToken);

            if (body != null)
            {
                request.Content = SdkHttp.Json(body);
            }

            return await SdkHttp.SendAsync<T>(request, cancellationToken);
        }
    }
}
