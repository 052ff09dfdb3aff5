using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Zendedex.SecretServer.Client.Rhel6.Apps;
using Zendedex.SecretServer.Client.Rhel6.Constants;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Sdk.Areas.SdkClientAccounts.Clients;
using Zendedex.SecretServer.Sdk.Areas.Secrets.Clients;
using Zendedex.SecretServer.Sdk.Infrastructure.Clients;
using Zendedex.SecretServer.Sdk.Infrastructure.Providers;

namespace Zendedex.SecretServer.Client.Rhel6
{
    public static class Program
    {
        /// <summary>
        /// Runs one command line; a command run with -i starts a session that reads further lines
        /// from standard input until exit or the end of input.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            using (var cancellation = new CancellationTokenSource())
            {
                ConsoleCancelEventHandler cancel = (sender, e) =>
                {
                    e.Cancel = true;
                    cancellation.Cancel();
                };
                Console.CancelKeyPress += cancel;

                try
                {
                    var exitCode = RunCommandLine(args, cancellation.Token);

                    if (exitCode != ExitCode.Interactive)
                    {
                        return exitCode == ExitCode.Terminate ? ExitCode.Success : exitCode;
                    }

                    while (exitCode != ExitCode.Terminate)
                    {
                        await Console.Out.WriteAsync("> ");
                        var line = await Console.In.ReadLineAsync();

                        if (line == null)
                        {
                            break;
                        }

                        var lineArgs = SplitArguments(line);

                        if (lineArgs.Count > 0)
                        {
                            exitCode = RunCommandLine(lineArgs.Append("-i").ToArray(), cancellation.Token);
                        }
                    }

                    return ExitCode.Success;
                }
                finally
                {
                    Console.CancelKeyPress -= cancel;
                }
            }
        }

        private static int RunCommandLine(string[] args, CancellationToken cancellationToken)
        {
            var configDirectory = OptionValue(args, "-cd", "--config-directory") ?? AppContext.BaseDirectory;
            var keyDirectory = OptionValue(args, "-kd", "--key-directory") ?? AppContext.BaseDirectory;
            var resourceManager = new ResourceManager("Zendedex.SecretServer.Client.Rhel6.Resources.Strings", typeof(Program).Assembly);

            using (var loggerFactory = LoggerFactory.Create(builder =>
                       builder.AddConsole(options => options.LogToStandardErrorThreshold = LogLevel.Trace)))
            {
                var logger = loggerFactory.CreateLogger(Info.Title);
                var configProvider = new SdkClientConfigProvider(configDirectory, keyDirectory);
                var oAuthClient = new OAuthClient(configProvider);
                var cacheClient = new CacheClient(configProvider);
                var secretClient = new SecretClient(configProvider, oAuthClient, cacheClient);

                var children = new IChildApp[]
                {
                    new InitializeApp(logger, resourceManager, configProvider, new SdkClientAccountClient(configProvider)),
                    new StatusApp(logger, resourceManager, configProvider),
                    new RemoveApp(logger, resourceManager, configProvider),
                    new AccessTokenApp(logger, resourceManager, oAuthClient),
                    new SecretApp(logger, resourceManager, secretClient),
                    new MultiSecretApp(logger, resourceManager, secretClient),
                    new CacheApp(logger, resourceManager, configProvider, cacheClient),
                    new VersionApp(logger, resourceManager),
                    new ExitApp(logger, resourceManager)
                };

                var app = new CommandLineApplication
                {
                    Name = typeof(Program).Assembly.GetName().Name,
                    FullName = Info.Title,
                    ClusterOptions = false
                };
                app.HelpOption("-?|-h|--help");

                foreach (var child in children)
                {
                    var name = child.GetType().GetCustomAttribute<CommandNameAttribute>().Name;
                    app.Command(name, c => child.Configure(c, cancellationToken));
                }

                app.OnExecute(() =>
                {
                    app.Out.WriteLine(Info.Header);
                    app.ShowHelp();
                    return ExitCode.Success;
                });

                try
                {
                    return app.Execute(args);
                }
                catch (CommandParsingException e)
                {
                    app.Out.WriteLine(e.Message);
                    return ExitCode.Failure;
                }
            }
        }

        private static string OptionValue(string[] args, params string[] names)
        {
            var index = Array.FindIndex(args, names.Contains);
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
        }

        /// <summary>
        /// Splits a line at white space; double quotes keep spaces together.
        /// </summary>
        private static List<string> SplitArguments(string line)
        {
            return Regex.Matches(line, "\"([^\"]*)\"|(\\S+)")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)
                .ToList();
        }
    }
}
