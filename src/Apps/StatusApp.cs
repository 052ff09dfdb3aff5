/*
 * Implements the "status" command, which reports whether an endpoint is stored in the client
 * configuration. ExecuteAsync asks the injected config provider whether one exists. If it does,
 * the endpoint is loaded and printed after a connected message; otherwise a not-connected message
 * is printed. Both cases return success, so the exit code does not reflect the connection state.
 */
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Extensions;
using Zendedex.SecretServer.Client.Rhel6.Options;
using Zendedex.SecretServer.Sdk.Infrastructure.Providers;

namespace Zendedex.SecretServer.Client.Rhel6.Apps
{
    [CommandName("status")]
    public class StatusApp : ChildApp<StatusAppOptions>
    {
        private readonly ISdkClientConfigProvider _configProvider;

        public StatusApp(
            ILogger logger,
            ResourceManager resourceManager,
            ISdkClientConfigProvider configProvider) : base(logger, resourceManager)
        {
            _configProvider = configProvider;
        }

        public override void OnConfigure(CommandLineApplication app, StatusAppOptions options)
        {
            app.Description = ResourceManager.GetString("status_app_description");
        }

        public override async Task<int> ExecuteAsync(CommandLineApplication app, StatusAppOptions options, CancellationToken cancellationToken)
        {
            if (_configProvider.EndpointExists())
            {
                string connectedMsg = ResourceManager.GetString("status_app_connected_to_endpoint");
                string endpoint = _configProvider.LoadEndpoint();
                // The localized message and the loaded endpoint are joined with a single space
                // into one line.
                await app.WriteContentAsync(connectedMsg + " " + endpoint);
            }
            else
            {
                string notConnectedMsg = ResourceManager.GetString("status_app_not_connected");
                await app.WriteContentAsync(notConnectedMsg);
            }

            return Success();
        }
    }
}
