// Stand-in for the server maker's SDK library, which can't be had here.
using System.Net;
using Newtonsoft.Json;

namespace Zendedex.SecretServer.Sdk.Infrastructure.Models
{
    /// <summary>
    /// A server's answer: its status, the raw body, and the body as T when it parses.
    /// </summary>
    public class ApiResponse<T>
    {
        public ApiResponse(HttpStatusCode statusCode, string reasonPhrase, string content)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            Content = content;

            try
            {
                Model = string.IsNullOrWhiteSpace(content) ? default : JsonConvert.DeserializeObject<T>(content);
            }
            catch (JsonException)
            {
                Model = default;
            }
        }

        public HttpStatusCode StatusCode { get; }

        public bool IsSuccessStatusCode => (int) StatusCode >= 200 && (int) StatusCode <= 299;

        public string ReasonPhrase { get; }

        public string Content { get; }

        public T Model { get; }

        public override string ToString()
        {
            return $"{(int) StatusCode} - {ReasonPhrase}\n{Content}";
        }
    }
}
