/*
 * Serves a grid of opening-balance entries. These are `transactions` rows with `bill_id` -1 for
 * the user's company, each pairing an account with a fund. `Index` and `Load` gate the request and
 * return the `Index` partial view. `GetItems` feeds the grid through `DataSourceLoader` from raw
 * SQL that splits each row's `out` amount into credit and debit columns. `InsertItem` and
 * `UpdateItem` run the grid's JSON through `opening_values` and `set_opening`, which sets the side
 * from whichever amount is positive, and `DeleteItem` removes a row by raw SQL. Every action
 * checks the session first and then reads the permission service's result, only after
 * `update_tr_type_permission` or `VerifyPermission` has set it.
 */
using System;
using System.Linq;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models;
using PrileRex.Models_db;
using mohaseb;
using PrileRex.Services;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace PrileRex.Controllers;

public class OpeningController : mohaseb.ControlBase
{
    private readonly dbcontext _context = null;
    private readonly IMemoryCache _cache;
    private readonly IBackgroundTaskQueue _taskQueue;
    private readonly IPermissionService _permissionService;

    public OpeningController(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue
        , IPermissionService permissionService)
    {
        _context = context;
        _cache = memoryCache;
        _taskQueue = taskQueue;
        _permissionService = permissionService;
    }

    public IActionResult Index()
    {
        if (reset_sessions_info())
            return redirect_login();

        // A missing or non-numeric "t" leaves `_tr_type` at 0, so such a request gets `NotFound`
        // below; only -1 passes the check.
        int.TryParse(HttpContext.Request.Query["t"], out var _tr_type);
        if (!new[] { -1}.Contains(_tr_type))
            return NotFound();

        ExternalService.update_tr_type_permission(_permissionService, _tr_type, true);
        if (!_permissionService.GetResult().CanView)
            return redirect_forbid();

        // An AJAX request gets the partial directly, while a full page load is redirected to
        // `Home/Default` with the `Load` URL for this type as its `state`.
        var _requestedWith = Request.Headers["X-Requested-With"];
        bool isAjaxRequest = _requestedWith == "XMLHttpRequest";

        if (isAjaxRequest)
            return PartialView("Index");

       return RedirectToAction("Default", "Home", new { state = $"/opening/load?t={_tr_type}" });
    }

    /// <summary>
    /// Same gating as `Index`, but `t` comes from model binding, so an absent `t` binds as 0 and
    /// gives `NotFound`.
    /// </summary>
    public IActionResult Load(int t )
    {
        if (reset_sessions_info())
            return redirect_login();

        if (!new[] {-1}.Contains(t))
            return NotFound();

        ExternalService.update_tr_type_permission(_permissionService, t, true);
        if (!_permissionService.GetResult().CanView)
            return redirect_forbid();

        return PartialView("Index");
    }

    [HttpGet]
    public IActionResult GetItems(DataSourceLoadOptions loadOptions)
    {
        if (reset_sessions_info())
            return redirect_login();

        // The type is read from the session, not the query; a missing or unparsable value becomes
        // 0 and the request gets `NotFound`.
        int.TryParse(SessionHelper.GetSessionValue("tr_type"), out var _tr_type);
        ExternalService.update_tr_type_permission(_permissionService, _tr_type, true);

        if (!(new[] { -1 }).Contains(_tr_type))
            return NotFound();

        if (!_permissionService.GetResult().CanView)
            return redirect_forbid();

        var userInfo = ExternalService.get_user_info();
        // Each transaction joins the customer on either side except the one equal to `fund_id`, so
        // the row shows the account. Its `out` goes to `cr_amount` when the account is `cus_id`
        // and to `db_amount` when it is `t_cus_id`. Example: `cus_id` 7, `t_cus_id` 3, `fund_id`
        // 3, `out` 100 gives `cus_id` 7 with `cr_amount` 100 and `db_amount` 0.
        FormattableString query = $@"select a.id, b.id cus_id,a.date_,
(case when a.cus_id=b.id then a.out else 0 end) cr_amount,
(case when a.t_cus_id=b.id then a.out else 0 end) db_amount
,a.remarks,
a.fund_id,
a.curr_id,a.cc_cus_id,a.bill_id,a.curr_price curr_price
from transactions a,customers b,currency c,companies d 
where (a.cus_id=b.id or a.t_cus_id=b.id)
and b.id!=a.fund_id
and b.comp_id=d.id and a.comp_id=d.id
and a.bill_id=-1
and a.curr_id=c.id
and d.id={userInfo.comp_id} 
and check_user(a.r_user_id,{userInfo.user_id})
order by a.date_ desc,a.id desc";

        // `DataSourceLoader` applies the grid's paging, sorting and filtering on top of this
        // query.
        var sqlQuery = _context.Set<openingViewModel>().FromSqlInterpolated(query);
        return Json(DataSourceLoader.Load(sqlQuery, loadOptions));
    }

