/*
 * Serves the home pages. Index and Default each start a background database update, send the user
 * to login when reset_sessions_info reports true, and render the "Default" view with a list of
 * menu headers. GetHeaders builds those headers from App_Data/HomeMenu.xml: GetHeaderItems reads
 * each header's Text and asks GetMenuItems for that menu's child elements. TopMenuViewComponent
 * decides whether headers and items are visible from their permission id strings. Index also sends
 * the user to login when config row 18 is "1" and the session user's stored hash still verifies
 * against "admin".
 */
using mohaseb;

using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using PrileRex.ViewComponents;
using Newtonsoft.Json;
using Npgsql;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;

public class HomeController : ControlBase
{
    private readonly dbcontext _context;
    private readonly IMemoryCache _cache;
    private readonly IBackgroundTaskQueue _taskQueue;
    private readonly IPermissionService _permissionService;
    private readonly IWebHostEnvironment _env;

    public HomeController(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService, IWebHostEnvironment env)
    {
        _context = context;
        _cache = memoryCache;
        _taskQueue = taskQueue;
        _permissionService = permissionService;
        _env = env;
    }

    public IActionResult Privacy()
    {
        return PartialView();
    }

    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error()
    {
        return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
    }
    /// <summary>
    /// define_db runs on the request thread, then update_db runs on a thread-pool task that is not
    /// awaited. The request therefore continues at once, and an exception inside the task is not
    /// observed here.
    /// </summary>
    public void update_db_thread()
    {
        DB.fun f = define_db();

        Task.Run(() => { f.update_db(_cache); });
    }

    public IActionResult Index()
    {
        update_db_thread();
        if (reset_sessions_info())
            return redirect_login();

        // The check below runs only when row 18 holds exactly "1"; a missing row or any other
        // value skips it.
        bool x = _context.sys_confs.Any(x => x.id == 18 && x.value_ == "1");
        if (x)
        {
            // The session value is compared with the user id as a string. With no session value no
            // user matches, so default_password stays false.
            var user_ = _context.users.FirstOrDefault(x => x.id.ToString() == SessionHelper.GetSessionValue("user_id"));
            bool default_password = user_ != null && new PasswordHasher<user>().VerifyHashedPassword(user_, user_.pw, "admin") != PasswordVerificationResult.Failed;
            if (default_password)
            {
                System.Console.WriteLine($"user_id={default_password}");
                return redirect_login();
            }
        }

        List<HeaderItem> headers = GetHeaders();

        return View("Default", headers);
    }
    public IActionResult Default()
    {
        update_db_thread();
        if (reset_sessions_info())
            return redirect_login();

        List<HeaderItem> headers = GetHeaders();

        // The controllers send the page under several names (p, page, load, f, note …): take the first that is a path.
        string partialViewName = HttpContext.Request.Query.Select(q => q.Value.ToString()).FirstOrDefault(v => v.StartsWith("/"));
        // Only the first query value starting with "/" is used: ?p=/Reports/List sets
        // InitialPartial to "/Reports/List". With no such value, _DefaultContent is returned as a
        // partial.
        if (!string.IsNullOrEmpty(partialViewName))
        {
            ViewBag.InitialPartial = partialViewName;
            return View("Default", headers);
        }

        // Default action behavior
        return PartialView("_DefaultContent", headers);
    }

    public List<HeaderItem> GetHeaders()
    {
        // Each entry pairs a HomeMenu.xml Menu Name with semicolon-separated permission ids. Only
        // "-4" and "-1" keep parent_ true for get_p_visible.
        List<HeaderItem> headers =
        [
            GetHeaderItems("-4", "5"),
            GetHeaderItems("-3", "33;34;35;36;18", false),
            GetHeaderItems("-5", "1;10;15;16;13;30", false),
            GetHeaderItems("-2", "9;12;29;28;7;6;8;18", false),
            GetHeaderItems("-1", "1;4"),
        ];
        return headers;
    }

    public List<MenuItem> GetMenuItems(string name_id, string p_ids)
    {
        // The file is loaded on every call, so one GetHeaders call reads it ten times: five
        // headers, each loaded here and in GetHeaderItems.
        string xmlPath = Path.Combine(Directory.GetCurrentDirectory(), "App_Data", "HomeMenu.xml");
        XDocument xmlDoc = XDocument.Load(xmlPath);

        // name_id goes straight into the XPath literal, and every child element of the matching
        // Menu becomes an item. A missing NavigateUrl or NavigateUrl2 makes Replace throw, while a
        // missing cnt becomes 0.
        List<MenuItem> Menus = xmlDoc.XPathSelectElements($"//Menus/Menu[@Name='{name_id}']/*")
            .Select(x => new MenuItem
            {
                Text = (string)x.Attribute("Text"),
                NavigateUrl = ((string)x.Attribute("NavigateUrl")).Replace(".aspx", ""),
                url2 = ((string)x.Attribute("NavigateUrl2")).Replace(".aspx", ""),
                IconCssClass = (string)x.Attribute("IconCssClass"),
                Count = int.Parse((string)x.Attribute("cnt") ?? "0"),
                badge_title = get_badge_title(int.Parse((string)x.Attribute("cnt") ?? "0")),
                p = x.Attribute("p")?.Value, // Read the 'p' attribute (nullable

                visible_style = TopMenuViewComponent.get_visible(x.Attribute("p")?.Value ?? "", false)
            })
            .ToList();

        return Menus;
    }

    public HeaderItem GetHeaderItems(string name_id, string p_ids, bool parent_ = true)
    {
        string xmlPath = Path.Combine(Directory.GetCurrentDirectory(), "App_Data", "HomeMenu.xml");
        XDocument xmlDoc = XDocument.Load(xmlPath);

        // The name must match a Menu element; otherwise headerElement is null and reading its Text
        // throws.
        var headerElement = xmlDoc.XPathSelectElements("//Menus/*").FirstOrDefault(m => (string)m.Attribute("Name") == (name_id ?? ""));
        string headerName = (string)headerElement.Attribute("Text");

        return new HeaderItem
        {
            name_id = name_id,
            p_ids = p_ids,
            visible_style = TopMenuViewComponent.get_p_visible(p_ids, parent_) ? " " : " display:none ",
            Name = headerName,
            Items = GetMenuItems(name_id, p_ids)
        };
    }

    public string get_badge_title(int cnt)
    {
        // Only cnt 12 and 15 produce a badge: 12 shows the total user count and 15 shows config
        // "22". Any other value, including the default 0, gives an empty title.
        if (!new int[] { 12, 15 }.Contains(cnt))
            return "";
        if (cnt == 12)
            return _context.users.Count().ToString();
        else if (cnt == 15)
            return get_sys_conf("22");

        return "";
    }

    public IActionResult Index2()
    {
        List<string> data = LoadXmlData("path_to_TopMenu.xml");
        ViewData["TopMenu"] = data; // Pass this by some mechanism accessible from ViewComponent
        return PartialView();
    }

    private List<string> LoadXmlData(string path)
    {
        // This is just an example of loading static data
        return new List<string> { "Menu Item 1", "Menu Item 2", "Menu Item 3" };
    }
}
