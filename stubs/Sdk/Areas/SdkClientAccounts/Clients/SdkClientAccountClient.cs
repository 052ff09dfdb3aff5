// Stand-in for the server maker's SDK library, which can't be had here.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Zendedex.SecretServer.Sdk.Areas.SdkClientAccounts.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Clients;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Providers;

namespace Zendedex.SecretServer.Sdk.Areas.SdkClientAccounts.Clients
{
    /// <summary>
    /// Registers this machine as an SDK client account at the saved endpoint.
    /// </summary>
    public class SdkClientAccountClient : ISdkClientAccountClient
    {
        private readonly ISdkClientConfigProvider _configProvider;

        public SdkClientAccountClient(ISdkClientConfigProvider configProvider)
        {
            _configProvider = configProvider;
        }

        public Task<ApiResponse<SdkClientAccountModel>> CreateSdkClientAccountAsync(SdkClientAccountCreateArgs args, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, SdkHttp.Url(_configProvider, "api/v1/sdk-client-accounts"))
            {
                Content = SdkHttp.Json(args)
            };

            return SdkHttp.SendAsync<SdkClientAccountModel>(request, cancellationToken);
        }
    }
}
