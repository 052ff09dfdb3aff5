/*
 * Implements the "token" command. It asks the OAuth client for an access token and writes the
 * token to the console. A 401 and any other failed status each get their own message and a failure
 * code.
 */
using System.Net;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Client.Rhel6.Options;
using Zendedex.SecretServer.Sdk.Infrastructure.Clients;

namespace Zendedex.SecretServer.Client.Rhel6.Apps
{
    [CommandName("token")]
    public class AccessTokenApp : ChildApp<AccessTokenAppOptions>
    {
        private readonly IOAuthClient _oAuthClient;

        public AccessTokenApp(
            ILogger logger,
            ResourceManager resourceManager,
            IOAuthClient oAuthClient)
            : base(logger, resourceManager)
        {
            _oAuthClient = oAuthClient;
        }

        public override void OnConfigure(CommandLineApplication app, AccessTokenAppOptions options)
        {
            app.Description = ResourceManager.GetString("access_token_app_description");
        }

        public override async Task<int> ExecuteAsync(CommandLineApplication app, AccessTokenAppOptions options, CancellationToken cancellationToken)
        {
            var result = await _oAuthClient.GetAccessTokenAsync(cancellationToken);

            // This check comes before the general status test because a 401 also fails
            // IsSuccessStatusCode. That lets the user see the credentials-not-present message
            // instead of the raw status.
            if (result.StatusCode == HttpStatusCode.Unauthorized)
            {
                await app.Out.WriteLineAsync(ResourceManager.GetString("secret_app_credentials_not_present"));

                return Failure();
            }

            if (!result.IsSuccessStatusCode)
            {
                Logger.LogWarning(result.ReasonPhrase);
                // Prints the numeric status next to the reason phrase. For example, a 503 response
                // prints "Status : 503 - " followed by whatever reason phrase the server sent.
                await app.Out.WriteLineAsync($"Status : {(int) result.StatusCode} - {result.ReasonPhrase}");
                await app.Out.WriteLineAsync(ResourceManager.GetString("failed_access_token_request"));

                return Failure();
            }

            // On success only the token is written, with no label, so the output can be captured
            // and used as-is.
            await app.Out.WriteLineAsync(result.Model.AccessToken);

            return Success();
        }
    }
}
