/*
 * Drives the running program over HTTP with one signed-in client shared by the class's tests. It
 * checks the rendered shell and partials, the registration of the compiled Razor views, and the
 * grid data and edit endpoints of the Currency screen. Ready caches the sign-in task in a static
 * field, so the first test that calls it signs in and later calls reuse that client. Tests that
 * change data first delete their own marker rows with raw SQL through Session.Sql, then act
 * through the screen's routes and read the tables back.
 */
using System.Net;
using System.Reflection;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Razor.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace PrileRex.Tests;

// The page shell, the compiled views, the data loader behind the grids, and the Currency screen, signed in.
[Collection("app")]
public class ShellTests(AppFixture app)
{
    /// <summary>
    /// Static because xUnit creates a new instance of the class for each test, and the sign-in
    /// should happen once for all of them.
    /// </summary>
    static Task<HttpClient>? ready;
    Task<HttpClient> Ready() => ready ??= Session.SignIn(app);

    static HttpRequestMessage Ajax(string url) => Session.Ajax(HttpMethod.Get, url);

    /// <summary>
    /// GetProperty throws when a key is missing, so every reply passed here must include
    /// totalCount, even one requested without requireTotalCount.
    /// </summary>
    static List<JsonElement> Rows(string json, out int total)
    {
        var d = JsonDocument.Parse(json).RootElement;
        total = d.GetProperty("totalCount").GetInt32();
        return d.GetProperty("data").EnumerateArray().ToList();
    }

    [Fact]
    public async Task Shell_shows_the_menu_and_opens_a_screen_reached_by_a_full_page_link()
    {
        var c = await Ready();
        var home = await c.GetAsync("/");
        var page = await home.Content.ReadAsStringAsync();
        Assert.Equal(HttpStatusCode.OK, home.StatusCode);
        Assert.Contains("id=\"top-menu\"", page);
        Assert.Contains("id=\"spa-container\"", page);
        // The menu entry is a real href, so it also works as a full page link, and it carries the
        // data-spa-link marker.
        Assert.Contains("href=\"/currency/load\" data-spa-link", page);
        Assert.Contains("/js/shared.js", page);

        // a screen opened outside the shell goes to the shell, which loads it as its first partial
        var direct = await c.GetAsync("/Currency/Index");
        // The client does not follow redirects, so the 302 itself is seen and its Location is
        // fetched by hand on the next line.
        Assert.Equal(HttpStatusCode.Redirect, direct.StatusCode);
        var shell = await c.GetStringAsync(direct.Headers.Location!.ToString());
        // The shell embeds the lower-case load route of the requested screen: /Currency/Index
        // leads to /currency/load.
        Assert.Contains("var initial = \"/currency/load\"", shell);

        // the screen's partial carries its breadcrumb from App_Data/HomeMenu.sitemap
        var partial = await (await c.SendAsync(Ajax("/currency/load"))).Content.ReadAsStringAsync();
        Assert.Contains("<a href=\"/currency/load\"", partial);
        Assert.Contains("breadcrumb-item", partial);
    }

    [Fact]
    public void Every_compiled_view_is_registered_under_a_path_the_view_engine_resolves()
    {
        var asm = typeof(Program).Assembly;
        var registered = asm.GetCustomAttributes<RazorCompiledItemAttribute>().ToList();
        var pages = asm.GetTypes().Where(t => !t.IsAbstract && typeof(RazorPageBase).IsAssignableFrom(t)).ToList();
        Assert.True(pages.Count >= 21, $"{pages.Count} compiled views");
        var engine = app.Factory.Services.GetRequiredService<ICompositeViewEngine>();
        var failed = new List<string>();
        foreach (var page in pages)
        {
            // A class without a RazorCompiledItem attribute cannot be looked up by path, so it is
            // reported at once.
            var item = registered.FirstOrDefault(a => a.Type == page);
            if (item == null) { failed.Add(page.Name + ": not registered"); continue; }
            // The ~ prefix makes GetView treat the identifier as an app-relative path rather than
            // as a view name, so no action context is needed.
            var found = engine.GetView(null, "~" + item.Identifier, isMainPage: false);
            // The view found must wrap this exact class; any other type means the path resolves to
            // a different page.
            if (!found.Success || ((RazorView)found.View).RazorPage.GetType() != page) failed.Add(item.Identifier);
        }
        // Failures are collected first so that a single run lists every broken view.
        Assert.Empty(failed);
    }

