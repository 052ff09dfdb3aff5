/*
 * Hint strings passed to SwitchPromptAsync alongside the prompt text, such as the yes/no choice.
 */
namespace Zendedex.SecretServer.Client.Rhel6.Infrastructure.Constants
{
    public static class PromptHelpers
    {
        public const string None = "";
        public const string YesNo = "[ Y = Yes, N = No ]";
    }
}
