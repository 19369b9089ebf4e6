/*
 * Serves the units screen and the create, read, update and delete endpoints behind its DevExtreme
 * grid. Each action first calls reset_sessions_info and redirects to login when it returns true.
 * It then runs VerifyPermission for the Units procedure and reads GetResult from the same injected
 * service, needing CanView to read, CanAdd to insert, CanEdit to update and CanDelete to delete.
 * Reads pass the grid's DataSourceLoadOptions to DataSourceLoader over ordered EF Core queries.
 * Writes parse a JSON string of field values, save through the dbcontext and turn save exceptions
 * into 500 responses with text from ExternalService.get_exception_error.
 */
using mohaseb;
using DevExtreme.AspNet.Mvc;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models_db;
using System.Linq;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Threading.Tasks;
using PrileRex.Services;
using Microsoft.Extensions.Caching.Memory;

namespace PrileRex.Controllers
{
    public class UnitsController : ControlBase
    {
        readonly dbcontext _context;
        readonly IMemoryCache _cache;
        readonly IBackgroundTaskQueue _taskQueue;
        readonly IPermissionService _permissionService;
        public UnitsController(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService)
        {
            this._context = context;
            this._cache = memoryCache;
            this._taskQueue = taskQueue;
            this._permissionService = permissionService;
        }
        public IActionResult Index()
        {
            if (reset_sessions_info())
                return redirect_login();

            ExternalService.VerifyPermission(_permissionService, 0, (int)ProcedureCode.Units);
            if (!_permissionService.GetResult().CanView) return redirect_login();

            // AJAX requests get the partial view directly. A full browser navigation is redirected
            // to Home/Default, with /units/load passed as the to parameter.
            bool isHeaderRequested = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isHeaderRequested)
                return PartialView("Index");
            else
                return RedirectToAction("Default", "Home", new { to = "/units/load" });
        }

        public IActionResult Load()
        {
            if (reset_sessions_info())
                return redirect_login();

            ExternalService.VerifyPermission(_permissionService, 0, (int)ProcedureCode.Units);
            if (!_permissionService.GetResult().CanView) return redirect_login();

            // Unlike Index, Load skips the header check and always returns the partial.
            return PartialView("Index");
        }

        [HttpGet]
        [Route("Units/GetItems")]
        public IActionResult GetItems(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
                return redirect_login();

            ExternalService.VerifyPermission(_permissionService, 0, (int)ProcedureCode.Units);
            if (!_permissionService.GetResult().CanView) return redirect_login();

            // Sorting by id gives grid paging a fixed order. DataSourceLoader then applies the
            // filter, sort and skip/take from loadOptions on top of this query.
            var units = _context.units.OrderBy(r => r.id);
            return Json(DataSourceLoader.Load(units, loadOptions));
        }

        [HttpGet]
        [Route("Units/GetDetails")]
        public IActionResult GetDetails(DataSourceLoadOptions loadOptions, int unit_id)
        {
            if (reset_sessions_info())
                return redirect_login();

            ExternalService.VerifyPermission(_permissionService, 0, (int)ProcedureCode.Units);
            if (!_permissionService.GetResult().CanView) return redirect_login();

            // Returns only the items of the requested unit, ordered by item_id. When unit_id is
            // absent from the query string it binds to 0 and matches items whose unit_id is 0.
            var units = _context.unit_items.Where(c => c.unit_id == unit_id).OrderBy(r => r.item_id);
            return Json(DataSourceLoader.Load(units, loadOptions));
        }

        [HttpPost]
        public IActionResult InsertUnit(string values)
        {
            if (reset_sessions_info())
                return redirect_login();

            ExternalService.VerifyPermission(_permissionService, 0, (int)ProcedureCode.Units);
            if (!_permissionService.GetResult().CanAdd) return redirect_login();

            // values is the JSON object the grid posts. Malformed JSON makes JObject.Parse throw
            // before any of the checks below.
            var dict = JObject.Parse(values);
            if (dict == null)
                return BadRequest(new { message = "Invalid Item." });
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // id 0 is the int default, which EF Core treats as an unset key so a generated value
            // can be assigned on save. Both name and code must be present: an absent key gives
            // null, and ToString then throws outside the try.
            var unit = new unit
            {
                id = 0,
                name = dict["name"].ToString(),
                code = dict["code"].ToString()
            };

            _context.units.Add(unit);
            try
            {
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                return StatusCode(StatusCodes.Status500InternalServerError, "ERROR: " + ExternalService.get_exception_error(ex, _context));
            }
            return Ok();
        }

        [HttpPut]
        public async Task<IActionResult> UpdateUnit(int key, string values)
        {
            if (reset_sessions_info())
                return redirect_login();

            // Parsing happens before the permission check, so malformed JSON throws even for
            // callers without CanEdit.
            var dict = JObject.Parse(values);

            ExternalService.VerifyPermission(_permissionService, 0, (int)ProcedureCode.Units);
            if (!_permissionService.GetResult().CanEdit) return redirect_login();

            if (dict == null)
                return BadRequest(new { message = "Invalid Item." });
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            var unit = await _context.units.FindAsync(key);
            if (unit == null)
                return NotFound("Item not found.");

            // This is a partial update: the JObject indexer returns null for absent keys, so only
            // the fields sent are changed. For example, values {"code":"KG"} rewrites code and
            // keeps name.
            if (dict["name"] != null)
                unit.name = dict["name"].ToString();
            if (dict["code"] != null)
                unit.code = dict["code"].ToString();

            try
            {
                await _context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception ex)
            {
                // Writes the message and inner exception to the console, then returns a 500 body
                // with success false.
                Console.WriteLine($"exception:{ex.Message}:{ex.InnerException}");
                return StatusCode(StatusCodes.Status500InternalServerError, new { success = false, message = ExternalService.get_exception_error(ex, _context) });
            }
        }

        [HttpDelete]
        [Route("Units/DeleteUnit")]
        public async Task<IActionResult> DeleteCurrency(int key)
        {
            if (reset_sessions_info())
                return redirect_login();

            ExternalService.VerifyPermission(_permissionService, 0, (int)ProcedureCode.Units);
            if (!_permissionService.GetResult().CanDelete) return redirect_login();

            var unit = await _context.units.FindAsync(key);
            // A unit whose id is 0 is reported as not found and is never removed here. For
            // example, key 0 gives 404 with "Item not found:0".
            if (unit is null || unit.id == 0)
                return NotFound(new { message = $"Item not found:{key}" });

            try
            {
                // Remove sits inside the try, so an exception from it or from the save returns 500
                // with the resolved error text.
                _context.units.Remove(unit);
                await _context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception ex)
            {
                return StatusCode(StatusCodes.Status500InternalServerError, "ERROR: " + ExternalService.get_exception_error(ex, _context));
            }
        }
    }
}
