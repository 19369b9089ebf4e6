/*
 * Serves the currency screen and the DevExtreme grid endpoints for currencies and their dated
 * price rows. Each action first calls reset_sessions_info and sends the caller to login when it
 * returns true. It then runs ExternalService.VerifyPermission on the shared permission service and
 * reads GetResult() for the view, add, edit or delete flag it needs. Grid reads hand an EF query
 * to DataSourceLoader, which applies the client's paging, sorting and filtering. Writes receive
 * the changed fields as a JSON string, parse it with Newtonsoft and save through the injected
 * dbcontext.
 */
using System.Threading.Tasks;
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models_db;
using PrileRex.Services;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using System.Linq;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using mohaseb;
namespace PrileRex.Controllers;
public class CurrencyController(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService) : ControlBase
{
    /// <summary>
    /// The injected database context. Every query and save in this controller goes through it.
    /// </summary>
    private readonly dbcontext _context = context;
    private readonly IMemoryCache _cache = memoryCache; 
     readonly IBackgroundTaskQueue _taskQueue = taskQueue;
    private readonly IPermissionService _permissionService = permissionService;

    public IActionResult Index()
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }

        // The check runs on the shared service and its outcome is read back through GetResult(),
        // so these two calls must stay in this order.
        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        // Only requests whose X-Requested-With header is XMLHttpRequest get the partial view. A
        // plain browser navigation is redirected to Home/Default with page set to the Load
        // action's path.
        bool isPartial = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
        if (isPartial)
        {
            update_cnf_params();
            return PartialView("Index");
        }
        return RedirectToAction("Default","Home" , new { page = "/currency/load" });
    }


    /// <summary>
    /// Returns the same partial view as Index but without the AJAX check, so it answers the path
    /// the Index redirect carries.
    /// </summary>
    public IActionResult Load()
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        update_cnf_params();
        return PartialView("Index");
    }

    /// <summary>
    /// Fills ViewBag before the Index partial is rendered. sys_conf maps each sys_confs id to its
    /// value_, and z_unit_id is resolved from the current user's br_id.
    /// </summary>
    void update_cnf_params()
    {
          ViewBag.sys_conf = _context.sys_confs.ToDictionary(x => x.id, x => x.value_);

          var user_info = ExternalService.get_user_info();
          ViewBag.z_unit_id = ExternalService.get_z_unit_id(_context, user_info.br_id);
        
    }

    [HttpGet("Currency/GetItems")]
    public IActionResult GetItems(DataSourceLoadOptions loadOptions)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        // The whole currencies set is passed as a query. DataSourceLoader.Load applies loadOptions
        // such as skip, take, sort and filter to it, so only the requested page is read.
        var query = _context.currencies;

        var loadResult = DataSourceLoader.Load(query, loadOptions);

        return Json(loadResult);
    }

    [HttpGet("Currency/GetDetails")]
    public IActionResult GetDetails(DataSourceLoadOptions loadOptions,int curr_id)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        // Price rows are first limited to one currency, so the grid's own filters only narrow
        // within curr_id. A request without curr_id binds it to 0.
        var query = _context.currency_prices.Where(c => c.curr_id == curr_id);
        var loadResult = DataSourceLoader.Load(query, loadOptions);
        return Json(loadResult);
    }

    [HttpPost]
    public IActionResult InsertCurrency(string values)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanAdd)
        {
            return redirect_forbid();
        }
        var dict = JObject.Parse(values);

        if (dict == null)
        {
            return BadRequest(new { message = "Invalid Item." });
        }

        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }
        // Only name, code_name and fils_name are read from values. Other keys are ignored, and a
        // missing key leaves that field null.
        var item = new currency
        {
            id = 0,
            name = dict["name"]?.ToString(),
            code_name = dict["code_name"]?.ToString(),
            fils_name = dict["fils_name"]?.ToString(),
        };

        _context.currencies.Add(item);
        _context.SaveChanges();

        return Ok();
    }

    [HttpPut]
    public async Task<IActionResult> UpdateCurrency(int key, string values)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        var dict = JObject.Parse(values);

        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanEdit)
        {
            return redirect_forbid();
        }

        if (dict == null)
        {
            return BadRequest(new { message = "Invalid Item." });
        }

        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }

        // The row is looked up by key, and only the fields present in the values are changed.
        var item = await _context.currencies.FindAsync(key);
        if (item == null)
        {
            return NotFound("Item not found.");
        }
        // A key sent as JSON null comes back as a Newtonsoft JValue, not a C# null. It passes this
        // check, and ToString() then stores an empty string.
        if (dict["name"] != null) item.name = dict["name"].ToString();
        if (dict["code_name"] != null) item.code_name = dict["code_name"].ToString();
        if (dict["fils_name"] != null) item.fils_name = dict["fils_name"].ToString();

        // A save failure is written to the console together with its inner exception. The client
        // receives status 500 with success false and the exception message.
        try
        {
            await _context.SaveChangesAsync();
            return Ok();

        }
        catch (Exception exp)
        {
            Console.WriteLine($"exception:{exp.Message}:{exp.InnerException}");
            return StatusCode(500, new { success = false, message = exp.Message });
        }
    }

    [HttpDelete("Currency/DeleteCurrency")]
    public async Task<IActionResult> DeleteCurrency(int key)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanDelete)
        {
            return redirect_forbid();
        }
        var item = await _context.currencies.FindAsync(key);
        // A row whose id is 0 gets the same NotFound answer as a missing row, so key 0 cannot be
        // deleted through this action.
        if (item == null || item.id == 0)
        {
            return NotFound(new { message = $"Item not found:{key}" });
        }
        _context.currencies.Remove(item);
        await _context.SaveChangesAsync();

        return Ok();
    }


    [HttpPost]
    public IActionResult InsertDetails(string values)
    {

        if (reset_sessions_info())
        {
            return redirect_login();
        }

        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanAdd)
        {
            return redirect_forbid();
        }

        var dict = JObject.Parse(values);

        var  user_info = ExternalService.get_user_info();
        var  z_unit_id = ExternalService.get_z_unit_id(_context, user_info.br_id);
        // The insert is refused only when curr_id is present and equals 0 while z_unit_id is -1.
        // For example, curr_id 0 with z_unit_id 5 passes, and curr_id 3 passes whatever z_unit_id
        // is.
        if (dict == null ||(dict["curr_id"]!= null && (int)dict["curr_id"] ==0 && z_unit_id ==-1))
        {
            return BadRequest(new { message = "Invalid Item." });
        }

        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }
        // price falls back to 1 when absent, and a missing t_date reaches convert_date_only as an
        // empty string. f_date has no such guard: a missing key makes dict["f_date"] null, and the
        // ToString call throws.
        var item = new currency_price
        {
            id = 0,
            curr_id = (int)dict["curr_id"],
            price = (dict["price"] == null ?1: (decimal)dict["price"]),
            f_date = ExternalService.convert_date_only(dict["f_date"].ToString()),
            t_date= ExternalService.convert_date_only((dict["t_date"]==null? "": dict["t_date"].ToString()))
        };

       // price_sar is parsed from the token's text with decimal.TryParse in the current culture,
       // so an unparsable value stores 0 instead of failing. For example, "3.75" stores 3.75 and
       // "abc" stores 0; when the key is absent, price_sar is not set at all.
       decimal compare_ratio = 0;
        if (dict["price_sar"] != null)
        {
            decimal.TryParse(dict["price_sar"].ToString(), out compare_ratio);
            item.price_sar =  compare_ratio;
        }
        _context.currency_prices.Add(item);
        _context.SaveChanges();

        return Ok();
    }

    [HttpPut]
    public async Task<IActionResult> UpdateDetails(int key, string values)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanEdit)
        {
            return redirect_forbid();
        }
        var dict = JObject.Parse(values);
        var user_info = ExternalService.get_user_info();
        var z_unit_id = ExternalService.get_z_unit_id(_context, user_info.br_id);
        // Same curr_id and z_unit_id guard as InsertDetails, applied before the row is loaded.
        if (dict == null || (dict["curr_id"] != null && (int)dict["curr_id"] == 0 && z_unit_id == -1))
        {
            return BadRequest(new { message = "Invalid Item." });
        }
        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }
        var item = await _context.currency_prices.FindAsync(key);
        if (item == null)
        {
            return NotFound("Item not found.");
        }
        item.id = key;
        if (dict["curr_id"] != null) item.curr_id = (int)dict["curr_id"];
        // Unlike insert, price has no default here. If it is missing, the stored price is kept.
        if (dict["price"] != null) item.price = (decimal)dict["price"];
        decimal compare_ratio = 0;
        if (dict["price_sar"] != null)
        {
            decimal.TryParse(dict["price_sar"].ToString(), out compare_ratio);
            item.price_sar = compare_ratio;
        }
        // Each date is converted only when sent, so an edit that omits both dates keeps the stored
        // range.
        if (dict["f_date"] != null) item.f_date = ExternalService.convert_date_only(dict["f_date"].ToString());
        if (dict["t_date"] != null) item.t_date = ExternalService.convert_date_only(dict["t_date"].ToString());

        try
        {
            await _context.SaveChangesAsync();
            return Ok();

        }
        catch (Exception exp)
        {
            // Unlike UpdateCurrency, nothing is written to the console here. The client still
            // receives status 500 with the message.
            return StatusCode(500, new { success = false, message = exp.Message });
        }
    }

    [HttpDelete("Currency/DeleteDetails")]
    public async Task<IActionResult> DeleteDetails(int key)
    {

        if (reset_sessions_info())
        {
            return redirect_login();
        }

        int.TryParse(SessionHelper.GetSessionValue("tr_type"), out int tr_type);
        ExternalService.VerifyPermission(_permissionService, 0, 14);
        if (!_permissionService.GetResult().CanDelete)
        {
            return redirect_forbid();
        }
            // The price row is found by its own key only, whichever currency it belongs to.
            var item = await _context.currency_prices.FindAsync(key);
        if (item == null)
        {
            return NotFound(new { message = $"Item not found:{key}" });
        }
        _context.currency_prices.Remove(item);
        await _context.SaveChangesAsync();

        return Ok();
    }
}
