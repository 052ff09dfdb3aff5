using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;
using Zendedex.SecretServer.StandIn;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zendedex.SecretServer.Client.Rhel6.Tests
{
    /// <summary>
    /// Runs the program's start as a user would, with its config directory in a temporary folder
    /// and its key directory below that when a command is given, and captures what it writes to standard output.
    /// </summary>
    public sealed class Cli : IDisposable
    {
        public string Directory { get; } = System.IO.Directory.CreateTempSubdirectory().FullName;

        public string KeyDirectory => Path.Combine(Directory, "key");

        public (int ExitCode, string Output) RunWithInput(string input, params string[] args)
        {
            var (output, oldOut, oldIn) = (new StringWriter(), Console.Out, Console.In);
            Console.SetOut(output);
            Console.SetIn(new StringReader(input));

            try
            {
                var directories = args.Length > 0 ? new[] { "-cd", Directory, "-kd", KeyDirectory } : args;
                var exitCode = Program.Main(args.Concat(directories).ToArray()).Result;
                return (exitCode, output.ToString());
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
        }

        public (int ExitCode, string Output) Run(params string[] args) => RunWithInput("", args);

        public string[] SavedFiles(string directory = null) =>
            System.IO.Directory.GetFiles(directory ?? Directory).Select(Path.GetFileName).ToArray();

        /// <summary>
        /// Starts the server stand-in on a free loopback port.
        /// </summary>
        public static async Task<(WebApplication Server, string Url)> StartServerAsync()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint) listener.LocalEndpoint).Port}";
            listener.Stop();

            var server = SecretServerStandIn.Build(new[] { "--urls", url, "--Logging:LogLevel:Default=None" });
            await server.StartAsync();
            return (server, url);
        }

        public void Dispose() => System.IO.Directory.Delete(Directory, true);
    }
}
