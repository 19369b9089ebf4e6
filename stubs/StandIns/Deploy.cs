// Stands in for the local deploy agent that DeployProxyController calls (`AppSettings:deploy_url`, once 127.0.0.1:5055):
// POST /deploy checks the X-Deploy-Token header and records the request; GET /status reports the last request and its
// log lines (the settings page looks for "=== DEPLOY END (ok=True"); GET /health answers ok. Nothing is installed.
public static class Deploy
{
    static readonly object gate = new();
    static DateTime? last;
    static string lastFrom = "";
    static int count;
    static List<string> lines = new();

    public static void Map(WebApplication app)
    {
        app.MapPost("/deploy", (HttpRequest r, IConfiguration c) =>
        {
            if (r.Headers["X-Deploy-Token"] != c["Deploy:Token"]) return Results.Json(new { ok = false, error = "bad token" }, statusCode: 401);
            lock (gate)
            {
                last = DateTime.Now; lastFrom = r.HttpContext.Connection.RemoteIpAddress?.ToString() ?? ""; count++;
                lines = new() { $"=== DEPLOY START {last:O} (request {count} from {lastFrom})", "stand-in: nothing to install",
                    $"=== DEPLOY END (ok=True) {DateTime.Now:O}" };
                return Results.Json(new { ok = true, started = last, request = count });
            }
        });
        app.MapGet("/status", (HttpRequest r, IConfiguration c) =>
        {
            if (r.Headers["X-Deploy-Token"] != c["Deploy:Token"]) return Results.Json(new { ok = false, error = "bad token" }, statusCode: 401);
            lock (gate) return Results.Json(new { running = false, requests = count, lastRequestAt = last, lastRequestFrom = lastFrom, lastLines = lines });
        });
        app.MapGet("/health", () => new { ok = true, time = DateTime.Now });
    }
}
