/*
 * Implements the "version" command, which prints the version strings stamped on the executing
 * assembly. The file version is printed by default, and the informational version with --full.
 * Each value is read by reflection through a Lazy on first use, then reused for the rest of the
 * process.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Extensions;
using Zendedex.SecretServer.Client.Rhel6.Options;

namespace Zendedex.SecretServer.Client.Rhel6.Apps
{
    [CommandName("version")]
    public class VersionApp : ChildApp<VersionAppOptions>
    {
        /// <summary>
        /// Lazy defers the reflection until first use. Its default thread-safety mode runs the
        /// factory only once, even when several threads ask at the same time.
        /// </summary>
        private static readonly Lazy<string> VersionLazy = new Lazy<string>(() =>
            Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>().Version);

        /// <summary>
        /// The informational version attribute holds a free-form string set at build time. It is
        /// printed only when --full is given.
        /// </summary>
        private static readonly Lazy<string> FullVersionLazy = new Lazy<string>(() =>
            Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()
                .InformationalVersion);

        public VersionApp(
            ILogger logger,
            ResourceManager resourceManager) : base(logger, resourceManager)
        {
            
        }

        public override void OnConfigure(CommandLineApplication app, VersionAppOptions options)
        {
            app.Description = ResourceManager.GetString("version_app_description");
            options.Full = app.Option("-f|--full",
                ResourceManager.GetString("version_app_full_description"), CommandOptionType.NoValue);
        }

        public override async Task<int> ExecuteAsync(CommandLineApplication app, VersionAppOptions options, CancellationToken cancellationToken)
        {
            if (options.Full.HasValue())
            {
                await app.WriteContentAsync(FullVersionLazy.Value);
            }
            else
            {
                await app.WriteContentAsync(VersionLazy.Value);
            }

            return Success();
        }
    }
}
