/*
 * Checks report, balance and PDF print routes against a small fixed data set: one item with
 * opening stock 10 at cost 2, a purchase of 20 at 5, a sale of 8 at 10 to a customer, and a
 * receipt of 30 from that customer. Ready builds this data once while signed in, and every test
 * awaits it to get its client. Bill writes a bill with one line, Post returns a route's grid rows,
 * and Pdf returns the text a poppler tool extracts. The expected figures follow from those inputs:
 * the customer owes 80 − 30 = 50, and stock is 30 − 8 = 22 at an average cost of 4, worth 88.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json;

namespace PrileRex.Tests;

// Reports and PDF printing, signed in, through the program's routes. The item with its opening stock, the bills and the
// receipt voucher (whose saves the licence gate stops) are written as their saves write them.
[Collection("app")]
public class ReportsTests(AppFixture app)
{
    /// <summary>
    /// Fixed ids for the customer, supplier, receipt voucher and cost centre, so the setup can
    /// delete and recreate their rows on each run.
    /// </summary>
    const int Cus = 9101, Sup = 9102, Voucher = 9501, Cc = 9201;
    /// <summary>
    /// Static because each test gets a new class instance; Ready fills these once.
    /// </summary>
    static int item, sale, purchase;
    static Task<HttpClient>? ready;

    /// <summary>
    /// The first caller stores the setup task and later callers await that same task, so setup runs
    /// once per process. It deletes the previous run's transactions, bills and item before
    /// inserting, so the figures do not pile up in the shared database.
    /// </summary>
    Task<HttpClient> Ready() => ready ??= Task.Run(async () =>
    {
        var c = await Session.SignIn(app);
        // Transactions are deleted first because the subquery finds them through bills of the two
        // accounts, and the next line deletes those bills.
        Session.Sql("delete from transactions where p_id=@p0 or bill_id in (select id from bills where cus_id in (@p1,@p2))", Voucher, Cus, Sup);
        Session.Sql("delete from bills where cus_id in (@p0,@p1)", Cus, Sup);
        Session.Sql("delete from items where name='قلم التقارير'");
        // on conflict do nothing keeps the fixed-id accounts when they already exist from an
        // earlier run.
        Session.Sql("insert into customers(id,comp_id,name,acc_p_id,is_active) values(@p0,1,'عميل التقارير',123,1),(@p1,1,'مورد التقارير',22,1) on conflict do nothing", Cus, Sup);
        Session.Sql("insert into items(name,comp_id,unit_id,is_active,o_qty,o_cost,o_br_id,o_date,barcode) values('قلم التقارير',1,1,1,10,2,1,'2025-01-01','900100')");
        item = Convert.ToInt32(Session.Sql("select id from items where name='قلم التقارير'"));
        // Purchase 20 × 5 = 100 on 1 February, then sale 8 × 10 = 80 on 1 March, both after the
        // opening stock of 1 January.
        purchase = Bill(2, Sup, "2025-02-01", 20, 5);
        sale = Bill(1, Cus, "2025-03-01", 8, 10);
        // Inserted only if absent, then attached to the sale so reports 2 and 19 can find the sale
        // by cost centre.
        Session.Sql("insert into cc_customers(id,comp_id,name) select @p0,1,'قسم التقارير' where not exists(select 1 from cc_customers where id=@p0)", Cc);
        Session.Sql("update bills set cc_cus_id=@p0 where id=@p1", Cc, sale);
        // a receipt voucher as DocsController's doc_save writes it: its line (the customer credited 30), then the cash counter line
        Session.Sql(@"insert into transactions(cus_id,""in"",out,curr_id,curr_price,p_curr_id,p_curr_price,date_,p_date,bill_id,tr_type,comp_id,user_id,r_user_id,p_id,p_ref_no,p_amount,cash_id,remarks,p_remarks)
            values(@p0,-1,30,0,1,0,1,'2025-03-05','2025-03-05',-3,5,1,0,0,@p1,77,30,1,'دفعة','دفعة'),(1,1,30,0,1,0,1,'2025-03-05','2025-03-05',-3,5,1,0,0,@p1,77,30,1,'سند قبض/دفعة#77','دفعة')", Cus, Voucher);
        return c;
    });

    /// <summary>
    /// Inserts a bill of the given tr type with one line of qty at price and returns its id. The
    /// amount is qty × price, and bill_no2 is one more than the highest for that tr type, so 1 when
    /// none exist. A sale (tr 1) carries the price as sls_u_price with cost 0; any other type
    /// carries it as cost_price.
    /// </summary>
    static int Bill(int tr, int cus, string date, decimal qty, decimal price)
    {
        var id = Convert.ToInt32(Session.Sql(@"insert into bills(date_,tr_type,is_back,br_id,cus_id,cash_id,bill_type,comp_id,user_id,r_user_id,curr_id,curr_price,bill_no2,amount,d_amount,tax_amount,cost2,paid_amount)
            values(@p0::date,@p1,0,1,@p2,1,2,1,1,1,0,1,(select coalesce(max(bill_no2),0)+1 from bills where tr_type=@p1),@p3,0,0,0,0) returning id", date, tr, cus, qty * price));
        Session.Sql(@"insert into bill_transactions(bill_id,item_id,unit_id,qty,qty_pr,qty_t,u_val,sls_u_price,cost_price,tax_id,tax_type_id,t_val,d_val,u_cost2,tax_per)
            values(@p0,@p1,1,@p2,@p2,@p2,1,@p3,@p4,2,0,0,0,0,0)", id, item, qty, tr == 1 ? price : 0m, tr == 1 ? 0m : price);
        // A no-change update of the bill, made only once its line exists.
        Session.Sql("update bills set id=id where id=@p0", id);
        return id;
    }

    /// <summary>
    /// Reads a numeric field whether the route sent it as a JSON number or as a string. A string
    /// that is not a number throws.
    /// </summary>
    static decimal N(JsonElement r, string f) => r.GetProperty(f).ValueKind == JsonValueKind.Number ? r.GetProperty(f).GetDecimal() : decimal.Parse(r.GetProperty(f).GetString()!);

    async Task<List<JsonElement>> Post(string url, object body)
    {
        // Posts JSON with the shared signed-in client, asserts success with the body as the
        // message, and returns the grid rows.
        var r = await (await Ready()).PostAsJsonAsync(url, body);
        var s = await r.Content.ReadAsStringAsync();
        Assert.True(r.IsSuccessStatusCode, s);
        return Session.Rows(s);
    }

    // What a poppler tool prints for the PDF ({0}: its file): by default pdftotext's text.
    static string PdfText(byte[] pdf, string tool = "pdftotext", string arguments = "-layout {0} -")
    {
        // Checks the %PDF header before writing the bytes to a temp file for the tool.
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        var f = Path.GetTempFileName();
        File.WriteAllBytes(f, pdf);
        // The tool must be on PATH. Standard output is read to the end before WaitForExit, so a
        // long output cannot stall on a full pipe.
        var p = Process.Start(new ProcessStartInfo(tool, string.Format(arguments, f)) { RedirectStandardOutput = true })!;
        var text = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return text;
    }

    async Task<string> Pdf(string url, string tool = "pdftotext", string arguments = "-layout {0} -")
    {
        var r = await (await Ready()).GetAsync(url);
        // The failure message carries the URL and the body, which is what came back when no PDF
        // was produced.
        Assert.True("application/pdf" == r.Content.Headers.ContentType?.MediaType, url + ": " + await r.Content.ReadAsStringAsync());
        return PdfText(await r.Content.ReadAsByteArrayAsync(), tool, arguments);
    }

    [Fact]
    public async Task Account_statement_runs_its_balance_and_totals_per_account()
    {
        var rows = await Post("/Reports/GetAccountDetails", new { report_id = 1, cus_details_id = Cus, curr_id = -1, f_date = "%", t_date = "%" });
        // Running balance: the sale leaves 80, and the receipt of 30 brings it to 50.
        Assert.Equal(new[] { 80m, 50m }, rows.Select(r => N(r, "bal_r")));
        // The second row is the receipt: 30 in db_r, with its reference 77 as p_id.
        Assert.Equal(30m, N(rows[1], "db_r"));
        Assert.Equal("77", rows[1].GetProperty("p_id").GetString());
        // from a date: the earlier movement becomes the previous balance
        rows = await Post("/Reports/GetAccountDetails", new { report_id = 1, cus_details_id = Cus, curr_id = -1, f_date = "2025-03-02", t_date = "%" });
        // From 2 March, the 1 March sale becomes a single previous-balance row of 80, and the
        // receipt then gives 50.
        Assert.Equal(new[] { 80m, 50m }, rows.Select(r => N(r, "bal_r")));
        Assert.Equal("رصيد سابق", rows[0].GetProperty("doc_type").GetString());
        // other reports 16: totals per account
        var tot = await Post("/Reports/GetGridData", new { id = 16, f_date = "%", t_date = "%" });
        Assert.Equal(50m, N(tot.Single(r => r.GetProperty("id").GetInt32() == Cus), "net_bal"));
        // as the screens send them: no currency chosen (null), empty item, branch … ("")
        rows = await Post("/Reports/GetAccountDetails", new { searchValue = (string?)null, cus_details_id = Cus, curr_id = (int?)null, f_date = "%", t_date = "%", report_id = 1, cus_name = "" });
        // The screens' null currency and empty strings must give the same final balance as the
        // explicit request.
        Assert.Equal(50m, N(rows.Last(), "bal_r"));
        tot = await Post("/Reports/GetGridData", new { f_date = "%", t_date = "%", id = 16, t = "0", item_id = "", br_id = "", cus_id = "", curr_id = "", unit_id = "", end_date = "", cus_name = "" });
        Assert.Equal(50m, N(tot.Single(r => r.GetProperty("id").GetInt32() == Cus), "net_bal"));
        // the cost centre of the sale: its revenue 80 credit (db), its cost 8 × 4 debit (cr); report 19 the same balance
        rows = await Post("/Reports/GetAccountDetails", new { report_id = 2, cus_details_id = Cc, curr_id = -1, f_date = "%", t_date = "%" });
        // The cost of the 8 pens is 8 × 4 = 32, so the balance runs −80 after the revenue, then
        // −80 + 32 = −48.
        Assert.Equal(new[] { ("المبيعات", 0m, 80m, -80m), ("تكلفة المبيعات", 32m, 0m, -48m) },
            rows.Select(r => (r.GetProperty("f_name").GetString(), N(r, "cr_r"), N(r, "db_r"), N(r, "bal_r"))));
        tot = await Post("/Reports/GetGridData", new { id = 19, f_date = "%", t_date = "%" });
        Assert.Equal(-48m, N(tot.Single(r => r.GetProperty("id").GetInt32() == Cc), "net_bal"));
    }

    [Fact]
    public async Task Trial_balance_balances_and_the_balance_sheet_carries_the_profit()
    {
        var c = await Ready();
        // %25 is the URL-encoded %, which selects all dates.
        var rows = Session.Rows(await c.GetStringAsync("/Reports/GetTrailBalance?report_id=1&f_date=%25&t_date=%25"));
        // Only rows with f5 = 1 are summed, and their credit and debit totals must match.
        var heads = rows.Where(r => r.GetProperty("f5").GetInt32() == 1).ToList();
        Assert.Equal(heads.Sum(r => N(r, "cr_l")), heads.Sum(r => N(r, "db_l")));
        Assert.Contains(rows, r => r.GetProperty("id").GetInt32() == Cus && N(r, "cr_l") == 50m);
        // income: sales 80 less the cost of 8 pens at the average (10×2 + 20×5)/30 = 4
        var inc = Session.Rows(await c.GetStringAsync("/Reports/GetTrailBalance?report_id=2&f_date=2025-01-01&t_date=2025-12-31"));
        // Account −26 must carry at least the 32 cost; other tests' sales in the same database can
        // add to it.
        Assert.Contains(inc, r => r.GetProperty("id").GetInt32() == -26 && N(r, "cr_l") >= 32m);
        // The balance sheet answers an array whose first element holds the assets and liabilities
        // lists. Rows with f3 = 1 are totalled on each side, and the two totals must be equal.
        var sheet = JsonDocument.Parse(await c.GetStringAsync("/Reports/GetBalanceSheet?f_date=%25&t_date=%25")).RootElement[0];
        decimal Sum(string side) => sheet.GetProperty(side).EnumerateArray().Where(r => r.GetProperty("f3").GetInt32() == 1).Sum(r => N(r, "f2"));
        Assert.Equal(Sum("assets"), Sum("liabilities"));
        Assert.Contains(sheet.GetProperty("liabilities").EnumerateArray(), r => r.GetProperty("id").GetString() == "21999");
    }

    [Fact]
    public async Task Item_balances_follow_the_opening_the_purchase_and_the_sale()
    {
        await Ready();
        var rows = await Post("/Reports/GetItemsBalance", new { report_id = 1, f_date = "%", t_date = "%" });
        var r = rows.Single(x => x.GetProperty("id").GetInt32() == item);
        // f2 is 30 in, f4 is 8 out and f5 is 22 left. f6 is the average cost (10×2 + 20×5)/30 = 4,
        // and f8 is the value 22 × 4 = 88.
        Assert.Equal((30m, 8m, 22m, 4m, 88m), (N(r, "f2"), N(r, "f4"), N(r, "f5"), N(r, "f6"), N(r, "f8")));
        var moves = await Post("/Reports/GetItemsBalance", new { report_id = 2, item_id = item, br_id = 1, item_name = "قلم التقارير", br_name = (string)Session.Sql("select name from branches where id=1")!, f_date = "%", t_date = "%" });
        // Per movement, f6 goes to 10 after the opening, 30 after the purchase and 22 after the
        // sale.
        Assert.Equal(new[] { 10m, 30m, 22m }, moves.Select(x => N(x, "f6")));
        // Grid reports 14 and 12 must show the same 22 remaining in f5.
        var stock = await Post("/Reports/GetGridData", new { id = 14, f_date = "%", t_date = "%" });
        Assert.Equal(22m, N(stock.Single(x => x.GetProperty("item_id").GetInt32() == item), "f5"));
        var exp = await Post("/Reports/GetGridData", new { id = 12, f_date = "%", t_date = "%" });
        Assert.Equal(22m, N(exp.Single(x => x.GetProperty("item_id").GetInt32() == item), "f5"));
    }

    [Fact]
    public async Task Item_movement_details_report_fills_its_difference_footer()
    {
        var c = await Ready();
        // report 15 (تفاصيل حركة الأصناف) adds an empty summary under المتاح that onContentReady fills with الوارد less المنصرف
        var page = await c.GetStringAsync("/Reports/LoadReportPartial?id=15&name=x&t=1");
        // The page must carry the summary element and an onContentReady handler for that footer.
        Assert.Contains("diffSummary_15", page);
        Assert.Contains("\"onContentReady\":", page);
    }

    [Fact]
    public async Task Menu_and_maintenance_actions_answer()
    {
        var c = await Ready();
        var menu = await c.GetStringAsync("/Reports/Load");
        Assert.Contains("/reports/loadTrail_Balance", menu);
        Assert.Contains("PDF", await c.GetStringAsync("/Pdf/Index"));
        Assert.Matches("^[0-9]+$", await (await c.PostAsync("/Reports/Negative_items_balance_cnt", null)).Content.ReadAsStringAsync()); // other tests sell past stock in the same database
        // The difference is read after fix_br_accounts has run, so it is expected to be zero.
        Assert.Equal("\"Finished\"", await c.GetStringAsync("/Reports/fix_br_accounts"));
        Assert.Equal(0m, decimal.Parse(await (await c.PostAsync("/Reports/get_br_account_diff", null)).Content.ReadAsStringAsync()));
    }

    [Fact]
    public async Task Each_print_gives_a_pdf_with_its_number_and_amounts()
    {
        var c = await Ready();
        // The sale's own number is read back because bill_no2 depends on earlier bills of that
        // type.
        var no = Session.Sql("select bill_no2 from bills where id=@p0", sale)!.ToString();
        var bill = await Pdf($"/Pdf/GenerateInvoice?p_tr_id={sale}&comp_id=1&user_id=1&tr_type=1&bill_no2={no}");
        Assert.Contains("80", bill);
        Assert.Contains(no!, bill);
        // Purchase total: 20 × 5 = 100.
        Assert.Contains("100", await Pdf($"/Pdf/GenerateInvoice?p_tr_id={purchase}&comp_id=1&user_id=1&tr_type=2&bill_no2=1"));
        // FormKC folds Arabic presentation forms, which text extraction can return, into plain
        // letters so the Arabic checks compare.
        var doc = (await Pdf($"/Pdf/GenerateDoc?p_tr_id={Voucher}&comp_id=1&user_id=0&tr_type=5&bill_id=-3&bill_no2=77")).Normalize(System.Text.NormalizationForm.FormKC);
        Assert.Contains("سند قبض", doc);
        Assert.Contains("عميل التقارير", doc);   // the voucher's line
        Assert.Contains("30", doc);
        // The printed statement must show the closing balance 50 and the receipt's reference 77.
        var st = await Pdf($"/Pdf/GenerateAccount?report_id=1&cus_details_id={Cus}&f_date=%25&t_date=%25&curr_id=-1");
        Assert.Contains("50", st);
        Assert.Contains("77", st);
        // the balance sheet's print button, on the screen that has just rebuilt the cost ledger (as a bill's save does)
        await c.GetStringAsync("/Reports/GetBalanceSheet?f_date=%25&t_date=%25");
        Assert.Contains("88", await Pdf("/Pdf/GenerateDataTable?report_id=1&f_date=%25&t_date=%25"));
        Assert.Contains("900100", await Pdf($"/Pdf/GenerateBarcodeA4?item_id={item}"));
        // The thermal label is checked only for a success status.
        Assert.True((await c.GetAsync($"/Pdf/GenerateBarcodeThermal?item_id={item}")).IsSuccessStatusCode);
        // A raw grid export with one column and one row holding 12345.
        var grid = await c.PostAsJsonAsync("/Pdf/ExportRawDataPdf", new { GridTable = "تصدير", Headers = new[] { new { DataField = "a", Caption = "الحساب", Visible = true } },
            Data = new[] { new Dictionary<string, object> { ["a"] = "12345" } }, Footer = new[] { "12345" } });
        Assert.Contains("12,345", PdfText(await grid.Content.ReadAsByteArrayAsync()));   // numbers print with thousands separators
    }

    [Fact]
    public async Task A_bill_prints_the_company_png_logo()
    {
        await Ready();
        // a 20x10 PNG logo titled "BM Trading" (so its bytes hold "BM", the bitmap signature, after the PNG one)
        Session.Sql("update companies set logo=@p0 where id=1", Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAABQAAAAKCAIAAAA7N+mxAAAAEHRFWHRUaXRsZQBCTSBUcmFkaW5nNMj/GwAAABVJREFUeJxjOCEnRzZiGNU8qpkQAgCWgMshkzL6ZQAAAABJRU5ErkJggg=="));
        // The logo is cleared in finally, so other tests print without it even when this check
        // fails.
        try
        {
            // pdfimages -list prints one line per image with its width and height. A 20 × 10 entry
            // shows the logo was embedded in the bill.
            var list = await Pdf($"/Pdf/GenerateInvoice?p_tr_id={sale}&comp_id=1&user_id=1&tr_type=1&bill_no2=1", "pdfimages", "-list {0}");
            Assert.Matches(@"image\s+20\s+10\s", list);
        }
        finally { Session.Sql("update companies set logo=null where id=1"); }
    }
}
