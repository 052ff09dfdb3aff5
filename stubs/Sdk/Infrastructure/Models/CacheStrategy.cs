// Stand-in for the server maker's SDK library, which can't be had here.
namespace Zendedex.SecretServer.Sdk.Infrastructure.Models
{
    public enum CacheStrategy
    {
        Never = 0,
        ServerThenCache = 1,
        CacheThenServer = 2,
        CacheThenServerAllowExpired = 3
    }
}
