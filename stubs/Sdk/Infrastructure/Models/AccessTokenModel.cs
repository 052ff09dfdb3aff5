// Stand-in for the server maker's SDK library, which can't be had here.
using Newtonsoft.Json;

namespace Zendedex.SecretServer.Sdk.Infrastructure.Models
{
    public class AccessTokenModel
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
