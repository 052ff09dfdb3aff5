// Stand-in for the server maker's SDK library, which can't be had here.
namespace Zendedex.SecretServer.Sdk.Infrastructure.Clients
{
    public interface ICacheClient
    {
        /// <summary>
        /// Deletes every cached copy.
        /// </summary>
        void Bust();
    }
}