    /// <summary>
    /// Credit wins over debit: `cr_amount` 50 with `db_amount` 30 returns 50. When neither is
    /// positive the result is 0, which `InsertItem` rejects.
    /// </summary>
    private decimal? get_amount(Newtonsoft.Json.Linq.JObject dict)
    {
        decimal _amount = 0;
        if (dict["cr_amount"] != null && (decimal)dict["cr_amount"] > 0)
            return (decimal)dict["cr_amount"];

        if (dict["db_amount"] != null && (decimal)dict["db_amount"] > 0)
            return (decimal)dict["db_amount"];

        return _amount;
    }

    /// <summary>
    /// Follows `get_amount`'s precedence, giving 1 for credit and -1 for debit. It also gives 1
    /// when neither amount is positive.
    /// </summary>
    private int? get_IN(Newtonsoft.Json.Linq.JObject dict)
    {
        int _in = 1;
        if (dict["cr_amount"] != null && (decimal)dict["cr_amount"] > 0)
            return 1;

        if (dict["db_amount"] != null && (decimal)dict["db_amount"] > 0)
            return -1;

        return _in;
    }

    [HttpPost]
    public IActionResult InsertItem(string values)
    {
        if (reset_sessions_info())
            return redirect_login();

        ExternalService.VerifyPermission(_permissionService, 0, 4);
        if (!_permissionService.GetResult().CanAdd)
            return redirect_forbid();

        var userInfo = ExternalService.get_user_info();
        // `bill_id` -1 marks the row as an opening entry for every query here, and `r_user_id` is
        // what `check_user` filters on.
        var item = new transaction { bill_id = -1, comp_id = userInfo.comp_id, user_id = userInfo.user_id, r_user_id = userInfo.user_id };
        set_opening(item, opening_values(values), null, null);
        // Checked after `set_opening`: both sides and a positive amount are required, otherwise
        // nothing is saved.
        if (item.cus_id == null || item.t_cus_id == null || item._out == null || item._out <= 0)
            return BadRequest("Invalid.");
        _context.transactions.Add(item);
        _context.SaveChanges();
        return Ok();
    }

