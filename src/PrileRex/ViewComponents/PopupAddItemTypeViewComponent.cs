/*
 * Renders the PopupAddItemType view with the model given by the caller, passed through unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models;
using PrileRex.Services;

namespace PrileRex.ViewComponents
{
    public class PopupAddItemTypeViewComponent : ViewComponent
    {
        public IViewComponentResult Invoke(PopupAddItemTypeComponentModel model)
        {
            return View("PopupAddItemType", model);
        }
    }
}
