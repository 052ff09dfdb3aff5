// Stand-in for the server maker's SDK library, which can't be had here.
using System.Threading;
using System.Threading.Tasks;
using Zendedex.SecretServer.Sdk.Areas.SdkClientAccounts.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;

namespace Zendedex.SecretServer.Sdk.Areas.SdkClientAccounts.Clients
{
    public interface ISdkClientAccountClient
    {
        Task<ApiResponse<SdkClientAccountModel>> CreateSdkClientAccountAsync(SdkClientAccountCreateArgs args, CancellationToken cancellationToken);
    }
}
