/*
 * Renders the breadcrumb for the current request from SiteMapService, using path plus query and
 * the Referer header. For loadreportpartial requests it keeps a LastBreadcrumb node in session.
 * Ids outside a fixed list reuse a stored node when one exists and otherwise store the fresh one.
 * Listed ids clear it.
 */
using Microsoft.AspNetCore.Mvc;

namespace PrileRex.ViewComponents
{
    public class BreadcrumbViewComponent : ViewComponent
    {
        private readonly PrileRex.Models.SiteMapService _siteMapService;

        public BreadcrumbViewComponent(PrileRex.Models.SiteMapService siteMapService)
        {
            _siteMapService = siteMapService;
        }

        public IViewComponentResult Invoke()
        {
            var url = HttpContext.Request.Path + HttpContext.Request.QueryString;
            var referer = HttpContext.Request.Headers["Referer"].FirstOrDefault(); // <-- الهيدر
            var breadcrumb = _siteMapService.GetBreadcrumbTitles(url, referer);

            int id = GetIdFromUrl(url);

            // Lowercasing makes the match case-insensitive.
            if (url.ToLower().Contains("loadreportpartial"))
            {
                var pages_not = new int[] { 1, 3, 4, 5, 6, 9, 10, 11, 12, 14, 15, 16, 17, 19 };

                // Example: id=2 is unlisted, so a stored breadcrumb wins; id=3 is listed, so the
                // stored one is cleared and the fresh one shown. A missing id gives 0, which
                // counts as unlisted.
                if (!pages_not.Contains(id))
                {
                    var lastBreadcrumb = PrileRex.Services.SessionHelper.GetSiteMapNodeFromSession("LastBreadcrumb");
                    if (lastBreadcrumb != null)
                    {
                        return View("Breadcrumb", lastBreadcrumb);
                    }

                    PrileRex.Services.SessionHelper.SetSiteMapNodeInSession("LastBreadcrumb", breadcrumb);
                }
                else
                {
                    PrileRex.Services.SessionHelper.SetSiteMapNodeInSession("LastBreadcrumb", null);
                }
            }


            return View("Breadcrumb", breadcrumb);
        }

        private static int GetIdFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return 0;

            var uri = new Uri(url, UriKind.RelativeOrAbsolute);
            // Request paths start with "/", so the fixed prefix forms an absolute URI just to read
            // its query; lowercasing lets "ID" match "id".
            var queryParams = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(new Uri("http://dummy" + url.ToLower()).Query);

            // Takes the first value, so "?id=7&id=9" gives 7; a missing or non-numeric id gives 0.
            if (queryParams.TryGetValue("id", out var idValues) &&
                int.TryParse(idValues.FirstOrDefault(), out int id))
            {
                return id;
            }

            return 0;
        }

        private static string GetNameFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return "";

            var uri = new Uri(url, UriKind.RelativeOrAbsolute);
            var queryParams = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(new Uri("http://dummy" + url.ToLower()).Query);

            if (queryParams.TryGetValue("name", out var names))
            {
                // Several name values are joined with commas, all lowercased.
                return names.ToString();
            }

            return "";
        }
    }
}
