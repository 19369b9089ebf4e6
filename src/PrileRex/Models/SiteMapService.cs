/*
 * Loads a sitemap XML file into a tree of nodes, caches it for thirty minutes, and builds
 * breadcrumbs by finding a request URL in that tree. The depth-first search tests each node's Url2
 * exactly, then its Url and its Url2 after NormalizeEditUrl, before descending into children; the
 * first match wins. Matched and synthetic nodes are appended leaf first as the recursion unwinds,
 * then reversed.
 */
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Caching.Memory;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PrileRex.Models
{
    public class SiteMapService
    {
        private readonly IMemoryCache _cache;
        private readonly IWebHostEnvironment _env;
        /// <summary>
        /// Every instance sharing the same IMemoryCache gets the same cached list, so callers must
        /// not modify the returned nodes.
        /// </summary>
        private const string CacheKey = "SiteMap";

        public SiteMapService(IMemoryCache cache, IWebHostEnvironment env)
        {
            _cache = cache;
            _env = env;
        }

        public List<SiteMapNode> GetSiteMap()
        {
            return _cache.GetOrCreate(CacheKey, entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(30);
                // The path is resolved against ContentRootPath, not the process working directory.
                var path = Path.Combine(_env.ContentRootPath, "App_Data", "HomeMenu.sitemap");

                return LoadSiteMapFromXml(path);
            })!;
        }

        private List<SiteMapNode> LoadSiteMapFromXml(string path)
        {
            var doc = XDocument.Load(path);
            // Only the first siteMapNode under the root, in the ASP.NET sitemap namespace, is
            // read, and it is not itself returned: its children become the top-level nodes. A file
            // without it yields an empty list.
            var root = doc.Root?.Element("{http://schemas.microsoft.com/AspNet/SiteMap-File-1.0}siteMapNode");

            return root?.Elements().Select(ParseNode).ToList() ?? new List<SiteMapNode>();
        }

        /// <summary>
        /// Recurses over every child element whatever its name; missing attributes leave the
        /// properties null.
        /// </summary>
        private SiteMapNode ParseNode(XElement node)
        {
            return new SiteMapNode
            {
                Title = node.Attribute("Text")?.Value,
                Url = node.Attribute("NavigateUrl")?.Value,
                Url2 = node.Attribute("NavigateUrl2")?.Value,
                IconCssClass = node.Attribute("IconCssClass")?.Value,
                Children = node.Elements().Select(ParseNode).ToList()
            };
        }
        /// <summary>
        /// FindBreadcrumbPath adds the deepest node first and each ancestor as the recursion
        /// unwinds. An unmatched URL leaves the list empty.
        /// </summary>
        public List<SiteMapNode> GetBreadcrumbTitles(string currentUrl, string prevUrl)
        {
            var titles = new List<SiteMapNode>();
            var siteMap = this.GetSiteMap();

            FindBreadcrumbPath(siteMap, currentUrl, titles, prevUrl);
            titles.Reverse(); // الترتيب من فوق لتحت

            return titles;
        }


        private bool FindBreadcrumbPath(List<SiteMapNode> nodes, string currentUrl, List<SiteMapNode> path, string prevUrl)
        {

            foreach (var node in nodes)
            {
                // "amp;" is stripped so that "&amp;" in the XML compares equal to "&" in a request
                // URL.
                if (string.Equals(node.Url2?.Replace("amp;", ""), currentUrl.Replace("amp;",""), StringComparison.OrdinalIgnoreCase))
                {
                    path.Add(node);
                    return true;
                }
                // Example: a current URL "/bills/edit/15?t=211" and a node Url
                // "/Bills/Edit/0?t=21" both normalize to "/bills/edit/#?t=21", so they match.
                if (string.Equals(NormalizeEditUrl(node.Url?.Replace("amp;", "")), NormalizeEditUrl(currentUrl?.Replace("amp;", "")), StringComparison.OrdinalIgnoreCase))
                {

                    // Adds a child node titled "جديد" (new) when the URL id is 0 or absent, and
                    // "تعديل" (edit) otherwise. After the reversal it follows the sitemap node.
                    if (node.Url.ToLower().Contains("/edit/"))
                    {
                        var id = get_edit_id(currentUrl.ToLower());
                        path.Add(new SiteMapNode { Title = id == "0" || id == "" ? "جديد" : "تعديل", Url2 = node.Url, Url = node.Url, IconCssClass = node.IconCssClass});
                    }
                    if (currentUrl.ToLower().Contains("loaditems_balance?t=2"))
                    {
                        // Prefixing a host turns the relative path into an absolute Uri so its
                        // query can be parsed. Because the URL is lower-cased first, the item and
                        // branch names shown come out in lower case.
                        var query = QueryHelpers.ParseQuery(new Uri("http://dummy" + currentUrl.ToLower()).Query);
                        var itemName = (string)query["item_name"];
                        var brName = (string)query["br_name"];
                        if (!string.IsNullOrEmpty(itemName) && !string.IsNullOrEmpty(brName))
                        {
                            path.Add(new SiteMapNode { Title = itemName+" - "+brName, Url2 = currentUrl, Url = currentUrl, IconCssClass = node.IconCssClass });
                        }
                    }
                    if (currentUrl.ToLower().Contains("loadreportpartial"))
                    {
                        var query = QueryHelpers.ParseQuery(new Uri("http://dummy" + currentUrl.ToLower()).Query);
                        var reportName = (string)query["name"];
                        if (!string.IsNullOrEmpty(reportName))
                        {
                            // After the reversal the order is the sitemap node, then any parent
                            // report node added below, then this report.
                            path.Add(new SiteMapNode { Title = reportName??"", Url2 = currentUrl, Url = currentUrl, IconCssClass = node.IconCssClass, prevUrl = prevUrl });
                            // A parent report node is added only when prevUrl is present, is not
                            // the reports list page and differs from the current URL.
                            if (!string.IsNullOrEmpty(prevUrl) && !prevUrl.EndsWith("/reports/LoadOthers_Reports") && !prevUrl.ToLower().Equals(currentUrl.ToLower()) && prevUrl.ToLower().Length > 0)
                            {
                                // يبنى الاب فقط اذا كانت الطباعة قادمة من شاشه خارجية ليس منها
                                var query_pref = QueryHelpers.ParseQuery(new Uri("http://dummy" + prevUrl.ToLower()).Query);
                                query_pref.TryGetValue("name", out var reportName_pref);
                                // The id comes from the current URL, not from prevUrl. A missing
                                // or non-numeric id becomes 0, which is not in arr, so it does not
                                // block the parent node.
                                var id = int.TryParse((string)query["id"], out int outId) ? outId : 0;

                                // Report ids for which no parent report node is added.
                                int[] arr = [ 1, 3, 4, 5, 6, 9, 10, 11, 12, 14, 15, 16, 17, 19 ];

                                if (!reportName_pref.Equals(reportName) && !arr.Contains(id))
                                {
                                    path.Add(new SiteMapNode { Title = $"{reportName_pref}", Url2 = prevUrl, Url = prevUrl, IconCssClass = node.IconCssClass });
                                }

                            }
                        }
                    }



                    path.Add(node);
                    return true;
                }

                if (string.Equals(NormalizeEditUrl(node.Url2?.Replace("amp;", "")), NormalizeEditUrl(currentUrl?.Replace("amp;", "")), StringComparison.OrdinalIgnoreCase))
                {

                    if (node.Url2.ToLower().Contains("/edit/"))
                    {
                        var id = get_edit_id(currentUrl.ToLower());
                        path.Add(new SiteMapNode { Title = id == "0" || id == "" ? "جديد" : "تعديل", Url2 = node.Url2, Url = node.Url2, IconCssClass = node.IconCssClass});
                    }

                    path.Add(node);
                    return true;
                }

                // On a match among the children, this node is appended after them, so it becomes
                // their ancestor once the list is reversed.
                if (node.Children.Any() && FindBreadcrumbPath(node.Children, currentUrl, path, prevUrl))
                {

                    path.Add(node);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Produces a lower-case key for comparing URLs. The id in "/edit/{id}?t=" becomes "#", and
        /// t=211 and t=31 become t=21 and t=3. Listed pages lose everything after "?t=digits", and
        /// some pages are mapped onto another page's key. Null gives an empty string.
        /// </summary>
        public static string NormalizeEditUrl(string url)
        {

            if (url == null) return "";

            // 🔥 اقتل الـ id في كل "/edit/رقم?t=..."
            string normalized = Regex.Replace(url.ToLower(), @"(/edit/)\d+(?=\?t=)", "$1#");

            // 🔁 عدل الأرقام داخل الـ t بحيث نخليها نفس شكل الخريطة
            normalized = Regex.Replace(normalized, @"\bt=(211|31)\b", m =>
            {
                return m.Value.Replace("211", "21").Replace("31", "3");
            });



            if (url.ToLower().Contains("bills3/edit/0?t=42") || 
                url.ToLower().Contains("bills/edit/0?t=21") ||
                url.ToLower().Contains("bills/edit/0?t=1") ||
                url.ToLower().Contains("bills/edit/0?t=2") ||
                url.ToLower().Contains("opening/load?t=-1") ||
                url.ToLower().Contains("reports/loadcustomer_details_list?t=") ||
                url.ToLower().Contains("reports/loaditems_balance?t=2") ||
                url.ToLower().Contains("reports/loadothers_reports?id=")
                )
            {
                normalized = Regex.Replace(normalized, @"(\?t=\d+).*", "$1");
            }
            // Item balance with t=2 shares the t=1 key:
            // "/reports/loaditems_balance?t=2&item_name=a" is first cut to "?t=2" above and then
            // ends as "?t=1".
            normalized = normalized.ToLower().Replace("reports/loaditems_balance?t=2", "reports/loaditems_balance?t=1");
            // These assignments replace the whole key, so earlier steps have no effect for such
            // URLs; every report partial matches the reports list page.
            if (url.ToLower().Contains("reports/loadreportpartial") )
                normalized = "/reports/LoadOthers_Reports".ToLower();

            // Excel loads with t=1, 2 and 3 take the keys of the items, opening and accounts tree
            // pages.
            if (url.ToLower().Contains("/excel/load?t=1"))
            {
                normalized = "/items/load".ToLower();
            }
            else if (url.ToLower().Contains("/excel/load?t=2") || url.ToLower().Contains("opening/load?t=-1"))
            {
                normalized = "/opening/load?t=-1".ToLower();
            }
            else if (url.ToLower().Contains("/excel/load?t=3"))
            {
                normalized = "/AccountsTree/load?t=1".ToLower();
            }

            return normalized;
        }

        /// <summary>
        /// Returns the digits between "/edit/" and "?", or an empty string: "/bills/edit/15?t=1"
        /// gives "15" and "/bills/edit/15" gives "". Matching is case-sensitive, so callers pass a
        /// lower-cased URL.
        /// </summary>
        public static string get_edit_id(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";

            // regex تبحث عن رقم بين edit/ و ?
            string pattern = @"/edit/(\d+)\?";
            var match = Regex.Match(url, pattern);

            if (match.Success)
            {
                string number = match.Groups[1].Value; // الرقم فقط
                return number;
            }
            return "";
        }

    }
}
