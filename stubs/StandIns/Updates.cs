// Stands in for the update server (`AppSettings:update_url`, once https://updates.example:100/TST/updates/Mohaseb/version.json)
// that UpdateCheckController reads: the version file is computed from this app's setting Update:Version (and Mandatory).
public static class Updates
{
    public static void Map(WebApplication app) =>
        app.MapGet("/TST/updates/{product}/version.json", (string product, HttpRequest r, IConfiguration c) =>
        {
            var v = Version.Parse(c["Update:Version"] ?? "1.0.0");
            return new { version = v.ToString(), url = $"{r.Scheme}://{r.Host}/TST/updates/{product}/{product}-{v}.zip",
                mandatory = c.GetValue<bool>("Update:Mandatory") };
        });
}
