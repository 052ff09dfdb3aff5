using McMaster.Extensions.CommandLineUtils;

namespace Zendedex.SecretServer.Client.Rhel6.Options
{
    public class CacheAppOptions : IAppOptions
    {
        public CommandOption IsVerbose { get; set; }

        public CommandOption IsInteractive { get; set; }

        public CommandOption Info { get; set; }

        public CommandOption Bust { get; set; }

        public CommandOption Age { get; set; }

        public CommandOption CacheStrategy { get; set; }
    }
}
