// Stands in for Google sign-in (OAuth 2.0 authorization-code flow) that the e-invoicing settings page's Challenge("Google")
// uses to learn the user's e-mail. It signs in one fixed test e-mail (Google:Email) without asking. For AddGoogle, point
// AuthorizationEndpoint, TokenEndpoint and UserInformationEndpoint at /o/oauth2/v2/auth, /token and /oauth2/v3/userinfo here.
public static class Google
{
    static readonly Dictionary<string, string> codes = new(), tokens = new();

    public static void Map(WebApplication app)
    {
        app.MapGet("/o/oauth2/v2/auth", (string client_id, string redirect_uri, string state, IConfiguration c) =>
        {
            if (client_id != c["Google:ClientId"]) return Results.BadRequest(new { error = "invalid_client" });
            var code = Guid.NewGuid().ToString("N");
            lock (codes) codes[code] = redirect_uri;
            return Results.Redirect($"{redirect_uri}{(redirect_uri.Contains('?') ? '&' : '?')}code={code}&state={Uri.EscapeDataString(state ?? "")}");
        });
        app.MapPost("/token", async (HttpRequest r, IConfiguration c) =>
        {
            var f = await r.ReadFormAsync();
            lock (codes)
            {
                if (!codes.Remove(f["code"].ToString(), out var uri) || uri != f["redirect_uri"]) return Results.BadRequest(new { error = "invalid_grant" });
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = c["Google:Email"];
                return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600, scope = "openid email profile" });
            }
        });
        app.MapGet("/oauth2/v3/userinfo", (HttpRequest r) =>
        {
            var a = r.Headers.Authorization.ToString();
            string email;
            lock (codes) if (!a.StartsWith("Bearer ") || !tokens.TryGetValue(a[7..], out email)) return Results.Unauthorized();
            return Results.Json(new { sub = email, email, email_verified = true, name = email.Split('@')[0] });
        });
    }
}
