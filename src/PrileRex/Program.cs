using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Identity;
using MohasebWA.OLD_App_Code;
using Newtonsoft.Json.Serialization;
using PrileRex.App_Code.Auth;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;

AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);
// The code reads App_Data/, conf/ and its other files relative to the working directory.
Directory.SetCurrentDirectory(builder.Environment.ContentRootPath);
ConfigAccessor.Configuration = builder.Configuration;

// The project builds with nullable annotations on, so MVC would treat every non-nullable string or navigation of the
// models (written without them in mind) as [Required]: Items/InsertItem, Docs/InsertItem … were refused for that.
builder.Services.AddControllersWithViews(o => o.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true)
    .AddNewtonsoftJson(o => o.SerializerSettings.ContractResolver = new DefaultContractResolver());
builder.Services.AddLocalization();
builder.Services.AddDbContext<dbcontext>();
builder.Services.AddMemoryCache();
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.AddHttpContextAccessor();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(o => { o.LoginPath = "/Account/Login"; o.AccessDeniedPath = "/Account/AccessDenied"; })
    // The e-invoicing settings page learns the user's e-mail through Google sign-in (ZatcaSettings/GoogleLogin);
    // its client and endpoints are settings (here the sign-in stand-in).
    .AddGoogle(o =>
    {
        var g = builder.Configuration.GetSection("AppSettings:Google");
        o.ClientId = g["ClientId"]!; o.ClientSecret = g["ClientSecret"]!;
        o.AuthorizationEndpoint = g["AuthorizationEndpoint"]!; o.TokenEndpoint = g["TokenEndpoint"]!; o.UserInformationEndpoint = g["UserInformationEndpoint"]!;
        o.CorrelationCookie.SameSite = SameSiteMode.Lax; o.CorrelationCookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
    });
builder.Services.AddSingleton<IBackgroundTaskQueue, BackgroundTaskQueue>();
builder.Services.AddHostedService<QueuedHostedService>();
builder.Services.AddScoped<IPermissionService, PermissionService>();
builder.Services.AddSingleton<SessionStateService>();
builder.Services.AddScoped<IPasswordHasher<user>, PasswordHasher<user>>();
builder.Services.AddScoped<UserAuthService>();
builder.Services.AddScoped<TokenService>();
builder.Services.AddSingleton<SiteMapService>();
builder.Services.AddHttpClient("DeployClient");
builder.Services.AddHttpClient<AuthClientService>();
builder.Services.AddHttpClient<ZatcaService>();

var app = builder.Build();
SessionHelper.Configure(app.Services.GetRequiredService<IHttpContextAccessor>());
EnvironmentHelper.Configure(app.Environment);

app.UseExceptionHandler("/Home/Error");
app.UseStaticFiles();
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
app.UseRouting();
app.UseSession();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program { }
