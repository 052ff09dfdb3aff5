/*
 * Defines the contract for subcommands in two parts. The non-generic part configures a command and
 * produces exit codes. The generic part registers options of type T and runs the command with
 * them.
 */
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Zendedex.SecretServer.Client.Rhel6.Constants;

namespace Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps
{

    public interface IChildApp
    {
        void Configure(CommandLineApplication app, CancellationToken cancellationToken);
        int Success();
        /// <summary>
        /// The exit code defaults to ExitCode.Failure, and callers may pass a different one.
        /// </summary>
        int Failure(int exitCode = ExitCode.Failure);
    }

    /// <summary>
    /// The new() constraint allows an options object to be created with new T(). Because T is
    /// contravariant, an app that accepts a base options type can be used where a derived type is
    /// expected.
    /// </summary>
    public interface IChildApp<in T> : IChildApp where T : class, new()
    {
        /// <summary>
        /// In the shown apps, this registers each option on app and stores the returned
        /// CommandOption on options, where ExecuteAsync reads it later.
        /// </summary>
        void OnConfigure(CommandLineApplication app, T options);

        Task<int> ExecuteAsync(CommandLineApplication app, T options, CancellationToken cancellationToken);
    }
}
