/*
 * Serves the sample order data to DevExtreme client widgets through a GET endpoint that applies
 * the client's load options.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ASP_NET_Core.Models;

using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;

namespace ASP_NET_Core.Controllers {
    [Route("api/[controller]")]
    public class SampleDataController : Controller {
        [HttpGet]
        public object Get(DataSourceLoadOptions loadOptions) {
            // DataSourceLoader applies the requested filtering, sorting, grouping and paging to
            // SampleData.Orders before returning the result.
            return DataSourceLoader.Load(SampleData.Orders, loadOptions);
        }
    }
}
