/*
 * Drives the program's account, user, role, company, branch, settings and activation routes
 * through HTTP clients signed in via Session, then checks each outcome both in the response and
 * directly in the database through Session.Sql. Get, Form and Grid wrap requests with
 * Session.Ajax, and Ok fails the test on any non-success status while returning the body for
 * further assertions. Admin and AddUser prepare the shared database before a test writes rows.
 * Each test deletes its named rows before inserting them, so a leftover from an earlier failed run
 * does not clash. Settings it changes are put back in finally blocks.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PrileRex.Tests;

// Sign in, users, roles and permissions, companies and branches, settings and the licence screen, through the
// program's routes. Users made here have their own names, so admin's password (the other tests sign in with it) stays.
[Collection("app")]
public class UsersTests(AppFixture app)
{
    static Task<HttpResponseMessage> Get(HttpClient c, string url) => c.SendAsync(Session.Ajax(HttpMethod.Get, url));
    static Task<HttpResponseMessage> Form(HttpClient c, string url, Dictionary<string, string> f) =>
        c.SendAsync(Session.Ajax(HttpMethod.Post, url, new FormUrlEncodedContent(f)));
    // The grids' stores post the key and the row as a JSON string named values.
    static Task<HttpResponseMessage> Grid(HttpClient c, string url, object values, int? key = null)
    {
        // JsonSerializer keeps the property names as written, so new { name = "x", br_id = 1 } is
        // sent as {"name":"x","br_id":1}.
        var f = new Dictionary<string, string> { ["values"] = JsonSerializer.Serialize(values) };
        // Inserts leave the key out and updates pass the row's id. The null check above makes the
        // null-forgiving ToString safe to write.
        if (key != null) f["key"] = key.ToString()!;
        return Form(c, url, f);
    }
    static async Task<string> Ok(Task<HttpResponseMessage> t)
    {
        var r = await t;
        // The body is read before the assertion so that a failure reports the URL, the numeric
        // status and the server's answer together.
        var s = await r.Content.ReadAsStringAsync();
        Assert.True(r.IsSuccessStatusCode, $"{r.RequestMessage!.RequestUri}: {(int)r.StatusCode} {s}");
        return s;
    }
    // Razor writes Arabic as character references.
    static async Task<string> Html(Task<HttpResponseMessage> t) => WebUtility.HtmlDecode(await Ok(t));
    /// <summary>
    /// Convert.ToInt32 turns a null result into 0, so a query that finds no row yields 0 rather
    /// than throwing.
    /// </summary>
    static int Id(string sql, params object[] args) => Convert.ToInt32(Session.Sql(sql, args));

    /// <summary>
    /// A plain form post without the Ajax wrapper. Callers read its body for "last_spa" on success
    /// or the error text on failure.
    /// </summary>
    static async Task<HttpResponseMessage> Login(HttpClient c, string user, string pw) =>
        await c.PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["UserName"] = user, ["Password"] = pw }));

    // Rows that other tests write with fixed ids leave the identity sequences behind them: move them on, and sign admin in.
    async Task<HttpClient> Admin()
    {
        var c = await Session.SignIn(app);
        foreach (var t in new[] { "users", "roles", "companies", "branches", "tax" })
            Session.Sql($"select setval(pg_get_serial_sequence('{t}', 'id'), greatest((select max(id) from {t}), 1))");
        return c;
    }

    // A user of branch 1 with the given role, added through Users/InsertUser by admin.
    async Task<int> AddUser(HttpClient admin, string username, string pw, int role)
    {
        // Deleting by username first lets the same name be added again, as Change_password does
        // for pw_user.
        Session.Sql("delete from users where username=@p0", username);
        await Ok(Grid(admin, "/Users/InsertUser", new { name = username, username, pw, br_id = 1, role_id = role }));
        // The insert's response body is not used, so the new id is looked up by the unique
        // username.
        return Id("select id from users where username=@p0", username);
    }

    [Fact]
    public async Task Login_right_and_wrong_password_and_logout()
    {
        await Session.SignIn(app);
        // A fresh client carries no session cookie, so it starts signed out.
        var c = app.Client();
        var wrong = await Login(c, "admin", "not-the-password");
        Assert.Contains("Invalid username or password", await wrong.Content.ReadAsStringAsync());
        // An unauthenticated request is redirected instead of being answered.
        Assert.Equal(HttpStatusCode.Redirect, (await Get(c, "/Users/Load")).StatusCode);

        var right = await Login(c, "admin", "admin");
        Assert.Contains("last_spa", await right.Content.ReadAsStringAsync());
        Assert.Contains("usersGrid", await Ok(Get(c, "/Users/Load")));
        // The top bar shows admin every report entry: page 31 (كشف حساب) only when it and page 25 give two rows, one view each.
        var bar = await Ok(c.GetAsync("/"));
        foreach (var url in new[] { "loadCustomer_Details_list?t=1", "loadTrail_Balance?t=1", "loadBalance_Sheet", "LoadOthers_Reports" })
            Assert.Matches($"<li style=\"\\s*\"><a class=\"dropdown-item\" href=\"/reports/{Regex.Escape(url)}\"", bar);

        var logout = await c.GetAsync("/Account/Logout");
        // After logout both the logout answer and a later protected request redirect to the login
        // page, so the cookie no longer opens the app.
        Assert.EndsWith("/Account/Login", logout.Headers.Location!.ToString());
        var after = await Get(c, "/Users/Load");
        Assert.EndsWith("/Account/Login", after.Headers.Location!.ToString());
    }

    [Fact]
    public async Task Change_password()
    {
        var admin = await Admin();
        await AddUser(admin, "pw_user", "first1", 1);
        // the grid stores the password salted, as the sign-in's hasher writes it, not as its plain MD5
        Assert.NotEqual(Session.Sql("select md5('first1')"), Session.Sql("select pw from users where username='pw_user'"));
        var c = await Session.SignIn(app, "pw_user", "first1");

        async Task<string> Change(string current, string next)
        {
            // The form is fetched on every attempt to read a current antiforgery token from its
            // hidden input. The pattern relies on the name, type and value attributes appearing in
            // that order.
            var form = await Ok(Get(c, "/Account/Load"));
            var token = Regex.Match(form, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            return await Html(Form(c, "/Account/ChangePassword", new()
            {
                ["__RequestVerificationToken"] = token, ["CurrentPassword"] = current, ["NewPassword"] = next, ["ConfirmPassword"] = next
            }));
        }
        Assert.Contains("كلمة المرور الحالية غير صحيحة", await Change("wrong1", "second2"));
        Assert.Contains("تم تغيير كلمة المرور بنجاح", await Change("first1", "second2"));

        // Fresh clients check the stored password itself: the old one now fails and the new one
        // signs in.
        Assert.Contains("Invalid username or password", await (await Login(app.Client(), "pw_user", "first1")).Content.ReadAsStringAsync());
        Assert.Contains("last_spa", await (await Login(app.Client(), "pw_user", "second2")).Content.ReadAsStringAsync());

        // with setting 18 on, a user whose password is still "admin" is sent back from the shell to sign in
        await AddUser(admin, "pw_user", "admin", 1);
        var d = await Session.SignIn(app, "pw_user", "admin");
        // The setting is switched on only after sign-in, so only the shell request is affected.
        // The finally block turns it off again for the other tests.
        Session.Sql("update sys_conf set value_='1' where id=18");
        // If no Location header comes back, the null reaches EndsWith and the assertion fails.
        try { Assert.EndsWith("/Account/Login", (await d.GetAsync("/")).Headers.Location?.ToString()); }
        finally { Session.Sql("update sys_conf set value_='0' where id=18"); }
        Session.Sql("delete from users where username='pw_user'");
    }

    [Fact]
    public async Task User_add_edit_delete_and_the_protected_user_and_role()
    {
        var admin = await Admin();
        var id = await AddUser(admin, "grid_user", "pass1", 1);
        // The stored hash is kept so the edit below can be checked not to have touched it.
        var pw = (string)Session.Sql("select pw from users where id=@p0", id)!;
        Assert.Contains(Session.Rows(await Ok(Get(admin, "/Users/GetUsers"))), r => r.GetProperty("username").GetString() == "grid_user");

        // The grid sends the row as it was read (no password): the name changes, the password stays.
        var row = Session.Rows(await Ok(Get(admin, "/Users/GetUsers"))).Single(r => r.GetProperty("id").GetInt32() == id);
        // Round-tripping the raw row through a dictionary sends every field back exactly as read,
        // changing only the ones set below.
        var edited = JsonSerializer.Deserialize<Dictionary<string, object?>>(row.GetRawText())!;
        edited["name"] = "مستخدم معدل";
        await Ok(Grid(admin, "/Users/UpdateUser", edited, id));
        Assert.Equal("مستخدم معدل", Session.Sql("select name from users where id=@p0", id));
        Assert.Equal(pw, Session.Sql("select pw from users where id=@p0", id));

        // A deactivated user is refused, with no session to open the shell with.
        edited["is_active"] = 0;
        await Ok(Grid(admin, "/Users/UpdateUser", edited, id));
        var off = app.Client();
        // The refusal comes as a 401 status on the login post itself, not as a page with an error
        // message.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Login(off, "grid_user", "pass1")).StatusCode);
        Assert.EndsWith("/Account/Login", (await off.GetAsync("/Home/Default")).Headers.Location?.ToString());

        await Ok(Form(admin, "/Users/DeleteUser", new() { ["key"] = id.ToString() }));
        Assert.Null(Session.Sql("select id from users where id=@p0", id));

        // User 0 and role 0 (the seed's admin and its role) are refused.
        Assert.Equal(HttpStatusCode.NotFound, (await Form(admin, "/Users/DeleteUser", new() { ["key"] = "0" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Form(admin, "/Users/DeleteRole", new() { ["key"] = "0" })).StatusCode);
        // count(*) comes back as a 64-bit value, hence the long literals.
        Assert.Equal(1L, Session.Sql("select count(*) from users where id=0"));
        Assert.Equal(1L, Session.Sql("select count(*) from roles where id=0"));
    }

    [Fact]
    public async Task Role_permission_change_is_seen_by_the_permission_check()
    {
        var admin = await Admin();
        // The user is removed before the role it is assigned to.
        Session.Sql("delete from users where username='perm_user'; delete from roles where name='دور الاختبار'");
        await Ok(Grid(admin, "/Users/InsertRole", new { name = "دور الاختبار" }));
        var role = Id("select id from roles where name='دور الاختبار'");
        await Ok(Grid(admin, "/Users/UpdateRole", new { id = role, name = "دور الاختبار" }, role));
        var user_id = await AddUser(admin, "perm_user", "perm1", role);

        // No privilege on page 22 (users): the access-denied answer.
        var user = await Session.SignIn(app, "perm_user", "perm1");
        // Sent without Ok so the redirect can be inspected rather than failing the test.
        var denied = await user.SendAsync(Session.Ajax(HttpMethod.Get, "/Users/Load"));
        Assert.EndsWith("/Account/AccessDenied", denied.Headers.Location!.ToString());
        // The access-denied route answers with success status, carrying the 403 as a Code field in
        // its JSON body.
        Assert.Contains("\"Code\":403", await Ok(Get(user, "/Account/AccessDenied")));

        // Grant "add" on page 22 through the permissions grid.
        var page = Session.Rows(await Ok(Get(admin, $"/Users/LoadPermissions?role_id={role}"))).Single(r => r.GetProperty("page_id").GetInt32() == 22);
        Assert.Equal(0, page.GetProperty("p2").GetInt32());
        // Both key and id are the page id 22. p1 and p2 are set while p3 and p4 stay 0, which the
        // reload below confirms.
        await Ok(Grid(admin, "/Users/UpdatePermission", new { id = 22, role_id = role, p1 = 1, p2 = 1, p3 = 0, p4 = 0 }, 22));
        page = Session.Rows(await Ok(Get(admin, $"/Users/LoadPermissions?role_id={role}"))).Single(r => r.GetProperty("page_id").GetInt32() == 22);
        Assert.Equal(1, page.GetProperty("p2").GetInt32());
        Assert.Equal(0, page.GetProperty("p3").GetInt32());

        // A new sign-in opens a fresh session, which is then checked against the updated role
        // privileges.
        user = await Session.SignIn(app, "perm_user", "perm1");
        Assert.Contains("usersGrid", await Ok(Get(user, "/Users/Load")));

        await Ok(Form(admin, "/Users/DeleteUser", new() { ["key"] = user_id.ToString() }));
        await Ok(Form(admin, "/Users/DeleteRole", new() { ["key"] = role.ToString() }));
        Assert.Null(Session.Sql("select id from roles where id=@p0", role));
        // Privilege rows for the role are removed directly once the role itself is deleted.
        Session.Sql("delete from role_privilege where role_id=@p0", role);
    }

    [Fact]
    public async Task Branches_of_a_company()
    {
        var admin = await Admin();
        // The companies tab's branch sub-grid asks its action for the company under the name the action reads.
        Assert.Contains("\"loadParams\":{\"comp_id\":data.id}", await Ok(Get(admin, "/Users/Load")));

        // Users of the test branch go before the branch, and branches of the test company go
        // before the company. Children are cleared before parents.
        Session.Sql("delete from users where br_id in (select id from branches where name='فرع الاختبار'); delete from branches where name='فرع الاختبار'");
        Session.Sql("delete from branches where comp_id in (select id from companies where name='شركة الاختبار'); delete from companies where name='شركة الاختبار'");
        await Ok(Grid(admin, "/Users/InsertCompany", new { name = "شركة الاختبار" }));
        var comp = Id("select id from companies where name='شركة الاختبار'");
        Assert.Equal(1, Session.Sql("select is_active from companies where id=@p0", comp)); // the company pickers list active ones
        Assert.Contains(Session.Rows(await Ok(Get(admin, "/Items/LoadComps"))), r => r.GetProperty("id").GetInt32() == comp); // user 0's picker: all
        await Ok(Grid(admin, "/Users/InsertBranch", new { name = "فرع الاختبار", comp_id = comp, is_active = true }));
        var branch = Id("select id from branches where name='فرع الاختبار'");
        await Ok(Grid(admin, "/Users/UpdateBranch", new { id = branch, name = "فرع الاختبار", comp_id = comp, gsm = "0500", is_active = 1 }, branch));

        var list = Session.Rows(await Ok(Get(admin, $"/Users/GetBranches?comp_id={comp}")));
        Assert.Equal("0500", Assert.Single(list).GetProperty("gsm").GetString());
        // The branch is listed only under its own company, not under company 1.
        Assert.DoesNotContain(Session.Rows(await Ok(Get(admin, "/Users/GetBranches?comp_id=1"))), r => r.GetProperty("id").GetInt32() == branch);

        await Ok(Grid(admin, "/Users/UpdateCompany", new { id = comp, name = "شركة الاختبار", tax_no = "399999999900003" }, comp));
        Assert.Equal("399999999900003", Session.Sql("select tax_no from companies where id=@p0", comp));
        // The branch is removed directly so that the company row can then be deleted through its
        // route.
        Session.Sql("delete from branches where id=@p0", branch);
        await Ok(Form(admin, "/Users/DeleteCompany", new() { ["key"] = comp.ToString() }));
        Assert.Null(Session.Sql("select id from companies where id=@p0", comp));
    }

    [Fact]
    public async Task Settings_show_and_save()
    {
        var admin = await Admin();
        var page = await Html(Get(admin, "/Users/Loadsettings"));
        Assert.Contains("taxGrid", page);
        Assert.Contains("تفعيل الإشتراك", page); // not licensed
        Assert.Empty(Session.Rows(await Ok(Get(admin, "/Users/LoadPrinters")))); // no printers on this machine
        Assert.Contains(Session.Rows(await Ok(Get(admin, "/Users/LoadCustomers_Cash_only"))), r => r.GetProperty("id").GetInt32() == 1);
        Assert.Contains(Session.Rows(await Ok(Get(admin, "/Users/LoadCustomers_Bank_only"))), r => r.GetProperty("id").GetInt32() == 2);

        // The current note is saved so the finally block can restore it exactly.
        var old = (string)Session.Sql("select value_ from sys_conf where id=12")!;
        try
        {
            // Settings are posted as a raw JSON object keyed by setting id, not as a form.
            var r = await admin.PostAsync("/Users/SaveSettings", new StringContent("{\"12\":\"ملاحظة الاختبار\",\"25\":\"1\"}", System.Text.Encoding.UTF8, "application/json"));
            Assert.True(r.IsSuccessStatusCode);
            Assert.Equal("ملاحظة الاختبار", Session.Sql("select value_ from sys_conf where id=12"));
            Assert.Contains("ملاحظة الاختبار", await Html(Get(admin, "/Users/Loadsettings")));
        }
        finally { Session.Sql("update sys_conf set value_=@p0 where id=12; update sys_conf set value_='0' where id=25", old); }

        Session.Sql("delete from tax where name='ضريبة الاختبار'");
        await Ok(Grid(admin, "/Users/InsertTax", new { name = "ضريبة الاختبار", tax_type_id = 1, per = 5, is_active = true, is_default = false }));
        var tax = Id("select id from tax where name='ضريبة الاختبار'");
        // A rate of 7.5 checks that the fractional part survives the update and the read back
        // through GetTax.
        await Ok(Grid(admin, "/Users/UpdateTax", new { id = tax, name = "ضريبة الاختبار", tax_type_id = 1, per = 7.5, is_active = 1, is_default = 0 }, tax));
        var row = Session.Rows(await Ok(Get(admin, "/Users/GetTax"))).Single(t => t.GetProperty("id").GetInt32() == tax);
        Assert.Equal(7.5m, row.GetProperty("per").GetDecimal());
        Session.Sql("delete from tax where id=@p0", tax);
    }

    [Fact]
    public async Task Activation_request_is_refused()
    {
        var c = await Session.SignIn(app);
        var state = JsonDocument.Parse(await Ok(Get(c, "/Users/HideActivation"))).RootElement;
        Assert.True(state.GetProperty("showRequestButton").GetBoolean());
        Assert.True(state.GetProperty("showRenewButton").GetBoolean());

        var request = JsonDocument.Parse(await Ok(Form(c, "/Users/ActivationCallback",
            new() { ["parameter"] = "1", ["cus_name_add"] = "سالم", ["cus_gsm_add"] = "0500000000" }))).RootElement;
        // parameter 1 is the request form. It carries the customer's name and phone and is
        // answered with a red refusal message.
        Assert.Equal("*لم يتم تسجيل الطلب*", request.GetProperty("message").GetString());
        Assert.Equal("red", request.GetProperty("color").GetString());

        // parameter 2 is the renewal request, which sends no customer details.
        var renew = JsonDocument.Parse(await Ok(Form(c, "/Users/ActivationCallback", new() { ["parameter"] = "2" }))).RootElement;
        Assert.Equal("*تواصل مع فريق البرنامج لتجديد الإشتراك*", renew.GetProperty("message").GetString());
        var after = JsonDocument.Parse(await Ok(Get(c, "/Users/HideActivation"))).RootElement;
        Assert.True(after.GetProperty("success").GetBoolean()); // still not licensed
        // The activation page still offers the request button after both attempts.
        Assert.Contains("btnRequest", await Ok(Get(c, "/Users/Loadact")));
    }
}
