// Stand-in for the server maker's SDK library, which can't be had here.
using Zendedex.SecretServer.Sdk.Infrastructure.Models;

namespace Zendedex.SecretServer.Sdk.Infrastructure.Providers
{
    public interface ISdkClientConfigProvider
    {
        bool EndpointExists();

        void SaveEndpoint(string endpoint);

        string LoadEndpoint();

        bool CredentialsExist();

        void SaveCredentials(ClientCredentials credentials);

        ClientCredentials LoadCredentials();

        void SaveCacheSettings(CacheSettings settings);

        CacheSettings LoadCacheSettings();

        void RemoveConfigurations();
    }
}
