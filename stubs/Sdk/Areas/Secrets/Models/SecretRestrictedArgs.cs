// Stand-in for the server maker's SDK library, which can't be had here.
namespace Zendedex.SecretServer.Sdk.Areas.Secrets.Models
{
    public class SecretRestrictedArgs
    {
        public string Comment { get; set; }
    }
}
