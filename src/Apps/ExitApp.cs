/*
 * Implements the "exit" command. It prints the termination banner from Info and returns
 * ExitCode.Terminate, a code distinct from Success, Failure and Interactive.
 */
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Zendedex.SecretServer.Client.Rhel6.Constants;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Client.Rhel6.Options;

namespace Zendedex.SecretServer.Client.Rhel6.Apps
{
    [CommandName("exit")]
    public class ExitApp : ChildApp<CacheAppOptions>
    {
        public ExitApp(
            ILogger logger,
            ResourceManager resourceManager)
            : base(logger, resourceManager)
        {
        }

        public override void OnConfigure(CommandLineApplication app, CacheAppOptions options)
        {
            app.Description = ResourceManager.GetString("exit_app_description");
        }

        public override async Task<int> ExecuteAsync(CommandLineApplication app, CacheAppOptions options, CancellationToken cancellationToken)
        {
            await app.Out.WriteLineAsync(Info.ApplicationTerminated);

            // Returned directly rather than through Success() or Failure(), so it is not replaced
            // by ExitCode.Interactive when the session is interactive.
            return ExitCode.Terminate;
        }
    }
}
