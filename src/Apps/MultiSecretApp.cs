/*
 * Implements the "multi" command, which fetches one named field from each of several secrets given
 * as a comma-separated list of integer IDs. OnConfigure registers the options, and ExecuteAsync
 * reads them back, prompting in interactive mode for a missing ID list or field slug. It then
 * validates both and calls the injected secret client once per ID, in list order. An unauthorized
 * response ends the run with failure. Any other unsuccessful response prints that ID's error and
 * moves on to the next ID. Each successful field is handed to WriteContentAsync as "id=value"
 * together with the output path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Extensions;
using Zendedex.SecretServer.Client.Rhel6.Options;
using Zendedex.SecretServer.Sdk.Areas.Secrets.Clients;

namespace Zendedex.SecretServer.Client.Rhel6.Apps
{
    [CommandName("multi")]
    public class MultiSecretApp : ChildApp<MultiSecretAppOptions>
    {
        private readonly ISecretClient _secretClient;

        public MultiSecretApp(
            ILogger logger,
            ResourceManager resourceManager,
            ISecretClient secretClient) : base(logger, resourceManager)
        {
            _secretClient = secretClient;
        }

        public override void OnConfigure(CommandLineApplication app, MultiSecretAppOptions options)
        {
            app.Description = ResourceManager.GetString("multisecret_app_description");
            // The option holds one raw string. ExecuteAsync splits it on commas and parses each
            // piece as an integer.
            options.SecretIds = app.Option("-s|--secrets <id1,id2,id3,...>",
                ResourceManager.GetString("multisecret_app_secret"), CommandOptionType.SingleValue);
            options.Field = app.Option("-f|--field <slug>",
                ResourceManager.GetString("secret_app_field"), CommandOptionType.SingleValue);
            options.Output = app.Option("-o|--output <file>",
                ResourceManager.GetString("secret_app_output"), CommandOptionType.SingleValue);
            options.AsDictionary = app.Option("-ad|--as-dictionary",
                ResourceManager.GetString("secret_app_as_dictionary"), CommandOptionType.NoValue);
        }

        public override async Task<int> ExecuteAsync(CommandLineApplication app, MultiSecretAppOptions options,
            CancellationToken cancellationToken)
        {
            // The path is trimmed so surrounding spaces do not reach WriteContentAsync. It is null
            // when -o was not given.
            string outputPath = options.Output.HasValue() ? options.Output.Value().Trim() : null;

            string secretIdsOption = options.SecretIds.HasValue()
                ? options.SecretIds.Value()
                : null;

            // Loop until a secret ID has been specified.
            while (IsInteractive && string.IsNullOrWhiteSpace(secretIdsOption))
            {
                // The prompt repeats until the input is non-blank. In non-interactive mode the
                // loop is skipped, and a blank value falls through to the validation below.
                secretIdsOption = await app.SwitchPromptAsync(ResourceManager.GetString("multisecret_app_secret_prompt"), null,
                    cancellationToken);
            }

            string slug = options.Field.HasValue() ? options.Field.Value() : null;
            // The field is required for this command, so interactive mode keeps asking until a
            // non-blank slug is entered.
            if (IsInteractive && string.IsNullOrWhiteSpace(slug))
            {
                    while (string.IsNullOrWhiteSpace(slug))
                    {
                        slug = await app.SwitchPromptAsync(ResourceManager.GetString("secret_app_field_slug_prompt"), "",
                            cancellationToken);
                    }
            }

            // Validate the secret id.
            if (string.IsNullOrWhiteSpace(secretIdsOption))
            {
                await app.Out.WriteLineAsync(ResourceManager.GetString("missing_secret_ids"));
                return Failure();
            }

            // Every piece must parse before any request is made. For example, "12, 34" gives [12,
            // 34], because int.TryParse accepts surrounding whitespace. "12,,34" or "12,abc" fails
            // the whole command on the bad piece.
            var arrSecretId = secretIdsOption.Split(',');
            var listSecretId = new List<int>();
            foreach (var secretId in arrSecretId)
            {
                if (!int.TryParse(secretId, out var iSecretId))
                {
                    await app.Out.WriteLineAsync(ResourceManager.GetString("missing_secret_id"));
                    return Failure();
                }
                listSecretId.Add(iSecretId);
            }

            // Validate the field.
            if (string.IsNullOrWhiteSpace(slug))
            {
                await app.Out.WriteLineAsync(ResourceManager.GetString("missing_secret_field"));
                await app.WriteHorizonalRuleAsync();
                return Failure();
            }

            // Requests run one after another in the order given, so a repeated ID such as "5,5" is
            // fetched and written twice.
            foreach (int secret in listSecretId)
            {
                var secretFieldResponse = await _secretClient.GetSecretFieldAsync(secret, slug, null, cancellationToken);
                // Unauthorized aborts the loop and returns failure. Fields already written stay
                // written, and the remaining IDs are not requested.
                if (secretFieldResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await app.Out.WriteLineAsync(ResourceManager.GetString("secret_app_credentials_not_present"));
                    await app.Out.WriteLineAsync($"{secretFieldResponse}");
                    await app.WriteHorizonalRuleAsync();
                    return Failure();
                }

                // Other failures are reported for this ID only and then skipped with continue. The
                // method still returns Success at the end, even when every request failed.
                if (!secretFieldResponse.IsSuccessStatusCode)
                {
                    await app.WriteHorizonalRuleAsync();

                    await app.Out.WriteLineAsync(string.Format(
                        CultureInfo.InvariantCulture,
                        ResourceManager.GetString("failed_multi_request"),
                        secret));

                    await app.Out.WriteLineAsync(
                        $"{((int)secretFieldResponse.StatusCode)} - {secretFieldResponse.ReasonPhrase}");
                    await app.Out.WriteLineAsync(secretFieldResponse.Content);
                    await app.WriteHorizonalRuleAsync();
                    continue;
                }

                // For ID 12 whose field value is abc, the content written is "12=abc".
                var dumpMessage = $"{secret}=";
                // The parsed Model is preferred, and the raw Content is used when Model is null.
                object model = secretFieldResponse.Model ?? secretFieldResponse.Content;
                await app.WriteContentAsync(dumpMessage + (string)model, outputPath);
            }
            return Success();
        }

    }
}
