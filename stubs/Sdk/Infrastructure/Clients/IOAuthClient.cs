// Stand-in for the server maker's SDK library, which can't be had here.
using System.Threading;
using System.Threading.Tasks;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;

namespace Zendedex.SecretServer.Sdk.Infrastructure.Clients
{
    public interface IOAuthClient
    {
        Task<ApiResponse<AccessTokenModel>> GetAccessTokenAsync(CancellationToken cancellationToken);
    }
}
