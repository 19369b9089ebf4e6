using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Services;

namespace PrileRex.Controllers
{
    public partial class BillsController
    {
        // The tax lookup of the items grid's tax column (Items/_ItemsGrid): the active taxes as {id, name}.
        [HttpGet]
        public object LoadTaxCategory(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) { return redirect_login(); }
            return ExternalService.get_data(_context, loadOptions, "tax");
        }
    }
}
