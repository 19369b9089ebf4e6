/*
 * Checks that the program answers without a session: after a logout, the status endpoint reports
 * no session and the home page redirects to the login page.
 */
namespace PrileRex.Tests;

[Collection("app")]
public class StartTests(AppFixture app)
{
    [Fact]
    public async Task Program_starts_and_answers_without_a_session()
    {
        var client = app.Client();
        await client.GetAsync("/Account/Logout"); // the session state is one for the whole program (SessionStateService)
        var status = await client.GetStringAsync("/api/session/status");
        Assert.Contains("\"hasSession\":false", status);

        var home = await client.GetAsync("/");
        Assert.Equal(System.Net.HttpStatusCode.Redirect, home.StatusCode);
        Assert.EndsWith("/Account/Login", home.Headers.Location!.ToString());
    }
}
