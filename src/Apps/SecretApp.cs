/*
 * Implements the "secret" command, which fetches one secret by integer ID, either whole or as a
 * single field named by a slug. ExecuteAsync gathers the ID, an optional comment and an optional
 * slug, taking them from options or from interactive prompts, and validates the ID. It then sends
 * a field request when a slug is present and a full-secret request otherwise. A non-empty comment
 * switches either request to its restricted variant, which carries the comment in
 * SecretRestrictedArgs. Output goes through WriteContentAsync in one of three forms: the field as
 * text, the raw response content, or, with --as-dictionary, a JSON object mapping slugs to item
 * values.
 */
using System;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Constants;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Extensions;
using Zendedex.SecretServer.Client.Rhel6.Options;
using Zendedex.SecretServer.Sdk.Areas.Secrets.Clients;
using Zendedex.SecretServer.Sdk.Areas.Secrets.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;

namespace Zendedex.SecretServer.Client.Rhel6.Apps
{
    [CommandName("secret")]
    public class SecretApp : ChildApp<SecretAppOptions>
    {
        private readonly ISecretClient _secretClient;

        public SecretApp(
            ILogger logger,
            ResourceManager resourceManager,
            ISecretClient secretClient) : base(logger, resourceManager)
        {
            _secretClient = secretClient;
        }

        public override void OnConfigure(CommandLineApplication app, SecretAppOptions options)
        {
            app.Description = ResourceManager.GetString("secret_app_description");
            options.SecretId = app.Option("-s|--secret <id>",
                ResourceManager.GetString("secret_app_secret"), CommandOptionType.SingleValue);
            options.Comment = app.Option("-c|--comment",
                ResourceManager.GetString("secret_app_comment"), CommandOptionType.SingleValue);
            options.Field = app.Option("-f|--field <slug>",
                ResourceManager.GetString("secret_app_field"), CommandOptionType.SingleValue);
            options.Output = app.Option("-o|--output <file>",
                ResourceManager.GetString("secret_app_output"), CommandOptionType.SingleValue);
            options.AsDictionary = app.Option("-ad|--as-dictionary",
                ResourceManager.GetString("secret_app_as_dictionary"), CommandOptionType.NoValue);
        }

