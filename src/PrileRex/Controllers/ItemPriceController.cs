/*
 * Serves an item price grid and records sales prices per item, unit and currency. Each action
 * first checks the session and view, add or edit permission, then either returns a partial view or
 * reads and writes prices with raw SQL. Prices are stored per base unit: writes divide the entered
 * price by the unit's u_val and reads multiply it back. GetItems joins current prices with items,
 * types, currencies and the latest cost row, and GetDetails returns a currency's price history for
 * one item. InsertPrice and UpdatePrice run the same delete-then-insert transaction.
 */
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Models_db.Enums;
using PrileRex.Services;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using System;

using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using RestSharp;
using System.Globalization;
using Microsoft.AspNetCore.Authorization;

namespace PrileRex.Controllers
{
    public class ItemPriceController : mohaseb.ControlBase
    {
        private readonly dbcontext _context;
        private readonly IMemoryCache _cache;
        private readonly IBackgroundTaskQueue _taskQueue;
        private readonly IPermissionService _permissionService;

        public ItemPriceController(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService)
        {
            _context = context;
            _cache = memoryCache;
            _taskQueue = taskQueue;
            _permissionService = permissionService;
        }
        public IActionResult Index()
        {
            // When reset_sessions_info returns true, the request is sent to login before any
            // permission check runs.
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, 0, 10);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();
            // Ajax callers get the partial directly. Other callers are redirected to Home/Default
            // with a returnUrl that names the Load action.
            bool isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjax)
            {
                return PartialView("Index");
            }
            return RedirectToAction("Default", "Home", new { returnUrl = "/ItemPrice/load" });

        }
        public IActionResult Load()
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, 0, 10);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();
            return PartialView("Index");
        }
        /// <summary>
        /// Wraps the company id in a CompRequestViewModel so the _ItemsGrid partial can pass it
        /// back to GetItems.
        /// </summary>
        public IActionResult LoadGrid(int comp_id)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();
            CompRequestViewModel filterdata = new CompRequestViewModel();
            filterdata.comp_id = comp_id;
            return PartialView("_ItemsGrid", filterdata);
        }
        [HttpGet]
        public IActionResult GetItems(DataSourceLoadOptions loadOptions, int comp_id)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, 0, 10);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();
            // Number of decimal places used by both round() calls in the query below.
            int roundFigure = DB.fun.get_web_conf2("round");

            // sls_u_price is multiplied by the u_val of the price's unit to give a price per that
            // unit. For example, a stored 10 with u_val 12 gives 120. cost_price takes n_u from
            // the newest items_cost_calc row by rowid and scales it the same way. local_curr is
            // the code_name of currency id 0. comp_id is an int, so only digits reach the text.
            string sql = $@"select a.id,a.id item_id,b.id type_id
		,round(d.sls_u_price*(select u_val from unit_item where item_id=d.item_id and unit_id=d.unit_id),{roundFigure}) sls_u_price
        ,d.date_,
					round((select n_u*(select u_val from unit_item where item_id=d.item_id and unit_id=d.unit_id)
         from items_cost_calc where item_id=a.id order by rowid desc limit 1),{roundFigure})
        
        cost_price,(select code_name from currency where id=0) local_curr,
        d.curr_id,d.unit_id unit_id
        from items a,item_type b,item_price d,currency e
        where a.item_type_id=b.id and a.id=d.item_id and d.curr_id=e.id
		and a.is_active=1 and a.comp_id={comp_id}
         order by d.date_ desc,row_number() over() desc";

            // Returns the query as an IQueryable, so DataSourceLoader can apply the grid's paging,
            // sorting and filtering to it.
            IQueryable<itemPriceViewModel> prices = _context.Set<itemPriceViewModel>().FromSqlRaw(sql);

            return Json(DataSourceLoader.Load(prices, loadOptions));
        }

        [HttpGet]
        public IActionResult GetDetails(DataSourceLoadOptions loadOptions, int item_id, int curr_id)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, 0, 10);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();
            // Setting id to 0 in the projection lets Distinct merge history rows that differ only
            // by id.
            IQueryable<item_price_history> item_history = (from c in _context.item_price_histories where c.curr_id == curr_id && c.item_id == item_id select new item_price_history { id = 0, curr_id = c.curr_id, item_id = c.item_id, unit_id = c.unit_id, date_ = c.date_, sls_u_price = c.sls_u_price }).Distinct();

            return Json(DataSourceLoader.Load(item_history, loadOptions));
        }

        [HttpPost]
        public IActionResult InsertPrice(string values)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, 0, 10);
            if (!_permissionService.GetResult().CanAdd)
                return redirect_forbid();
            var item = JObject.Parse(values);
            if (item == null)
                return BadRequest(new { message = "Invalid Item." });

            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // Each numeric field is parsed and re-printed by SqlNumber before being placed into
            // SQL. Missing or non-numeric values become null and end the request below.
            string itemId = SqlNumber(item["item_id"]);
            string unitId = SqlNumber(item["unit_id"]);
            string currId = SqlNumber(item["curr_id"]);
            string price = SqlNumber(item["sls_u_price"]);
            string date = SqlText(item["date_"]);
            // Failures return 200 with the text "Error", so callers must check the response body,
            // not the status code.
            if (itemId == null || unitId == null || currId == null || price == null)
                return Ok("Error");

            DB.fun db = define_db();
            // The delete runs in the same transaction as the insert, so each item, unit and
            // currency keeps one item_price row that holds the latest price and date.
            string v1 = $"delete from item_price where item_id={itemId} and unit_id={unitId} and curr_id={currId}";
            // The entered price is divided by the unit's u_val and made positive. For example, 120
            // for a unit with u_val 12 is stored as 10, which GetItems turns back into 120.
            string v2 = $@"insert into item_price(item_id,unit_id,sls_u_price,date_,curr_id
) values({itemId},{unitId},abs({price}/(select u_val from unit_item where item_id={itemId} and unit_id={unitId})),date('{date}'),{currId})";
            // A result of 0 or less is treated as a failed save.
            int saved = db.ExecuteTransaction(new[] { v1, v2 });
            if (saved > 0)
                return Ok();

            return Ok("Error");
        }
        [HttpPut]
        [HttpPost]
        public IActionResult UpdatePrice(int key, string values)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, 0, 10);
            if (!_permissionService.GetResult().CanEdit)
                return redirect_forbid();
            var item = JObject.Parse(values);
            if (item == null)
                return BadRequest(new { message = "Invalid Item." });

            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // Same parsing and validation as InsertPrice. The key argument plays no part in
            // choosing the row. The item, unit and currency values pick it.
            string itemId = SqlNumber(item["item_id"]);
            string unitId = SqlNumber(item["unit_id"]);
            string currId = SqlNumber(item["curr_id"]);
            string price = SqlNumber(item["sls_u_price"]);
            string date = SqlText(item["date_"]);
            if (itemId == null || unitId == null || currId == null || price == null)
                return Ok("Error");

            DB.fun db = define_db();
            string v1 = $"delete from item_price where item_id={itemId} and unit_id={unitId} and curr_id={currId}";
            string v2 = $@"insert into item_price(item_id,unit_id,sls_u_price,date_,curr_id
) values({itemId},{unitId},abs({price}/(select u_val from unit_item where item_id={itemId} and unit_id={unitId})),date('{date}'),{currId})";
            int saved = db.ExecuteTransaction(new[] { v1, v2 });
            if (saved > 0)
                return Ok();

            return Ok("Error");
        }

        /// <summary>
        /// Accepts only JValue tokens. Objects, arrays, null values and booleans fail the parse and
        /// return null. NumberStyles.Float accepts exponents, so "1e3" becomes "1000". The
        /// invariant culture keeps '.' as the decimal separator in the SQL text.
        /// </summary>
        private static string SqlNumber(JToken token)
        {
            string text = token is JValue value ? Convert.ToString(value.Value, CultureInfo.InvariantCulture) : null;
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number))
                return number.ToString(CultureInfo.InvariantCulture);
            return null;
        }

        private static string SqlText(JToken token)
        {
            // Json.NET may already have parsed a date string into a DateTime. It is written back
            // as ISO 8601 with its offset, if any, for the SQL date() call.
            if (token is JValue value && value.Value is DateTime dateValue)
                return dateValue.ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture);
            // A null token becomes an empty string. Single quotes are doubled so the value stays
            // inside its SQL string literal.
            return (token?.ToString() ?? string.Empty).Replace("'", "''");
        }


    }
}
