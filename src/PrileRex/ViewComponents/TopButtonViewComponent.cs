/*
 * Renders the TopButton view with the caller's TopButtonComponentModel, unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models;

namespace PrileRex.ViewComponents
{
    public class TopButtonViewComponent : ViewComponent
    {
        public IViewComponentResult Invoke(TopButtonComponentModel model)
        {
            return View("TopButton", model);
        }
    }
}
