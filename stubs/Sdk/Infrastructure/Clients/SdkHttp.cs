// Stand-in for the server maker's SDK library, which can't be had here.
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Providers;

namespace Zendedex.SecretServer.Sdk.Infrastructure.Clients
{
    /// <summary>
    /// Sends the clients' requests; a server that gives no answer is reported as 503.
    /// </summary>
    internal static class SdkHttp
    {
        private static readonly HttpClient Client = new HttpClient();

        public static string Url(ISdkClientConfigProvider configProvider, string path) =>
            configProvider.LoadEndpoint().TrimEnd('/') + "/" + path;

        public static HttpContent Json(object body) =>
            new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

        public static async Task<ApiResponse<T>> SendAsync<T>(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await Client.SendAsync(request, cancellationToken))
                {
                    var content = await response.Content.ReadAsStringAsync(cancellationToken);
                    return new ApiResponse<T>(response.StatusCode, response.ReasonPhrase, content);
                }
            }
            catch (HttpRequestException e)
            {
                return new ApiResponse<T>(HttpStatusCode.ServiceUnavailable, e.Message, null);
            }
        }
    }
}
