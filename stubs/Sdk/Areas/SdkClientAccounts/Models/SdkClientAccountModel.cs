// Stand-in for the server maker's SDK library, which can't be had here.
namespace Zendedex.SecretServer.Sdk.Areas.SdkClientAccounts.Models
{
    public class SdkClientAccountModel
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }
    }
}
