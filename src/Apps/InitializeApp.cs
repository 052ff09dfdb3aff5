/*
 * Implements the "init" command, which registers this machine as an SDK client account and stores
 * the resulting endpoint, cache settings and credentials. It refuses to run when credentials or an
 * endpoint are already stored. It takes the server URL, rule name and optional onboarding key from
 * options or, in interactive mode, from prompts. The endpoint and a Never cache setting are saved
 * before the account is created. If the rule name is missing, the server rejects the request or
 * anything throws, RemoveConfigurations is called to clear what was written.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Constants;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Extensions;
using Zendedex.SecretServer.Client.Rhel6.Options;
using Zendedex.SecretServer.Sdk.Areas.SdkClientAccounts.Clients;
using Zendedex.SecretServer.Sdk.Areas.SdkClientAccounts.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Providers;

namespace Zendedex.SecretServer.Client.Rhel6.Apps
{
    [CommandName("init")]
    public class InitializeApp : ChildApp<InitializeAppOptions>
    {
        private readonly ISdkClientConfigProvider _configurationProvider;
        private readonly ISdkClientAccountClient _sdkClientAccountClient;

        public InitializeApp(
            ILogger logger,
            ResourceManager resourceManager,
            ISdkClientConfigProvider configurationProvider,
            ISdkClientAccountClient sdkClientAccountClient)
            : base(logger, resourceManager)
        {
            _sdkClientAccountClient = sdkClientAccountClient;
            _configurationProvider = configurationProvider;
        }

        public override void OnConfigure(CommandLineApplication app, InitializeAppOptions options)
        {
            app.Description = ResourceManager.GetString("initialize_app_description");

            options.Url = app.Option(
                "-u|--url <url>",
                ResourceManager.GetString("initialize_app_url_description"),
                CommandOptionType.SingleValue);

            options.RuleName = app.Option(
                "-r|--rule-name",
                ResourceManager.GetString("initialize_app_rule_description"),
                CommandOptionType.SingleValue);

            options.OnboardingKey = app.Option(
                "-k|--onboarding-key",
                ResourceManager.GetString("initialize_app_onboarding_key_description"),
                CommandOptionType.SingleValue);

            options.IfNotExist = app.Option(
                "-e|--if-not-exist",
                ResourceManager.GetString("initialize_app_if_not_exist_description"),
                CommandOptionType.NoValue);
        }

        public override async Task<int> ExecuteAsync(CommandLineApplication app, InitializeAppOptions options, CancellationToken cancellationToken)
        {
            bool isInteractive = options.IsInteractive.HasValue();

            // Either stored item counts as an existing setup. With --if-not-exist this is reported
            // as success so the command can be rerun without failing; otherwise it is an error.
            if (_configurationProvider.CredentialsExist() || _configurationProvider.EndpointExists())
            {
                if (options.IfNotExist.HasValue())
                {
                    await app.Out.WriteLineAsync(ResourceManager.GetString("initialize_app_credentials_exist_ok"));
                    return Success();
                }

                await app.Out.WriteLineAsync(ResourceManager.GetString("initialize_app_credentials_exist_error"));
                return Failure();
            }

            var urlInput = string.Empty;

            if (options.Url.HasValue())
            {
                urlInput = options.Url.Value();
            }

            // Prompting repeats only while the answer is blank. A non-blank value ends the loop
            // even if it isn't an absolute URL, and the check below then rejects it.
            while (isInteractive && (string.IsNullOrWhiteSpace(urlInput) && !Uri.IsWellFormedUriString(urlInput, UriKind.Absolute)))
            {
                urlInput = await app.SwitchPromptAsync(
                    ResourceManager.GetString("initialize_app_url_prompt"),
                    "i.e (https://{secret server url})",
                    cancellationToken);
            }

            // Nothing has been written yet at this point, so a missing or malformed URL fails
            // without any cleanup.
            if (string.IsNullOrWhiteSpace(urlInput) || !Uri.IsWellFormedUriString(urlInput, UriKind.Absolute))
            {
                await app.Out.WriteLineAsync(ResourceManager.GetString("initialize_app_url_not_specified"));

                return Failure();
            }

            try
            {
                // Saved before the account request, so every later failure path has to undo it;
                // the catch and the RemoveConfigurations calls below do that.
                _configurationProvider.SaveEndpoint(urlInput);

                // A new setup starts with caching switched off: strategy Never and 0 minutes.
                var cacheSettings = new CacheSettings
                {
                    Minutes = 0,
                    Strategy = CacheStrategy.Never
                };

                _configurationProvider.SaveCacheSettings(cacheSettings);

                var ruleNameInput = string.Empty;

                if (options.RuleName.HasValue())
                {
                    ruleNameInput = options.RuleName.Value();
                }

                while (isInteractive && string.IsNullOrWhiteSpace(ruleNameInput))
                {
                    ruleNameInput = await app.SwitchPromptAsync(
                        ResourceManager.GetString("initialize_app_rule_prompt"),
                        null,
                        cancellationToken);
                }

                // A rule name is required. Without one, the endpoint and cache settings already
                // saved are removed before failing.
                if (string.IsNullOrWhiteSpace(ruleNameInput))
                {
                    await app.Out.WriteLineAsync(ResourceManager.GetString("initialize_app_rule_not_specified"));

                    _configurationProvider.RemoveConfigurations();

                    return Failure();
                }

                // The onboarding key is optional and stays null when neither the option nor the
                // prompt supplies one.
                var onboardingKey = options.OnboardingKey.HasValue() ? options.OnboardingKey.Value() : null;

                // Uses the IsInteractive property, which ChildApp sets from the same --interactive
                // option before ExecuteAsync runs, so it matches the local isInteractive.
                if (IsInteractive && string.IsNullOrWhiteSpace(onboardingKey))
                {
                    var saveWithoutAssertInput = await app.SwitchPromptAsync(
                        ResourceManager.GetString("initialize_app_onboarding_key_prompt"),
                        PromptHelpers.YesNo,
                        cancellationToken);

                    // Only "Y" or "YES", in any letter case, leads to the key prompt, which then
                    // repeats until a non-blank key is entered. Any other answer continues with a
                    // null key.
                    if (saveWithoutAssertInput.Equals("Y", StringComparison.OrdinalIgnoreCase) ||
                        saveWithoutAssertInput.Equals("YES", StringComparison.OrdinalIgnoreCase))
                    {
                        while (string.IsNullOrWhiteSpace(onboardingKey))
                        {
                            onboardingKey = await app.SwitchPromptAsync(
                                ResourceManager.GetString("initialize_app_onboarding_key_prompt2"),
                                "",
                                cancellationToken);
                        }
                    }
                }

                // Each run sends a fresh random client id, and the description combines the
                // machine name with OS, runtime and process architecture. For example, machine
                // "build01" gives a description starting "Machine : build01, OS : X64 - ".
                var args = new SdkClientAccountCreateArgs
                {
                    ClientId = Guid.NewGuid(),
                    Name = Environment.MachineName,
                    Description = $"Machine : {Environment.MachineName}, OS : {RuntimeInformation.OSArchitecture} - {RuntimeInformation.FrameworkDescription} {RuntimeInformation.ProcessArchitecture}",
                    RuleName = ruleNameInput,
                    OnboardingKey = onboardingKey
                };

                var response = await _sdkClientAccountClient.CreateSdkClientAccountAsync(args, cancellationToken);

                // On a rejected request the numeric status, reason phrase and response body are
                // printed, and the saved configuration is removed.
                if (!response.IsSuccessStatusCode)
                {
                    await app.Out.WriteLineAsync($"{(int) response.StatusCode} - {response.ReasonPhrase}");
                    await app.Out.WriteLineAsync($"{response.Content}");
                    await app.WriteHorizonalRuleAsync();

                    _configurationProvider.RemoveConfigurations();

                    return Failure();
                }

                // The stored client id is the server's returned id prefixed with "sdk-client-", so
                // an id of abc becomes "sdk-client-abc". The secret is stored as returned.
                var credentials = new ClientCredentials
                {
                    ClientId = $"sdk-client-{response.Model.ClientId}",
                    ClientSecret = response.Model.ClientSecret
                };

                _configurationProvider.SaveCredentials(credentials);
            }
            catch
            {
                // Any exception inside the try block clears the saved configuration and is then
                // rethrown, so the error still reaches the caller.
                _configurationProvider.RemoveConfigurations();

                throw;
            }

            // Reached only after credentials were saved. This output sits outside the try, so an
            // error here doesn't remove the new configuration.
            await app.WriteHorizonalRuleAsync();

            await app.Out.WriteLineAsync(ResourceManager.GetString("initialize_app_complete"));

            return Success();
        }
    }
}
