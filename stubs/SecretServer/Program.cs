// Stand-in for the secret server, which can't be had here: it answers the client's calls from
// data.json beside it and from the accounts that it registered while running.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;

Zendedex.SecretServer.StandIn.SecretServerStandIn.Build(args).Run();

namespace Zendedex.SecretServer.StandIn
{
    public record Rule(string Name, string OnboardingKey);

    public record Item(string Slug, string ItemValue);

    public record Secret(int Id, string Name, bool RequiresComment, List<Item> Items);

    public record Data(List<Rule> Rules, List<Secret> Secrets);

    public record AccountArgs(Guid ClientId, string RuleName, string OnboardingKey);

    public record RestrictedArgs(string Comment);

    public static class SecretServerStandIn
    {
        public static WebApplication Build(string[] args)
        {
            var data = JsonSerializer.Deserialize<Data>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), JsonSerializerOptions.Web);
            var accounts = new ConcurrentDictionary<string, string>();
            var tokens = new ConcurrentDictionary<string, string>();
            var app = WebApplication.CreateBuilder(args).Build();

            app.MapPost("/api/v1/sdk-client-accounts", (AccountArgs account) =>
            {
                var rule = data.Rules.FirstOrDefault(r => r.Name == account.RuleName);
                if (rule == null || rule.OnboardingKey != account.OnboardingKey)
                {
                    return Results.BadRequest(new { message = "The rule is unknown or the onboarding key is wrong." });
                }

                var clientSecret = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24));
                accounts[$"sdk-client-{account.ClientId}"] = clientSecret;
                return Results.Ok(new { clientId = account.ClientId, clientSecret });
            });

            app.MapPost("/oauth2/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["grant_type"] != "client_credentials" ||
                    !accounts.TryGetValue(form["client_id"].ToString(), out var clientSecret) ||
                    clientSecret != form["client_secret"])
                {
                    return Results.Unauthorized();
                }

                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                tokens[token] = form["client_id"];
                return Results.Ok(new { access_token = token, token_type = "bearer", expires_in = 3600 });
            });

            IResult Read(HttpRequest request, int id, string slug, string comment, bool restricted)
            {
                var authorization = request.Headers.Authorization.ToString();
                if (!authorization.StartsWith("Bearer ") || !tokens.ContainsKey(authorization.Substring(7)))
                {
                    return Results.Unauthorized();
                }

                if (restricted && string.IsNullOrWhiteSpace(comment))
                {
                    return Results.BadRequest(new { message = "A comment is required." });
                }

                var secret = data.Secrets.FirstOrDefault(s => s.Id == id);
                if (secret == null)
                {
                    return Results.NotFound(new { message = $"Secret {id} was not found." });
                }

                if (secret.RequiresComment && !restricted)
                {
                    return Results.BadRequest(new { message = $"Secret {id} requires a comment." });
                }

                if (slug == null)
                {
                    return Results.Json(secret);
                }

                var item = secret.Items.FirstOrDefault(i => i.Slug == slug);
                return item == null
                    ? Results.NotFound(new { message = $"Secret {id} has no field {slug}." })
                    : Results.Json(item.ItemValue);
            }

            app.MapGet("/api/v1/secrets/{id:int}", (HttpRequest request, int id) =>
                Read(request, id, null, null, false));
            app.MapGet("/api/v1/secrets/{id:int}/fields/{slug}", (HttpRequest request, int id, string slug) =>
                Read(request, id, slug, null, false));
            app.MapPost("/api/v1/secrets/{id:int}/restricted", (HttpRequest request, int id, RestrictedArgs args) =>
                Read(request, id, null, args.Comment, true));
            app.MapPost("/api/v1/secrets/{id:int}/fields/{slug}/restricted", (HttpRequest request, int id, string slug, RestrictedArgs args) =>
                Read(request, id, slug, args.Comment, true));

            return app;
        }
    }
}
