// Stand-in for the server maker's SDK library, which can't be had here.
namespace Zendedex.SecretServer.Sdk.Areas.Secrets.Models
{
    public class SecretItemModel
    {
        public string Slug { get; set; }

        public string ItemValue { get; set; }
    }
}
