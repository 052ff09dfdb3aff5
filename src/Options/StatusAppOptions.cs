using McMaster.Extensions.CommandLineUtils;

namespace Zendedex.SecretServer.Client.Rhel6.Options
{
    public class StatusAppOptions : IAppOptions
    {
        public CommandOption IsVerbose { get; set; }

        public CommandOption IsInteractive { get; set; }
    }
}
