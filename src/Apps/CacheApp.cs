/*
 * Implements the "cache" command, which shows, clears or changes the cache settings kept by the
 * configuration provider. Execution loads the stored settings first and then does one of three
 * things: prints them, busts the cache, or builds new settings from the --strategy and --age
 * options. In interactive mode it prompts for whichever of those two is missing. Input that
 * doesn't parse falls back to the stored value, and the result is saved and echoed. Any exception
 * becomes its message plus a failure code.
 */
using System;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Apps;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes;
using Zendedex.SecretServer.Client.Rhel6.Infrastructure.Extensions;
using Zendedex.SecretServer.Client.Rhel6.Options;
using Zendedex.SecretServer.Sdk.Infrastructure.Clients;
using Zendedex.SecretServer.Sdk.Infrastructure.Models;
using Zendedex.SecretServer.Sdk.Infrastructure.Providers;

namespace Zendedex.SecretServer.Client.Rhel6.Apps
{
    [CommandName("cache")]
    public class CacheApp : ChildApp<CacheAppOptions>
    {
        private readonly ISdkClientConfigProvider _configurationProvider;
        private readonly ICacheClient _cacheClient;

        public CacheApp(
            ILogger logger,
            ResourceManager resourceManager,
            ISdkClientConfigProvider configurationProvider,
            ICacheClient cacheClient)
            : base(logger, resourceManager)
        {
            _configurationProvider = configurationProvider;
            _cacheClient = cacheClient;
        }

        public override void OnConfigure(CommandLineApplication app, CacheAppOptions options)
        {
            app.Description = ResourceManager.GetString("cache_app_description");

            options.Info = app.Option(
                "-c|--current",
                ResourceManager.GetString("cache_app_info_description"),
                CommandOptionType.NoValue);

            options.Bust = app.Option(
                "-b|--bust",
                ResourceManager.GetString("cache_app_bust_description"),
                CommandOptionType.NoValue);

            options.Age = app.Option(
                "-a|--age",
                ResourceManager.GetString("cache_app_age_description"),
                CommandOptionType.SingleValue);

            options.CacheStrategy = app.Option(
                "-s|--strategy",
                ResourceManager.GetString("cache_app_strategy_description"),
                CommandOptionType.SingleValue);
        }

        public override async Task<int> ExecuteAsync(CommandLineApplication app, CacheAppOptions options, CancellationToken cancellationToken)
        {
            try
            {
                bool isInteractive = options.IsInteractive.HasValue();

                var settings = _configurationProvider.LoadCacheSettings();

                // --current takes priority over --bust and every other option, and neither of
                // these two branches saves settings.
                if (options.Info.HasValue())
                {
                    await ShowInfoAsync(app, settings);

                    return Success();
                }

                if (options.Bust.HasValue())
                {
                    // Only the cache client is told to bust, so the stored strategy and age are
                    // left as they were.
                    _cacheClient.Bust();
                    return Success();
                }

                var strategyInput = string.Empty;

                if (options.CacheStrategy.HasValue())
                {
                    strategyInput = options.CacheStrategy.Value();
                }

                // Re-prompts until a non-blank answer is given. Outside interactive mode a blank
                // value passes straight through, and the stored strategy is kept.
                while (isInteractive && string.IsNullOrWhiteSpace(strategyInput))
                {
                    strategyInput = await app.SwitchPromptAsync(
                        ResourceManager.GetString("cache_app_strategy_prompt"),
                        "Never = 0, Server then cache = 1, Cache then server = 2, Cache then server fallback on expired cache = 3",
                        cancellationToken);
                }

                var strategyIds = Enum
                    .GetValues(typeof(CacheStrategy))
                    .Cast<int>();

                // Accepts the input only if it parses as an integer that is one of the defined
                // CacheStrategy values. Anything else, such as "abc" or a blank, keeps
                // settings.Strategy.
                var strategy = int.TryParse(strategyInput, out int parsedStrategy) && strategyIds.Contains(parsedStrategy)
                    ? (CacheStrategy) parsedStrategy
                    : settings.Strategy;

                var durationInput = string.Empty;

                if (options.Age.HasValue())
                {
                    durationInput = options.Age.Value();
                }

                // No age is asked for when the chosen strategy is Never, and ShowInfoAsync doesn't
                // display an age for Never either.
                while (isInteractive && (string.IsNullOrWhiteSpace(durationInput) && strategy != CacheStrategy.Never))
                {
                    durationInput = await app.SwitchPromptAsync(
                        ResourceManager.GetString("cache_app_age_prompt"),
                        $"1 - {short.MaxValue} or Forever = 0 ",
                        cancellationToken);
                }

                // Minutes must fit in a short. "45" gives 45, while "40000" exceeds 32767, fails
                // short.TryParse and keeps the stored minutes; a missing age in non-interactive
                // mode also keeps them.
                var cacheSettings = new CacheSettings
                {
                    Minutes = short.TryParse(durationInput, out short parsedDuration) ? parsedDuration : settings.Minutes,
                    Strategy = strategy
                };

                // Saved even when neither option was given, in which case the stored values are
                // written back unchanged.
                _configurationProvider.SaveCacheSettings(cacheSettings);

                await ShowInfoAsync(app, cacheSettings);

                return Success();
            }
            catch (Exception e)
            {
                // Any failure while loading, prompting or saving ends here, and only the exception
                // message is shown.
                await app.Out.WriteLineAsync(e.Message);

                return Failure();
            }
        }

        private async Task ShowInfoAsync(CommandLineApplication app, CacheSettings settings)
        {
            // For Never the strategy is printed alone, without the minutes.
            if (settings.Strategy == CacheStrategy.Never)
            {
                await app.Out.WriteLineAsync($"Strategy : {settings.Strategy}");
                return;
            }

            // The singular is used only for exactly one: Minutes 1 prints "Max Age : 1 minute",
            // while 0 prints "0 minutes".
            var minuteText = settings.Minutes == 1 ? "minute" : "minutes";
            await app.Out.WriteLineAsync($"Strategy : {settings.Strategy}, Max Age : {settings.Minutes} {minuteText}");
        }
    }
}
