/*
 * Renders the shared DataGrid view with the caller's DataGridComponentModel, passed through
 * unchanged.
 */
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models;
using PrileRex.Services;

namespace PrileRex.ViewComponents
{
    public class DataGridViewComponent : ViewComponent
    {
        public IViewComponentResult Invoke(DataGridComponentModel model)
        {
            return View("DataGrid", model);
        }
    }
}
