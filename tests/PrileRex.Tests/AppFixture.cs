using Microsoft.AspNetCore.Mvc.Testing;

namespace PrileRex.Tests;

// Starts the real program on Kestrel at 127.0.0.1:5080, so that the database is the one its port names
// ("5080", created by scripts/pg.sh), as ControlBase.get_db_name and SessionHelper.GetRequestPort both see it.
public class AppFixture : IDisposable
{
    public const int Port = 5080;
    public WebApplicationFactory<Program> Factory { get; } = new();

    public AppFixture()
    {
        Factory.UseKestrel(Port);
        Factory.StartServer();
    }

    public HttpClient Client(bool followRedirects = false) =>
        Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = followRedirects, HandleCookies = true });

    public void Dispose() => Factory.Dispose();
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
