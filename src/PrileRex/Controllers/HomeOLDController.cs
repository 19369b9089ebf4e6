/*
 * Serves the template home, privacy and error pages through plain Controller actions, with no
 * session or permission checks. The error page is never cached and shows the current activity id,
 * or the request trace id when there is none. The file also declares an empty partial part of
 * DocsController.
 */
using mohaseb;
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Models_rep;
using PrileRex.Services;
using PrileRex.wwwroot;

namespace PrileRex.Controllers
{
    public partial class DocsController : ControlBase
    {
    }

    /// <summary>
    /// Every action returns the view that has the same name as the action.
    /// </summary>
    public class HomeOLDController : Controller
    {
        private readonly ILogger<HomeOLDController> _logger;

        public HomeOLDController(ILogger<HomeOLDController> logger)
        {
            _logger = logger;
        }

        public IActionResult Index()
        {
            return View();
        }

        public IActionResult Privacy()
        {
            return View();
        }

        /// <summary>
        /// Caching is turned off so that every error response carries a fresh request id.
        /// </summary>
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
