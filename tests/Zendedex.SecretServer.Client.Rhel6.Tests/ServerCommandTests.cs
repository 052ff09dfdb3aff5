using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Zendedex.SecretServer.Client.Rhel6.Tests
{
    /// <summary>
    /// The commands that talk to the server, run against the server stand-in.
    /// </summary>
    public class ServerCommandTests
    {
        /// <summary>
        /// Output starts with the status line, then the client's failure line, then the server's
        /// JSON body.
        /// </summary>
        private const string CommentRequired = "400 - Bad Request\nThe secret request failed.\n{\"message\":\"Secret 3 requires a comment.\"}";

        [Fact]
        public async Task InitSavesTheConfigurationOnce()
        {
            var (server, url) = await Cli.StartServerAsync();
            await using var _ = server;
            using var cli = new Cli();

            Assert.Equal(0, cli.Run("init", "-u", url, "-r", "linux-hosts").ExitCode);
            // The key goes into the key subfolder, which holds exactly this one file.
            Assert.Equal(new[] { "sdk-client.key" }, cli.SavedFiles(cli.KeyDirectory));
            Assert.Equal($"Connected to endpoint {url}\n", cli.Run("status").Output);
            // A second plain init is refused, while "-e" reports the existing setup and exits with
            // 0.
            Assert.Equal(2, cli.Run("init", "-u", url, "-r", "linux-hosts").ExitCode);
            Assert.Equal((0, "This machine is already initialized.\n"), cli.Run("init", "-e"));
        }

        [Theory]
        [InlineData("-r", "unknown-rule")]
        [InlineData("-r", "build-agents", "-k", "wrong-key")]
        public async Task InitRefusedByTheServerLeavesNothingSaved(params string[] rule)
        {
            var (server, url) = await Cli.StartServerAsync();
            await using var _ = server;
            using var cli = new Cli();

            // The rule options go after the URL; an unknown rule, or a known rule with a wrong
            // key, gets a 400 and nothing is saved.
            var (exitCode, output) = cli.Run(new[] { "init", "-u", url }.Concat(rule).ToArray());

            Assert.Equal(2, exitCode);
            Assert.StartsWith("400 - Bad Request", output);
            Assert.Empty(cli.SavedFiles());
        }

        [Fact]
        public async Task TokenPrintsATokenOnlyAfterInit()
        {
            var (server, url) = await Cli.StartServerAsync();
            await using var _ = server;
            using var cli = new Cli();

            // With no saved key the token command fails locally with 2.
            Assert.Equal((2, "The credentials are missing or were refused. Run init first.\n"), cli.Run("token"));

            cli.Run("init", "-u", url, "-r", "build-agents", "-k", "agents-2026");
            var (exitCode, output) = cli.Run("token");

            Assert.Equal(0, exitCode);
            // The token must be exactly 64 uppercase hex characters followed by a newline.
            Assert.Matches("^[0-9A-F]{64}\n$", output);
        }

        [Fact]
        public async Task SecretWritesJsonDictionaryOrField()
        {
            var (server, url) = await Cli.StartServerAsync();
            await using var _ = server;
            using var cli = new Cli();
            cli.Run("init", "-u", url, "-r", "linux-hosts");
            var file = Path.Combine(cli.Directory, "out.txt");

            // By default the secret is written as the server's JSON, "-ad" turns its items into a
            // slug-to-value object, and "-f" writes one field's value.
            Assert.Contains("\"items\":[{\"slug\":\"username\",\"itemValue\":\"dbadmin\"}", cli.Run("secret", "-s", "1").Output);
            Assert.Equal("{\"username\":\"dbadmin\",\"password\":\"Tr0ub4dor-1\"}\n", cli.Run("secret", "-s", "1", "-ad").Output);
            Assert.Equal("webuser\n", cli.Run("secret", "-s", "2", "-f", "username").Output);

            // With "-o" nothing goes to standard output, and as the file check below shows, each
            // run appends a line rather than replacing the file.
            Assert.Equal((0, ""), cli.Run("secret", "-s", "2", "-f", "password", "-o", file));
            Assert.Equal((0, ""), cli.Run("secret", "-s", "1", "-ad", "-o", file));
            Assert.Equal("c0rrect-h0rse-2\n{\"username\":\"dbadmin\",\"password\":\"Tr0ub4dor-1\"}\n", File.ReadAllText(file));
        }

        [Fact]
        public async Task SecretThatRequiresACommentIsReadThroughTheRestrictedEndpoints()
        {
            var (server, url) = await Cli.StartServerAsync();
            await using var _ = server;
            using var cli = new Cli();
            cli.Run("init", "-u", url, "-r", "linux-hosts");

            // Secret 3 is refused without a comment; the same request with "-c" returns it.
            var (exitCode, output) = cli.Run("secret", "-s", "3");
            Assert.Equal(2, exitCode);
            Assert.StartsWith(CommentRequired, output);

            Assert.Contains("r00t-st4ple-3", cli.Run("secret", "-s", "3", "-c", "ticket 42").Output);
            Assert.Equal((0, "r00t-st4ple-3\n"), cli.Run("secret", "-s", "3", "-f", "password", "-c", "ticket 42"));
        }

        [Fact]
        public async Task MultiWritesOneLinePerSecretAndRefusesAnIdThatIsNoNumber()
        {
            var (server, url) = await Cli.StartServerAsync();
            await using var _ = server;
            using var cli = new Cli();
            cli.Run("init", "-u", url, "-r", "linux-hosts");

            // Each ID gives one id=value line, in the order given.
            Assert.Equal((0, "1=Tr0ub4dor-1\n2=c0rrect-h0rse-2\n"), cli.Run("multi", "-s", "1,2", "-f", "password"));
            // A non-number anywhere in the list fails the whole command before any value is
            // written.
            Assert.Equal((2, "The secret ID is missing or not a number.\n"), cli.Run("multi", "-s", "1,x", "-f", "password"));

            // Secret 3 fails here because no comment is given, yet the command still exits with 0;
            // only the last line, for secret 1, is checked.
            var (exitCode, output) = cli.Run("multi", "-s", "3,1", "-f", "password");
            Assert.Equal(0, exitCode);
            Assert.EndsWith("1=Tr0ub4dor-1\n", output);
        }

        [Fact]
        public async Task CachedSecretOutlivesTheServerUntilBusted()
        {
            // No await using here, because the server is shut down partway through the test.
            var (server, url) = await Cli.StartServerAsync();
            using var cli = new Cli();
            cli.Run("init", "-u", url, "-r", "linux-hosts");
            cli.Run("cache", "-s", "2", "-a", "10");
            // This read stores the value in the cache under the strategy and age saved just above.
            cli.Run("secret", "-s", "1", "-f", "username");
            await server.DisposeAsync();

            // The server is gone, so this value can only come from the cache.
            Assert.Equal((0, "dbadmin\n"), cli.Run("secret", "-s", "1", "-f", "username"));

            cli.Run("cache", "-b");
            // After "-b" clears the cache, the read must reach the stopped server, so it fails
            // with 2 and a 503 status.
            var (exitCode, output) = cli.Run("secret", "-s", "1", "-f", "username");
            Assert.Equal(2, exitCode);
            Assert.StartsWith("503 - ", output);
        }
    }
}
