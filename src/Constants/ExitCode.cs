/*
 * Exit codes for the command apps; ChildApp maps results to Success, Failure or Interactive.
 */
namespace Zendedex.SecretServer.Client.Rhel6.Constants
{
    internal class ExitCode
    {
        public const int Success = 0;

        public const int Failure = 2;

        public const int Terminate = 9999;

        public const int Interactive = 9998;
    }
}