    [Fact]
    public async Task Data_loader_filters_searches_sorts_pages_and_counts_a_list()
    {
        var c = await Ready();
        // Clears rows left by an earlier run, so that these four codes are the only ones starting
        // with ZZ and the counts below hold.
        Session.Sql("delete from currency where code_name like 'ZZ%'");
        foreach (var (name, code) in new[] { ("عملة ألف", "ZZA"), ("عملة باء", "ZZB"), ("عملة جيم", "ZZC"), ("أخرى", "ZZD") })
            Assert.True((await c.PostAsync("/Currency/InsertCurrency", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["values"] = JsonSerializer.Serialize(new { name, code_name = code, fils_name = "x" }) }))).IsSuccessStatusCode);

        // Returns code_name for each row in reply order, so the order assertions test the server's
        // sort; the reply body becomes the failure message.
        async Task<List<string>> Codes(string query, int? expectTotal = null)
        {
            var r = await c.GetAsync("/Currency/GetItems?" + query);
            var s = await r.Content.ReadAsStringAsync();
            Assert.True(r.IsSuccessStatusCode, s);
            var rows = Rows(s, out var total);
            if (expectTotal != null) Assert.Equal(expectTotal, total);
            return rows.Select(x => x.GetProperty("code_name").GetString()!).ToList();
        }
        // Filters and sorts are JSON arrays carried in the query string, so they are
        // percent-escaped.
        string Q(string s) => Uri.EscapeDataString(s);

        // filter, descending sort, then a page of it, with the count of the whole filtered list
        var f = Q("[\"code_name\",\"startswith\",\"ZZ\"]");
        // Four codes start with ZZ; sorted descending they come D, C, B, A, and the total is 4.
        Assert.Equal(new[] { "ZZD", "ZZC", "ZZB", "ZZA" }, await Codes($"filter={f}&sort={Q("[{\"selector\":\"code_name\",\"desc\":true}]")}&requireTotalCount=true", 4));
        // skip=1 with take=2 on D, C, B, A leaves C, B, while totalCount stays 4, the size of the
        // whole filtered list rather than the page.
        Assert.Equal(new[] { "ZZC", "ZZB" }, await Codes($"filter={f}&sort={Q("[{\"selector\":\"code_name\",\"desc\":true}]")}&skip=1&take=2&requireTotalCount=true", 4));
        // groups: "and" with a negated "or", and comparison operators
        Assert.Equal(new[] { "ZZA", "ZZD" }, await Codes($"filter={Q("[[\"code_name\",\"startswith\",\"ZZ\"],\"and\",[\"!\",[[\"code_name\",\"=\",\"ZZB\"],\"or\",[\"code_name\",\"=\",\"ZZC\"]]]]")}&sort={Q("[\"code_name\"]")}"));
        // Two conditions with no operator between them are joined as "and": >= ZZC keeps C and D,
        // and <> ZZE removes neither.
        Assert.Equal(new[] { "ZZC", "ZZD" }, await Codes($"filter={Q("[[\"code_name\",\">=\",\"ZZC\"],[\"code_name\",\"<>\",\"ZZE\"]]")}&sort={Q("[\"code_name\"]")}"));
        // the select boxes' search (searchExpr/searchOperation/searchValue) and a lookup's byKey
        Assert.Equal(new[] { "ZZA", "ZZB", "ZZC" }, await Codes($"searchExpr={Q("\"name\"")}&searchOperation=contains&searchValue={Q("عملة")}&sort={Q("[\"code_name\"]")}"));
        // The first three names share the word searched for above and the fourth does not; here a
        // numeric id goes into the filter unquoted and must match exactly one row.
        var id = Convert.ToInt32(Session.Sql("select id from currency where code_name='ZZB'"));
        Assert.Equal(new[] { "ZZB" }, await Codes($"filter={Q($"[\"id\",\"=\",{id}]")}"));
    }

    [Fact]
    public async Task Currency_rows_and_their_prices_are_added_edited_and_deleted_through_the_screen_actions()
    {
        var c = await Ready();
        // Price rows that point at an earlier USD row are removed before that row.
        Session.Sql("delete from currency_price where curr_id in (select id from currency where code_name='USD')");
        Session.Sql("delete from currency where code_name='USD'");
        // The response body goes into the failure message, so a failing action shows the server's
        // error.
        async Task Ok(HttpResponseMessage r) => Assert.True(r.IsSuccessStatusCode, await r.Content.ReadAsStringAsync());
        // Builds the form the grid posts: values as a JSON string, plus key for updates only.
        // Deletes carry the key in the query string instead.
        FormUrlEncodedContent Values(string json, int? key = null) => new(key == null
            ? new Dictionary<string, string> { ["values"] = json }
            : new Dictionary<string, string> { ["key"] = key.ToString()!, ["values"] = json });

        await Ok(await c.PostAsync("/Currency/InsertCurrency", Values("{\"name\":\"دولار\",\"code_name\":\"USD\",\"fils_name\":\"سنت\"}")));
        var id = Convert.ToInt32(Session.Sql("select id from currency where code_name='USD'"));
        // the grid sends the whole row on update (onRowUpdating_all), as UpdateCurrency reads every field
        await Ok(await c.PutAsync("/Currency/UpdateCurrency", Values($"{{\"id\":{id},\"name\":\"دولار أمريكي\",\"code_name\":\"USD\",\"fils_name\":\"سنت\"}}", id)));
        Assert.Equal("دولار أمريكي", Session.Sql("select name from currency where id=@p0", id));

        // the price grid under the row sends the row's id as curr_id, the name GetDetails reads
        var screen = await (await c.SendAsync(Ajax("/currency/load"))).Content.ReadAsStringAsync();
        Assert.Contains("\"loadParams\":{\"curr_id\":data.id}", screen);
        await Ok(await c.PostAsync("/Currency/InsertDetails", Values($"{{\"curr_id\":{id},\"f_date\":\"2025-01-01\",\"price\":3.75}}")));
        // With requireTotalCount=true, n is the number of prices for this currency; one insert
        // gives 1.
        var prices = Rows(await c.GetStringAsync($"/Currency/GetDetails?curr_id={id}&requireTotalCount=true"), out var n);
        Assert.Equal(1, n);
        Assert.Equal(3.75m, prices[0].GetProperty("price").GetDecimal());
        // An id 1000 past the new one is expected to have no prices, which shows the list is
        // filtered by curr_id rather than returned whole.
        Assert.Empty(Rows(await c.GetStringAsync($"/Currency/GetDetails?curr_id={id + 1000}"), out _));
        // the units screen's item grid likewise sends unit_id
        var units = await (await c.SendAsync(Ajax("/units/load"))).Content.ReadAsStringAsync();
        Assert.Contains("\"loadParams\":{\"unit_id\":data.id}", units);

        // The price is deleted before its currency.
        await Ok(await c.DeleteAsync($"/Currency/DeleteDetails?key={prices[0].GetProperty("id").GetInt32()}"));
        await Ok(await c.DeleteAsync($"/Currency/DeleteCurrency?key={id}"));
        // Session.Sql gives null when the query returns no row.
        Assert.Null(Session.Sql("select id from currency where code_name='USD'"));
        // the default currency (id 0) is never deleted
        Assert.Equal(HttpStatusCode.NotFound, (await c.DeleteAsync("/Currency/DeleteCurrency?key=0")).StatusCode);
    }

    [Fact]
    public async Task A_currency_or_price_edit_that_posts_only_the_changed_field_keeps_the_others()
    {
        var c = await Ready();
        Session.Sql("delete from currency_price where curr_id in (select id from currency where code_name='QQP')");
        Session.Sql("delete from currency where code_name='QQP'");
        FormUrlEncodedContent Values(string json, int key) => new(new Dictionary<string, string> { ["key"] = key.ToString(), ["values"] = json });
        // The rows are inserted straight into the tables with "returning id", so only the partial
        // updates go through the screen actions.
        var id = Convert.ToInt32(Session.Sql("insert into currency(name,code_name,fils_name) values('جنيه','QQP','قرش') returning id"));
        var price = Convert.ToInt32(Session.Sql("insert into currency_price(curr_id,price,f_date) values(@p0,2,'2025-01-01') returning id", id));

        // a DevExtreme grid posts the key and the changed fields only
        Assert.True((await c.PutAsync("/Currency/UpdateCurrency", Values("{\"fils_name\":\"مليم\"}", id))).IsSuccessStatusCode);
        // concat_ws joins the three columns, so a single scalar read checks that name and
        // code_name survived an update that sent only fils_name.
        Assert.Equal("جنيه,QQP,مليم", Session.Sql("select concat_ws(',',name,code_name,fils_name) from currency where id=@p0", id));
        Assert.True((await c.PutAsync("/Currency/UpdateDetails", Values("{\"price\":2.5}", price))).IsSuccessStatusCode);
        // The float8 cast prints the price as 2.5 in a fixed form; f_date must still hold the
        // inserted date.
        Assert.Equal("2.5,2025-01-01", Session.Sql("select concat_ws(',',price::float8,f_date) from currency_price where id=@p0", price));
    }
}