        public override async Task<int> ExecuteAsync(CommandLineApplication app, SecretAppOptions options, CancellationToken cancellationToken)
        {
            // The path is null when -o is absent and trimmed otherwise.
            string outputPath = options.Output.HasValue() ? options.Output.Value().Trim() : null;

            string secret = options.SecretId.HasValue()
                ? options.SecretId.Value()
                : null;

            // Loop until a secret ID has been specified.
            while (IsInteractive && string.IsNullOrWhiteSpace(secret))
            {
                secret = await app.SwitchPromptAsync(ResourceManager.GetString("secret_app_secret_prompt"), null,
                    cancellationToken);
            }

            string comment = options.Comment.HasValue() ? options.Comment.Value() : null;
            // These args are built even when no comment is given, but they are passed only when
            // the comment is non-empty.
            var restrictedArgs = new SecretRestrictedArgs
            {
                Comment = comment
            };

            string slug = options.Field.HasValue() ? options.Field.Value() : null;
            // Here the slug is optional in interactive mode. The user is first asked whether to
            // fetch a single field, and only a yes leads into the slug prompt loop.
            if (IsInteractive && string.IsNullOrWhiteSpace(slug))
            {
                string response =
                    await app.SwitchPromptAsync(ResourceManager.GetString("secret_app_field_prompt"), PromptHelpers.YesNo,
                        cancellationToken);

                // Any answer other than Y or YES, in any letter case, leaves slug null, so the
                // whole secret is fetched instead.
                if (response.Equals("Y", StringComparison.OrdinalIgnoreCase) ||
                    response.Equals("YES", StringComparison.OrdinalIgnoreCase))
                {
                    while (string.IsNullOrWhiteSpace(slug))
                    {
                        slug = await app.SwitchPromptAsync(ResourceManager.GetString("secret_app_field_slug_prompt"), "",
                            cancellationToken);
                    }
                }
            }

            // Validate the secret id.
            if (string.IsNullOrWhiteSpace(secret) || !int.TryParse(secret, out int iSecret))
            {
                // The ID must parse as an int: "42" passes, while "abc" or a blank value ends the
                // command with failure before any request is made.
                await app.Out.WriteLineAsync(ResourceManager.GetString("missing_secret_id"));
                return Failure();
            }

            // Validate the field.
            if (!string.IsNullOrWhiteSpace(slug))
            {
                // A null or empty comment selects the plain call. Otherwise the restricted call
                // sends the comment with the request.
                var secretFieldResponse = string.IsNullOrEmpty(comment) ? await _secretClient.GetSecretFieldAsync(iSecret, slug, null, cancellationToken) : await _secretClient.GetSecretFieldRestrictedAsync(iSecret, slug, restrictedArgs, cancellationToken);

                // Unauthorized gets its own credentials message. Every other non-success code
                // prints the numeric status, the reason phrase and the response body.
                if (secretFieldResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await app.Out.WriteLineAsync(ResourceManager.GetString("secret_app_credentials_not_present"));
                    await app.WriteHorizonalRuleAsync();
                    return Failure();
                }

                if (!secretFieldResponse.IsSuccessStatusCode)
                {
                    await app.Out.WriteLineAsync($"{((int)secretFieldResponse.StatusCode)} - {secretFieldResponse.ReasonPhrase}");
                    await app.Out.WriteLineAsync(ResourceManager.GetString("failed_secret_request"));
                    await app.Out.WriteLineAsync(secretFieldResponse.Content);
                    await app.WriteHorizonalRuleAsync();
                    return Failure();
                }

                // The field is converted to text by ProcessSecretFieldResponse, which falls back
                // to the raw content.
                var content = ProcessSecretFieldResponse(secretFieldResponse);
                await app.WriteContentAsync(content, outputPath);
                return Success();
            }

            // This request is reached only when no slug was given or chosen.
            var secretResponse = string.IsNullOrEmpty(comment) ? await _secretClient.GetSecretAsync(iSecret, null, cancellationToken) : await _secretClient.GetSecretRestrictedAsync(iSecret, restrictedArgs, cancellationToken);
            
            // Validate the response.
            if (secretResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                await app.Out.WriteLineAsync(ResourceManager.GetString("secret_app_credentials_not_present"));
                await app.WriteHorizonalRuleAsync();
                return Failure();
            }

            if (!secretResponse.IsSuccessStatusCode)
            {
                await app.Out.WriteLineAsync($"{((int)secretResponse.StatusCode)} - {secretResponse.ReasonPhrase}");
                await app.Out.WriteLineAsync(ResourceManager.GetString("failed_secret_request"));
                await app.Out.WriteLineAsync(secretResponse.Content);
                await app.WriteHorizonalRuleAsync();
                return Failure();
            }

            // The dictionary form applies only on the full-secret path and only when the Model is
            // not null; otherwise the raw content is written. Items with slugs username and
            // password produce {"username":...,"password":...}. A null slug becomes the empty key,
            // and ToDictionary throws if two items end up with the same key.
            if (options.AsDictionary.HasValue() && secretResponse.Model != null)
                 await app.WriteContentAsync(
                    JsonConvert.SerializeObject(secretResponse.Model.Items.ToDictionary(x => x.Slug ?? "", x => x.ItemValue)), outputPath);
            else
            {
                await app.WriteContentAsync(secretResponse.Content, outputPath);
             }

            return Success();
        }

        /// <summary>
        /// The method prefers the parsed Model and falls back to Content when Model is null.
        /// Casting the object to string throws when the model is not a string, and in that case the
        /// raw Content is returned instead.
        /// </summary>
        public string ProcessSecretFieldResponse(ApiResponse<dynamic> secretFieldResponse)
        {
            string content;

            // Fields are usually string values but may not be so try and Content if not.
            object model = secretFieldResponse.Model ?? secretFieldResponse.Content;
            try
            {
                content = (string)model;
            }
            catch (Exception)
            {
                content = secretFieldResponse.Content;
            }

            return content;
        }
    }
}
