// Stand-in for the server maker's SDK library, which can't be had here.
using System.Collections.Generic;

namespace Zendedex.SecretServer.Sdk.Areas.Secrets.Models
{
    public class SecretModel
    {
        public List<SecretItemModel> Items { get; set; }
    }
}
