/*
 * Builds a role-filtered menu from Data/menu.xml under the content root. The file is read again on
 * every call, with no caching, and only top-level Menu elements with a Role attribute are
 * considered.
 */
using PrileRex.ViewComponents;
using Microsoft.AspNetCore.Hosting;
using System.Xml.Linq;

namespace PrileRex.Models
{
    public class MenuService
    {
        private readonly IWebHostEnvironment _env;

        public MenuService(IWebHostEnvironment env)
        {
            _env = env;
        }

        public List<MenuItem> LoadMenu(string userRole)
        {
            var filePath = Path.Combine(_env.ContentRootPath, "Data", "menu.xml");
            var doc = XDocument.Load(filePath);

            var items = doc.Root.Elements("Menu")
                .Where(x =>
                {
                    var roleAttr = x.Attribute("Role");
                    if (roleAttr == null) return false; // يتجاهل العناصر اللي ما فيها Role
                    // Role holds a comma-separated list compared exactly, case-sensitively and
                    // without trimming. Role="Admin,Sales" matches "Sales", but Role="Admin,
                    // Sales" does not, because that entry is " Sales".
                    return roleAttr.Value.Split(',').Contains(userRole);
                })
                .Select(x => new MenuItem
                {
                    Text = x.Attribute("Text")?.Value,
                    NavigateUrl = x.Attribute("NavigateUrl")?.Value
                })
                .ToList();

            return items;
        }

    }

}
