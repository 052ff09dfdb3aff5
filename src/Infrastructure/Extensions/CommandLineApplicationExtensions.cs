using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;

namespace Zendedex.SecretServer.Client.Rhel6.Infrastructure.Extensions
{
    public static class CommandLineApplicationExtensions
    {
        /// <summary>
        /// Writes the prompt, and the hint when there is one, then reads a line from standard
        /// input. Callers loop while the answer is blank, so the end of input throws.
        /// </summary>
        public static async Task<string> SwitchPromptAsync(this CommandLineApplication app, string prompt, string hint,
            CancellationToken cancellationToken)
        {
            await app.Out.WriteAsync(string.IsNullOrEmpty(hint) ? $"{prompt} : " : $"{prompt} {hint} : ");

            return await Console.In.ReadLineAsync(cancellationToken) ?? throw new EndOfStreamException();
        }

        /// <summary>
        /// Writes the content as a line to the output, or appends it as a line to the file at
        /// outputPath.
        /// </summary>
        public static async Task WriteContentAsync(this CommandLineApplication app, string content, string outputPath = null)
        {
            if (outputPath == null)
            {
                await app.Out.WriteLineAsync(content);
                return;
            }

            await File.AppendAllTextAsync(outputPath, content + Environment.NewLine);
        }

        public static Task WriteHorizonalRuleAsync(this CommandLineApplication app)
        {
            return app.Out.WriteLineAsync(new string('-', 80));
        }
    }
}
