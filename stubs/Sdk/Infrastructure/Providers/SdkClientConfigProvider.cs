// Stand-in for the server maker's SDK library, which can't be had here.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;

namespace Zendedex.SecretServer.Sdk.Infrastructure.Providers
{
    /// <summary>
    /// Keeps the configuration in the config directory; the endpoint, the credentials and the
    /// cached secrets are encrypted with a random key kept in the key directory.
    /// </summary>
    public class SdkClientConfigProvider : ISdkClientConfigProvider
    {
        private readonly string _configDirectory;
        private readonly string _keyPath;

        public SdkClientConfigProvider(string configDirectory, string keyDirectory)
        {
            _configDirectory = configDirectory;
            _keyPath = Path.Combine(keyDirectory, "sdk-client.key");
        }

        internal string CacheDirectory => Path.Combine(_configDirectory, "cache");

        private string EndpointPath => Path.Combine(_configDirectory, "endpoint.dat");

        private string CredentialsPath => Path.Combine(_configDirectory, "credentials.dat");

        private string CacheSettingsPath => Path.Combine(_configDirectory, "cache-settings.json");

        public bool EndpointExists() => File.Exists(EndpointPath);

        public void SaveEndpoint(string endpoint) => WriteEncrypted(EndpointPath, endpoint);

        public string LoadEndpoint() => ReadEncrypted(EndpointPath);

        public bool CredentialsExist() => File.Exists(CredentialsPath);

        public void SaveCredentials(ClientCredentials credentials) =>
            WriteEncrypted(CredentialsPath, JsonConvert.SerializeObject(credentials));

        public ClientCredentials LoadCredentials() =>
            JsonConvert.DeserializeObject<ClientCredentials>(ReadEncrypted(CredentialsPath));

        public void SaveCacheSettings(CacheSettings settings)
        {
            Directory.CreateDirectory(_configDirectory);
            File.WriteAllText(CacheSettingsPath, JsonConvert.SerializeObject(settings));
        }

        public CacheSettings LoadCacheSettings() => File.Exists(CacheSettingsPath)
            ? JsonConvert.DeserializeObject<CacheSettings>(File.ReadAllText(CacheSettingsPath))
            : new CacheSettings { Minutes = 0, Strategy = CacheStrategy.Never };

        public void RemoveConfigurations()
        {
            File.Delete(EndpointPath);
            File.Delete(CredentialsPath);
            File.Delete(CacheSettingsPath);
            DeleteCachedSecrets();
        }

        internal void DeleteCachedSecrets()
        {
            if (Directory.Exists(CacheDirectory))
            {
                Directory.Delete(CacheDirectory, true);
            }
        }

        internal void WriteEncrypted(string path, string text)
        {
            if (!File.Exists(_keyPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_keyPath));
                File.WriteAllBytes(_keyPath, RandomNumberGenerator.GetBytes(32));
            }

            using (var aes = Aes.Create())
            {
                aes.Key = File.ReadAllBytes(_keyPath);
                var iv = RandomNumberGenerator.GetBytes(16);
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, iv.Concat(cipher).ToArray());
            }
        }

        internal string ReadEncrypted(string path)
        {
            var data = File.ReadAllBytes(path);

            using (var aes = Aes.Create())
            {
                aes.Key = File.ReadAllBytes(_keyPath);
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            }
        }
    }
}