    [HttpPut]
    public IActionResult UpdateItem(int key, string values)
    {
        if (reset_sessions_info())
            return redirect_login();

        ExternalService.VerifyPermission(_permissionService, 0, 4);
        if (!_permissionService.GetResult().CanEdit)
            return redirect_forbid();

        var userInfo = ExternalService.get_user_info();
        // The row must belong to the user's company, be an opening entry and pass `check_user`;
        // any other key gives "Error".
        var item = _context.transactions.FromSqlInterpolated($@"select * from transactions where id={key} and comp_id={userInfo.comp_id}
and bill_id=-1 and check_user(r_user_id,{userInfo.user_id})").AsEnumerable().FirstOrDefault();
        if (item == null)
            return BadRequest("Error");

        // The line's account and fund as stored (credit: cus_id is the account; debit: t_cus_id is).
        int? account = item._in == -1 ? item.t_cus_id : item.cus_id;
        int? fund = item._in == -1 ? item.cus_id : item.t_cus_id;
        var dict = opening_values(values);
        // When the grid sends neither amount, as on an edit of other fields, the stored amount is
        // put back on its side so `get_amount` and `get_IN` reproduce it. Example: stored `_in` -1
        // and `_out` 200 give `db_amount` 200 and `cr_amount` 0, hence `_in` -1 again.
        if (dict["cr_amount"] == null && dict["db_amount"] == null)
        {
            dict["cr_amount"] = item._in == -1 ? 0 : item._out;
            dict["db_amount"] = item._in == -1 ? item._out : 0;
        }
        set_opening(item, dict, account, fund);
        _context.SaveChanges();
        return Ok();
    }

    // The grid's values, an amount sent as null counting as not sent.
    private static Newtonsoft.Json.Linq.JObject opening_values(string values)
    {
        // Malformed JSON makes `Parse` throw, so the request fails before any change is made.
        var dict = Newtonsoft.Json.Linq.JObject.Parse(values);
        foreach (var n in new[] { "cr_amount", "db_amount" })
            if (dict[n]?.Type == Newtonsoft.Json.Linq.JTokenType.Null) dict.Remove(n);
        return dict;
    }

    // One opening line: the amount and its side from get_amount/get_IN; a credit books the account as cus_id and the
    // fund as t_cus_id, a debit the other way round (as GetItems and fun.get_open_tr read them).
    private void set_opening(transaction item, Newtonsoft.Json.Linq.JObject dict, int? account, int? fund)
    {
        // The stored account and fund passed in by `UpdateItem` are replaced only by keys the grid
        // sent. On insert they stay null unless sent, which `InsertItem` then rejects.
        if (dict["cus_id"] != null) account = (int?)dict["cus_id"];
        if (dict["fund_id"] != null) fund = (int?)dict["fund_id"];
        // The date may arrive as a JSON date token or as a string. For a string, only its first
        // ten characters, the yyyy-MM-dd part of an ISO timestamp, are parsed with the invariant
        // culture.
        if (dict["date_"] != null && dict["date_"].Type != Newtonsoft.Json.Linq.JTokenType.Null)
            item.date_ = DateOnly.FromDateTime(dict["date_"].Type == Newtonsoft.Json.Linq.JTokenType.Date ? (DateTime)dict["date_"]
                : DateTime.Parse(dict["date_"].ToString().Substring(0, 10), System.Globalization.CultureInfo.InvariantCulture));
        if (dict["remarks"] != null) item.remarks = (string)dict["remarks"];
        if (dict["curr_id"] != null) item.curr_id = (int?)dict["curr_id"];
        if (dict["cc_cus_id"] != null) item.cc_cus_id = (int?)dict["cc_cus_id"];
        // valued at the currency's rate of its date, as the Excel import's openings are (acc_rate)
        item.curr_price = _context.Database.SqlQuery<decimal>($"select acc_rate({item.curr_id}, null, {item.date_}) as \"Value\"").AsEnumerable().First();
        // `fund_id` always records the fund, whichever of `cus_id` or `t_cus_id` holds it.
        item.fund_id = fund;
        item._out = get_amount(dict);
        item._in = get_IN(dict);
        item.cus_id = item._in == 1 ? account : fund;
        item.t_cus_id = item._in == 1 ? fund : account;
    }

    [HttpDelete]
    public IActionResult DeleteItem(int key)
    {
        if (reset_sessions_info())
            return redirect_login();

        ExternalService.VerifyPermission(_permissionService, 0, 4); ;
        if (!_permissionService.GetResult().CanDelete)
            return redirect_forbid();

        var userInfo = ExternalService.get_user_info();
        // Deletion goes through `DB.fun` with raw SQL under the same company, opening-entry and
        // `check_user` conditions as `UpdateItem`. A positive result from
        // `excute_query_update_del` counts as success, anything else returns "Error".
        DB.fun f = default(DB.fun);
        f = define_db();
        var _query = "";
        _query = $"delete from transactions where id={key} and comp_id={userInfo.comp_id} \r\nand bill_id=-1 and check_user(r_user_id,{userInfo.user_id})";

        int res = f.excute_query_update_del(_query);
        if (res > 0)
            return Ok();
        else
            return BadRequest("Error");
    }
}
