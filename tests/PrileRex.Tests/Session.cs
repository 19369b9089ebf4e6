using System.Text.Json;
using Npgsql;

namespace PrileRex.Tests;

// Signing in and plain SQL on the app's database (named by the port), for tests that need a session and data.
public static class Session
{
    public static readonly string Db = AppFixture.Port.ToString();

    public static object? Sql(string sql, params object[] args)
    {
        using var c = new NpgsqlConnection($"Host=127.0.0.1;Port=5432;Username=postgres;Database={Db};Pooling=false");
        c.Open();
        using var cmd = new NpgsqlCommand(sql, c);
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
        var r = cmd.ExecuteScalar();
        return r is DBNull ? null : r;
    }

    // The login page builds the database on first use; then admin/admin (the seed) signs in.
    public static async Task<HttpClient> SignIn(AppFixture app, string user = "admin", string pw = "admin")
    {
        var client = app.Client();
        await client.GetAsync("/Account/Login");
        for (int i = 0; i < 120; i++)
        {
            try { if (Sql("select exists(select 1 from app_ver) and exists(select 1 from customers where id=-26)") is true) break; }
            catch (PostgresException) { }
            await Task.Delay(500);
        }
        await client.PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["UserName"] = user, ["Password"] = pw }));
        return client;
    }

    // A request as the shell's scripts send it (the screens answer partials and JSON to these).
    public static HttpRequestMessage Ajax(HttpMethod m, string url, HttpContent? body = null)
    {
        var r = new HttpRequestMessage(m, url) { Content = body };
        r.Headers.Add("X-Requested-With", "XMLHttpRequest");
        return r;
    }

    // The rows of a grid's answer: a LoadResult's data, or a plain array.
    public static List<JsonElement> Rows(string json)
    {
        var d = JsonDocument.Parse(json).RootElement;
        if (d.ValueKind == JsonValueKind.Object) d = d.GetProperty("data");
        return d.EnumerateArray().ToList();
    }
}
