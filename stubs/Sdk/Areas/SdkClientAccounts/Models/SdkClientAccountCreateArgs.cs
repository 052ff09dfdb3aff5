// Stand-in for the server maker's SDK library, which can't be had here.
using System;

namespace Zendedex.SecretServer.Sdk.Areas.SdkClientAccounts.Models
{
    public class SdkClientAccountCreateArgs
    {
        public Guid ClientId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string RuleName { get; set; }

        public string OnboardingKey { get; set; }
    }
}
