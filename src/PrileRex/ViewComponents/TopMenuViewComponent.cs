/*
 * Builds the two-level top menu from the sitemap file and hides entries the session's page list
 * does not allow. InvokeAsync maps the children of the root's first siteMapNode, and their
 * children, to MenuItem objects. Each entry gets an inline CSS style from get_visible, which looks
 * its page id up in the "pages" DataTable in session. A parent with children then takes its style
 * from its first visible child, so it is hidden when none is visible. get_p_visible is a separate
 * boolean check by parent group or page id.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using PrileRex.Services;
using System.Xml.Linq;

namespace PrileRex.ViewComponents
{
    public class TopMenuViewComponent : ViewComponent
    {
        private readonly IStringLocalizer<TopMenuViewComponent> _localizer;

        public TopMenuViewComponent(IStringLocalizer<TopMenuViewComponent> localizer)
        {
            _localizer = localizer;
        }

        public async Task<IViewComponentResult> InvokeAsync()
        {
            string sitemapPath = "App_Data/SideMenu.sitemap";

            // The path is relative to the working directory, and the file is read synchronously on
            // every invocation.
            string sitemapText = System.IO.File.ReadAllText(sitemapPath);

            // Sitemap elements live in this namespace; Element and Elements must use it or they
            // find nothing.
            XNamespace ns = "http://schemas.microsoft.com/AspNet/SiteMap-File-1.0";
            XDocument xmlDoc = XDocument.Parse(sitemapText);

            // الذهاب للعنصر siteMapNode
            var homeNode = xmlDoc
                .Root?
                .Element(ns + "siteMapNode");


            // تحويل العناصر الفرعية
            var menuItems = homeNode
                .Elements(ns + "siteMapNode")
                .Select(m => new MenuItem
                {
                    Text = m.Attribute("title")?.Value,
                    NavigateUrl = m.Attribute("url")?.Value.Replace(".aspx", ""),
                    url2 = m.Attribute("url2")?.Value.Replace(".aspx", ""),
                    IconCssClass = m.Attribute("IconCssClass")?.Value,
                    Name = m.Attribute("Name")?.Value,
                    visible_style = get_visible(m.Attribute("p")?.Value ?? ""),
                    p = m.Attribute("p")?.Value ?? "",
                    SubItems = m.Elements(ns + "siteMapNode").Select(sub => new MenuItem
                    {
                        Text = sub.Attribute("title")?.Value,
                        NavigateUrl = sub.Attribute("url")?.Value.Replace(".aspx", ""),
                        url2 = sub.Attribute("url2")?.Value.Replace(".aspx", ""),
                        IconCssClass = sub.Attribute("IconCssClass")?.Value,
                        Name = sub.Attribute("Name")?.Value,
                        p = sub.Attribute("p")?.Value,
                        visible_style = get_visible(sub.Attribute("p")?.Value ?? "", true)
                    }).ToList()
                }).ToList();


            // A parent's own style is overwritten when it has children. Example: child styles
            // [hidden, "  "] set hide first, then copy the blank style, so the parent shows; all
            // hidden leaves it hidden.
            foreach (var item in menuItems)
            {
                // التأكد من وجود عناصر فرعية
                if (item.SubItems.Count > 0)
                {
                    string hide=" display:none !important; "; // افتراضيًا مخفي
                    foreach (var sub in item.SubItems)
                    {
                        // نجيب أول visible_style موجود عند العناصر الفرعية
                        if (sub.visible_style.Trim().Length == 0)
                        {
                            item.visible_style = sub.visible_style;
                            break; // نكتفي بأول قيمة
                        }
                        else
                            item.visible_style = hide;
                    }
                }
            }

            // Passed both as the model and in ViewBag so the view can use either.
            ViewBag.menuItems = menuItems;

            return View("TopMenu", menuItems);
        }

        /// <summary>
        /// Returns blank CSS when shown and display:none when hidden. With no pages table in
        /// session or an empty id, everything shows. Otherwise an entry shows only when a row with
        /// its id exists; page 31 in the side menu needs rows for both 31 and 25.
        /// </summary>
        public static string get_visible(string page_id_, bool sideMenue = false)
        {
            if (SessionHelper.GetDataTableFromSession("pages") == null || page_id_.Equals(""))
            {
                return " ";

            }
            string strvisible = " display:none !important; ";
            var dt_pages = SessionHelper.GetDataTableFromSession("pages");
            if (dt_pages != null)
            {
                // The id text goes straight into a DataTable filter expression.
                var dr_pages = dt_pages.Select("id=" + page_id_);

                if (dr_pages != null && dr_pages.Length > 0)
                {
                    if (sideMenue && page_id_.Equals("31"))
                    {
                        dr_pages = dt_pages.Select("id=" + page_id_ + " or id=25");
                        // Exactly two rows means both 31 and 25 are present.
                        if (dr_pages.Length == 2)
                            strvisible = "  ";
                    }
                    else
                    {
                        strvisible = "  ";
                    }
                }
            }
            return strvisible;
        }

        /// <summary>
        /// page_id_ may hold several ids separated by ';'. parent_ picks the p_g_id column, else
        /// id. Returns true when any id matches. Example: "2;5" with a row whose p_g_id is 5 gives
        /// true. A single parent id "1" with no match still counts as visible when page 17 exists.
        /// </summary>
        public static bool get_p_visible(string page_id_, bool parent_ = true)
        {
            if (SessionHelper.GetDataTableFromSession("pages") == null || page_id_.Equals(""))
            {
                return true;

            }
            string[] ids = page_id_.Split(';');
            bool visible = false;
            var dt_pages = SessionHelper.GetDataTableFromSession("pages");
            if (dt_pages != null)
            {
                System.Data.DataRow[] dr_pages = null;
                foreach (var id in ids)
                {
                    dr_pages = dt_pages.Select(string.Format(parent_ ? "p_g_id={0} " : "id={0}", id));

                    foreach (var item in dr_pages)
                    {
                        // Compares the column's text with the id text, so a row counts only when
                        // both are written identically.
                        if (item[parent_ ? "p_g_id" : "id"].ToString().Equals(id))
                        {
                            visible = true;
                            // Leaves only the inner loop; later ids are still queried, but visible
                            // stays true.
                            break;
                        }
                    }
                }

                if (visible == false && page_id_.Equals("1") && parent_ == true && ids.Length == 1)
                {
                    dr_pages = dt_pages.Select("id=17");
                    if (dr_pages.Length > 0)
                    {
                        visible = true;
                    }

                }
            }
            return visible;
        }
    }

    /// <summary>
    /// One menu entry. visible_style holds inline CSS, blank when shown and display:none when
    /// hidden, and SubItems holds the second level.
    /// </summary>
    public class MenuItem
    {
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
        public string url2 { get; set; }
        public string IconCssClass { get; set; }
        public string Name { get; set; }
        public string visible_style { get; set; }
        public int Count { get; set; }
        public string p { get; set; }    // p = parent_group_id , i.e , main_menu id for submenues items

        public string badge_title { get; set; } = "";
        public List<MenuItem> SubItems { get; set; } = new List<MenuItem>();
    }

    /// <summary>
    /// Groups menu items under a named heading with its own visibility style.
    /// </summary>
    public class HeaderItem
    {
        public string Name { get; set; }
        public string name_id { get; set; }
        public string p_ids { get; set; }    // p = parent_group_id , i.e , main_menu id for submenues items
        public string visible_style { get; set; }

        public List<MenuItem> Items { get; set; } = new List<MenuItem>();
    }
}
