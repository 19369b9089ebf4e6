using Microsoft.AspNetCore.Mvc.Testing;

namespace PrileRex.Tests;

// Starts the real program on Kestrel at 127.0.0.1:5080, so that the database is the one its port names
// ("5080", created by scripts/pg.sh), as ControlBase.get_db_name and SessionHelper.GetRequestPort both see it.
public class AppFixture : IDisposable
{
    public static readonly int Port = int.TryParse(Environment.GetEnvironmentVariable("TEST_PORT"), out var p) ? p : 5080;
    public WebApplicationFactory<Program> Factory { get; } = new();

    // Each run begins on an empty database, which the program builds on first use (fun.upgrade_db).
    public AppFixture()
    {
        // as Program.cs does, before this process's first Npgsql use (which fixes the timestamp behaviour for the process)
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        using (var c = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Database=postgres;Pooling=false"))
        {
            c.Open();
            new Npgsql.NpgsqlCommand($"drop database if exists \"{Port}\" with (force); create database \"{Port}\"", c).ExecuteNonQuery();
        }
        Factory.UseKestrel(Port);
        Factory.StartServer();
    }

    // A client of its own (its own cookies, so its own session) that does not follow redirects.
    public HttpClient Client() =>
        new(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri($"http://127.0.0.1:{Port}") };

    public void Dispose() => Factory.Dispose();
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
