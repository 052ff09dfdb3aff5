/*
 * Each test gives the program a fresh temporary config folder, which is deleted when the test
 * ends, and feeds it console input through the Cli helper. It then checks the exit code and
 * captured standard output, and sometimes the files left in that folder. Runs within one test
 * share the folder, so settings saved by an earlier run are what a later run reads. No server is
 * started here, so each command checked either needs no server or fails before reaching one.
 */
using System;
using Xunit;

namespace Zendedex.SecretServer.Client.Rhel6.Tests
{
    public class CommandTests
    {
        [Fact]
        public void NoCommandWritesHeaderAndCommands()
        {
            using var cli = new Cli();
            // With no arguments the helper adds no -cd or -kd options, so only the banner and
            // command list are checked.
            var (exitCode, output) = cli.RunWithInput("");

            Assert.Equal(0, exitCode);
            Assert.Contains("|___/\\___|\\__||_|", output);
            Assert.Contains("Contoso Secret Server CLI", output);
            Assert.Contains("multi", output);
            Assert.Contains("token", output);
        }

        [Fact]
        public void VersionWritesFileOrInformationalVersion()
        {
            using var cli = new Cli();

            // The plain form must match exactly, while "-f" is only checked by prefix, so any
            // suffix after 1.0.0 still passes.
            Assert.Equal((0, "1.0.0.0\n"), cli.Run("version"));
            Assert.StartsWith("1.0.0", cli.Run("version", "-f").Output);
        }

        [Fact]
        public void StatusWithNothingSavedIsNotConnected()
        {
            using var cli = new Cli();

            // The temporary folder starts empty, so status finds nothing saved and still exits
            // with 0.
            Assert.Equal((0, "Not connected: run init to register this machine.\n"), cli.Run("status"));
        }

        [Fact]
        public void CacheSavesStrategyAndAgeAndKeepsThemForAnUnknownStrategy()
        {
            using var cli = new Cli();
            cli.Run("cache", "-s", "2", "-a", "10");

            // "-c" reads back what the run above saved, with strategy 2 shown as CacheThenServer.
            Assert.Equal("Strategy : CacheThenServer, Max Age : 10 minutes\n", cli.Run("cache", "-c").Output);
            // Strategy 7 is not one the program knows, so the earlier settings stay and the same
            // line is written.
            Assert.Equal("Strategy : CacheThenServer, Max Age : 10 minutes\n", cli.Run("cache", "-s", "7").Output);
        }

        [Fact]
        public void RemoveDeletesSettingsOnlyWhenConfirmed()
        {
            using var cli = new Cli();
            cli.Run("cache", "-s", "1", "-a", "5");

            // Answering N at the prompt still exits with 0 but leaves the settings file in place.
            Assert.Equal(0, cli.RunWithInput("N\n", "remove").ExitCode);
            Assert.Contains("cache-settings.json", cli.SavedFiles());

            Assert.Equal((0, "The configuration is removed.\n"), cli.Run("remove", "-c"));
            Assert.Empty(cli.SavedFiles());
        }

        [Theory]
        [InlineData("init")]
        [InlineData("init", "-u", "not a url", "-r", "linux-hosts")]
        public void InitWithoutAWellFormedUrlRefusesAndSavesNothing(params string[] args)
        {
            using var cli = new Cli();

            // SavedFiles looks only at the top folder, not the key subfolder, so this checks that
            // no config file was written.
            Assert.Equal((2, "No valid secret server URL was given.\n"), cli.Run(args));
            Assert.Empty(cli.SavedFiles());
        }

        [Fact]
        public void InitEndedAtTheRulePromptSavesNothing()
        {
            using var cli = new Cli();

            // The input ends at the prompt, so the run throws instead of returning; ThrowsAny also
            // accepts the AggregateException that .Result wraps around it.
            Assert.ThrowsAny<Exception>(() => cli.Run("init", "-i", "-u", "http://127.0.0.1:1"));
            Assert.Empty(cli.SavedFiles());
        }

        [Fact]
        public void SessionRunsLinesUntilExitAndEndsWithZero()
        {
            using var cli = new Cli();
            // "-i" first runs "version", then reads one command per line; after "exit" the third
            // line is never run.
            var (exitCode, output) = cli.RunWithInput("version\nexit\nversion\n", "version", "-i");

            Assert.Equal(0, exitCode);
            Assert.StartsWith("1.0.0.0\n> 1.0.0.0\n> ", output);
            Assert.Contains("|_|  \\___| |_|  |_|_|_|", output);
        }
    }
}
