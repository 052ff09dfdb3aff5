using McMaster.Extensions.CommandLineUtils;

namespace Zendedex.SecretServer.Client.Rhel6.Options
{
    public class InitializeAppOptions : IAppOptions
    {
        public CommandOption IsVerbose { get; set; }

        public CommandOption IsInteractive { get; set; }

        public CommandOption Url { get; set; }

        public CommandOption RuleName { get; set; }

        public CommandOption OnboardingKey { get; set; }

        public CommandOption IfNotExist { get; set; }
    }
}
