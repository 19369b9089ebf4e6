/*
 * A sitemap tree node whose Children start as an empty list and whose prevUrl starts as an empty
 * string.
 */
namespace PrileRex.Models
{
    public class SiteMapNode
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string Url2 { get; set; }
        public string IconCssClass { get; set; }
        public string prevUrl { get; set; } = "";
        public List<SiteMapNode> Children { get; set; } = new List<SiteMapNode>();
    }
}
