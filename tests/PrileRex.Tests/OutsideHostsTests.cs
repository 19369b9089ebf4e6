using System.Net;
using System.Text.Json;

namespace PrileRex.Tests;

// The update check and the deploy proxy through the program's routes, against the stand-ins (stubs/StandIns) that
// scripts/test.sh starts on 127.0.0.1:5190, where AppSettings:update_url and deploy_url point.
[Collection("app")]
public class OutsideHostsTests(AppFixture app)
{
    static JsonElement Json(string s) => JsonDocument.Parse(s).RootElement;

    [Fact]
    public async Task Update_check_compares_version_json_with_the_update_server()
    {
        var r = await app.Client().GetAsync("/api/UpdateCheck/check");
        var body = await r.Content.ReadAsStringAsync();
        Assert.True(r.StatusCode == HttpStatusCode.OK, body);
        var j = Json(body);
        Assert.True(j.GetProperty("isNewAvailable").GetBoolean());
        Assert.Equal("1.0.0", j.GetProperty("currentVersion").GetString());
        Assert.Equal("1.0.1", j.GetProperty("newVersion").GetString());
        Assert.StartsWith("http://127.0.0.1:5190/", j.GetProperty("downloadUrl").GetString());
    }

    [Fact]
    public async Task Deploy_proxy_status_reports_the_deploy_it_relayed()
    {
        var c = app.Client();
        var before = Json(await c.GetStringAsync("/api/DeployProxy/Status")).GetProperty("requests").GetInt32();
        var deploy = await c.PostAsync("/api/DeployProxy/Deploy", null);
        Assert.Equal(HttpStatusCode.OK, deploy.StatusCode);
        var st = Json(await c.GetStringAsync("/api/DeployProxy/Status"));
        Assert.Equal(before + 1, st.GetProperty("requests").GetInt32());
        Assert.Contains(st.GetProperty("lastLines").EnumerateArray(), l => l.GetString()!.StartsWith("=== DEPLOY END (ok=True"));
        Assert.Equal("{\"data\":true}", await (await c.PostAsync("/api/DeployProxy/Start", null)).Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/api/DeployProxy/Ping")).StatusCode);
    }
}
