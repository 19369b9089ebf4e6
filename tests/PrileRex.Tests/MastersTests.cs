/*
 * Drives the program's master-data and voucher screens over HTTP with one signed-in client, and
 * checks each effect both in what the routes answer and directly in the database through
 * Session.Sql. Each test takes the shared client from Ready, calls the routes in the order a
 * screen would, then reads the rows back. Tests remove what they added, or tag it with a name or
 * id that a later run clears first. Request bodies are built by Form, as form fields whose
 * "values" entry is a JSON string, or by Json, as a JSON body. One test runs the accounts tree
 * script in node through Node to get the exact payload the browser would post.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.Json;

namespace PrileRex.Tests;

// Master data and vouchers, signed in, through the program's routes: accounts tree and cost centres, items,
// item prices, opening balances, receipts/payments/journal entries.
[Collection("app")]
public class MastersTests(AppFixture app)
{
    /// <summary>
    /// Static so that all tests of the class share it: xUnit builds a new instance for each test,
    /// and this field is what lets the sign-in happen once.
    /// </summary>
    static Task<HttpClient>? ready;
    /// <summary>
    /// The first caller starts Session.SignIn and stores its task. Every later caller awaits that
    /// same task, so it gets the same client, or the same failure if the sign-in threw.
    /// </summary>
    Task<HttpClient> Ready() => ready ??= Session.SignIn(app);

    /// <summary>
    /// Turns name/value pairs into an application/x-www-form-urlencoded body. The pairs keep their
    /// order, and a repeated name is sent twice.
    /// </summary>
    static FormUrlEncodedContent Form(params (string k, string v)[] f) => new(f.Select(x => new KeyValuePair<string, string>(x.k, x.v)));
    /// <summary>
    /// Serializes any object, anonymous ones included, to a UTF-8 JSON body with its content type
    /// set.
    /// </summary>
    static StringContent Json(object o) => new(JsonSerializer.Serialize(o), Encoding.UTF8, "application/json");
    /// <summary>
    /// Reads a grid route: sends the request through Session.Ajax and requires 200. It unwraps a
    /// "data" property when the answer is an object that has one, so {"data":[a,b]} gives [a,b],
    /// while a bare array or an object without "data" comes back whole.
    /// </summary>
    static async Task<JsonElement> Data(HttpClient c, string url)
    {
        var r = await c.SendAsync(Session.Ajax(HttpMethod.Get, url));
        Assert.Equal(HttpStatusCode.OK, r.StatusCode);
        var j = JsonDocument.Parse(await r.Content.ReadAsStringAsync()).RootElement;
        return j.ValueKind == JsonValueKind.Object && j.TryGetProperty("data", out var d) ? d : j;
    }
    /// <summary>
    /// Sends the same request as Data but returns the body as text, so tests can look for a marker
    /// in the rendered markup or script.
    /// </summary>
    static async Task<string> Page(HttpClient c, string url)
    {
        var r = await c.SendAsync(Session.Ajax(HttpMethod.Get, url));
        Assert.Equal(HttpStatusCode.OK, r.StatusCode);
        return await r.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task Accounts_tree_adds_edits_and_deletes_accounts_and_cost_centres()
    {
        var c = await Ready();
        // Each screen is checked only by a marker string in its answer: here the shared company
        // screen and the call that builds the tree.
        Assert.Contains("masters_company_screen", await Page(c, "/AccountsTree/load?t=1"));
        Assert.Contains("accounts_tree(", await Page(c, "/AccountsTree/LoadTree?comp_id=1&table_id=1"));

        // an account under the cash boxes (121) takes the next number from get_acc_no; a group under 12 takes 12n
        var next = JsonSerializer.Deserialize<string>(await (await c.GetAsync("/AccountsTree/GetAcc_no?comp_id=1&table_id=1&acc_p_id=121&acc_type=1")).Content.ReadAsStringAsync());
        // The new account goes out as the JSON string in the form's "values" field. In this test,
        // acc_type 1 is an account and acc_type 0 is a group.
        var ins = await c.PostAsync("/AccountsTree/InsertItem", Form(("values", "{\"table_id\":1,\"comp_id\":1,\"acc_type\":1,\"parent_id\":121,\"acc_name\":\"صندوق الاختبار\",\"phone\":\"\",\"address\":\"\",\"email\":\"\",\"vat_no\":\"\",\"cr_no\":\"\"}")));
        Assert.Equal(HttpStatusCode.OK, ins.StatusCode);
        // The account's id is read back by its name, so that name must not already be in customers
        // when the test starts.
        var acc = Convert.ToInt32(Session.Sql("select id from customers where name='صندوق الاختبار'"));
        // The stored acc_no must equal the number GetAcc_no offered before the insert; that route
        // answers with a JSON string.
        Assert.Equal(next, Session.Sql("select acc_no::text from customers where id=@p0", acc));
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsync("/AccountsTree/InsertItem", Form(("values", "{\"table_id\":1,\"comp_id\":1,\"acc_type\":0,\"parent_id\":12,\"acc_name\":\"مجموعة الاختبار\"}")))).StatusCode);
        var grp = Convert.ToInt64(Session.Sql("select id from account_tree where name='مجموعة الاختبار'"));
        // Only the prefix is checked: a group under 12 gets an id that begins with its parent's
        // id.
        Assert.StartsWith("12", grp.ToString());

        var rows = await Data(c, "/AccountsTree/GetAccounts?comp_id=1&table_id=1");
        // The new account must be listed under the tree key "121_0_1" as the route returns it.
        Assert.Contains(rows.EnumerateArray(), r => r.GetProperty("acc_name").GetString() == "صندوق الاختبار" && r.GetProperty("parent_id_tree").GetString() == "121_0_1");

        // edit the account and the group
        await c.PostAsync("/AccountsTree/UpdateItem", Form(("key", "0"), ("values", $"{{\"table_id\":1,\"comp_id\":1,\"acc_type\":1,\"admin\":0,\"id\":{acc},\"parent_id\":121,\"acc_name\":\"صندوق معدل\",\"acc_no_ref\":\"{next}\",\"phone\":\"1\",\"address\":\"\",\"email\":\"\",\"vat_no\":\"\",\"cr_no\":\"\"}}")));
        // Both edits send key 0, so the id inside values is what names the row to change.
        await c.PostAsync("/AccountsTree/UpdateItem", Form(("key", "0"), ("values", $"{{\"table_id\":1,\"comp_id\":1,\"acc_type\":0,\"admin\":0,\"id\":{grp},\"parent_id\":12,\"acc_name\":\"مجموعة معدلة\"}}")));
        Assert.Equal("صندوق معدل", Session.Sql("select name from customers where id=@p0", acc));
        Assert.Equal("مجموعة معدلة", Session.Sql("select name from account_tree where id=@p0", grp));

        // system rows stay: a negative (system) account and an admin group are neither renamed nor deleted
        await c.PostAsync("/AccountsTree/UpdateItem", Form(("key", "0"), ("values", "{\"table_id\":1,\"comp_id\":1,\"acc_type\":0,\"admin\":1,\"id\":121,\"parent_id\":12,\"acc_name\":\"x\"}")));
        // The admin group 121 keeps its name, though the update above asked for "x". The route's
        // status is not checked, only the stored name.
        Assert.Equal("الصناديق", Session.Sql("select name from account_tree where id=121"));
        // Neither delete's status is checked; the two counts below show that both system rows are
        // still there.
        await c.SendAsync(new HttpRequestMessage(HttpMethod.Post, "/AccountsTree/DeleteItem") { Content = Json(new { table_id = 1, comp_id = 1, acc_type = 1, id = -14 }) });
        await c.SendAsync(new HttpRequestMessage(HttpMethod.Post, "/AccountsTree/DeleteItem") { Content = Json(new { table_id = 1, comp_id = 1, acc_type = 0, id = 121 }) });
        Assert.Equal(1L, Session.Sql("select count(*) from customers where id=-14"));
        Assert.Equal(1L, Session.Sql("select count(*) from account_tree where id=121"));

        // an account in use is refused, as is a group with an account in it
        Session.Sql("insert into transactions(comp_id, bill_id, cus_id, t_cus_id, \"in\", out, remarks) values (1, -1, @p0, -14, 1, 5, 'in use')", acc);
        // The delete runs while the transaction inserted above names the account; "in" is quoted
        // there because it is an SQL keyword.
        var used = await c.SendAsync(new HttpRequestMessage(HttpMethod.Post, "/AccountsTree/DeleteItem") { Content = Json(new { table_id = 1, comp_id = 1, acc_type = 1, id = acc }) });
        Assert.Equal(HttpStatusCode.BadRequest, used.StatusCode);
        Assert.Contains("مرتبط بعمليات", await used.Content.ReadAsStringAsync());
        // The transaction is removed at once so that the final delete of this account can pass.
        Session.Sql("delete from transactions where remarks='in use'");
        // An account placed straight into the group makes it non-empty. It is deleted again before
        // the group's own delete further down.
        Session.Sql("insert into customers(id, comp_id, name, acc_p_id) values (999001, 1, 'حساب الفرع', @p0)", grp);
        Assert.Equal(HttpStatusCode.BadRequest, (await c.SendAsync(new HttpRequestMessage(HttpMethod.Post, "/AccountsTree/DeleteItem") { Content = Json(new { table_id = 1, comp_id = 1, acc_type = 0, id = grp }) })).StatusCode);
        Session.Sql("delete from customers where id=999001");

        // user rows are deleted
        Assert.Equal(HttpStatusCode.OK, (await c.SendAsync(new HttpRequestMessage(HttpMethod.Post, "/AccountsTree/DeleteItem") { Content = Json(new { table_id = 1, comp_id = 1, acc_type = 1, id = acc }) })).StatusCode);
        // The group goes last, after its only account is gone.
        Assert.Equal(HttpStatusCode.OK, (await c.SendAsync(new HttpRequestMessage(HttpMethod.Post, "/AccountsTree/DeleteItem") { Content = Json(new { table_id = 1, comp_id = 1, acc_type = 0, id = grp }) })).StatusCode);
        Assert.Equal(0L, Session.Sql("select count(*) from customers where id=@p0", acc));
        Assert.Equal(0L, Session.Sql("select count(*) from account_tree where id=@p0", grp));

        // cost centres: a root group, then a centre under it numbered by get_acc_no_cc (after a centre kept with its own id, so their ids are not their id_no)
        Session.Sql("insert into cc_customers(id, comp_id, name) values (999002, 1, 'قسم برقمه')");
        Assert.Contains("masters_company_screen", await Page(c, "/AccountsTree/load?t=2"));
        // parent_id 0 puts the group at the root of the cost-centre tree, which is table_id 2.
        await c.PostAsync("/AccountsTree/InsertItem", Form(("values", "{\"table_id\":2,\"comp_id\":1,\"acc_type\":0,\"parent_id\":0,\"acc_name\":\"مراكز الاختبار\"}")));
        var ccg = Convert.ToInt64(Session.Sql("select id from cc_account_tree where name='مراكز الاختبار'"));
        await c.PostAsync("/AccountsTree/InsertItem", Form(("values", $"{{\"table_id\":2,\"comp_id\":1,\"acc_type\":1,\"parent_id\":{ccg},\"acc_name\":\"مركز 1\"}}")));
        await c.PostAsync("/AccountsTree/InsertItem", Form(("values", $"{{\"table_id\":2,\"comp_id\":1,\"acc_type\":1,\"parent_id\":{ccg},\"acc_name\":\"مركز 2\"}}")));
        // Centres are numbered as the parent id followed by a four-digit counter: with a group id
        // of 5, the two centres get 50001 and 50002.
        Assert.Equal($"{ccg}0001,{ccg}0002", Session.Sql("select string_agg(acc_no::text, ',' order by acc_no) from cc_customers where acc_p_id=@p0", ccg));
        var cc = await Data(c, "/AccountsTree/GetAccounts?comp_id=1&table_id=2");
        // Three rows are expected: the group and its two centres, matched by name.
        Assert.Equal(3, cc.EnumerateArray().Count(r => r.GetProperty("acc_name").GetString()!.StartsWith("مركز") || r.GetProperty("acc_name").GetString() == "مراكز الاختبار"));

        // the root group renamed as the tree sends it: masters.js's onRowUpdating, run in node on the row as loaded (parent null)
        var root = cc.EnumerateArray().Single(r => r.GetProperty("acc_name").GetString() == "مراكز الاختبار").GetRawText();
        // The script is fetched as the app serves it, so the test follows whatever the screen
        // really sends.
        var masters = await c.GetStringAsync("/js/masters.js");
        // accounts_tree is called so that its dxTreeList options land in o. Then onRowUpdating
        // rewrites e.newData from the loaded row, and what node prints is posted unchanged as
        // values.
        var sent = Node(masters, $"accounts_tree('#t', 1, 2, {{}}); var e = {{ oldData: {root}, newData: {{ acc_name: 'مراكز معدلة' }} }}; o.onRowUpdating(e); console.log(JSON.stringify(e.newData));");
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsync("/AccountsTree/UpdateItem", Form(("key", "0"), ("values", sent)))).StatusCode);
        // The rename reaches cc_account_tree even though the loaded row's parent was null.
        Assert.Equal("مراكز معدلة", Session.Sql("select name from cc_account_tree where id=@p0", ccg));

        // a centre renamed as the tree sends it: by its id
        var centre = cc.EnumerateArray().Single(r => r.GetProperty("acc_name").GetString() == "مركز 1").GetRawText();
        // Same route as for the group: the centre's loaded row is passed through onRowUpdating and
        // the printed payload is posted.
        sent = Node(masters, $"accounts_tree('#t', 1, 2, {{}}); var e = {{ oldData: {centre}, newData: {{ acc_name: 'مركز معدل' }} }}; o.onRowUpdating(e); console.log(JSON.stringify(e.newData));");
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsync("/AccountsTree/UpdateItem", Form(("key", "0"), ("values", sent)))).StatusCode);
        // Only the first centre's name changes; ordering by acc_no keeps the joined string stable.
        Assert.Equal("مركز معدل,مركز 2", Session.Sql("select string_agg(name, ',' order by acc_no) from cc_customers where acc_p_id=@p0", ccg));
        Session.Sql("delete from cc_customers where id=999002");
    }

    // Runs a screen's script in node, with jQuery and DevExpress stood in for by stubs that keep a widget's options in o.
    static string Node(string script, string run)
    {
        // node reads its program from standard input ("-"). Standard error is not redirected, so
        // it shows on the test host's console.
        var p = Process.Start(new ProcessStartInfo("node", "-") { RedirectStandardInput = true, RedirectStandardOutput = true })!;
        // The stubs stand in for the browser. $ returns an object whose dxTreeList keeps only the
        // first options it is given in o. $.extend merges objects with Object.assign, and
        // DevExpress offers stores that do nothing, so the script loads without a page.
        p.StandardInput.Write("var o, onToolbarPreparing_all, $ = function () { return { dxTreeList: function (x) { o = o || x; return this; } }; }, document = { addEventListener: function () {} };\n$.extend = Object.assign;\n" +
            "var DevExpress = { data: { CustomStore: function () {}, AspNet: { createStore: function () {} } } };\n" + script + "\n" + run);
        // Closing standard input ends the program text; node runs it only after that.
        p.StandardInput.Close();
        // All output is read before WaitForExit, so a large output cannot fill the pipe and stall
        // both processes. On success the text ends with console.log's newline; if the script
        // throws, nothing is printed and an empty string comes back.
        var r = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return r;
    }

    [Fact]
    public async Task Items_with_groups_units_and_branches()
    {
        var c = await Ready();
        // Each items screen is checked only by a marker in its markup.
        Assert.Contains("masters_company_screen", await Page(c, "/items/load"));
        Assert.Contains("gridContainer", await Page(c, "/Items/LoadGrid?comp_id=1"));
        Assert.Contains("branches_grid(", await Page(c, "/Items/LoadBranchesGrid?comp_id=1"));
        Assert.Contains("masters_company_screen", await Page(c, "/items/loadbranches"));
        // Tax categories must come back as an array after Data's unwrapping.
        Assert.Equal(JsonValueKind.Array, (await Data(c, "/Bills/LoadTaxCategory")).ValueKind);

        // an item group through the popup's action
        var g = await c.PostAsync("/Items/AddItemType", Json(new { name = "مجموعة أصناف الاختبار", comp_id = 1 }));
        // The group is created through the JSON route the popup calls, then found again by its
        // name.
        Assert.Equal(HttpStatusCode.OK, g.StatusCode);
        var type = Convert.ToInt32(Session.Sql("select id from item_type where name='مجموعة أصناف الاختبار'"));

        // an item with its nullable fields left out is accepted (they are not required)
        var ins = await c.PostAsync("/Items/InsertItem", Form(("values", $"{{\"name\":\"صنف الاختبار\",\"comp_id\":1,\"item_type_id\":{type},\"unit_id\":1,\"is_active\":1}}")));
        // Only name, company, group, unit and the active flag were sent.
        Assert.Equal(HttpStatusCode.OK, ins.StatusCode);
        var item = Convert.ToInt32(Session.Sql("select id from items where name='صنف الاختبار'"));
        var list = await Data(c, "/Items/GetItems?comp_id=1");
        Assert.Contains(list.EnumerateArray(), r => r.GetProperty("id").GetInt32() == item);

        // This PUT's key is the item id. Its values hold the changed fields plus the two nulls the
        // grid sends for an item without a second unit.
        var up = await c.SendAsync(new HttpRequestMessage(HttpMethod.Put, "/Items/UpdateItem") { Content = Form(("key", item.ToString()), ("values", "{\"name\":\"صنف معدل\",\"remarks\":\"ملاحظة\",\"unit_item_id\":null,\"u_val\":null}")) });
        Assert.Equal(HttpStatusCode.OK, up.StatusCode); // the grid sends the whole row: an item without a second unit has them null
        Assert.Equal("صنف معدل", Session.Sql("select name from items where id=@p0", item));

        // a second unit of the item, changed, then removed
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsync("/Items/InsertUnitItem", Form(("values", $"{{\"item_id\":{item},\"unit_id\":2,\"u_val\":12}}")))).StatusCode);
        // Unit 2 was added at 12 per item; its row id is then taken from the item's unit list.
        var units = await Data(c, $"/Items/GetUnitItems?item_id={item}");
        var ui = units.EnumerateArray().Single(r => r.GetProperty("unit_id").GetInt32() == 2).GetProperty("id").GetInt32();
        // The popup route answers with markup that calls unit_items_popup.
        Assert.Contains("unit_items_popup(", await (await c.PostAsync("/Items/LoadUnitItemPopup", Json(new { item_id = item, unit_id = 1, comp_id = 1 }))).Content.ReadAsStringAsync());
        // This PUT goes through Session.Ajax with the form body passed in.
        Assert.Equal(HttpStatusCode.OK, (await c.SendAsync(Session.Ajax(HttpMethod.Put, "/Items/UpdateUnitItem", Form(("key", ui.ToString()), ("values", "{\"u_val\":24}"))))).StatusCode);
        // u_val comes back as a decimal, so it is compared with 24m.
        Assert.Equal(24m, Session.Sql("select u_val from unit_item where id=@p0", ui));
        // The DELETE carries its key in a form body, as the grid sends it.
        Assert.Equal(HttpStatusCode.OK, (await c.SendAsync(new HttpRequestMessage(HttpMethod.Delete, "/Items/DeleteUnitItem") { Content = Form(("key", ui.ToString())) })).StatusCode);
        Assert.Equal(0L, Session.Sql("select count(*) from unit_item where id=@p0", ui));

        // The item itself is removed last, after its extra unit.
        Assert.Equal(HttpStatusCode.OK, (await c.SendAsync(new HttpRequestMessage(HttpMethod.Delete, "/Items/DeleteItem") { Content = Form(("key", item.ToString())) })).StatusCode);
        Assert.Equal(0L, Session.Sql("select count(*) from items where id=@p0", item));
    }

    [Fact]
    public async Task Item_prices_are_listed_and_changed()
    {
        var c = await Ready();
        Assert.Contains("masters_company_screen", await Page(c, "/ItemPrice/load"));
        Assert.Contains("item_price_grid(", await Page(c, "/ItemPrice/LoadGrid?comp_id=1"));
        // Clears an item left by an earlier run, so the name is unique again.
        Session.Sql("delete from items where name='صنف الأسعار'");
        var type = Convert.ToInt32(Session.Sql("insert into item_type(name,comp_id) values('مجموعة الأسعار',1) returning id"));
        var item = Convert.ToInt32(Session.Sql("insert into items(name,comp_id,unit_id,is_active,item_type_id) values('صنف الأسعار',1,1,1,@p0) returning id", type));
        // The base-unit row is added only if missing, so the item ends with exactly one unit 1
        // row, plus unit 2 at 10 below.
        Session.Sql("insert into unit_item(item_id,unit_id,u_val) select @p0,1,1 where not exists(select 1 from unit_item where item_id=@p0 and unit_id=1)", item);
        Session.Sql("insert into unit_item(item_id,unit_id,u_val) values(@p0,2,10)", item);

        // Two prices in currency 0: 7.5 for the base unit and 70 for unit 2.
        await c.PostAsync("/ItemPrice/InsertPrice", Form(("values", $"{{\"item_id\":{item},\"unit_id\":1,\"curr_id\":0,\"sls_u_price\":7.5,\"date_\":\"2025-01-01\"}}")));
        await c.PostAsync("/ItemPrice/InsertPrice", Form(("values", $"{{\"item_id\":{item},\"unit_id\":2,\"curr_id\":0,\"sls_u_price\":70,\"date_\":\"2025-01-01\"}}")));
        // Rows are filtered to this item, since the list covers the whole company.
        var rows = (await Data(c, "/ItemPrice/GetItems?comp_id=1")).EnumerateArray().Where(r => r.GetProperty("item_id").GetInt32() == item).ToList();
        Assert.Equal(2, rows.Count);
        Assert.Contains(rows, r => r.GetProperty("unit_id").GetInt32() == 2 && r.GetProperty("sls_u_price").GetDecimal() == 70m);

        // Key stays 0; the row changed is the one with the same item, unit and currency, now set
        // to 8 from a later date.
        await c.SendAsync(new HttpRequestMessage(HttpMethod.Put, "/ItemPrice/UpdatePrice") { Content = Form(("key", "0"), ("values", $"{{\"item_id\":{item},\"unit_id\":1,\"curr_id\":0,\"sls_u_price\":8,\"date_\":\"2025-02-01\"}}")) });
        Assert.Equal(8m, Session.Sql("select sls_u_price from item_price where item_id=@p0 and unit_id=1 and curr_id=0", item));
        // The update replaces the unit 1 price rather than adding a second row.
        Assert.Equal(1L, Session.Sql("select count(*) from item_price where item_id=@p0 and unit_id=1", item));
        // each price set leaves its history row, at the unit's price, listed under the row
        var history = (await Data(c, $"/ItemPrice/GetDetails?item_id={item}&curr_id=0")).EnumerateArray().Select(r => r.GetProperty("sls_u_price").GetDecimal()).OrderBy(x => x);
        // History holds three prices: 7.5 and 70 from the inserts and 8 from the update, sorted
        // before comparing.
        Assert.Equal(new[] { 7.5m, 8m, 70m }, history);
    }

    [Fact]
    public async Task Opening_balances_are_entered_edited_and_deleted()
    {
        var c = await Ready();
        // The screen is loaded as a user would open it; its body is not checked.
        await Page(c, "/opening/load?t=-1");
        // Opening balances left by an earlier run are cleared, so the counts below are exact.
        Session.Sql("delete from transactions where bill_id=-1 and remarks like 'افتتاحي%'");
        // a credit (the account as cus_id, the fund as t_cus_id) and a debit (the other way round)
        var a = await c.PostAsync("/Opening/InsertItem", Form(("values", "{\"cus_id\":1,\"date_\":\"2025-01-01T00:00:00\",\"cr_amount\":500,\"curr_id\":0,\"fund_id\":-14,\"remarks\":\"افتتاحي 1\"}")));
        // The first line, a cr_amount of 500 on account 1, has a date with a time; this one has a
        // bare date and uses db_amount.
        var b = await c.PostAsync("/Opening/InsertItem", Form(("values", "{\"cus_id\":2,\"date_\":\"2025-01-01\",\"db_amount\":200,\"curr_id\":0,\"fund_id\":-14,\"remarks\":\"افتتاحي 2\"}")));
        Assert.Equal(HttpStatusCode.OK, a.StatusCode);
        Assert.Equal(HttpStatusCode.OK, b.StatusCode);
        // concat_ws joins cus_id, t_cus_id, in and out. The credit keeps account 1 as cus_id with
        // in 1 and 500, and the fund -14 on the other side.
        Assert.Equal("1,-14,1,500", Session.Sql("select concat_ws(',',cus_id,t_cus_id,\"in\",out::int) from transactions where remarks='افتتاحي 1' and bill_id=-1"));
        // The debit swaps the sides: fund -14 as cus_id, account 2 as t_cus_id, and in -1 with
        // 200.
        Assert.Equal("-14,2,-1,200", Session.Sql("select concat_ws(',',cus_id,t_cus_id,\"in\",out::int) from transactions where remarks='افتتاحي 2' and bill_id=-1"));
        // the reports see each line balanced: the credit (دائن) of 200 credits the account and debits the fund
        Assert.Equal("-14:200,2:-200", Session.Sql("select string_agg(acc_id||':'||amt::int, ',' order by acc_id) from acc_moves_v where remarks='افتتاحي 2'"));
        // Only the rows this test made are kept, found by their remarks prefix.
        var rows = (await Data(c, "/Opening/GetItems")).EnumerateArray().Where(r => r.GetProperty("remarks").GetString()?.StartsWith("افتتاحي") == true).ToList();
        Assert.Equal(2, rows.Count);
        Assert.Contains(rows, r => r.GetProperty("cus_id").GetInt32() == 2 && r.GetProperty("db_amount").GetDecimal() == 200m);

        // 100 in a foreign currency counts at the currency's rate of its date (3.75): 375 in the reports
        var usd = Convert.ToInt32(Session.Sql("insert into currency(name,curr_type,code_name) values('دولار الافتتاحي',1,'USO') returning id"));
        // The currency's only rate, 3.75, starts on 2025-01-01, before the line's date of
        // 2025-02-01.
        Session.Sql("insert into currency_price(curr_id,f_date,price) values(@p0,'2025-01-01',3.75)", usd);
        await c.PostAsync("/Opening/InsertItem", Form(("values", $"{{\"cus_id\":2,\"date_\":\"2025-02-01\",\"db_amount\":100,\"curr_id\":{usd},\"fund_id\":-14,\"remarks\":\"بالدولار\"}}")));
        // The debit of 100 on account 2 shows as -100 in amt; times the rate of 3.75 that is -375.
        Assert.Equal(-375m, Session.Sql("select amt*rate from acc_moves_v where remarks='بالدولار' and acc_id=2"));
        // The foreign line is removed, so the opening list keeps only the two rows above.
        Session.Sql("delete from transactions where remarks='بالدولار'");

        // the credit becomes a debit of 300
        var id = Convert.ToInt32(Session.Sql("select id from transactions where remarks='افتتاحي 1' and bill_id=-1"));
        // The same row id is updated, with cr_amount set to 0 and db_amount to 300.
        var up = await c.SendAsync(new HttpRequestMessage(HttpMethod.Put, "/Opening/UpdateItem") { Content = Form(("key", id.ToString()), ("values", "{\"cus_id\":1,\"cr_amount\":0,\"db_amount\":300,\"curr_id\":0,\"fund_id\":-14,\"remarks\":\"افتتاحي 1\"}")) });
        Assert.Equal(HttpStatusCode.OK, up.StatusCode);
        // Same id, now with fund -14 as cus_id, account 1 on the other side, in -1 and 300.
        Assert.Equal("-14,1,-1,300", Session.Sql("select concat_ws(',',cus_id,t_cus_id,\"in\",out::int) from transactions where id=@p0", id));
        // a row that is not an opening balance is not changed
        var other = await c.SendAsync(new HttpRequestMessage(HttpMethod.Put, "/Opening/UpdateItem") { Content = Form(("key", "999999"), ("values", "{\"db_amount\":1}")) });
        // Key 999999 names no opening-balance row, so the route answers 400.
        Assert.Equal(HttpStatusCode.BadRequest, other.StatusCode);

        // The edited row is deleted by its id, sent in a form body.
        Assert.Equal(HttpStatusCode.OK, (await c.SendAsync(new HttpRequestMessage(HttpMethod.Delete, "/Opening/DeleteItem") { Content = Form(("key", id.ToString())) })).StatusCode);
        Assert.Equal(0L, Session.Sql("select count(*) from transactions where id=@p0", id));
    }

    [Fact]
    public async Task Voucher_lines_are_entered_and_the_save_ends_on_the_activation_screen()
    {
        var c = await Ready();
        // The index screen is checked for two t values, 5 and -2.
        Assert.Contains("docs_index_grid(", await Page(c, "/docs/load?t=5"));
        Assert.Contains("docs_index_grid(", await Page(c, "/docs/load?t=-2"));
        // id 0 opens the editor for a new voucher.
        Assert.Contains("billForm", await Page(c, "/Docs/Edit?id=0&t=5"));

        // Builds one unsaved line of a new voucher (p_id 0, bill_id -3, tr_type 5). cus is
        // nullable, so a line without an account can be sent.
        object Line(int? cus, decimal amount, string rem) => new { no_ = 0, p_id = 0, p_curr_id = 0, bill_id = -3, tr_type = 5, cash_id = 1, cus_id = cus, amount, curr_id = 0, remarks = rem, p_date = "2025-04-01" };
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsync("/Docs/InsertItem", Json(Line(2, 150, "سطر 1")))).StatusCode);
        // An empty remark is accepted.
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsync("/Docs/InsertItem", Json(Line(3, 50, "")))).StatusCode);
        // a line with no account is refused
        Assert.Equal(HttpStatusCode.BadRequest, (await c.PostAsync("/Docs/InsertItem", Json(Line(null, 10, "")))).StatusCode);

        // GetItems lists the lines held before any save; two are expected.
        var lines = (await Data(c, "/Docs/GetItems?tr_type=5")).EnumerateArray().ToList();
        Assert.Equal(2, lines.Count);
        // A line is addressed by its no_, read here from the account 3 line.
        var no = lines.Single(l => l.GetProperty("cus_id").GetInt32() == 3).GetProperty("no_").GetInt32();
        var upd = await c.PostAsync("/Docs/UpdateItem", Json(new { no_ = no, p_id = 0, p_curr_id = 0, bill_id = -3, tr_type = 5, cash_id = 1, cus_id = 3, amount = 75m, curr_id = 0, remarks = "" }));
        Assert.Equal(HttpStatusCode.OK, upd.StatusCode);
        // The held line sits in tr_p_temps, where its amount is stored in the out column.
        Assert.Equal(75m, Session.Sql("select out from tr_p_temps where no_=@p0", no));
        // DeleteItem takes the line's no_ as its id.
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsync("/Docs/DeleteItem", Json(new { id = no, p_id = 0, tr_type = 5 }))).StatusCode);
        Assert.Single((await Data(c, "/Docs/GetItems?tr_type=5")).EnumerateArray());

        // the save passes the licence gate first: without a licence it goes to the activation screen
        var save = await c.PostAsync("/Docs/Edit", Form(("p_id", "0"), ("new_p_id", "0"), ("p_date", "2025-04-01"), ("tr_type", "5"), ("bill_id", "-3"),
            ("cash_id", "1"), ("p_curr_id", "0"), ("p_ref_no", "1"), ("pay_id", "0"), ("p_amount", "150"), ("p_amount2", "150"), ("user_id", "1"), ("comp_id", "1")));
        // The save form for the one line of 150 answers with a redirect, not a page.
        Assert.Equal(HttpStatusCode.Redirect, save.StatusCode);
        Assert.Contains("/Users/activation", save.Headers.Location!.ToString());
        // Nothing reaches transactions when the save is turned away.
        Assert.Equal(0L, Session.Sql("select count(*) from transactions where bill_id=-3 and remarks='سطر 1'"));

        // a saved receipt opens for editing with its lines, without the cash counter line
        Session.Sql("delete from transactions where p_id=9601");
        // Clears voucher 9601 from an earlier run, then writes it. It has two lines of 40 and 60
        // with in -1, and a counter line of 100 on account 1 with in 1 that balances them.
        Session.Sql(@"insert into transactions(cus_id,""in"",out,curr_id,p_curr_id,date_,p_date,bill_id,tr_type,comp_id,user_id,r_user_id,p_id,p_ref_no,cash_id,remarks) values
            (2,-1,40,0,0,'2025-04-02','2025-04-02',-3,5,1,1,1,9601,90,1,'أ'),(3,-1,60,0,0,'2025-04-02','2025-04-02',-3,5,1,1,1,9601,90,1,'ب'),
            (1,1,100,0,0,'2025-04-02','2025-04-02',-3,5,1,1,1,9601,90,1,'مقابل')");
        // Opening the editor for 9601 loads its lines, which GetItems then lists.
        Assert.Contains("billForm", await Page(c, "/Docs/Edit?id=9601&t=5"));
        var opened = (await Data(c, "/Docs/GetItems?tr_type=5")).EnumerateArray().Select(l => l.GetProperty("amount").GetDecimal()).OrderBy(x => x).ToList();
        // Only 40 and 60 come back; the 100 counter line is left out.
        Assert.Equal(new[] { 40m, 60m }, opened);
        // The voucher list for type 5 includes 9601.
        Assert.Contains((await Data(c, "/Docs/Get?tr_type=5")).EnumerateArray(), r => r.GetProperty("p_id").GetInt32() == 9601);

        // deleting the voucher answers with the address of a new one, which opens the editor
        var del = await c.PostAsync("/Docs/Delete", Json(new { p_id = 9601, bill_id = -3, tr_type = 5, comp_id = 1 }));
        // Delete answers {"success": url}; that url is opened and must render the editor.
        Assert.Contains("billForm", await Page(c, JsonDocument.Parse(await del.Content.ReadAsStringAsync()).RootElement.GetProperty("success").GetString()!));
        // All three rows of 9601 are gone.
        Assert.Equal(0L, Session.Sql("select count(*) from transactions where p_id=9601"));
    }
}
