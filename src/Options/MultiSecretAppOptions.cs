using McMaster.Extensions.CommandLineUtils;

namespace Zendedex.SecretServer.Client.Rhel6.Options
{
    public class MultiSecretAppOptions : IAppOptions
    {
        public CommandOption IsVerbose { get; set; }

        public CommandOption IsInteractive { get; set; }

        public CommandOption SecretIds { get; set; }

        public CommandOption Field { get; set; }

        public CommandOption Output { get; set; }

        public CommandOption AsDictionary { get; set; }
    }
}
