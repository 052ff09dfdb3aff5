// Stand-in for the server maker's SDK library, which can't be had here.
namespace Zendedex.SecretServer.Sdk.Infrastructure.Models
{
    public class CacheSettings
    {
        /// <summary>
        /// The age, in minutes, after which a cached copy expires; 0 means it never does.
        /// </summary>
        public short Minutes { get; set; }

        public CacheStrategy Strategy { get; set; }
    }
}
