/*
 * Exercises the bill editors of three controllers (Bills, Bills2, Bills3) over HTTP with one
 * signed-in client, checking results both in the JSON or HTML answers and directly in the database
 * through Session.Sql. Every test first awaits Ready, which signs in once and seeds two items
 * whose ids are kept in static fields for all the tests to share. Line entry tests open an empty
 * editor with Edit/0, post lines to InsertItem, UpdateItem or DeleteItem, then read them back
 * through Lines. Later tests insert bills, production documents and stock counts straight into the
 * tables and call the toolbar actions on them.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace PrileRex.Tests;

// Bills, Bills2 and Bills3, signed in, through the program's routes: the lists, the line entry in items_temp
// with the totals and tax the actions compute, the lines the actions refuse, a lookup with a search, and the save that
// the licence gate stops.
[Collection("app")]
public class BillsTests(AppFixture app)
{
    /// <summary>
    /// Static because xUnit builds a new class instance for each test. The seeded item ids and the
    /// sign-in task must outlive any one instance so that every test reuses the same items and
    /// client.
    /// </summary>
    static int itemA, itemB;
    /// <summary>
    /// Holds the one sign-in task. The first test to call Ready starts it, and every later call
    /// awaits the same task instead of signing in again.
    /// </summary>
    static Task<HttpClient>? ready;

    /// <summary>
    /// The ??= runs the body only on the first call, so the seeding happens once per test run. It
    /// captures the fixture of whichever instance called first, which is harmless while the fixture
    /// is a shared collection fixture.
    /// </summary>
    Task<HttpClient> Ready() => ready ??= Task.Run(async () =>
    {
        var c = await Session.SignIn(app);
        // Deletes the seeded items left by an earlier run, by name, so the inserts below don't
        // pile up duplicates. The third name belongs to the stocked item that a later test
        // inserts.
        Session.Sql("delete from items where name in ('قلم الفواتير','دفتر الفواتير','مخزون الفواتير')");
        itemA = Convert.ToInt32(Session.Sql("insert into items(name,comp_id,unit_id,u_val,is_active) values('قلم الفواتير',1,1,1,1) returning id"));
        itemB = Convert.ToInt32(Session.Sql("insert into items(name,comp_id,unit_id,u_val,is_active) values('دفتر الفواتير',1,1,1,1) returning id"));
        // Gives each item its unit 1 at factor 1. The not exists guard keeps a rerun from adding a
        // second unit row, which A_lookup_answers_a_search relies on since it expects exactly one
        // unit.
        Session.Sql("insert into unit_item(item_id,unit_id,u_val) select @p0,1,1 where not exists(select 1 from unit_item where item_id=@p0)", itemA);
        Session.Sql("insert into unit_item(item_id,unit_id,u_val) select @p0,1,1 where not exists(select 1 from unit_item where item_id=@p0)", itemB);
        return c;
    });

    // A line as the editor's script sends it (bills.js bill_dto).
    static object Line(int tr, int? item, decimal qty, decimal price, int? no = null, string curr = "0", decimal rate = 1m) => new
    {
        no_ = no, item_id = item, unit_id = 1, unit_name = "حبة", qty, item_price = price, item_total = qty * price, tax_id = 1,
        tr_type = tr, bill_tr_type = tr, bill_date = DateTime.Today.ToString("yyyy-MM-dd"), bill_curr_id = curr, bill_br_id = "1",
        bill_is_back = 0, bill_b_tr_id = 0, bill_curr_price = rate, bill_id = 0, bill_adj_id = 0
    };

    /// <summary>
    /// Reads back the lines the session currently holds for document type tr, with zero currency
    /// price, bill and back-transaction ids, which the tests use to mean a new document. It returns
    /// the elements of the answer's data array.
    /// </summary>
    static async Task<JsonElement[]> Lines(HttpClient c, int tr)
    {
        var j = await c.GetFromJsonAsync<JsonElement>($"/Bills/GetItems?tr_type={tr}&curr_price=0&bill_id=0&b_tr_id=0");
        return j.GetProperty("data").EnumerateArray().ToArray();
    }

    [Fact]
    public async Task Each_document_type_lists_its_documents_and_opens_its_editor()
    {
        var c = await Ready();
        // Each pair is a controller and a document type it edits. The saved-purchase check at the
        // end uses type 2.
        foreach (var (ctrl, t) in new[] { ("Bills", 1), ("Bills", 2), ("Bills2", 7), ("Bills3", 41), ("Bills3", 42) })
        {
            // Load is sent as an Ajax request and answers with the list's HTML, which must contain
            // the list element and a link to a new document of the same type.
            var page = await c.SendAsync(Session.Ajax(HttpMethod.Get, $"/{ctrl}/Load?t={t}"));
            var html = await page.Content.ReadAsStringAsync();
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Contains("bills_list", html);
            Assert.Contains($"/{ctrl}/Edit/0?t={t}", html);
            var data = await c.GetFromJsonAsync<JsonElement>($"/{ctrl}/Get?tr_type={t}");
            Assert.True(data.TryGetProperty("data", out _));
            var edit = await c.SendAsync(Session.Ajax(HttpMethod.Get, $"/{ctrl}/Edit/0?t={t}"));
            Assert.Equal(HttpStatusCode.OK, edit.StatusCode);
            Assert.Contains("billForm", await edit.Content.ReadAsStringAsync());
        }
        // a saved purchase shows in its list
        var id = Convert.ToInt32(Session.Sql(@"insert into bills(date_,tr_type,is_back,br_id,cash_id,bill_type,comp_id,user_id,r_user_id,curr_id,curr_price,bill_no2,amount)
            values(current_date,2,0,1,1,1,1,1,1,0,1,9901,55) returning id"));
        var list = await c.GetFromJsonAsync<JsonElement>("/Bills/Get?tr_type=2");
        Assert.Contains(list.GetProperty("data").EnumerateArray(), b => b.GetProperty("id").GetInt32() == id && b.GetProperty("amount").GetDecimal() == 55);
        Session.Sql("delete from bills where id=@p0", id);
    }

    [Fact]
    public async Task Lines_are_added_changed_and_removed_with_their_totals_and_tax()
    {
        var c = await Ready();
        // Opening a new purchase editor comes first. The counts read below assume that this fresh
        // editor starts with none of the lines an earlier test entered.
        await c.SendAsync(Session.Ajax(HttpMethod.Get, "/Bills/Edit/0?t=2"));
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsJsonAsync("/Bills/InsertItem", Line(2, itemA, 3, 10))).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsJsonAsync("/Bills/InsertItem", Line(2, itemB, 2, 5))).StatusCode);
        var rows = await Lines(c, 2);
        Assert.Equal(2, rows.Length);
        var a = rows.Single(r => r.GetProperty("item_id").GetInt32() == itemA);
        // Line A is 3 × 10 = 30, and tax 1 at 15 % gives 4.5. Line B is 2 × 5 = 10, so its tax is
        // 1.5.
        Assert.Equal(30m, a.GetProperty("item_total").GetDecimal());
        Assert.Equal(4.5m, a.GetProperty("t_val").GetDecimal());       // tax 1: 15 %
        Assert.Equal(1.5m, rows.Single(r => r.GetProperty("item_id").GetInt32() == itemB).GetProperty("t_val").GetDecimal());

        // Updates need the line number the server assigned, so it is taken from the read-back row
        // rather than sent by the test. The update raises A to 4 × 10 = 40, whose tax is 6, and B
        // is then removed by its own number.
        var noA = a.GetProperty("no_").GetInt32();
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsJsonAsync("/Bills/UpdateItem", Line(2, itemA, 4, 10, noA))).StatusCode);
        var noB = rows.Single(r => r.GetProperty("item_id").GetInt32() == itemB).GetProperty("no_").GetInt32();
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsJsonAsync("/Bills/DeleteItem", new { id = noB, tr_type = 2, p_id = 0 })).StatusCode);
        rows = await Lines(c, 2);
        var only = Assert.Single(rows);
        Assert.Equal(40m, only.GetProperty("item_total").GetDecimal());
        Assert.Equal(6m, only.GetProperty("t_val").GetDecimal());

        // the header's discount (type 1: an amount) is spread over the lines
        var r2 = await c.PostAsync("/Bills/UpdateBillTotal", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["d_val_"] = "4", ["cost2_"] = "0", ["curr_id_"] = "0", ["discount_id_"] = "1", ["bill_no_"] = "0" }));
        Assert.Equal(HttpStatusCode.OK, r2.StatusCode);
        Assert.Equal(4m, (await Lines(c, 2)).Single().GetProperty("d_val").GetDecimal());

        // a stock issue (11) and a transfer (3) take a line of an item in stock at its cost
        var stocked = Convert.ToInt32(Session.Sql("insert into items(name,comp_id,unit_id,u_val,is_active,o_qty,o_cost,o_br_id,o_date) values('مخزون الفواتير',1,1,1,1,10,4,1,'2025-01-01') returning id"));
        Session.Sql("select recreate_items_cost_calc_optimized2()");
        // Stock issue (11) and transfer (3). Each opens its own editor and takes 2 units at the
        // cost of 4, so the line total is 8.
        foreach (var t in new[] { 11, 3 })
        {
            await c.SendAsync(Session.Ajax(HttpMethod.Get, $"/Bills/Edit/0?t={t}"));
            var r = await c.PostAsJsonAsync("/Bills/InsertItem", Line(t, stocked, 2, 4));
            Assert.True(r.IsSuccessStatusCode, await r.Content.ReadAsStringAsync());
            Assert.Equal(8m, Assert.Single(await Lines(c, t)).GetProperty("item_total").GetDecimal());
        }
        // in a currency at rate 2 the cost (4) is 2 in the bill's currency, the price the editor fills in
        Session.Sql("insert into currency(id,name,curr_type,code_name) values(8,'عملة الفواتير',1,'BLC') on conflict do nothing");
        Session.Sql("insert into currency_price(curr_id,f_date,price) select 8,'2025-01-01',2 where not exists(select 1 from currency_price where curr_id=8)");
        // The same two types again, in currency 8 at rate 2. The cost of 4 becomes 4 / 2 = 2 in
        // the bill's currency, and the line's item_price has to read 2.
        foreach (var t in new[] { 11, 3 })
        {
            await c.SendAsync(Session.Ajax(HttpMethod.Get, $"/Bills/Edit/0?t={t}"));
            var r = await c.PostAsJsonAsync("/Bills/InsertItem", Line(t, stocked, 2, 2, curr: "8", rate: 2m));
            Assert.True(r.IsSuccessStatusCode, await r.Content.ReadAsStringAsync());
            Assert.Equal(2m, Assert.Single(await Lines(c, t)).GetProperty("item_price").GetDecimal());
        }
    }

    [Fact]
    public async Task A_line_being_entered_stays_when_another_user_opens_the_sign_in_page()
    {
        var c = await Ready();
        // Enters one purchase line, then opens the sign-in page from a second, anonymous client.
        // The pause gives the background work time to finish before the line is read back.
        await c.SendAsync(Session.Ajax(HttpMethod.Get, "/Bills/Edit/0?t=2"));
        Assert.Equal(HttpStatusCode.OK, (await c.PostAsJsonAsync("/Bills/InsertItem", Line(2, itemA, 1, 10))).StatusCode);
        await app.Client().GetAsync("/Account/Login");   // runs fun.update_db in the background
        await Task.Delay(2000);
        Assert.Single(await Lines(c, 2));
    }

    [Fact]
    public async Task The_actions_refuse_a_line_without_item_or_quantity_or_beyond_the_stock()
    {
        var c = await Ready();
        // Opens a sale (type 1). The last refused line below depends on that, since the seeded
        // items have no stock to sell.
        await c.SendAsync(Session.Ajax(HttpMethod.Get, "/Bills/Edit/0?t=1"));
        // Posts a line, expects 400 Bad Request, and returns the error_mess text from the JSON
        // body.
        async Task<string> Refused(object line)
        {
            var r = await c.PostAsJsonAsync("/Bills/InsertItem", line);
            Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
            return (await r.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error_mess").GetString()!;
        }
        // Three refusals in order: no item, a quantity of 0, and a quantity of 3 beyond the stock.
        // The final Lines call confirms that no refused line was stored.
        Assert.Equal("Invalid Item.", await Refused(Line(1, null, 1, 10)));
        Assert.Equal("Quantity must be greater than 0.", await Refused(Line(1, itemA, 0, 10)));
        Assert.Contains("الكمية المتاحة", await Refused(Line(1, itemA, 3, 10)));   // a sale of an item with no stock
        Assert.Empty(await Lines(c, 1));
    }

    [Fact]
    public async Task A_lookup_answers_a_search()
    {
        var c = await Ready();
        // The filter is a JSON array of field, operator and value, escaped for the query string.
        // Only the second item's name contains the search text, so the first must be absent.
        var search = Uri.EscapeDataString("[\"name\",\"contains\",\"دفتر الفواتير\"]");   // as a select box's search sends it
        var j = await c.GetFromJsonAsync<JsonElement>("/Bills/LoadItems?filter=" + search);
        var found = j.GetProperty("data").EnumerateArray().ToArray();
        Assert.Contains(found, i => i.GetProperty("id").GetInt32() == itemB);
        Assert.DoesNotContain(found, i => i.GetProperty("id").GetInt32() == itemA);
        // The item's units come from the unit_item row seeded in Ready, so exactly one unit comes
        // back, with id 1.
        var units = await c.GetFromJsonAsync<JsonElement>($"/Bills/LoadUnitsByItem?itemId={itemA}");
        Assert.Equal(1, units.EnumerateArray().Single().GetProperty("id").GetInt32());
    }

    [Fact]
    public async Task A_save_ends_on_the_activation_screen()
    {
        var c = await Ready();
        await c.SendAsync(Session.Ajax(HttpMethod.Get, "/Bills/Edit/0?t=2"));
        // A minimal new-document form with no lines (BillTransactionsJson is an empty array). Only
        // tr_type changes between the controllers.
        var form = new Dictionary<string, string>
        {
            ["id"] = "0", ["tr_type"] = "2", ["comp_id"] = "1", ["user_id"] = "1", ["bill_no2"] = "1", ["date_"] = DateTime.Today.ToString("yyyy-MM-dd"),
            ["br_id"] = "1", ["curr_id"] = "0", ["bill_type"] = "1", ["cash_id"] = "1", ["is_back"] = "0", ["BillTransactionsJson"] = "[]"
        };
        // Counts the bills before the saves so the test can show that none was written.
        var before = Convert.ToInt64(Session.Sql("select count(*) from bills"));
        foreach (var ctrl in new[] { "Bills", "Bills2", "Bills3" })
        {
            // Bills saves a purchase (2), Bills2 type 7, and Bills3 type 41. Each save must
            // redirect to the activation page.
            form["tr_type"] = ctrl == "Bills" ? "2" : ctrl == "Bills2" ? "7" : "41";
            var r = await c.SendAsync(Session.Ajax(HttpMethod.Post, $"/{ctrl}/Edit", new FormUrlEncodedContent(form)));
            Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
            Assert.Equal("/Users/activation", r.Headers.Location!.OriginalString);
        }
        Assert.Equal(before, Convert.ToInt64(Session.Sql("select count(*) from bills")));
    }

    [Fact]
    public async Task The_toolbar_actions_answer_on_saved_documents()
    {
        var c = await Ready();
        // The home page must contain the container that the toolbar's popups are loaded into.
        Assert.Contains("id=\"loadPopup_Container\"", await c.GetStringAsync("/"));   // where the toolbar's popups are put
        // a credit purchase in dollars, as the save writes it (admin is user 0)
        Session.Sql("insert into currency(id,name,curr_type,code_name) values(7,'دولار الفواتير',1,'USD') on conflict do nothing");
        // This rate insert has no guard, unlike the ones for currency 8.
        Session.Sql("insert into currency_price(curr_id,f_date,price) values(7,'2025-01-01',3.75)");
        Session.Sql("insert into customers(id,comp_id,name,acc_p_id,is_active) values(9111,1,'مورد الفواتير',221,1) on conflict do nothing");
        // A credit purchase (bill_type 2) from supplier 9111 in currency 7 at 3.75, with one line
        // of 2 units of the first item at a cost of 10.
        var id = Convert.ToInt32(Session.Sql(@"insert into bills(date_,tr_type,is_back,br_id,cus_id,cash_id,bill_type,comp_id,user_id,r_user_id,curr_id,curr_price,bill_no2,amount)
            values('2025-03-04',2,0,1,9111,1,2,1,0,0,7,3.75,9902,20) returning id"));
        Session.Sql(@"insert into bill_transactions(bill_id,item_id,unit_id,qty,qty_pr,qty_t,u_val,sls_u_price,cost_price,tax_id,tax_type_id,t_val,d_val,u_cost2,tax_per)
            values(@p0,@p1,1,2,2,2,1,0,10,2,0,0,0,0,0)", id, itemA);
        // Rewrites the bill row after its line exists, without changing any value.
        Session.Sql("update bills set id=id where id=@p0", id);
        var edit = await (await c.SendAsync(Session.Ajax(HttpMethod.Get, $"/Bills/Edit/{id}?t=2"))).Content.ReadAsStringAsync();
        // The editor of a saved bill has to carry all four toolbar handlers.
        foreach (var b in new[] { "delete_bill()", "print_bill()", "showBillTransactionsPopup()", "show_Popup_Curr_Price()" }) Assert.Contains(b, edit);

        // القيود: the purchase's postings balance
        var tr = (await c.GetFromJsonAsync<JsonElement>($"/Bills/GetTransactions?bill_id={id}")).EnumerateArray().ToArray();
        Assert.Equal(2, tr.Length);
        Assert.Equal(tr.Sum(r => r.GetProperty("debit").GetDecimal()), tr.Sum(r => r.GetProperty("credit").GetDecimal()));
        // the rate popup: its grid, then a new rate saved on the bill, the toolbar answered with it
        Assert.Contains("popup_curr_list", await c.GetStringAsync($"/Bills/LoadCurrPriceGrid?tr_type=2&bill_id={id}&user_id=0&p_id={id}&date_=2025-03-04&curr_id=7&curr_price=3.75"));
        // Sends the changed rate row (3.8) together with the bill's header as the form holds it.
        // The answer must carry the new rate, and the bills row must hold it too.
        var up = await c.PostAsJsonAsync("/Bills/UpdateCurrPrice", new
        {
            values = new { id = 7, price = 3.8m, bill_id = id, p_id = id, tr_type = 2, no_ = "0" },
            formData = new { id, tr_type = 2, curr_id = 7, curr_price = 3.75m, date_ = "2025-03-04", user_id = 0, comp_id = 1, br_id = 1 }
        });
        Assert.Contains("data-curr-price=\"3.8\"", await up.Content.ReadAsStringAsync());
        Assert.Equal(3.8m, Session.Sql("select curr_price from bills where id=@p0", id));
        // delete: the answer opens a new purchase
        var del = await c.PostAsJsonAsync("/Bills/Delete", id);
        Assert.Contains("t=2", (await del.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("redirectUrl").GetString());
        Assert.Equal(0L, Session.Sql("select count(*) from bills where id=@p0", id));

        // «إصدار QR» on a cash sale of 30 + 32 with tax 9.3 of a branch without a device, saved as the editor writes it
        // (amount: the net with tax): the QR is written and carries that net and tax
        var sale = Convert.ToInt32(Session.Sql(@"insert into bills(date_,tr_type,is_back,br_id,cash_id,bill_type,comp_id,user_id,r_user_id,curr_id,curr_price,bill_no2,amount,tax_amount,d_amount,cost2)
            values(current_date,1,0,1,1,1,1,0,0,0,1,9903,71.3,9.3,0,0) returning id"));
        Session.Sql(@"insert into bill_transactions(bill_id,item_id,unit_id,qty,qty_pr,qty_t,u_val,sls_u_price,cost_price,tax_id,tax_type_id,t_val,d_val,u_cost2,tax_per)
            values(@p0,@p1,1,1,1,1,1,30,0,1,1,4.5,0,0,15),(@p0,@p2,1,1,1,1,1,32,0,1,1,4.8,0,0,15)", sale, itemA, itemB);
        Assert.True((await c.PostAsJsonAsync("/Bills/zatca_submit", sale)).IsSuccessStatusCode);
        // If the qr column is null, the empty string gives no bytes and so no tags, and the
        // asserts below then fail.
        var qr = Convert.FromBase64String((string?)Session.Sql("select qr from bills where id=@p0", sale) ?? "");
        var tags = new Dictionary<int, string>();
        // Reads the decoded bytes as tag, length, value records. Each step moves past 2 header
        // bytes plus the value length, and the condition makes sure the length byte is there
        // before it is read.
        for (int i = 0; i + 1 < qr.Length; i += 2 + qr[i + 1]) tags[qr[i]] = System.Text.Encoding.UTF8.GetString(qr, i + 2, qr[i + 1]);
        // Tag 4 has to hold the net formatted with two decimals ("71.30"), and tag 5 the tax as
        // "9.3".
        Assert.Equal("71.30", tags.GetValueOrDefault(4));
        Assert.Equal("9.3", tags.GetValueOrDefault(5));

        // production: a design's cost refreshed; its order (material in stock) started, then finished
        var mat = Convert.ToInt32(Session.Sql("insert into items(name,comp_id,unit_id,u_val,is_active,o_qty,o_cost,o_br_id,o_date) values('مادة الفواتير',1,1,1,1,10,4,1,'2025-01-01') returning id"));
        // Inserts a production header of type tr for the second item, with quantity 2 and order_id
        // set to order. bill_no2 is the next number after the highest existing one of the same
        // type, or 1 if there is none.
        int Doc3(int tr, int order) => Convert.ToInt32(Session.Sql(@"insert into bills3(bill_no2,tr_type,comp_id,user_id,r_user_id,date_,bill_no,is_back,br_id,bill_type,curr_id,cash_id,
            discount_id,d_val,adj_id,cost1,cost2,cost3,cost_t,br_id1,br_id2,br_id3,cost1_id,cost2_id,cost3_id,qty,qty_p,qty_t,item_id,unit_id,base_unit,u_val,order_id,status,remarks)
            values((select coalesce(max(bill_no2),0)+1 from bills3 where tr_type=@p0),@p0,1,0,0,current_date,'0',0,1,1,0,1,1,0,0,1,1,1,3,1,-2,0,-21,-22,-23,2,0,0,@p1,1,1,1,@p2,0,'') returning id", tr, itemB, order));
        // The design (41) has no order. The order (42) points at the design through its order_id.
        int design = Doc3(41, 0), order = Doc3(42, design);
        // Both documents get one line of 2 units of the material at a cost of 4.
        foreach (var d in new[] { design, order })
            Session.Sql("insert into bill_transactions3(bill_id,item_id,unit_id,qty,qty_t,qty_pr,u_val,base_unit,cost_price,sls_u_price) values(@p0,@p1,1,2,2,2,1,1,4,0)", d, mat);
        // The request body shared by the three production actions. It names the design's id as
        // bill_no2_ and a quantity of 2.
        object Req(int tr, int doc) => new { tr_type_ = tr, id_ = doc, comp_id_ = 1, item_id_ = itemB, unit_id_ = 1, bill_no2_ = design, qty_ = 2m, status_ = 0, br_id_ = 1 };
        // Each action answers "0" on success. After the finish, the order's status is 2.
        Assert.Equal("0", await (await c.PostAsJsonAsync("/Bills3/refresh_cost", Req(41, design))).Content.ReadAsStringAsync());
        Assert.Equal("0", await (await c.PostAsJsonAsync("/Bills3/start_bill", Req(42, order))).Content.ReadAsStringAsync());
        Assert.Equal("0", await (await c.PostAsJsonAsync("/Bills3/finish_bill", Req(42, order))).Content.ReadAsStringAsync());
        Assert.Equal(2, Convert.ToInt32(Session.Sql("select status from bills3 where id=@p0", order)));
        // A second finish of the same order answers "-1", because the order is no longer in the
        // started state.
        Assert.Equal("-1", await (await c.PostAsJsonAsync("/Bills3/finish_bill", Req(42, order))).Content.ReadAsStringAsync());   // only a started order

        // a stock-count posting of a branch whose stock the count matches: no adjustment is made, the answer says so, and the posting stays open
        Session.Sql("insert into branches(id,name,comp_id,is_active) values(91,'فرع الجرد',1,1) on conflict do nothing");
        var count = Convert.ToInt32(Session.Sql("insert into bills2(date_,tr_type,is_back,br_id,comp_id,user_id,r_user_id,bill_no2,tran_status) values(current_date,71,0,91,1,0,0,9904,0) returning id"));
        var post = await c.PostAsJsonAsync("/Bills2/post_inv", new { tr_type = 71, tr_id = count, br_name = "فرع الجرد", date_ = DateTime.Today.ToString("yyyy-MM-dd"), br_id = 91, f_inv_no = 0, t_inv_no = 0 });
        // The posting answers 500 Internal Server Error, and tran_status is still 0, so the count
        // stays open.
        Assert.Equal(HttpStatusCode.InternalServerError, post.StatusCode);
        Assert.Equal(0, Convert.ToInt32(Session.Sql("select tran_status from bills2 where id=@p0", count)));
    }
}
