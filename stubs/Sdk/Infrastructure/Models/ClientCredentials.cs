// Stand-in for the server maker's SDK library, which can't be had here.
namespace Zendedex.SecretServer.Sdk.Infrastructure.Models
{
    public class ClientCredentials
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }
    }
}
