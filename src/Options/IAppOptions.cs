/*
 * Declares two command options, verbose and interactive, for option types to expose.
 */
using McMaster.Extensions.CommandLineUtils;

namespace Zendedex.SecretServer.Client.Rhel6.Options
{
    public interface IAppOptions
    {
        CommandOption IsVerbose { get; set; }

        CommandOption IsInteractive { get; set; }
    }
}
