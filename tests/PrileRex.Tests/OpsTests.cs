/*
 * Drives the program's Excel import, backup and restore, session status, update check and deploy
 * proxy routes over HTTP, then checks the results in the responses and directly in the database
 * through Session.Sql. Xlsx builds workbooks in memory and Upload sends them; Import wraps Upload
 * and also asserts success, and Errors reads the rejected rows back. Most tests sign in first with
 * Session.SignIn, while the anonymous checks use a fresh app.Client(). Every test in the "app"
 * collection shares one database, so the assertions look for names used only by that test rather
 * than absolute counts.
 */
using System.IO.Compression;
using System.Net;
using System.Security;
using System.Text;
using System.Text.Json;

namespace PrileRex.Tests;

// Excel import, backup and restore, update check, deploy proxy and session status, through the program's routes.
// The update server and deploy agent are the stand-ins (stubs/StandIns) that scripts/test.sh starts on 127.0.0.1:5190,
// where AppSettings:update_url and deploy_url point.
[Collection("app")]
public class OpsTests(AppFixture app)
{
    static JsonElement Json(string s) => JsonDocument.Parse(s).RootElement;

    // A workbook as a spreadsheet program writes it: a zip of XML parts, one sheet, numbers as values, text inline.
    static byte[] Xlsx(params object[][] rows)
    {
        // Holds the sheetData rows. Each row and cell carries its r reference, so the first array
        // is row 1 and its first value is cell A1.
        var sheet = new StringBuilder();
        for (int r = 0; r < rows.Length; r++)
        {
            sheet.Append($"<row r=\"{r + 1}\">");
            for (int c = 0; c < rows[r].Length; c++)
            {
                // The column letter is 'A' plus the index, one letter per column: index 0 on row 1
                // gives A1, and index 6 gives G1, which covers the seven-column headers used here.
                var cell = $"{(char)('A' + c)}{r + 1}";
                // A null writes no cell, so the row just has a gap at that column. int, decimal
                // and double are written as numeric values in the invariant culture, so 7.5 stays
                // "7.5" under any locale. Anything else becomes an XML-escaped inline string.
                sheet.Append(rows[r][c] switch
                {
                    null => "",
                    int or decimal or double => $"<c r=\"{cell}\"><v>{Convert.ToString(rows[r][c], System.Globalization.CultureInfo.InvariantCulture)}</v></c>",
                    var v => $"<c r=\"{cell}\" t=\"inlineStr\"><is><t>{SecurityElement.Escape(v.ToString())}</t></is></c>",
                });
            }
            sheet.Append("</row>");
        }
        const string head = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";
        const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        // The smallest set of package parts: content types, the root relationship to the workbook,
        // a workbook listing one sheet, its relationship to sheet1.xml, and that sheet holding the
        // rows built above.
        var parts = new Dictionary<string, string>
        {
            ["[Content_Types].xml"] = head + "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
            ["_rels/.rels"] = head + "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                $"<Relationship Id=\"rId1\" Type=\"{rel}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
            ["xl/workbook.xml"] = head + $"<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"{rel}\">" +
                "<sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
            ["xl/_rels/workbook.xml.rels"] = head + "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                $"<Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
            ["xl/worksheets/sheet1.xml"] = head + "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" +
                sheet + "</sheetData></worksheet>",
        };
        using var ms = new MemoryStream();
        // The archive is disposed before ToArray because the zip's central directory is only
        // written on dispose. leaveOpen true keeps the memory stream readable after that.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var (name, xml) in parts)
                using (var w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(xml);
        return ms.ToArray();
    }

    static async Task<HttpResponseMessage> Upload(HttpClient c, int table_id, byte[] xlsx, string name = "import.xlsx")
    {
        // Posts the workbook as the upload form does: the file under excelFile, the target
        // table_id, and comp_id fixed at 1. Upload returns the raw response so callers can also
        // check redirects.
        var form = new MultipartFormDataContent
        {
            { new ByteArrayContent(xlsx), "excelFile", name },
            { new StringContent(table_id.ToString()), "table_id" },
            { new StringContent("1"), "comp_id" },
        };
        return await c.PostAsync("/Excel/UploadExcel", form);
    }

    static async Task<JsonElement> Import(HttpClient c, int table_id, byte[] xlsx)
    {
        var r = await Upload(c, table_id, xlsx);
        var body = await r.Content.ReadAsStringAsync();
        // Puts the body in the failure message, so a server error shows its text when the status
        // is not 200.
        Assert.True(r.StatusCode == HttpStatusCode.OK, body);
        return Json(body);
    }

    /// <summary>
    /// Reads the rejected rows of the last import for a table from the data array. The first test
    /// shows that a second call comes back empty, so each batch can be read only once.
    /// </summary>
    static async Task<JsonElement[]> Errors(HttpClient c, int table_id) =>
        Json(await c.GetStringAsync($"/Excel/GetErrors?table_id={table_id}")).GetProperty("data").EnumerateArray().ToArray();

    [Fact]
    public async Task Excel_import_of_items_imports_the_good_rows_and_shows_the_bad_one()
    {
        var c = await Session.SignIn(app);
        // Sent as an XMLHttpRequest. The file input's id proves the import screen rendered.
        var page = await c.SendAsync(Session.Ajax(HttpMethod.Get, "/excel/load?t=1"));
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        Assert.Contains("id=\"excelFile\"", await page.Content.ReadAsStringAsync());

        // A header row, then three rows. The first is full. The second has a name, a price and
        // zeros, with its group left null. The third has a text price.
        var res = await Import(c, 1, Xlsx(
            ["الاسم", "المجموعة", "السعر", "الكمية", "التكلفة", "الوحدة", "الباركود"],
            ["قلم إكسل", "أدوات إكسل", 7.5, 4, 3, "حبة", "770001"],
            ["دفتر إكسل", null, 12, 0, 0],
            ["ممحاة إكسل", null, "غالي", 1, 1]));
        // The pen and the notebook are imported (ret 2) and the eraser is rejected (cnt 1).
        Assert.Equal(2, res.GetProperty("ret").GetInt32());
        Assert.Equal(1, res.GetProperty("cnt").GetInt32());

        // The full row is checked in each table it lands in: price in item_price, group name in
        // item_type, and barcode on the item's own unit in unit_item.
        Assert.Equal(7.5m, Convert.ToDecimal(Session.Sql("select p.sls_u_price from items i join item_price p on p.item_id=i.id where i.name='قلم إكسل'")));
        Assert.Equal("أدوات إكسل", Session.Sql("select t.name from items i join item_type t on t.id=i.item_type_id where i.name='قلم إكسل'"));
        Assert.Equal("770001", Session.Sql("select u.barcode from items i join unit_item u on u.item_id=i.id and u.unit_id=i.unit_id where i.name='قلم إكسل'"));
        // the opening stock (4 × 3) is posted to the branch's inventory account
        Assert.Equal(12m, Convert.ToDecimal(Session.Sql("select sum(t.out) from transactions t join items i on i.id=t.item_id where t.bill_id=-4 and i.name='قلم إكسل'")));
        // The notebook is imported despite its empty group; the eraser with its text price is not.
        Assert.Equal(1L, Session.Sql("select count(*) from items where name='دفتر إكسل'"));
        Assert.Equal(0L, Session.Sql("select count(*) from items where name='ممحاة إكسل'"));

        var errors = await Errors(c, 1);
        var bad = Assert.Single(errors);
        Assert.Equal("ممحاة إكسل", bad.GetProperty("f1").GetString());
        Assert.Equal("قيمة رقمية غير صحيحة", bad.GetProperty("error").GetString());
        // A second read is empty because the first one consumed the errors.
        Assert.Empty(await Errors(c, 1));

        // the same file again: its items exist now, so every row is an error and nothing is added
        res = await Import(c, 1, Xlsx(["الاسم"], ["قلم إكسل"], ["دفتر إكسل"]));
        // ret 0 means no row was imported. The count below confirms the pen was not duplicated.
        Assert.Equal(0, res.GetProperty("ret").GetInt32());
        Assert.All(await Errors(c, 1), e => Assert.Equal("الصنف موجود مسبقاً", e.GetProperty("error").GetString()));
        Assert.Equal(1L, Session.Sql("select count(*) from items where name='قلم إكسل'"));

        // without a session the upload goes to the sign-in page
        var anon = await Upload(app.Client(), 1, Xlsx(["الاسم"], ["صنف بلا جلسة"]));
        // An anonymous upload is redirected to sign-in, whereas the deploy proxy answers 401.
        Assert.Equal(HttpStatusCode.Redirect, anon.StatusCode);
        Assert.Contains("/Account/Login", anon.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task Excel_import_of_opening_balances_and_of_the_chart_of_accounts()
    {
        var c = await Session.SignIn(app);
        // The chart-of-accounts import screen (t=3) must load before its import.
        Assert.Equal(HttpStatusCode.OK, (await c.SendAsync(Session.Ajax(HttpMethod.Get, "/excel/load?t=3"))).StatusCode);

        // chart of accounts: a group under 123 (customers), an account under the new group (by name), a bad parent
        var res = await Import(c, 3, Xlsx(
            ["الاسم", "الرئيسي", "النوع", "الهاتف", "العنوان", "البريد", "الرقم الضريبي"],
            ["عملاء إكسل", 123, 0],
            ["عميل إكسل", "عملاء إكسل", 1, "0500000001", "الرياض", "", "300000000000003"],
            ["عميل يتيم", "لا يوجد", 1]));
        // The group and the account placed under it are imported; the row whose parent name
        // matches nothing is rejected.
        Assert.Equal(2, res.GetProperty("ret").GetInt32());
        Assert.Equal(1, res.GetProperty("cnt").GetInt32());
        // The new group is found by name under parent 123, and its id must begin with the parent's
        // digits.
        var group = Convert.ToInt64(Session.Sql("select id from account_tree where name='عملاء إكسل' and parent_id=123"));
        Assert.StartsWith("123", group.ToString());
        // @p0 is bound to the group id through Session.Sql's numbered parameters.
        var acc_no = Convert.ToInt64(Session.Sql("select acc_no from customers where name='عميل إكسل' and acc_p_id=@p0", group));
        // An account's number is derived from its group's id: the first one gets group × 10000 +
        // 1, so a group 1231 would give 12310001.
        Assert.Equal(group * 10000 + 1, acc_no);
        Assert.Equal("الحساب الرئيسي غير موجود", Assert.Single(await Errors(c, 3)).GetProperty("error").GetString());

        // opening balances: a debit by account number, a credit by account name, a row with neither amount
        res = await Import(c, 2, Xlsx(
            ["رقم الحساب", "اسم الحساب", "العملة", "مدين", "دائن", "التاريخ", "التفاصيل"],
            [acc_no.ToString(), null, null, 250, 0, "2025-01-01", "رصيد أول المدة"],
            [null, "البنك", "SAR", 0, 40],
            [null, "البنك", null, 0, 0]));
        // The debit row and the credit row are imported; the row with both amounts zero is
        // rejected.
        Assert.Equal(2, res.GetProperty("ret").GetInt32());
        Assert.Equal(1, res.GetProperty("cnt").GetInt32());
        // The customer created by the chart import above is the account the 250 debit was posted
        // to, by its acc_no.
        var cus = Convert.ToInt32(Session.Sql("select id from customers where name='عميل إكسل'"));
        // as the opening screen reads them back: the account as cus_id is a debit, as t_cus_id a credit, against capital -14
        Assert.Equal(250m, Convert.ToDecimal(Session.Sql("select out from transactions where bill_id=-1 and cus_id=@p0 and t_cus_id=-14 and fund_id=-14 and date_='2025-01-01'", cus)));
        // The 40 credit, given by account name rather than number, is found with -14 as cus_id.
        Assert.Equal(40m, Convert.ToDecimal(Session.Sql("select sum(out) from transactions where bill_id=-1 and cus_id=-14 and t_cus_id=2")));
        // The only rejected row is the one with neither amount.
        Assert.Equal("أدخل مبلغاً مديناً أو دائناً", Assert.Single(await Errors(c, 2)).GetProperty("error").GetString());
    }

    [Fact]
    public async Task Backup_then_restore_brings_back_a_deleted_row()
    {
        var c = await Session.SignIn(app);
        var page = await c.SendAsync(Session.Ajax(HttpMethod.Get, "/backup/load"));
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        Assert.Contains("id=\"backupFile\"", await page.Content.ReadAsStringAsync());

        // A marker unit is inserted before the backup and deleted after it, so its return proves
        // the restore.
        Session.Sql("insert into units(name) values('وحدة النسخ')");
        // sys_conf row 22 is first set to an old date, so the later assertion shows that saving a
        // backup wrote today's date there.
        Session.Sql("update sys_conf set value_='2000-01-01' where id=22");
        var saved = await c.PostAsync("/Backup/SaveBackup", null);
        Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
        var file = await saved.Content.ReadAsByteArrayAsync();
        // PGDMP is the signature at the start of a pg_dump custom-format archive.
        Assert.Equal("PGDMP", Encoding.ASCII.GetString(file, 0, 5));
        Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Session.Sql("select value_ from sys_conf where id=22"));
        // The download name begins with the database name and an underscore. The same name is sent
        // back with the restore upload.
        var name = saved.Content.Headers.ContentDisposition!.FileName!.Trim('"');
        Assert.StartsWith(Session.Db + "_", name);

        Session.Sql("delete from units where name='وحدة النسخ'");
        var form = new MultipartFormDataContent { { new ByteArrayContent(file), "backupFile", name } };
        var restored = await c.PostAsync("/Backup/RestoreBackup", form);
        // The restore's body becomes the failure message if it does not answer 200.
        Assert.True(restored.StatusCode == HttpStatusCode.OK, await restored.Content.ReadAsStringAsync());
        // The deleted marker unit is back, so the restore replaced the current data with the saved
        // dump.
        Assert.Equal(1L, Session.Sql("select count(*) from units where name='وحدة النسخ'"));

        // without a session there is no backup
        Assert.Equal(HttpStatusCode.Redirect, (await app.Client().PostAsync("/Backup/SaveBackup", null)).StatusCode);
    }

    [Fact]
    public async Task Session_status_before_and_after_sign_in_and_its_backup_stream()
    {
        var c = app.Client();
        // Logs out first, so this client's status is read without a session.
        await c.GetAsync("/Account/Logout");
        var before = Json(await c.GetStringAsync("/api/session/status"));
        Assert.False(before.GetProperty("hasSession").GetBoolean());
        // Without a session the backup stream fails with 500 instead of redirecting to sign-in.
        Assert.Equal(HttpStatusCode.InternalServerError, (await c.GetAsync("/api/session/backup")).StatusCode);

        c = await Session.SignIn(app);
        var after = Json(await c.GetStringAsync("/api/session/status"));
        Assert.True(after.GetProperty("hasSession").GetBoolean());
        // userId comes back as a JSON string, not a number.
        Assert.Equal("0", after.GetProperty("userId").GetString());
        Assert.Equal(23, after.GetProperty("page").GetInt32());

        // The same reset of row 22 as in the backup test, so the stream is shown to update it too.
        Session.Sql("update sys_conf set value_='2000-01-01' where id=22");
        var backup = await c.GetAsync("/api/session/backup");
        Assert.Equal(HttpStatusCode.OK, backup.StatusCode);
        Assert.Equal("PGDMP", Encoding.ASCII.GetString((await backup.Content.ReadAsByteArrayAsync())[..5]));
        Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Session.Sql("select value_ from sys_conf where id=22"));
    }

    [Fact]
    public async Task Update_check_compares_version_json_with_the_update_server()
    {
        var r = await app.Client().GetAsync("/api/UpdateCheck/check");
        var body = await r.Content.ReadAsStringAsync();
        Assert.True(r.StatusCode == HttpStatusCode.OK, body);
        var j = Json(body);
        Assert.True(j.GetProperty("isNewAvailable").GetBoolean());
        Assert.Equal("1.0.0", j.GetProperty("currentVersion").GetString());
        Assert.Equal("1.0.1", j.GetProperty("newVersion").GetString());
        Assert.StartsWith("http://127.0.0.1:5190/", j.GetProperty("downloadUrl").GetString());
    }

    [Fact]
    public async Task Deploy_proxy_status_reports_the_deploy_it_relayed()
    {
        // the settings page's update button: a signed-in user starts the deploy, a caller without a session does not
        Assert.Equal(HttpStatusCode.Unauthorized, (await app.Client().PostAsync("/api/DeployProxy/Deploy", null)).StatusCode);
        var c = await Session.SignIn(app);
        // The request counter is read first because earlier deploys may already have been counted;
        // this deploy must raise it by exactly one.
        var before = Json(await c.GetStringAsync("/api/DeployProxy/Status")).GetProperty("requests").GetInt32();
        var deploy = await c.PostAsync("/api/DeployProxy/Deploy", null);
        Assert.Equal(HttpStatusCode.OK, deploy.StatusCode);
        var st = Json(await c.GetStringAsync("/api/DeployProxy/Status"));
        Assert.Equal(before + 1, st.GetProperty("requests").GetInt32());
        // The relayed log lines must include the end-of-deploy line reporting ok=True.
        Assert.Contains(st.GetProperty("lastLines").EnumerateArray(), l => l.GetString()!.StartsWith("=== DEPLOY END (ok=True"));
        // Start and Ping are checked only for their answers: a data:true body and a 200.
        Assert.Equal("{\"data\":true}", await (await c.PostAsync("/api/DeployProxy/Start", null)).Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/api/DeployProxy/Ping")).StatusCode);
    }
}
