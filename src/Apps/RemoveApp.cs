/*
 * Implements the "remove" command, which deletes the stored client configuration through the
 * injected config provider. Unless --confirm is passed, ExecuteAsync first asks a yes/no question.
 * Any answer other than yes exits with success and deletes nothing. An exception thrown by the
 * prompt or by the removal is printed and turned into a failure exit code.
 */
using System;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Constants;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Extensions;
using Zendedex.SecretServer.Client.Rhel6.Options;
using Zendedex.SecretServer.Sdk.Infrastructure.Providers;

namespace Zendedex.SecretServer.Client.Rhel6.Apps
{
    [CommandName("remove")]
    public class RemoveApp : ChildApp<RemoveAppOptions>
    {
        private readonly ISdkClientConfigProvider _configurationProvider;
 
        public RemoveApp(
            ILogger logger,
            ResourceManager resourceManager,
            ISdkClientConfigProvider configurationProvider) : base(logger, resourceManager)
        {
            _configurationProvider = configurationProvider;
        }

        public override void OnConfigure(CommandLineApplication app, RemoveAppOptions options)
        {
            app.Description = ResourceManager.GetString("remove_app_description");
            options.Confirm = app.Option("-c|--confirm", ResourceManager.GetString("remove_app_confirm_description"), CommandOptionType.NoValue);
        }

        public override async Task<int> ExecuteAsync(CommandLineApplication app, RemoveAppOptions options, CancellationToken cancellationToken)
        {
            try
            {
                // With --confirm the question is skipped, so the removal runs without any input.
                if (!options.Confirm.HasValue())
                {
                    // Prompt for the [ Y = Yes, N = No ] question.
                    string response = await app.SwitchPromptAsync(ResourceManager.GetString("remove_app_confirm_promt"),
                        PromptHelpers.YesNo, cancellationToken);

                    // Only "Y" or "YES" proceeds, in any letter case. Any other answer, including
                    // an empty one, counts as no. Declining returns Success rather than Failure.
                    if (!response.Equals("Y", StringComparison.OrdinalIgnoreCase) && !response.Equals("YES", StringComparison.OrdinalIgnoreCase))
                    {
                        return Success();
                    }
                }

                _configurationProvider.RemoveConfigurations();
                await app.Out.WriteLineAsync(ResourceManager.GetString("remove_app_confirmation"));
                return Success();
            }
            catch (Exception ex)
            {
                // Only the exception message is shown. Control then leaves the catch and reaches
                // the Failure return below.
                await app.Out.WriteLineAsync(ex.Message);
            }
            return Failure();
        }
    }
}
