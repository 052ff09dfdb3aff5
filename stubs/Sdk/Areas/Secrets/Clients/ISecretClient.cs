// Stand-in for the server maker's SDK library, which can't be had here.
using System.Threading;
using System.Threading.Tasks;
using Zendedex.SecretServer.Sdk.Areas.Secrets.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;

namespace Zendedex.SecretServer.Sdk.Areas.Secrets.Clients
{
    public interface ISecretClient
    {
        Task<ApiResponse<SecretModel>> GetSecretAsync(int id, object args, CancellationToken cancellationToken);

        Task<ApiResponse<SecretModel>> GetSecretRestrictedAsync(int id, SecretRestrictedArgs args, CancellationToken cancellationToken);

        Task<ApiResponse<dynamic>> GetSecretFieldAsync(int id, string slug, object args, CancellationToken cancellationToken);

        Task<ApiResponse<dynamic>> GetSecretFieldRestrictedAsync(int id, string slug, SecretRestrictedArgs args, CancellationToken cancellationToken);
    }
}
