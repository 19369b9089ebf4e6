// Stands in for the outside servers that PrileRex calls (its AppSettings point them here, 127.0.0.1:5190):
// the licence server (Licence.cs), the update server (Updates.cs), the deploy agent (Deploy.cs), the e-invoicing
// gateway (Gateway.cs) and the Google sign-in (Google.cs). Their paths do not overlap, so one port serves all.
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
Licence.Map(app);
Updates.Map(app);
Deploy.Map(app);
Gateway.Map(app);
Google.Map(app);
app.MapGet("/", () => "PrileRex stand-ins: licence, updates, deploy, e-invoicing gateway, Google sign-in");
app.Run();
