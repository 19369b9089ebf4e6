/*
 * Exercises e-invoicing through the program's routes. It registers, renews and stops a device on
 * the settings screen, submits a bill and checks the status, QR and signed XML stored on it, and
 * prints a bill of a branch without a device. Ready signs in and follows the sign-in redirects so
 * the device gets an e-mail. Once per process, behind a semaphore, it also seeds two branches, a
 * customer and an item. Bill writes a sale and its single line directly in SQL, so each test gets
 * a fresh bill, and the bill's branch decides which device applies, if any.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace PrileRex.Tests;

// E-invoicing, signed in, through the program's routes, against the gateway and Google sign-in stand-ins
// (scripts/test.sh starts them on 127.0.0.1:5190). Bills are written as their save writes them (the licence gate stops
// the save itself).
[Collection("app")]
public class ZatcaTests(AppFixture app)
{
    /// <summary>
    /// This VAT number is used for the device registrations and stays the company's tax number
    /// between tests; the refusal case changes it and then restores it.
    /// </summary>
    const string Vat = "300000000000003";
    /// <summary>
    /// A fixed customer id, inserted with "on conflict do nothing" so that reruns against the same
    /// database keep a single row.
    /// </summary>
    const int Cus = 9301;
    /// <summary>
    /// Makes concurrent Ready calls seed the data one at a time; item doubles as the done flag,
    /// with 0 meaning not seeded yet.
    /// </summary>
    static readonly SemaphoreSlim once = new(1, 1);
    static int item;

    // A signed-in client whose device has its e-mail from the Google sign-in (followed hop by hop), plus the test data.
    async Task<HttpClient> Ready()
    {
        var c = await Session.SignIn(app);
        var url = "/ZatcaSettings/GoogleLogin";
        // Follows at most six redirects by hand, since the client does not follow them. A relative
        // location is rebuilt as BaseAddress plus the path without its leading slash.
        for (int i = 0; i < 6 && url != null; i++)
        {
            var r = await c.GetAsync(url);
            url = r.Headers.Location?.ToString();
            if (url != null && url.StartsWith("/")) url = c.BaseAddress + url.TrimStart('/');
        }
        await once.WaitAsync();
        try
        {
            // Once item holds the id read back by name, later calls skip seeding.
            if (item == 0)
            {
                Session.Sql("insert into branches(id,name,comp_id,is_active,param1) values(2,'فرع الربط',1,1,'0'),(3,'فرع الإرسال',1,1,'0') on conflict do nothing");
                Session.Sql("insert into customers(id,comp_id,name,acc_p_id,is_active) values(@p0,1,'عميل نقدي',123,1) on conflict do nothing", Cus);
                Session.Sql("insert into items(name,comp_id,unit_id,is_active,barcode) values('صنف الفوترة',1,1,1,'930100')");
                item = Convert.ToInt32(Session.Sql("select id from items where name='صنف الفوترة'"));
            }
        }
        finally { once.Release(); }
        return c;
    }

    /// <summary>
    /// The request body for RegisterDevice; Environment_Type "2" matches environment_type=2 in the
    /// device card queries below.
    /// </summary>
    static object Registration(int br, string vat) => new
    {
        BranchId = br, Environment_Type = "2", VatNumber = vat, CrNumber = "1010000000", CommonName = "TST-" + br,
        OrganizationName = "شركة الاختبار", BrName = "فرع " + br, CountryCode = "SA", BusinessCategory = "Retail", Otp = "123456",
        address_parts = new { BuildingNumber = "1234", StreetName = "العليا", District = "السليمانية", PostalCode = "12345", City = "الرياض" },
    };

    static async Task<JsonElement> Json(HttpResponseMessage r) => JsonDocument.Parse(await r.Content.ReadAsStringAsync()).RootElement;

    // A sale of 2 × 50 with 15% VAT (115), written as the bill's save writes it.
    static int Bill(int br)
    {
        // bill_no2 is one past the highest number among tr_type 1 bills. The amount of 115 and tax
        // of 15 match the line: qty 2 at 50, with tax 15 at 15%.
        var id = Convert.ToInt32(Session.Sql(@"insert into bills(date_,tr_type,is_back,br_id,cus_id,cash_id,bill_type,comp_id,user_id,r_user_id,curr_id,curr_price,bill_no2,amount,d_amount,tax_amount,cost2,paid_amount)
            values(current_date,1,0,@p0,@p1,1,2,1,1,1,0,1,(select coalesce(max(bill_no2),0)+1 from bills where tr_type=1),115,0,15,0,0) returning id", br, Cus));
        Session.Sql(@"insert into bill_transactions(bill_id,item_id,unit_id,qty,qty_pr,qty_t,u_val,sls_u_price,cost_price,tax_id,tax_type_id,t_val,d_val,u_cost2,tax_per)
            values(@p0,@p1,1,2,2,2,1,50,0,1,1,15,0,0,15)", id, item);
        // An update that changes no value, so anything the database does on an update of bills
        // also happens for this bill.
        Session.Sql("update bills set id=id where id=@p0", id);
        return id;
    }

    [Fact]
    public async Task Settings_screen_registers_a_device_then_renews_and_stops_it()
    {
        var c = await Ready();
        // the screen, with the e-mail the sign-in stand-in gave
        var page = await c.GetAsync("/ZatcaSettings/Index");
        // The full-page route redirects; the screen's content comes from Load.
        Assert.Equal(HttpStatusCode.Redirect, page.StatusCode);
        var html = await (await c.SendAsync(new HttpRequestMessage(HttpMethod.Get, "/ZatcaSettings/Load"))).Content.ReadAsStringAsync();
        Assert.Contains("einvoice.test@example.com", html);
        Assert.Contains("registrationForm", html);

        // the gateway refuses a bad VAT number: nothing is stored
        var bad = await c.PostAsJsonAsync("/ZatcaSettings/RegisterDevice", Registration(2, "123"));
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        Assert.Contains("VAT number", (await Json(bad)).GetProperty("message").GetString());
        // count(*) comes back as a long, hence 0L.
        Assert.Equal(0L, Session.Sql("select count(*) from z_units where br_id=2"));

        var ok = await c.PostAsJsonAsync("/ZatcaSettings/RegisterDevice", Registration(2, Vat));
        Assert.True(ok.IsSuccessStatusCode, await ok.Content.ReadAsStringAsync());
        // Id is read as a long from the JSON but cast to int for the SQL parameter.
        var unit = (await Json(ok)).GetProperty("data").GetProperty("Id").GetInt64();
        // The query gives null unless device_id, taxer_id and egs_id were all filled, so a match
        // with 1 proves them too.
        Assert.Equal(1, Session.Sql("select is_active from z_units where id=@p0 and device_id is not null and taxer_id>0 and egs_id>0", (int)unit));
        // Registration also writes the address parts, comma-joined in order, to the branch, and
        // the CR number to the company.
        Assert.Equal("1234,العليا,السليمانية,12345,الرياض", Session.Sql("select z_address from branches where id=2"));
        Assert.Equal("1010000000", Session.Sql("select cr_no from companies where id=1"));

        // the device card; a second registration of the same branch, environment and device is refused
        var card = await Json(await c.GetAsync("/ZatcaSettings/GetDevice?branchId=2&environment_type=2"));
        Assert.True(card.GetProperty("exists").GetBoolean());
        Assert.Equal(Vat, card.GetProperty("device").GetProperty("tax_no").GetString());
        // The card is looked up per environment, so the other environment finds nothing.
        Assert.False((await Json(await c.GetAsync("/ZatcaSettings/GetDevice?branchId=2&environment_type=1"))).GetProperty("exists").GetBoolean());
        Assert.Equal(HttpStatusCode.BadRequest, (await c.PostAsJsonAsync("/ZatcaSettings/RegisterDevice", Registration(2, Vat))).StatusCode);

        Assert.True((await c.PostAsJsonAsync("/ZatcaSettings/UpdateAutoSendToZatca", new { unitId = unit, autoSendToZatca = true })).IsSuccessStatusCode);
        Assert.Equal(1, Session.Sql("select auto_ from z_units where id=@p0", (int)unit));

        var renew = await c.PostAsJsonAsync("/ZatcaSettings/RenewOtp", new { unitId = unit, otp = "654321" });
        Assert.True(renew.IsSuccessStatusCode, await renew.Content.ReadAsStringAsync());
        Assert.Equal("654321", Session.Sql("select otp from z_units where id=@p0 and is_active=1", (int)unit));

        var stop = await c.PostAsync("/ZatcaSettings/StopOtp", new FormUrlEncodedContent(new Dictionary<string, string> { ["unitId"] = unit.ToString() }));
        Assert.True(stop.IsSuccessStatusCode, await stop.Content.ReadAsStringAsync());
        // After the stop the unit is inactive and the card reports no device.
        Assert.Equal(0, Session.Sql("select is_active from z_units where id=@p0", (int)unit));
        Assert.False((await Json(await c.GetAsync("/ZatcaSettings/GetDevice?branchId=2&environment_type=2"))).GetProperty("exists").GetBoolean());
        // a stopped unit can no longer be renewed
        Assert.Equal(HttpStatusCode.BadRequest, (await c.PostAsJsonAsync("/ZatcaSettings/RenewOtp", new { unitId = unit, otp = "111111" })).StatusCode);
    }

    [Fact]
    public async Task A_bill_of_a_branch_with_a_device_is_submitted_and_keeps_status_QR_and_XML()
    {
        var c = await Ready();
        var reg = await c.PostAsJsonAsync("/ZatcaSettings/RegisterDevice", Registration(3, Vat));
        Assert.True(reg.IsSuccessStatusCode, await reg.Content.ReadAsStringAsync());
        var bill = Bill(3);

        var r = await c.PostAsJsonAsync("/Bills/zatca_submit", bill);
        Assert.True(r.IsSuccessStatusCode, await r.Content.ReadAsStringAsync());
        // The reply points to the bill's edit page, with the transaction type as t.
        Assert.Equal($"/Bills/Edit/{bill}?t=1", (await Json(r)).GetProperty("url").GetString());

        Assert.Equal("REPORTED", Session.Sql("select s.name from bills b join z_status s on s.id=b.z_status where b.id=@p0", bill));
        Assert.StartsWith("REPORTED|PASS", (string)Session.Sql("select z_reply from bills where id=@p0", bill)!);
        // The branch's active unit has an icv of 1 after this first bill.
        Assert.Equal(1L, Session.Sql("select icv from z_units where br_id=3 and is_active=1"));
        // the QR is the gateway's TLV: seller, VAT number, time, total 115.00, VAT 15.00 …
        var qr = Convert.FromBase64String((string)Session.Sql("select qr from bills where id=@p0", bill)!);
        var tags = new Dictionary<int, string>();
        // Each record is a tag byte, a length byte, then that many UTF-8 bytes, so the next record
        // starts 2 + length further on. For example, tag 2 with the 15-character VAT number spans
        // i to i+16, and the next record begins at i+17.
        for (int i = 0; i + 1 < qr.Length; i += 2 + qr[i + 1]) tags[qr[i]] = Encoding.UTF8.GetString(qr, i + 2, qr[i + 1]);
        Assert.Equal(Vat, tags[2]);
        Assert.Equal("115.00", tags[4]);
        Assert.Equal("15.00", tags[5]);
        // Tag 6 must equal the invoice hash stored on the bill.
        Assert.Equal(Session.Sql("select z_inv_hash from bills where id=@p0", bill), tags[6]);

        // the signed XML is downloadable
        var xml = await c.GetAsync($"/Bills/DownloadById/{bill}?t=1");
        Assert.Equal(HttpStatusCode.OK, xml.StatusCode);
        var text = await xml.Content.ReadAsStringAsync();
        Assert.Contains($"<cbc:ID>{bill}</cbc:ID>", text);
        Assert.Contains("ecdsa-sha256", text);

        // a bill already reported is not sent again
        Assert.Equal(HttpStatusCode.NotFound, (await c.PostAsJsonAsync("/Bills/zatca_submit", bill)).StatusCode);
        // the gateway's refusal reaches the caller: the company's VAT number is no longer the unit's
        var other = Bill(3);
        // The company's tax number is changed only for this submission and restored in finally, so
        // later tests see the registered number.
        Session.Sql("update companies set tax_no='399999999999993' where id=1");
        try
        {
            var refused = await c.PostAsJsonAsync("/Bills/zatca_submit", other);
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("seller VAT number", await refused.Content.ReadAsStringAsync());
            // A refused bill keeps z_status 0.
            Assert.Equal(0, Session.Sql("select z_status from bills where id=@p0", other));
        }
        finally { Session.Sql("update companies set tax_no=@p0 where id=1", Vat); }
        // from another browser (a device without the branch's unit) the invoice cannot be built: refused, nothing sent
        var elsewhere = Bill(3);
        // Calling Ready again gives a fresh client; seeding is skipped because item is already
        // set.
        var refusedHere = await (await Ready()).PostAsJsonAsync("/Bills/zatca_submit", elsewhere);
        Assert.Equal(HttpStatusCode.BadRequest, refusedHere.StatusCode);
        Assert.Contains("Invalid invoice", await refusedHere.Content.ReadAsStringAsync());
        // z_reply stays null, so no gateway reply was stored.
        Assert.Null(Session.Sql("select z_reply from bills where id=@p0", elsewhere));
    }

    [Fact]
    public async Task Printing_a_bill_of_a_branch_without_a_device_gives_its_simplified_QR()
    {
        var c = await Ready();
        var bill = Bill(1);
        // with e-invoicing on (system setting 18), as a Saudi company has it
        Session.Sql("update sys_conf set value_='1' where id=18");
        HttpResponseMessage pdf;
        // The setting is reset in finally even if the request throws, so other tests run with it
        // off.
        try { pdf = await c.GetAsync($"/Pdf/GenerateInvoice?p_tr_id={bill}&comp_id=1&user_id=1&tr_type=1&bill_no2=1"); }
        finally { Session.Sql("update sys_conf set value_='0' where id=18"); }
        Assert.Equal(HttpStatusCode.OK, pdf.StatusCode);
        Assert.Equal("application/pdf", pdf.Content.Headers.ContentType?.MediaType);

        var qr = Convert.FromBase64String((string)Session.Sql("select qr from bills where id=@p0", bill)!);
        // The first record has tag 1. The second record starts at 2 + the first length, and its
        // value starts two bytes later. For example, a first length of 10 puts tag 2's length at
        // byte 13 and its value from byte 14.
        Assert.Equal(1, qr[0]);
        Assert.Equal(Vat, Encoding.UTF8.GetString(qr, 2 + qr[1] + 2, qr[2 + qr[1] + 1]));
        // No unit was used, so z_unit_id stays null, yet a QR and an XML file are still written.
        Assert.Null(Session.Sql("select z_unit_id from bills where id=@p0", bill));
        var file = (string)Session.Sql("select xml_file from bills where id=@p0", bill)!;
        var xml = await c.GetAsync($"/Bills/DownloadById/{bill}?t=1");
        Assert.Equal(HttpStatusCode.OK, xml.StatusCode);
        Assert.Contains("0200000", await xml.Content.ReadAsStringAsync());
        Assert.EndsWith(".xml", file);
    }
}
