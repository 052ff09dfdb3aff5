/*
 * Base class for the command apps. Configure creates a fresh options object and lets the subclass
 * register its own options. It then adds the shared verbose, interactive, directory and help
 * options and wires up execution. At run time the handler records the interactive and verbose
 * flags before calling ExecuteAsync, and Success and Failure read the interactive flag to pick the
 * exit code.
 */
using System;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Zendedex.SecretServer.Client.Rhel6.Constants;
using Zendedex.SecretServer.Client.Rhel6.Options;

namespace Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps
{
    public abstract class ChildApp<T> : IChildApp<T> where T : class, IAppOptions, new()
    {
        protected readonly ResourceManager ResourceManager;

        public abstract void OnConfigure(CommandLineApplication app, T options);

        public abstract Task<int> ExecuteAsync(CommandLineApplication app, T options, CancellationToken cancellationToken);

        protected readonly ILogger Logger;

        protected bool IsInteractive { get; set; }

        protected bool IsVerbose { get; set; }

        protected ChildApp(ILogger logger, ResourceManager resourceManager)
        {
            Logger = logger;
            ResourceManager = resourceManager;
        }

        public void Configure(CommandLineApplication app, CancellationToken cancellationToken)
        {
            // One options instance per Configure call, captured by the execute handler below; the
            // new() constraint on T is what allows creating it here.
            var options = new T();

            OnConfigure(app, options);

            options.IsVerbose = app.Option(
                "-v|--verbose",
                ResourceManager.GetString("is_verbose_description"),
                CommandOptionType.NoValue);

            options.IsInteractive = app.Option(
                "-i|--interactive",
                ResourceManager.GetString("is_interactive_description"),
                CommandOptionType.NoValue);

            app.Option(
                "-kd|--key-directory",
                ResourceManager.GetString("key_directory_description"),
                CommandOptionType.SingleValue);

            app.Option(
                "-cd|--config-directory",
                ResourceManager.GetString("config_directory_description"),
                CommandOptionType.SingleValue);

            app.HelpOption("-?|-h|--help");

            app.OnExecute(async () =>
            {
                // Set before ExecuteAsync so that Success and Failure, called during execution,
                // see the current mode.
                IsInteractive = options.IsInteractive.HasValue();

                IsVerbose = options.IsVerbose.HasValue();

                return await ExecuteAsync(app, options, cancellationToken);
            });
        }

        public int Success()
        {
            if (!IsInteractive)
            {
                return ExitCode.Success;
            }

            // In interactive mode every result, successful or not, becomes ExitCode.Interactive
            // (9998).
            return ExitCode.Interactive;
        }

        /// <summary>
        /// The exitCode argument is used only outside interactive mode: Failure(5) returns 5
        /// normally but 9998 when interactive.
        /// </summary>
        public int Failure(int exitCode = ExitCode.Failure)
        {
            if (!IsInteractive)
            {
                return exitCode;
            }

            return ExitCode.Interactive;
        }
    }
}
