/*
 * Runs against the program that AppFixture starts, on the database named by its port. One shared
 * task drives the first run by fetching the login page and polling until app_ver holds a row, and
 * every test awaits it first, so the schema and seed exist before any query. The tests then sign
 * in over HTTP, run the database functions through Session.Sql, and build their own request
 * context so that services reading the port and session through SessionHelper reach that same
 * database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Http;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;

namespace PrileRex.Tests;

// The first run on an empty database, through the program's own path (GET Account/Login → update_db → upgrade_db),
// then sign-in, permissions, the small SQL functions and the LINQ shapes the controllers use.
[Collection("app")]
public class DatabaseTests(AppFixture app)
{
    /// <summary>
    /// Static so that every test instance, which xUnit makes anew for each test, shares one build:
    /// the first caller starts the task and the later ones await the same task.
    /// </summary>
    static Task? fresh;

    // The fixture starts on an empty database; the program builds it on a GET of the login page.
    Task Fresh() => fresh ??= Task.Run(async () =>
    {
        // The response is not checked, because the GET only sets off the build and the loop below
        // decides when the build is done.
        await app.Client().GetAsync("/Account/Login");
        // to_regclass yields null instead of an error while app_ver does not exist yet, so the
        // query can run before the schema does; the loop gives up after 120 tries of 500 ms, about
        // a minute, and the assertions then show what is missing.
        for (int i = 0; i < 120 && Session.Sql("select to_regclass('app_ver') is not null and exists(select 1 from app_ver)") is not true; i++)
            await Task.Delay(500);
    });

    /// <summary>
    /// Posts the login form and hands back the same client, whose handler keeps the cookies, so
    /// later requests carry the signed-in session. The response is not read, so a failed sign-in
    /// shows up only in the caller's next assertions.
    /// </summary>
    static async Task<HttpClient> SignIn(HttpClient client, string user, string pw)
    {
        await client.PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["UserName"] = user, ["Password"] = pw }));
        return client;
    }

    [Fact]
    public async Task First_run_creates_and_seeds_the_schema_and_admin_signs_in()
    {
        await Fresh();
        // The first run is expected to leave one row in app_ver, named 1.0001.
        Assert.Equal("1.0001", Session.Sql("select name from app_ver"));
        // upgrade_db logs each failed statement to logs: none of the schema's or the seed's failed
        Assert.Equal(0L, Session.Sql("select count(*) from logs where name ~* '(create |insert into|setval)'"));

        var client = await SignIn(app.Client(), "admin", "admin");
        // the legacy md5 is upgraded to a PasswordHasher hash, and the session carries the user (a page that needs it answers)
        Assert.StartsWith("AQAAAA", (string)Session.Sql("select pw from users where username='admin'")!);
        var grid = await client.GetAsync("/Users/LoadPermissions?role_id=1");
        Assert.Equal(System.Net.HttpStatusCode.OK, grid.StatusCode);
        // A new client has no session cookie, so the same page must not answer OK; this shows that
        // the OK above came from the signed-in session.
        Assert.NotEqual(System.Net.HttpStatusCode.OK, (await app.Client().GetAsync("/Users/LoadPermissions?role_id=1")).StatusCode);
    }

    [Fact]
    public async Task Permissions_grant_the_admin_role_and_refuse_a_role_without_the_page()
    {
        await Fresh();
        // The conflict and not-exists guards keep these statements from adding rows twice if they
        // run again on the same database.
        Session.Sql("insert into roles(id, name) values (2, 'clerk') on conflict do nothing");
        // Role 2 gets only the privileges of page 1, so any page outside it, such as the
        // permissions grid, is expected to be refused.
        Session.Sql("insert into role_privilege(role_id, page_priv_id) select 2, id from page_privilege where page_id = 1 and not exists (select 1 from role_privilege where role_id = 2)");
        // The password is stored as md5, the legacy form that the admin test shows being upgraded
        // on sign-in.
        Session.Sql("insert into users(id, username, pw, is_active, br_id, role_id) values (2, 'clerk', md5('clerk1'), 1, 1, 2) on conflict do nothing");

        var clerk = await SignIn(app.Client(), "clerk", "clerk1");
        var res = await clerk.GetAsync("/Users/LoadPermissions?role_id=1");
        // A refused page answers with a redirect, not 403, and the client does not follow
        // redirects, so the Location header can be checked.
        Assert.Equal(System.Net.HttpStatusCode.Redirect, res.StatusCode);
        Assert.EndsWith("/Account/AccessDenied", res.Headers.Location!.ToString());
    }

    [Fact]
    public async Task Small_functions_follow_their_rules()
    {
        await Fresh();
        Assert.Equal(1, Session.Sql("select get_page_priv(22, 4, 0)"));      // granted
        Assert.Equal(0, Session.Sql("select get_page_priv(22, 4, 99)"));     // page has it, role lacks it
        Assert.Equal(-1, Session.Sql("select get_page_priv(999, 1, 0)"));    // page lacks the privilege
        Assert.Equal(true, Session.Sql("select check_user(7, 0)"));          // admin sees everyone's rows
        Assert.Equal(false, Session.Sql("select check_user(7, 99)"));        // others only their own
        // trim_zero drops trailing zeros: 1.500 comes back as the text 1.5.
        Assert.Equal("1.5", Session.Sql("select trim_zero(1.500)"));
        // Type 0 takes 10 percent of 200, giving 20; type 1 returns its value of 7 unchanged.
        Assert.Equal(20m, Session.Sql("select get_disc_value(0, 10, 200)")); // percentage
        Assert.Equal(7m, Session.Sql("select get_disc_value(1, 7, 200)"));   // fixed
        // Tax 1 on an amount of 100 gives 15.
        Assert.Equal(15m, Session.Sql("select get_tax_value(1, 100)"));
        // The result is the parent 121 followed by the four digits 0002.
        Assert.Equal(1210002L, Session.Sql("select get_acc_no(121, 1)"));    // next number under the cash parent
        Assert.Equal("قيد يومية", Session.Sql("select get_doc_type(-2, 1)"));
        Assert.Equal("فاتورة مبيعات", Session.Sql("select get_doc_type(5, 1)"));
    }

    // A request-like context for code that reads the port and the session through SessionHelper.
    static void AsRequest(string? user_id)
    {
        // Only two things matter here: the host's port, which picks the database, and the session,
        // which holds user_id.
        var ctx = new Microsoft.AspNetCore.Http.DefaultHttpContext();
        ctx.Request.Host = new Microsoft.AspNetCore.Http.HostString("127.0.0.1", AppFixture.Port);
        // A new in-memory session, established at once, with a 5-minute idle timeout and a
        // 1-minute I/O timeout; nothing outside this context shares it.
        var session = new Microsoft.AspNetCore.Session.DistributedSession(new Microsoft.Extensions.Caching.Distributed.MemoryDistributedCache(
            Microsoft.Extensions.Options.Options.Create(new Microsoft.Extensions.Caching.Memory.MemoryDistributedCacheOptions())),
            Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true,
            Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance, true);
        // With null, no user_id is set, so the code sees no signed-in user.
        if (user_id != null) session.SetString("user_id", user_id);
        ctx.Features.Set<Microsoft.AspNetCore.Http.Features.ISessionFeature>(new Microsoft.AspNetCore.Session.SessionFeature { Session = session });
        // The accessor is static, so this context serves every later call in the process until the
        // next AsRequest replaces it.
        SessionHelper._httpContextAccessor!.HttpContext = ctx;
    }

    [Fact]
    public async Task PermissionService_reads_PrivilegeResults()
    {
        await Fresh();
        // User 0 gets all four rights on page 22 and user 99 gets none, matching get_page_priv
        // above.
        AsRequest("0");
        using var db = new dbcontext();
        var admin = new PermissionService(db).VerifyPermission(22);
        Assert.True(admin.CanView && admin.CanAdd && admin.CanEdit && admin.CanDelete);
        AsRequest("99");
        Assert.False(new PermissionService(db).VerifyPermission(22).CanView);
    }

    [Fact]
    public async Task Model_builds_and_the_controllers_LINQ_shapes_run()
    {
        await Fresh();
        AsRequest("1");
        using var db = new dbcontext();
        // Reading the model builds it, so a mapping error fails here, before any query runs.
        Assert.NotEmpty(db.Model.GetEntityTypes());
        int uid = 1, comp = 1;
        // AccountController / UsersController / ZatcaSettingsController
        Assert.Equal(1, (await db.users.Include(b => b.br).Where(c => c.username == "admin").FirstAsync()).br.comp_id);
        // Most of the queries below assert nothing: they pass if EF Core can translate them to SQL
        // and PostgreSQL runs them.
        await db.users.Include(b => b.br).Where(c => c.br.comp_id == comp).ToListAsync();
        await db.z_units.Include(c => c.br).Select(x => new { x.br.z_address, x.br.comp.tax_no, x.br.comp.org_name }).ToListAsync();
        // BillsController list, edit and save
        await db.bills.Where(c => PgFuncs.check_user(c.r_user_id ?? uid, uid) && c.comp_id == comp).Select(b => new
        {
            cus = b.customer1.name, cc = b.cc_customer.name, bt = b.bill_typeNavigation.name, br = b.br.name, to = b.to_br.name,
            adj = PgFuncs.get_adj_name(b.tr_type ?? 0, b.adj_id ?? 0, b.order_id ?? 0), curr = b.curr.name, tr = b.tr_typeNavigation.name,
            z = b.z_statusNavigation != null ? b.z_statusNavigation.name ?? "" : "", vat = b.customer1 != null ? b.customer1.vat_no ?? "" : "",
        }).ToListAsync();
        // The PgFuncs calls inside Where have to translate to SQL, or the query throws.
        await db.bills.Include(b => b.tr_typeNavigation).Include(b => b.customer1).Include(b => b.br).Include(b => b.curr)
            .Include(b => b.bill_typeNavigation).Include(b => b.cc_customer).Include(b => b.z_statusNavigation).Include(b => b.bill_transactions)
            .Where(b => b.id == 1 && PgFuncs.check_user(b.r_user_id ?? uid, uid) && b.comp_id == comp).ToListAsync();
        await db.items_temps.Where(b => b.session_id == "s").Include(b => b.item).Include(b => b.unit).Select(b => new { b.item.barcode, b.unit.name }).ToListAsync();
        await db.unit_items.Select(u => new { id = u.unit_id, name = u.unit.name, item = u.item.name }).ToListAsync();
        // A left join: DefaultIfEmpty keeps items that have no qty_items row.
        await (from item in db.items join q in db.qty_items on item.id equals q.item_id into qs from q_ in qs.DefaultIfEmpty()
               where item.comp_id == comp select new { item.id, q_.item_qty }).ToListAsync();
        // Bills2Controller and Bills3Controller
        await db.bills2s.Include(b => b.customerNavigation).Include(b => b.f_inv).Include(b => b.t_inv).Include(b => b.bill_transactions2s)
            .Select(b => new { c = b.customerNavigation.name, cash = b.customer != null ? b.customer.name : null, f = b.f_inv.id, t = b.t_inv.id }).ToListAsync();
        await db.bills3s.Include(b => b.tr_typeNavigation).Include(b => b.curr).Include(b => b.br).Include(b => b.br_id1Navigation)
            .Include(b => b.br_id2Navigation).Include(b => b.br_id3Navigation).Include(b => b.customer3).Include(b => b.customer)
            .Include(b => b.unit).Include(b => b.bill_transactions3s).Where(b => PgFuncs.check_user(b.r_user_id ?? uid, uid)).ToListAsync();
        // views and keyless shapes
        Assert.NotEmpty(await db.cus_tr_curr_views.Where(a => a.b_id == -19).ToListAsync());
        await db.transactions_vs.Where(t => t._in == 1).ToListAsync();
        await db.bill_transactions3_vs.Select(t => t.c_val).ToListAsync();
        // Contains on a local array checks the first three digits of the parent account; the count
        // is a lower bound because other tests add accounts to this database.
        Assert.True(await db.customers.Where(b => new[] { "121", "122" }.Contains(b.acc_p_id.ToString().Substring(0, 3))).CountAsync() >= 2); // the seed's cash and bank, and any other test's
        // FromSqlRaw maps columns by name, so each alias must match a property of
        // PageRoleViewModel; the four rights come from get_page_priv for privileges 1 to 4 of role
        // 1.
        Assert.NotEmpty(await db.Set<PageRoleViewModel>().FromSqlRaw("select b.id as id, a.id p_g_id,b.id page_id,a.id||'-'||a.name page_group ,b.name page_name,get_page_priv(b.id,1, 1) p1,get_page_priv(b.id,2, 1) p2,get_page_priv(b.id,3, 1) p3,get_page_priv(b.id,4, 1) p4,1 role_id from page_group a,pages b where a.id=b.p_g_id").ToListAsync());
    }
}
