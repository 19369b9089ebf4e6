/*
 * Serves the reports area. Each report has a Load action that checks the session and a numeric
 * permission id, then returns a partial view. It also has a data action that builds a PostgreSQL
 * query string, runs it through define_db().ExecuteDynamicQuery and passes the rows to
 * DevExtreme's DataSourceLoader for filtering, sorting and paging. Guarded actions share one
 * order: reset_sessions_info first, then VerifyPermission followed at once by
 * _permissionService.GetResult(). Text values from requests are quote-doubled by sql_str before
 * they are interpolated, and decimal places come from get_web_conf2("round"). Many queries read
 * items_cost_calc, so refresh_items_calc rebuilds it before they run.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using DB;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using mohaseb;
using PrileRex.Models;
using static DB.fun;
using static PrileRex.Services.ExternalService;

namespace PrileRex.Controllers;

/// <summary>
/// Controller whose actions lean on the helpers reset_sessions_info, redirect_login,
/// redirect_forbid and define_db. Report SQL is assembled as interpolated strings by the private
/// get_sql* builders and by get_sql_select.
/// </summary>
public class ReportsController : ControlBase
{
    private readonly Models_db.dbcontext _context;
    private readonly IMemoryCache _cache;
    private readonly Services.IBackgroundTaskQueue _taskQueue;
    private readonly Services.IPermissionService _permissionService;
    /// <summary>
    /// Stores the injected services. _permissionService is passed to VerifyPermission and then
    /// queried with GetResult, so both calls in an action must use this same instance.
    /// </summary>
    public ReportsController(Models_db.dbcontext context, IMemoryCache memoryCache, Services.IBackgroundTaskQueue taskQueue, Services.IPermissionService permissionService)
    {
        _context = context;
        _cache = memoryCache;
        _taskQueue = taskQueue;
        _permissionService = permissionService;
    }
    /// <summary>
    /// A normal browser navigation does not get the page from here. It is redirected to
    /// Home/Default with panel_link set to /reports/load, the route of Load below, which returns
    /// the same partial.
    /// </summary>
    public IActionResult Index()
    {
        // A true result from reset_sessions_info sends the user to login. It runs before the
        // permission lookup, so that lookup never happens for such requests.
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        // Permission id 31 guards the landing page. CanView on the result decides between the
        // partial and redirect_forbid.
        Services.ExternalService.VerifyPermission(_permissionService, 0, 31);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        // A missing header gives an empty value, which does not equal the string, so plain
        // navigations fall through to the redirect. Only an exact single value of XMLHttpRequest
        // gets the partial.
        if (Request.Headers["X-Requested-With"] == "XMLHttpRequest")
        {
            return PartialView("Index");
        }
        else
        {
            // Redirect to the home page
            return RedirectToAction("Default", "Home", new { panel_link = "/reports/load" });
        }
    }
    /// <summary>
    /// Same guard as Index with permission 31, but it returns the partial whatever the request
    /// headers are. That makes it the target Index hands to Home/Default.
    /// </summary>
    public IActionResult Load()
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, 31);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        return PartialView("Index");
    }
    /// <summary>
    /// Maps the report kind t to a permission id: 1 gives 31, 3 gives 17, and any other value, 2
    /// included, gives 32. GetAccountDetails applies the same mapping to report_id, so the view and
    /// its data are guarded by the same id.
    /// </summary>
    public IActionResult LoadCustomer_Details_list(int t)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        int id_ = t.Equals(1) ? 31 : 32;
        if (t.Equals(3))
        {
            id_ = 17;
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, id_);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        return PartialView("Customer_Details_list");
    }
    /// <summary>
    /// Returns the detail rows of one account between two dates as grid data. The body carries
    /// DevExtreme grid options plus report_id, cus_details_id, curr_id and the dates. The SQL
    /// chosen by report_id does the account, currency and date filtering. DataSourceLoader.Load
    /// then applies the grid's own filter, sort and paging.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> GetAccountDetails([FromBody] AccountReportRequest request)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }

        // Filter is kept only when the deserialized value is an IList. Any other type leaves
        // Filter null, so no grid filter is applied. Skip and Take are copied as they are for
        // paging.
        var loadOptions = new DataSourceLoadOptions
        {
            Filter = request.Filter as System.Collections.IList,
            Sort = request.Sort,
            Skip = request.Skip,
            Take = request.Take
        };
        // report_id picks both the permission id and the query below. cus_details_id and curr_id
        // are ints, so they enter the SQL as bare numbers without quotes.
        int report_id = request.report_id;
        int cus_details_id = request.cus_details_id;
        int curr_id = request.curr_id;
        // The dates go inside single-quoted literals in the query, so each quote is doubled first.
        // A null date stays null, and the interpolation then writes an empty string between the
        // quotes.
        string f_date = sql_str(request.f_date);
        string t_date = sql_str(request.t_date);

        // Same mapping as LoadCustomer_Details_list: report_id 1 checks 31, 3 checks 17, and the
        // rest check 32.
        int id_ = report_id == 1 ? 31 : 32;
        if (report_id.Equals(3))
        {
            id_ = 17;
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, id_);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        // Decimal places for every round(...) in the query, interpolated as a literal. For
        // example, a value of 2 produces round(a.cr,2).
        int m_round = get_web_conf2("round");
        var uif = Services.ExternalService.get_user_info();
        var db_ = define_db();
        string sql_ = "";
        // Report ids 1 and 3 read get_account_det; id 2 reads get_cc_account_det. Both filter
        // currency with (a.curr_id=X or -1=X). Passing curr_id -1 makes the second test true and
        // returns every currency. Passing 5 keeps only rows whose curr_id is 5.
        if (report_id.Equals(1) || report_id.Equals(3))
        {
            // cc_name is a scalar subquery taking the cc_customers name linked to this row through
            // cc_transactions, on either cc_cus_id or p_cc_cus_id. More than one distinct name for
            // one tr_id makes PostgreSQL raise an error. cus_id maps the row's name_ back to a
            // customers id of the same company by exact name.
            sql_ = $@"select  a.id as id,(select distinct bb.name from cc_transactions aa, cc_customers bb 
                where (bb.id=aa.cc_cus_id or bb.id=aa.p_cc_cus_id) and aa.tr_id=a.id) cc_name
                ,trim_zero(round(a.cr,{m_round})) cr_r,trim_zero(round(a.db,{m_round})) db_r,trim_zero(round(a.bal,{m_round})) bal_r
                ,a.date_,a.p_id,a.other_account,a.bill_tr_type,a.doc_type,a.org_remarks
                ,a.curr_name,a.bill_id,a.bill_tr_type,a.org_p_id,a.bill_tr_type tr_type
,(select id from customers dd where dd.name=a.name_ and dd.comp_id={uif.comp_id}) cus_id
                from get_account_det({cus_details_id}, {uif.comp_id}, '{f_date}', '{t_date}') a
                 where (a.curr_id={curr_id} or -1={curr_id})";
        }
        else if (report_id.Equals(2))
        {
            // id and b_id both carry a.id. tr_type aliases bill_tr_type, the same alias the report
            // 1/3 query uses. a.* adds every column the function returns beside the rounded cr_r,
            // db_r and bal_r.
            sql_ = $@"select a.id as id,a.id as b_id,a.bill_tr_type tr_type
,trim_zero(round(a.cr,{m_round})) cr_r,trim_zero(round(a.db,{m_round})) db_r,trim_zero(round(a.bal,{m_round})) bal_r
, a.* 
,(select id from customers dd where dd.name=a.name_ and dd.comp_id={uif.comp_id}) cus_id
                from get_cc_account_det({cus_details_id}, {uif.comp_id}, '{f_date}', '{t_date}') a
                 where (a.curr_id={curr_id} or -1={curr_id})";
        }
        // ExecuteDynamicQuery returns every row the SQL matches. Grid paging and filters then run
        // in memory over that full set inside DataSourceLoader.Load.
        IEnumerable<Object> Records = await db_.ExecuteDynamicQuery(sql_);
        return Json(DataSourceLoader.Load(Records, loadOptions));
    }
    /// <summary>
    /// Permission 19 is the same id GetTrailBalance checks for its report_id 1.
    /// </summary>
    public IActionResult LoadTrail_Balance()
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, 19);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        return PartialView("Trail_Balance");
    }
    /// <summary>
    /// Data action for the Trail_Balance grid, read from the query string. report_id 1 checks
    /// permission 19 and reads get_trail_bal. Any other report_id checks 20, and report_id 2 reads
    /// get_total_accounts_report. Omitted dates default to "%" and are passed as quoted arguments
    /// to those database functions.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetTrailBalance(DataSourceLoadOptions loadOptions
    , string f_date = "%", string t_date = "%", int report_id = 1)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, report_id == 1 ? 19 : 20);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        // Quote-doubling runs after the permission check. The "%" default has no quotes, so it
        // passes through unchanged.
        f_date = sql_str(f_date);
        t_date = sql_str(t_date);
        int m_round = get_web_conf2("round");
        // uif.comp_id scopes the function call and every name lookup subquery to the current
        // company.
        var uif = Services.ExternalService.get_user_info();
        var db_ = define_db();
        // Rebuilds the item cost data before the query, so each request performs that rebuild
        // before reading.
        refresh_items_calc();
        string sql_ = "";
        if (report_id == 1)
        {
            // f1_ resolves a display name per row. When id is -100 it takes the parent account's
            // name: aa is the parent of bb, and bb.id equals _id. Otherwise it takes the
            // account_tree row whose id is _id. _id is cast to bigint in both lookups, so it must
            // hold numeric text. cr_l, db_l, cr_f and db_f are rounded to m_round places.
            sql_ = $@"select _id,id,f1
,(case when id=-100 then (select aa.name from account_tree aa,account_tree bb where aa.id=bb.parent_id and aa.comp_id=bb.comp_id and bb.comp_id={uif.comp_id} and bb.id=_id::bigint ) 
else (select b.name from account_tree b where b.id = _id::bigint  and b.comp_id={uif.comp_id}) end) f1_
,round(cr_l,{m_round}) cr_l,
                round(db_l,{m_round}) db_l,round(cr_f,{m_round}) cr_f,
                round(db_f,{m_round}) db_f,f5,f6,f7
                from get_trail_bal({uif.comp_id},'{f_date}','{t_date}')";
        }
        else if (report_id == 2)
        {
            // Rows whose id is 0 get the id of the customers row whose name equals f1 in the
            // company; other ids are kept. A row (id 0, f1 'X') takes X's customer id, or null
            // when no customer has that name. Two customers with that name make the scalar
            // subquery fail.
            sql_ = $@"select _id
,(case when a.id=0 then (select id from customers where name=a.f1 and comp_id={uif.comp_id}) else a.id end) id,f1,round(cr_l,{m_round}) cr_l,
                round(db_l,{m_round}) db_l,f3,f5
                from get_total_accounts_report({uif.comp_id},'{f_date}','{t_date}') a";
        }

        // Same in-memory grid processing as GetAccountDetails.
        IEnumerable<Object> Records = await db_.ExecuteDynamicQuery(sql_);
        return Json(DataSourceLoader.Load(Records, loadOptions));
    }
    /// <summary>
    /// Permission 21 guards both this partial and GetBalanceSheet.
    /// </summary>
    public IActionResult LoadBalance_Sheet()
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, 21);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        return PartialView("balance_sheet");
    }
    /// <summary>
    /// Runs get_sql_select twice, for accounts whose f_id starts with 1 and with 2. Both lists are
    /// returned inside a one-element array together with fixed captions. The result is serialized
    /// directly rather than through DataSourceLoader, so the client gets the full lists.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetBalanceSheet(DataSourceLoadOptions loadOptions
    , string f_date = "%", string t_date = "%")
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, 21);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        // f_date and t_date go to get_sql_select raw, because it applies sql_str itself.
        var db_ = define_db();
        refresh_items_calc();
        // The two queries run one after the other on the same db_ handle. Records holds prefix
        // "1", Records2 holds prefix "2".
        IEnumerable<Object> Records = await db_.ExecuteDynamicQuery(get_sql_select("1", f_date, t_date));
        IEnumerable<Object> Records2 = await db_.ExecuteDynamicQuery(get_sql_select("2", f_date, t_date));

        // The client receives [{id:1, Name, Name2, assets:[...], liabilities:[...]}]. ToList
        // materializes both sequences before serialization.
        var result = new[]
        {
            new
                {
                    id = 1,
                    Name = "الأصول",
                    Name2 = "الإلتزامات",
                    assets = Records.ToList(),
                    liabilities = Records2.ToList()
                }
            };

        return Json(result);
    }

    /// <summary>
    /// Doubles every single quote, which is how SQL writes a quote inside a quoted literal, so it's
    /// becomes it''s. A null input returns null through ?., and an interpolation then writes
    /// nothing.
    /// </summary>
    private static string sql_str(string value) => value?.Replace("'", "''");

    /// <summary>
    /// Builds the balance-sheet query for one top-level prefix acc_p_id; GetBalanceSheet passes "1"
    /// and "2". Each prefix yields two row levels. One heading row comes per two-digit group: _id
    /// is the first two digits of f_id, cus_id is -100, and the name is the account_tree row whose
    /// id equals those digits. One row comes per account: _id is f_id, cus_id is 0, and the name is
    /// f_name.
    /// </summary>
    public static string get_sql_select(string acc_p_id, string f_date_inp, string t_date_inp)
    {
        // Callers pass raw dates, so quotes are doubled here before the dates reach date_query and
        // the quoted function arguments.
        f_date_inp = sql_str(f_date_inp);
        t_date_inp = sql_str(t_date_inp);
        // Used for both the per-row rounding and the final rounding. Each inner row is rounded
        // before the outer sum, so a group total equals the sum of its rounded rows.
        int round_ = get_web_conf2("round");
        // uif.comp_id restricts both union branches and the extra total row to the current
        // company.
        var uif = Services.ExternalService.get_user_info();
        string d_ = "";

        // Per transaction, v is -out_ when t_cus_id equals b_id, else in*out_. The expression |sum
        // of negative v| − |sum of non-negative v| equals −sum(v), and the leading -1* for prefix
        // "1" turns it back into sum(v). Example: v values 100 and −30 give 30 − 100 = −70, which
        // becomes 70 for "1" and stays −70 for "2".
        d_ = $@"select a._id id,a.cus_id,a.f1,round(sum(round(a.f2,{round_})),{round_}) f2,a.f5 f3
         from 
         (
         select substr(a.f_id::text,1,2)||'' as _id,-100 cus_id, (select aa.name from account_tree aa where aa.comp_id=a.comp_id and  aa.id::text=substr(a.f_id::text,1,2) )
		 f1,
                     {(acc_p_id.Equals("1") ? "-1*" : "1*")} 
                       (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
                            (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
                            (a.in*a.out_) end)  end )),0) 
			  -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
                            (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
                            (a.in*a.out_) end) else 0 end )),0)) AS f2,0 f3,
		    
				0 f4,1 f5,a.date_,0 f6,'' f7
			                            FROM cus_tr_curr_view a 
                              where  a.a_id is not null   and a.f_id::text like '{acc_p_id}%'  and a.comp_id={uif.comp_id.ToString()}{date_query("a.date_", f_date_inp, t_date_inp)}
                          group by a.f_id, substr(a.f_id::text,1,2) ,a.date_,a.comp_id        
				  union all         
				          
				  select a.f_id||'' as _id,0 cus_id, a.f_name f1,                                            
{(acc_p_id.Equals("1") ? "-1*" : "1*")}(COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)  end )),0) 
    			  -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end) else 0 end )),0))  AS f2,  					    
                          0 f3,0 f4  
    					 ,2 f5,a.date_ ,0 f6,'' f7				    
                         FROM cus_tr_curr_view a   
                          where  a.a_id is not null    and a.comp_id={uif.comp_id.ToString() + date_query("a.date_", f_date_inp, t_date_inp)} and a.f_id::text like '{acc_p_id}%'  
                          group by a.f_name,a.f_id ,a.date_
{(acc_p_id.Equals("1") ? " " : $" union all select '21999',-1000000,'أرباح/خسائر (غير مرحلة)', get_accounts_total_report({uif.comp_id.ToString()},'{f_date_inp}','{t_date_inp}')  ,0,0,1,date('now'),0,'' ")}        				  order by 1 ,2) a 					 group by  a._id,a.cus_id,a.f1,a.f5,a.f6,a.f7
 having (sum(a.f2) +sum(a.f3))!=0     				  order by a._id ,a.f6,a.cus_id ,a.f7 
";
        // Inner rows are grouped per date and then collapsed by the outer group. Rows whose summed
        // f2 plus f3 is zero are dropped; f3 is 0 everywhere, so only f2 decides. For prefixes
        // other than "1", an extra row '21999' with cus_id −1000000 carries
        // get_accounts_total_report for the range. _id is text, so the heading '11' sorts before
        // account '1101'.
        return d_;
    }

    /// <summary>
    /// Only t values 1, 2 and 3 are accepted; others get 404 before any permission lookup. t 3
    /// checks permission 36, while 1 and 2 check 18, the same mapping GetItemsBalance applies to
    /// report_id.
    /// </summary>
    public IActionResult LoadItems_Balance(int t)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        if (!(new[] { 1, 2, 3 }.Contains(t)))
        {
            return NotFound();
        }
        int id_ = t.Equals(3) ? 36 : 18;
        Services.ExternalService.VerifyPermission(_permissionService, 0, id_);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        return PartialView("items_balance");
    }
    /// <summary>
    /// Item reports for the items_balance grid. report_id 1 summarizes items through get_items_det.
    /// report_id 2 lists the items_cost_calc movements of one item in one branch. report_id 3 lists
    /// bills of tr_type 211 with their order cost. The rows then pass through DataSourceLoader like
    /// the other grid actions.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> GetItemsBalance([FromBody] OtherReportRequest request)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }

        var loadOptions = new DataSourceLoadOptions
        {
            Filter = request.Filter as System.Collections.IList,
            Sort = request.Sort,
            Skip = request.Skip,
            Take = request.Take
        };
        // Mirrors LoadItems_Balance: report_id 3 checks 36, any other value checks 18.
        int id_ = request.report_id.Equals(3) ? 36 : 18;
        Services.ExternalService.VerifyPermission(_permissionService, 0, id_);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        int m_round = get_web_conf2("round");
        var uif = Services.ExternalService.get_user_info();
        var db_ = define_db();
        string sql_ = "";
        if (request.report_id == 1)
        {
            // Reports 1 and 2 read cost data, so they rebuild it first. Report 3 reads only bill
            // tables and skips the rebuild.
            refresh_items_calc();
            sql_ = $@"select id,br_id,_id,f1,round(f2,{m_round}) f2
                ,round(f3,{m_round}) f3,round(f4,{m_round}) f4,round(f5,{m_round}) f5,
                round(f6,{m_round}) f6,round(f7,{m_round}) f7,round(f8,{m_round}) f8
                ,round(f9,{m_round}) f9,f10 from get_items_det({uif.comp_id},'{sql_str(request.f_date)}','{sql_str(request.t_date)}')";
        }
        else if (request.report_id == 2)
        {
            // Rows must match item_id and br_id and also the exact item_name and br_name, so a
            // request whose names differ from the stored ones returns nothing. f1 gets a fixed
            // prefix when is_back is 1. For tr_type 4, f1 uses the adj_type name instead of the
            // tran_type name.
            refresh_items_calc();
            // Each row is split by tr_type, is_back and adj_id into an in side (f4 quantity, f4_
            // unit value, f8 amount) and an out side (f5, f5_, f9). The in side covers tr_type
            // 2/21/211 with is_back 0, 1 with is_back 1, 3/31 with nonzero i_q, 0, and 4 with
            // adj_id 2 or 4. The out side covers 1/11 with is_back 0, 2 with is_back 1, 3/31 with
            // nonzero o_q, and 4 with other adj_id values. Example: tr_type 1, is_back 1, i_q 5
            // gives f4 5 and f5 0.
            sql_ = $@"select a.bill_id as id,(case when a.is_back=1 then 'مرتجع'||' ' else '' end ) 
                 ||(case when a.tr_type=4 then (select name from adj_type where id=a.adj_id) else b.name end) f1,a.date_ f2, a.name||'#'||a.bill_no2  f3,  
                 round(( case when ( (a.tr_type in(2,21,211) and a.is_back=0)  or (a.tr_type=1 and a.is_back=1)  
                 or (a.tr_type in(3,31) and a.i_q!=0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4)))
						then a.i_q else 0 end)::numeric,{m_round}) as f4 ,
round(( case when ( (a.tr_type in(2,21,211) and a.is_back=0)    
                 or (a.tr_type in(3,31) and a.i_q!=0) or a.tr_type=0) then a.i_u 
                  when (a.tr_type=1 and a.is_back=1) then a.r_u 
                  when  (a.tr_type=4 and a.adj_id in(2,4)) 
						then a.i_u else 0 end)::numeric,{m_round}) as f4_ 						
                 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  or (a.tr_type=2 and a.is_back=1)  
                 or (a.tr_type in(3,31) and a.o_q!=0) or (a.tr_type=4 and a.adj_id not in(2,4))) 
						 then a.o_q else 0 end)::numeric,{m_round}) as f5  
				 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  
                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type in(3,31) and a.o_q!=0)) then a.o_u  
                  when  (a.tr_type=4 and a.adj_id not in(2,4)) 
						 then a.o_u else 0 end)::numeric,{m_round}) f5_  
                 ,round(a.n_q::numeric,{m_round}) f6,a.bill_no2 f7,  
                 round(( case when ( (a.tr_type in(2,21,211) and a.is_back=0)    
                 or (a.tr_type in(3,31) and a.i_q!=0) or a.tr_type=0) then a.i_q*a.i_u 
                  when (a.tr_type=1 and a.is_back=1) then a.i_q*a.r_u 
                  when  (a.tr_type=4 and a.adj_id in(2,4)) 
						then a.i_q*a.i_u else 0 end)::numeric,{m_round}) f8  
                 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  
                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type in(3,31) and a.o_q!=0)) then a.o_q*a.o_u  
                  when  (a.tr_type=4 and a.adj_id not in(2,4)) 
						 then a.o_q*a.o_u else 0 end)::numeric,{m_round}) f9  
                 ,round(a.n_u::numeric,{m_round}) f10,round(a.n_t::numeric,{m_round}) f11,a.name f12,a.tr_type f13,b.name item_name,
				 d.id br_id,d.name br_name  ,
				 (select name from units where id=c.unit_id) base_unit,a.bill_id,a.tr_type,a.bill_no2
                ,a.tr_type bill_tr_type, a.bill_id
                 from items_cost_calc a,tran_type b,items c,branches d  
                  where a.tr_type=b.id and a.item_id=c.id and a.br_id=d.id 
				  and a.item_id={request.item_id} and d.id={request.br_id} and c.comp_id={uif.comp_id} 
                and c.name='{sql_str(request.item_name)}'  and d.name='{sql_str(request.br_name)}' {date_query("a.date_", sql_str(request.f_date), sql_str(request.t_date))} order by a.item_id,a.date_,a.bill_id";
        }
        else if (request.report_id.Equals(3))
        {
            // amount_t_cost scales the order's cost_t by the share of the order quantity found on
            // this bill, and amount_no_cost is the bill amount minus that. Example: cost_t 400,
            // order qty 10, bill qty 4, amount 500 gives 160 and 340. The bill quantity is a
            // scalar subquery, so a bill with several bill_transactions rows fails. check_user
            // must hold for r_user_id and the current user.
            sql_ = $@"select a.id,a.tr_type,a.bill_no2,a.date_,c.name item_name,d.name unit_name,(select cc.name from currency cc where cc.id=a.curr_id) curr_name
,a.remarks,(select cc.qty from bill_transactions cc where cc.bill_id=a.id) in_qty,b.qty m_qty
,trim_zero(round(a.amount-b.cost_t*((select cc.qty from bill_transactions cc where cc.bill_id=a.id)/b.qty),{m_round})) amount_no_cost
,trim_zero(round(b.cost_t*((select cc.qty from bill_transactions cc where cc.bill_id=a.id)/b.qty),{m_round})) amount_t_cost
,trim_zero(round(a.amount,{m_round})) amount_total
,b.bill_no2 order_no,a.id bill_id
 from bills a,bills3 b ,items c,units d
where  a.order_id=b.id and a.tr_type=211
and b.item_id=c.id and b.unit_id=d.id
        and a.comp_id={uif.comp_id}
			 and check_user(a.r_user_id,{uif.user_id}){date_query("a.date_", sql_str(request.f_date), sql_str(request.t_date))} order by a.date_ desc,a.id desc";
        }

        // All three branches end the same way: run the text and let DataSourceLoader apply the
        // grid options in memory.
        IEnumerable<Object> Records = await db_.ExecuteDynamicQuery(sql_);
        return Json(DataSourceLoader.Load(Records, loadOptions));
    }
    /// <summary>
    /// Permission 25 guards this partial and also LoadReportPartial and GetGridData, which serve
    /// the reports shown inside it.
    /// </summary>
    public IActionResult LoadOthers_Reports()
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, 25);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        return PartialView("others_reports");
    }
    /// <summary>
    /// Maps a report id to its SQL, runs it, and returns the raw rows, which GetGridData then wraps
    /// for the grid. Every branch except id 22 calls refresh_items_calc first. Each branch passes
    /// only what its query needs: id 7 uses item_id, br_id, cus_id, curr_id and unit_id, while id 4
    /// uses just the dates. t is the tr_type for ids 6, 7, 9, 17 and 18.
    /// </summary>
    public async Task<IEnumerable<Object>> fetch_grid_data(int id = 0, int t = 0, string name = "", string f_date = "%", string t_date = "%"
        , int item_id = 0, int br_id = 0, int cus_id = 0, int curr_id = 0, int unit_id = 0, string end_date = ""
        , string cus_name = "")
    {
        int m_round = get_web_conf2("round");
        f_date = sql_str(f_date);
        t_date = sql_str(t_date);
        end_date = sql_str(end_date);
        // HtmlDecode turns entities such as &amp; back into characters before the quotes are
        // doubled. Only id 8 uses the result, comparing it with a.name inside a quoted literal.
        string cus_name_d = sql_str(System.Web.HttpUtility.HtmlDecode(cus_name));
        var uif = Services.ExternalService.get_user_info();
        var db_ = define_db();
        string sql_ = "";
        // Ids 1 and 2 pair up: id 1 returns item_id and br_id in columns that LoadReportPartial
        // hides, and id 2 filters its bill lines on those same two values.
        if (id == 1)
        {
            refresh_items_calc();
            sql_ = get_sql1(f_date, t_date, uif.comp_id, m_round);
        }
        else if (id == 2)
        {
            refresh_items_calc();
            sql_ = get_sql2(f_date, t_date, uif.comp_id, m_round, item_id, br_id);
        }
        else if (id == 14)
        {
            refresh_items_calc();
            // Reads get_items_det like GetItemsBalance report 1, but with fewer columns and id
            // renamed to item_id.
            sql_ = $@"select id item_id,br_id,_id,f1,f10,round(f5,{m_round}) f5,round(f6,{m_round}) f6,round(f8,{m_round}) f8
 from get_items_det({uif.comp_id},'{f_date}','{t_date}')";
        }
        else if (id == 16)
        {
            refresh_items_calc();
            sql_ = get_sql16(f_date, t_date, uif.comp_id, m_round);
        }
        else if (id == 19)
        {
            refresh_items_calc();
            sql_ = get_sql19(f_date, t_date, uif.comp_id, m_round);
        }
        else if (id == 3)
        {
            refresh_items_calc();
            sql_ = get_sql3(f_date, t_date, uif.comp_id, m_round);
        }
        else if (id == 4)
        {
            refresh_items_calc();
            sql_ = get_sql4(f_date, t_date, uif.comp_id, m_round);
        }
        else if (id == 5)
        {
            refresh_items_calc();
            sql_ = get_sql5(f_date, t_date, uif.comp_id, m_round);
        }
        else if (id == 6)
        {
            refresh_items_calc();
            sql_ = get_sql6(f_date, t_date, uif.comp_id, m_round, t);
        }
        else if (id == 7)
        {
            refresh_items_calc();
            sql_ = get_sql7(f_date, t_date, uif.comp_id, m_round, t, item_id, br_id, cus_id, curr_id, unit_id);
        }
        else if (id == 8)
        {
            refresh_items_calc();
            // Needs the decoded customer name as well as item_id and br_id.
            sql_ = get_sql8(f_date, t_date, uif.comp_id, m_round, item_id, br_id, cus_name_d);
        }
        else if (id == 17)
        {
            refresh_items_calc();
            sql_ = get_sql17(f_date, t_date, uif.comp_id, m_round, t);
        }
        else if (id == 18)
        {
            refresh_items_calc();
            sql_ = get_sql18(f_date, t_date, uif.comp_id, m_round, t, cus_id, br_id, curr_id);
        }
        else if (id == 9)
        {
            refresh_items_calc();
            sql_ = get_sql9(f_date, t_date, uif.comp_id, m_round, t, uif.user_id);
        }
        else if (id == 10)
        {
            refresh_items_calc();
            sql_ = get_sql10(f_date, t_date, uif.comp_id, m_round, uif.user_id);
        }
        else if (id == 11)
        {
            refresh_items_calc();
            sql_ = get_sql11(f_date, t_date, uif.comp_id, m_round, uif.user_id);
        }
        else if (id == 15)
        {
            refresh_items_calc();
            sql_ = get_sql15(f_date, t_date, uif.comp_id, m_round);
        }
        else if (id == 12)
        {
            refresh_items_calc();
            // Reads get_items_det_e_date and exposes its f11 as end_date.
            sql_ = $@"select _id,id item_id,br_id,f1,f10,f11 end_date,round(f2,{m_round}) f2,round(f4,{m_round}) f4,round(f5,{m_round}) f5 from get_items_det_e_date({uif.comp_id},'{f_date}','{t_date}')";
        }
        else if (id == 13)
        {
            refresh_items_calc();
            // The expiry filter is on unless end_date is null or the literal "undefined". An empty
            // string still turns it on and matches rows whose e_date is null, since both sides
            // become ''.
            sql_ = get_sql13(f_date, t_date, uif.comp_id, m_round, item_id, br_id, end_date, !(end_date == null || end_date.Equals("undefined")));
        }
        else if (id == 22)
        {
            // Lists audit_user_activity_report rows whose user belongs to a branch of the company.
            // The filter is on the date part of date_, newest id first. This branch does not
            // rebuild item costs.
            sql_ = $@"select * from audit_user_activity_report a
where a.user_name in(select b.username from users b,branches c where b.br_id=c.id and c.comp_id={uif.comp_id})
{date_query("date(a.date_) ", f_date, t_date)} order by a.id desc ";
        }
        // Rows are returned unpaged; the caller applies the grid options.
        IEnumerable<Object> Records = await db_.ExecuteDynamicQuery(sql_);
        return Records;
    }
    /// <summary>
    /// Converts a request value to an int, using def when the value is null or its text is empty.
    /// Examples: null gives 0, "" with def "5" gives 5, "12" gives 12. Text that is not a whole
    /// number makes Convert.ToInt32 throw FormatException.
    /// </summary>
    int parse_request_value(object obj, string def = "0") => Convert.ToInt32(String.IsNullOrEmpty(obj?.ToString()) ? def : obj.ToString());

    /// <summary>
    /// Grid data endpoint for report_partial. It checks the session and permission 25, builds
    /// DataSourceLoadOptions from the body as GetAccountDetails does, and passes every report field
    /// to fetch_grid_data unchanged.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> GetGridData([FromBody] OtherReportRequest request)
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, 25);
        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }
        var loadOptions = new DataSourceLoadOptions
        {
            Filter = request.Filter as System.Collections.IList,
            Sort = request.Sort,
            Skip = request.Skip,
            Take = request.Take
        };
        // The session and permission checks above run before fetch_grid_data, which has none of
        // its own.
        IEnumerable<Object> Records = await fetch_grid_data(request.id, request.t, request.name, request.f_date, request.t_date, request.item_id, request.br_id
        , request.cus_id, request.curr_id, request.unit_id, request.end_date, request.cus_name);
        return Json(DataSourceLoader.Load(Records, loadOptions));
    }
    /// <summary>
    /// Sends the column layout for report id as the DynamicGridModel of the report_partial view;
    /// the rows come separately from GetGridData with the same id. Each DataField names a column
    /// alias from that id's SQL in fetch_grid_data. An id with no branch yields an empty column
    /// list, and any exception makes the action return null.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> LoadReportPartial(DataSourceLoadOptions loadOptions
        , int id = 0, int t = 0, string name = "", string f_date = "%", string t_date = "%"
        , int item_id = 0, int br_id = 0, int cus_id = 0, int curr_id = 0, int unit_id = 0,
        string end_date = "", string cus_name = "")
    {
        try
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            Services.ExternalService.VerifyPermission(_permissionService, 0, 25);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }
            int m_round = get_web_conf2("round");
            var uif = Services.ExternalService.get_user_info();
            var db_ = define_db();
            string sql_ = "";
            var columns = new List<DataGridColumnConfig>();
            // Hidden columns carry item_id and br_id, the two values the id 2 detail report
            // filters on.
            if (id.Equals(1))
            {
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "item_id", Caption = "item_id" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "br_id", Caption = "br_id", Visible = false}, new DataGridColumnConfig { DataField = "f1", Caption = "المخزن" }, new DataGridColumnConfig { DataField = "f2", Caption = "الصنف" }
                    , new DataGridColumnConfig { DataField = "f3", Caption = "الكمية", print_num=true }
                    , new DataGridColumnConfig { DataField = "f4", Caption = "مجموع البيع", print_num=true,sum_item=true }
                    , new DataGridColumnConfig { DataField = "f6", Caption = "تكلفة المباع", print_num=true }
                    , new DataGridColumnConfig { DataField = "f5", Caption = "الربح" ,print_num=true,sum_item=true }
                    , new DataGridColumnConfig { DataField = "f7", Caption = "رصيد الصنف",print_num=true }
                };
            }
            else if (id.Equals(2))
            {
                // Ids 2 and 8 use the same layout. f1 holds the bill date, so it gets the date
                // type and the dd/MM/yyyy format.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "id", Caption = "_id" ,Visible = false }
                    ,new DataGridColumnConfig { DataField = "bill_id", Caption = "_id" ,Visible = false }
                    ,new DataGridColumnConfig { DataField = "tr_type", Caption = "_id" ,Visible = false }, new DataGridColumnConfig { DataField = "bill_no2", Caption = "رقم الفاتورة" }, new DataGridColumnConfig { DataField = "f1", Caption = "التاريخ" ,Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date}
                    , new DataGridColumnConfig { DataField = "f2", Caption = "الكمية", print_num=true }, new DataGridColumnConfig { DataField = "f3", Caption = "سعر البيع", print_num=true }
                    , new DataGridColumnConfig { DataField = "f4", Caption = "تكلفة الشراء" ,print_num=true }
                    , new DataGridColumnConfig { DataField = "f5", Caption = "الربح",print_num=true ,sum_item=true }
                };
            }
            else if (id.Equals(14))
            {
                // Shows the narrower get_items_det column set of id 14, with item_id and br_id
                // hidden.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "item_id", Caption = "id" ,Visible = false }, new DataGridColumnConfig { DataField = "br_id", Caption = "id" ,Visible = false }
                     , new DataGridColumnConfig { DataField = "_id", Caption = "المخزن" }
                     , new DataGridColumnConfig { DataField = "f1", Caption = "الصنف" }, new DataGridColumnConfig { DataField = "f10", Caption = "الوحدة الأساسية" },
                     new DataGridColumnConfig { DataField = "f5", Caption = "الكمية", print_num=true }, new DataGridColumnConfig { DataField = "f6", Caption = "التكلفة", print_num=true }
                     , new DataGridColumnConfig { DataField = "f8", Caption = "الإجمالي",print_num=true ,sum_item=true }
                };
            }
            else if (id.Equals(16))
            {
                // Ids 16 and 19 share this column set and differ only in two captions. P_Caption
                // gives cr1_ and db1_ one parent caption, cr_ and db_ another, and net_bal a blank
                // one.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "id_no", Caption = "id" ,Visible = false }, new DataGridColumnConfig { DataField = "id", Caption = "id" ,Visible = false }
                    ,new DataGridColumnConfig { DataField = "curr_id", Caption = "id" ,Visible = false }
                     , new DataGridColumnConfig { DataField = "acc_no", Caption = "رقم الحساب" }
                     , new DataGridColumnConfig { DataField = "cus_name", Caption = "إسم الحساب" }, new DataGridColumnConfig { DataField = "p_name", Caption = "الحساب الرئيسي" },
                     new DataGridColumnConfig { DataField = "curr", Caption = "العملة" }, new DataGridColumnConfig { DataField = "cr1_", Caption = "مدين",P_Caption="رصيد سابق",print_num=true }
                     , new DataGridColumnConfig { DataField = "db1_", Caption = "دائن" ,P_Caption="رصيد سابق",print_num=true }
                     ,new DataGridColumnConfig { DataField = "cr_", Caption = "مدين",P_Caption="حركة الفترة" ,print_num=true }
                     , new DataGridColumnConfig { DataField = "db_", Caption = "دائن",P_Caption="حركة الفترة" ,print_num=true }
                     , new DataGridColumnConfig { DataField = "net_bal", Caption = "الرصيد",P_Caption=" " ,print_num=true }
                 };
            }
            else if (id.Equals(19))
            {
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "id_no", Caption = "id" ,Visible = false }, new DataGridColumnConfig { DataField = "id", Caption = "id" ,Visible = false }
                    ,new DataGridColumnConfig { DataField = "curr_id", Caption = "id" ,Visible = false }
                     , new DataGridColumnConfig { DataField = "acc_no", Caption = "رقم مركز التكلفة" }
                     , new DataGridColumnConfig { DataField = "cus_name", Caption = "مركز التكلفة" }, new DataGridColumnConfig { DataField = "p_name", Caption = "الحساب الرئيسي" },
                     new DataGridColumnConfig { DataField = "curr", Caption = "العملة" }, new DataGridColumnConfig { DataField = "cr1_", Caption = "مدين",P_Caption="رصيد سابق",print_num=true }
                     , new DataGridColumnConfig { DataField = "db1_", Caption = "دائن" ,P_Caption="رصيد سابق",print_num=true }
                     ,new DataGridColumnConfig { DataField = "cr_", Caption = "مدين",P_Caption="حركة الفترة" ,print_num=true }
                     , new DataGridColumnConfig { DataField = "db_", Caption = "دائن",P_Caption="حركة الفترة" ,print_num=true }
                     , new DataGridColumnConfig { DataField = "net_bal", Caption = "الرصيد",P_Caption=" " ,print_num=true }
                 };
            }
            else if (id.Equals(3))
            {
                // Hidden cus_id, item_id and br_id come from get_sql3's grouping columns.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "cus_id", Caption = "ID" ,Visible = false }, new DataGridColumnConfig { DataField = "item_id", Caption = "ID" ,Visible = false }
                ,new DataGridColumnConfig { DataField = "br_id", Caption = "ID" ,Visible = false }, new DataGridColumnConfig { DataField = "f1", Caption = "المخزن" }, new DataGridColumnConfig { DataField = "cus_name", Caption = "العميل" }
                , new DataGridColumnConfig { DataField = "f9", Caption = "الصنف" }, new DataGridColumnConfig { DataField = "f3", Caption = "الكمية", print_num=true },
                    new DataGridColumnConfig { DataField = "f4", Caption = "مجموع البيع", print_num=true ,sum_item=true}, new DataGridColumnConfig { DataField = "f6", Caption = "تكلفة المباع", print_num=true }
                    , new DataGridColumnConfig { DataField = "f5", Caption = "الربح",print_num=true ,sum_item=true }
                };
            }
            else if (id.Equals(8))
            {
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "id", Caption = "id",Visible = false }
                    ,new DataGridColumnConfig { DataField = "bill_id", Caption = "id" ,Visible = false }
                    ,new DataGridColumnConfig { DataField = "tr_type", Caption = "id" ,Visible = false }, new DataGridColumnConfig { DataField = "bill_no2", Caption = "رقم الفاتورة" }, new DataGridColumnConfig { DataField = "f1", Caption = "التاريخ" ,Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date}
                    , new DataGridColumnConfig { DataField = "f2", Caption = "الكمية", print_num=true }, new DataGridColumnConfig { DataField = "f3", Caption = "سعر البيع", print_num=true }
                    , new DataGridColumnConfig { DataField = "f4", Caption = "تكلفة الشراء" ,print_num=true }
                    , new DataGridColumnConfig { DataField = "f5", Caption = "الربح",print_num=true ,sum_item=true }
                };
            }
            else if (id.Equals(4))
            {
                // Shows get_sql4's split columns f2 and f3, both marked sum_item.
                columns = new List<DataGridColumnConfig>{ new DataGridColumnConfig { DataField = "_id", Caption = "ID" ,Visible = false }, new DataGridColumnConfig { DataField = "f1", Caption = "الحساب" }, new DataGridColumnConfig { DataField = "f2", Caption = "مدين" ,print_num=true,sum_item=true }
                    , new DataGridColumnConfig { DataField = "f3", Caption = "دائن" ,print_num=true,sum_item=true } };
            }
            else if (id.Equals(5))
            {
                // The f2 caption is built from the name of currency id 0, read by a separate query
                // while the layout is built.
                var curr_name = db_.excute_query($"select name from currency where id=0");
                columns = new List<DataGridColumnConfig>{ new DataGridColumnConfig { DataField = "_id", Caption = "ID" ,Visible = false }, new DataGridColumnConfig { DataField = "f1", Caption = "الحساب" }
                    ,new DataGridColumnConfig { DataField = "f7", Caption = "العملة" }
                    , new DataGridColumnConfig { DataField = "f2", Caption =curr_name+" رصيد " ,print_num=true },new DataGridColumnConfig { DataField = "f3", Caption = "رصيد أجنبي" ,print_num=true }
                    , new DataGridColumnConfig { DataField = "f4", Caption = "فارق العملة"  ,print_num=true} };
            }
            else if (id.Equals(6))
            {
                // t 1 picks the first label for f1 and any other t the second; ids 17 and 9 use
                // the same switch.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "item_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "br_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "cus_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "curr_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "unit_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "f6", Caption = "الفرع" }
                    , new DataGridColumnConfig { DataField = "f1", Caption = t.Equals(1)?"العميل":"المورد" }
                    , new DataGridColumnConfig { DataField = "f2", Caption = "الصنف" }, new DataGridColumnConfig { DataField = "f8", Caption = "الوحدة" }
                    , new DataGridColumnConfig { DataField = "f4", Caption = "الكمية", print_num=true },
                    new DataGridColumnConfig { DataField = "f5", Caption = "إجمالي السعر",print_num=true },
                    new DataGridColumnConfig { DataField = "f7", Caption = "العملة" }
                };
            }
            else if (id.Equals(17))
            {
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "cus_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "curr_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "br_id", Caption = "ID" ,Visible = false }
                                        , new DataGridColumnConfig { DataField = "f6", Caption = "الفرع" }
                    , new DataGridColumnConfig { DataField = "f1", Caption = t.Equals(1)?"العميل":"المورد" }
                    , new DataGridColumnConfig { DataField = "f4", Caption = "عدد الفواتير" },
                    new DataGridColumnConfig { DataField = "f5", Caption = "إجمالي الفواتير",print_num=true },
                    new DataGridColumnConfig { DataField = "d_amount", Caption = "التخفيض",print_num=true },
                    new DataGridColumnConfig { DataField = "tax_amount", Caption = "الضريبة",print_num=true },
                    new DataGridColumnConfig { DataField = "cost2", Caption = "الرسوم",print_num=true },
                    new DataGridColumnConfig { DataField = "net_total", Caption = "الصافي",print_num=true },
                    new DataGridColumnConfig { DataField = "f7", Caption = "العملة" }
                };
            }
            else if (id.Equals(9))
            {
                // is_back is shown as a plain column, and net_total comes from get_sql9's amount
                // minus tax_amount minus cost2.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "br_name", Caption = "الفرع" }
                    , new DataGridColumnConfig { DataField = "bill_no2", Caption = "رقم الفاتورة" }
                    , new DataGridColumnConfig { DataField = "date_", Caption = "التاريخ",Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date }, new DataGridColumnConfig { DataField = "cus_name", Caption = t.Equals(1)?"العميل":"المورد" },
                    new DataGridColumnConfig { DataField = "bill_type_name", Caption = "نوع الفاتورة" },
                    new DataGridColumnConfig { DataField = "is_back", Caption = "مرتجع" },
                    new DataGridColumnConfig { DataField = "amount", Caption = "مبلغ الفاتورة",print_num=true },
                    new DataGridColumnConfig { DataField = "d_amount", Caption = "مبلغ التخفيض",print_num=true },
                    new DataGridColumnConfig { DataField = "tax_amount", Caption = "الضريبة",print_num=true },
                    new DataGridColumnConfig { DataField = "cost2", Caption = "الرسوم",print_num=true },
                    new DataGridColumnConfig { DataField = "net_total", Caption = "صافي الفاتورة",print_num=true },
                    new DataGridColumnConfig { DataField = "curr_name", Caption = "العملة" }
                };
            }
            else if (id.Equals(7))
            {
                // other_amounts is get_sql7's tax, fee and discount part, separate from the line
                // value in f6.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "bill_no2", Caption = "رقم الفاتورة" }
                    , new DataGridColumnConfig { DataField = "f2", Caption = "التاريخ" ,Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date }, new DataGridColumnConfig { DataField = "f3", Caption = "نوع الفاتورة" },
                    new DataGridColumnConfig { DataField = "is_back", Caption = "مرتجع" },
                    new DataGridColumnConfig { DataField = "f4", Caption = "الصنف" }, new DataGridColumnConfig { DataField = "f7", Caption = "الوحدة" },
                    new DataGridColumnConfig { DataField = "f5", Caption = "الكمية",print_num=true },
                    new DataGridColumnConfig { DataField = "f6", Caption = "إجمالي السعر",print_num=true },
                    new DataGridColumnConfig { DataField = "other_amounts", Caption = "ضريبة+رسوم-خصم",print_num=true },
                    new DataGridColumnConfig { DataField = "f8", Caption = "العملة" }
                };
            }
            else if (id.Equals(18))
            {
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "id", Caption = "ID" ,Visible = false }, new DataGridColumnConfig { DataField = "bill_no2", Caption = "رقم الفاتورة" }
                    , new DataGridColumnConfig { DataField = "f2", Caption = "التاريخ" ,Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date }, new DataGridColumnConfig { DataField = "f3", Caption = "نوع الفاتورة" },
                    new DataGridColumnConfig { DataField = "is_back", Caption = "مرتجع" },
                    new DataGridColumnConfig { DataField = "f4", Caption = "الصنف" }, new DataGridColumnConfig { DataField = "f7", Caption = "الوحدة" },
                    new DataGridColumnConfig { DataField = "f5", Caption = "الكمية",print_num=true },
                    new DataGridColumnConfig { DataField = "f6", Caption = "إجمالي السعر",print_num=true },
                    new DataGridColumnConfig { DataField = "other_amounts", Caption = "ضريبة+رسوم-خصم",print_num=true },
                    new DataGridColumnConfig { DataField = "f8", Caption = "العملة" }
                };
            }
            else if (id.Equals(10))
            {
                // p_id renders through billNoTemplate. The hidden id, tr_type, org_p_id and
                // bill_id columns are produced by get_sql10 alongside it.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "id", Caption = "id" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "tr_type", Caption = "tr_type" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "org_p_id", Caption = "org_p_id" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "bill_id", Caption = "bill_id" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "date_", Caption = "التاريخ",Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date }
                    , new DataGridColumnConfig { DataField = "cus_name", Caption = "الإسم" }
                    , new DataGridColumnConfig { DataField = "p_id", Caption = "رقم العملية",cell_template="billNoTemplate" }
                    , new DataGridColumnConfig { DataField = "doc_type2", Caption = "نوع العملية" },
                    new DataGridColumnConfig { DataField = "amount", Caption = "المبلغ", print_num=true,sum_item=true }
                    , new DataGridColumnConfig { DataField = "doc_type", Caption = "ملاحظات" },
                    new DataGridColumnConfig { DataField = "curr_name", Caption = "العملة" }
                };
            }
            else if (id.Equals(11))
            {
                // Columns follow get_sql11's per-entry aliases, with p_id hidden and p_amount
                // totalled.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "p_id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "bill_id", Caption = "bill_id" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "tr_type", Caption = "tr_type" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "p_ref_no", Caption = "رقم القيد" }
                    , new DataGridColumnConfig { DataField = "p_date", Caption = "التاريخ" ,Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date }, new DataGridColumnConfig { DataField = "curr_name", Caption = "العملة" },
                    new DataGridColumnConfig { DataField = "p_amount", Caption = "المبلغ",print_num=true,sum_item = true }, new DataGridColumnConfig { DataField = "p_remarks", Caption = "البيان" }
                };
            }
            else if (id.Equals(15))
            {
                // f6 renders through balanceCellTemplate and has sum_item false, while f4 and f5
                // have it true.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "_id", Caption = "_ID" ,Visible = false }, new DataGridColumnConfig { DataField = "id", Caption = "ID" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "bill_id", Caption = "bill_id" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "tr_type", Caption = "tr_type" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "br_name", Caption = "المخزن" },
                    new DataGridColumnConfig { DataField = "f1", Caption = "البيان" }
                    , new DataGridColumnConfig { DataField = "f2", Caption = "التاريخ" ,Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date }, new DataGridColumnConfig { DataField = "item_name", Caption = "الصنف" }, new DataGridColumnConfig { DataField = "base_unit", Caption = "الوحدة الأساسية" }, new DataGridColumnConfig { DataField = "f4", Caption = "الوارد",print_num=true,sum_item=true }
                    , new DataGridColumnConfig { DataField = "f5", Caption = "المنصرف",print_num=true,sum_item=true }
                    , new DataGridColumnConfig { DataField = "f6", Caption = "المتاح" ,print_num=true
                    ,sum_item=false,cell_template="balanceCellTemplate"}
                };
            }
            else if (id.Equals(12))
            {
                // end_date is listed twice, once hidden and once as a formatted date column.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "id_item", Caption = "id" ,Visible = false }, new DataGridColumnConfig { DataField = "br_id", Caption = "br_id" ,Visible = false }, new DataGridColumnConfig { DataField = "end_date", Caption = "br_id" ,Visible = false }
                     , new DataGridColumnConfig { DataField = "_id", Caption = "المخزن" }
                     , new DataGridColumnConfig { DataField = "f1", Caption = "الصنف" },
                     new DataGridColumnConfig { DataField = "f10", Caption = "الوحدة الأساسية" },
                    new DataGridColumnConfig { DataField = "end_date", Caption = "تاريح الإنتهاء",Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date },
                    new DataGridColumnConfig { DataField = "f2", Caption = "الوارد", print_num=true,sum_item=true },
                    new DataGridColumnConfig { DataField = "f4", Caption = "المنصرف", print_num=true ,sum_item=true},
                    new DataGridColumnConfig { DataField = "f5", Caption = "المتاح" ,print_num=true,sum_item=true }
                };
            }
            else if (id.Equals(13))
            {
                // f6 has sum_item false while f4 and f5 have it true.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "id", Caption = "id" ,Visible = false }, new DataGridColumnConfig { DataField = "tr_type", Caption = "id" ,Visible = false }, new DataGridColumnConfig { DataField = "bill_id", Caption = "id" ,Visible = false }
                    , new DataGridColumnConfig { DataField = "bill_no2", Caption = "رقم الفاتورة" }
                    , new DataGridColumnConfig { DataField = "f1", Caption = "نوع الفاتورة" },
                    new DataGridColumnConfig { DataField = "base_unit", Caption = "الوحدة الأساسية" },
                    new DataGridColumnConfig { DataField = "f2", Caption = "التاريخ" ,Format = "dd/MM/yyyy",DataType=GridColumnDataType.Date }, new DataGridColumnConfig { DataField = "f4", Caption = "الوارد", print_num=true ,sum_item=true}
                    , new DataGridColumnConfig { DataField = "f5", Caption = "المنصرف" , print_num=true,sum_item=true}
                    , new DataGridColumnConfig { DataField = "f6", Caption = "المتاح" ,print_num=true,sum_item=false }
                };
            }
            else if (id.Equals(22))
            {
                // date_ is formatted with hours and minutes, unlike the day-only format of the
                // other reports.
                columns = new List<DataGridColumnConfig>
                {
                    new DataGridColumnConfig { DataField = "date_", Caption = "التاريخ",Format = "dd/MM/yyyy HH:mm",DataType=GridColumnDataType.Date }, new DataGridColumnConfig { DataField = "user_name", Caption = "المستخدم" }
                    , new DataGridColumnConfig { DataField = "module_name", Caption = "الشاشة" }
                    , new DataGridColumnConfig { DataField = "action_name", Caption = "العملية" }, new DataGridColumnConfig { DataField = "record_title", Caption = "الوصف" }
                };
            }
            // Only the column list is set on the model; no rows are loaded here.
            var model = new DynamicGridModel
            {
                Columns = columns
            };
            return PartialView("report_partial", model);
        }
        catch (Exception e)
        {
            return null;
        }
    }
    /// <summary>
    /// Summary of tr_type 1 rows per item and branch. f3 is the net quantity: o_q when is_back is
    /// 0, minus i_q when it is 1. f4 is the matching value at o_u or i_u, f6 is the cost at n_u or
    /// r_u, and f5 is f4 − f6, each rounded first. Example: o_q 10 at o_u 5 and n_u 3, plus is_back
    /// 1 with i_q 2 at i_u 5 and r_u 3, gives f3 8, f4 40, f6 24, f5 16. Rows with net quantity 0
    /// are dropped.
    /// </summary>
    private string get_sql1(string f_date, string t_date, int comp_id, int round_)
    {
        // f7 is the n_q of the item's last items_cost_calc row by rowid in that branch. When
        // t_date is "%" that lookup has no date bound; otherwise only rows dated on or before
        // t_date count.
        string sql_ = $@"select a.item_id,a.br_id, b.name as f1,c.name f2, round(sum( case  when (a.tr_type=1 and a.is_back=0)  then a.o_q  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 else 0 end),{round_}) as f3, round(sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u else 0 end),{round_}) f4, round(sum(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end),{round_}) f6, round(round(sum( case when (a.tr_type in(1,11) and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u  else 0 end),{round_})  -round(sum(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end),{round_}),{round_})  f5, round((select dd.n_q from items_cost_calc dd where dd.item_id=a.item_id
                     and dd.br_id=a.br_id {(t_date.Equals("%") ? "" : $" and dd.date_<='{t_date}' ")} order by dd.rowid desc limit 1 ),{round_}) f7,0 f8,'' f9,COALESCE((select code from units where id=c.unit_id),'') f10 from items_cost_calc a,branches b,items c where  a.item_id=c.id and a.br_id=b.id and c.comp_id={comp_id} and a.tr_type=1 {date_query("a.date_", f_date, t_date)} group by b.id,b.name,c.id,c.name,a.item_id,a.br_id  having sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 else 0 end) <>0 order by a.item_id,a.br_id ";
        return sql_;
    }
    /// <summary>
    /// Bill-level rows for one item_id and br_id with tr_type 1. f2 is the signed quantity, f3 the
    /// unit price, f4 the unit cost (n_u, or r_u when is_back is 1), f5 the line profit and f6 the
    /// n_q after the row. Example: is_back 1, i_q 2, i_u 5, r_u 3 gives f2 −2, f3 5, f4 3, f5 −10 −
    /// (−6) = −4.
    /// </summary>
    private string get_sql2(string f_date, string t_date, int comp_id,
        int round_, int item_id, int br_id)
    {
        string sql_ = $@"select a.bill_id as id, a.date_ as f1, round(( case when (a.tr_type=1 and a.is_back=0)  then a.o_q when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q else 0 end),{round_})  as f2, round(( case when (a.tr_type=1 and a.is_back=0)  then a.o_u when (a.tr_type=1 and a.is_back=1)  then a.i_u else 0 end),{round_})  as f3, round((case when a.is_back=0 then a.n_u  when a.is_back=1 then a.r_u else 0 end),{round_}) f4, round(( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u else 0 end)  -(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end),{round_})   f5, round(a.n_q,{round_})  f6,a.bill_no2 ,a.tr_type,a.bill_id  from items_cost_calc a,branches b,items c where  a.item_id=c.id and a.br_id=b.id  and c.comp_id={comp_id} and c.id={item_id} and b.id={br_id} and  (a.tr_type=1 ) {date_query("a.date_", f_date, t_date)} order by a.item_id,a.br_id,a.bill_id  ";
        return sql_;
    }
    /// <summary>
    /// Same sums as get_sql1 but grouped per customer, branch and item, joining bills to get
    /// cus_id. The customer name falls back to the bill's param2 when the company has no customers
    /// row with that id. f7 sums in-side minus out-side quantities over the grouped rows. Groups
    /// whose net sold quantity is 0 are dropped.
    /// </summary>
    private string get_sql3(string f_date, string t_date, int comp_id, int round_)
    {
        string sql_ = $@"select c.cus_id ,e.id item_id,b.id br_id, b.name as f1,COALESCE((select name from customers where id=c.cus_id and comp_id=c.comp_id),c.param2) cus_name, round(sum( case  when (a.tr_type=1 and a.is_back=0)  then a.o_q  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 else 0 end),{round_}) as f3, round(sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u else 0 end),{round_}) f4, round(sum(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end),{round_}) f6, round(sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u  else 0 end)  -sum(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end),{round_})  f5, round(sum( case when ( (a.tr_type=2 and a.is_back=0)  or (a.tr_type=1 and a.is_back=1) or (a.tr_type=3 and a.i_q!=0) or a.tr_type=0) then a.i_q else 0 end) - sum( case when ( (a.tr_type=1 and a.is_back=0)  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q!=0)) then a.o_q else 0 end),{round_}) f7,0 f8,e.name f9,e.id f10 from items_cost_calc a,branches b,bills c,items e where  a.br_id=b.id and a.bill_id=c.id  and a.tr_type=1  and a.item_id=e.id and c.comp_id={comp_id} {date_query("a.date_", f_date, t_date)} group by b.id,b.name,c.cus_id,e.id,e.name,a.br_id,c.comp_id,c.param2  having sum( case when (a.tr_type=1 and a.is_back=0)  then a.o_q  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 else 0 end) <>0 order by c.cus_id,a.br_id ";
        return sql_;
    }
    /// <summary>
    /// Returns every items_cost_calc row for one item, branch and a.name equal to cus_name. The
    /// quantity, price and profit cases fill values only for tr_type 1 and give 0 otherwise, while
    /// f4 picks n_u or r_u from is_back for any tr_type.
    /// </summary>
    private string get_sql8(string f_date, string t_date, int comp_id,
        int round_, int item_id, int br_id, string cus_name)
    {
        string sql_ = $@"select a.bill_id as id,a.bill_id,a.bill_no2, a.date_ as f1, ( case when (a.tr_type=1 and a.is_back=0)  then a.o_q when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q else 0 end) as f2, round(( case when (a.tr_type=1 and a.is_back=0)  then a.o_u when (a.tr_type=1 and a.is_back=1)  then a.i_u else 0 end),{round_}) as f3, round((case when a.is_back=0 then a.n_u  when a.is_back=1 then a.r_u else 0 end),{round_}) f4, round(( case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u else 0 end)  -(case when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u else 0 end),{round_})  f5, a.n_q f6,a.bill_no2 f7,a.tr_type  from items_cost_calc a,branches b,items c where  a.item_id=c.id and a.br_id=b.id   {date_query("a.date_", f_date, t_date)} and b.id={br_id} and c.id={item_id} and a.name='{cus_name}' and c.comp_id={comp_id}  order by a.item_id,a.br_id,a.bill_id  ";
        return sql_;
    }
    /// <summary>
    /// Per-account balances split into two columns. The inner query computes −sum(v) per account
    /// and date as get_sql_select does. The outer total goes to f2 as an absolute value when ≤ 0
    /// and to f3 when &gt; 0. Example: v summing to 70 gives −70, so f2 is 70 and f3 is 0. b_id
    /// '-14' and f_id prefixes 3, 4, 11, 21 and 23 are excluded, and zero totals are dropped.
    /// </summary>
    private string get_sql4(string f_date, string t_date, int comp_id, int round_)
    {
        string sql_ = $@"select a._id,a.cus_id,a.f1,round((case when sum(a.f2)<=0 then abs(sum(a.f2)) else 0 end),{round_})  f2,round((case when sum(a.f2)>0 then abs(sum(a.f2)) else 0 end),{round_})  f3
        from
        (
        				  
        				  select a.f_id||'' as _id,0 cus_id, a.f_name f1,                                            
(COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)  end )),0) 
    					  -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end) else 0 end )),0))  AS f2,  					    
                          0 f3,0 f4  
    					 ,2 f5,a.date_ ,0 f6,'' f7				    
                         FROM cus_tr_curr_view a   
                          where  a.a_id is not null and a.comp_id={comp_id}    and (a.b_id!= '-14' and a.f_id::text not like '3%'  and a.f_id::text not like '4%' and a.f_id::text not like '11%' and a.f_id::text not like '23%' and a.f_id::text not like '21%')  
{date_query("a.date_", f_date, t_date)}                          group by a.f_name,a.f_id ,a.date_
        				  order by 1 ,2) a 					 group by  a._id,a.cus_id,a.f1,a.f5,a.f6,a.f7
 having (sum(a.f2) +sum(a.f3))!=0     				  order by a._id ,a.f6,a.cus_id ,a.f7 
";
        return sql_;
    }
    /// <summary>
    /// Rows with nonzero d_id, at account level (cus_id −100, f_name plus '-' and the parent
    /// account name) and per customer b_id. f2 is −sum(v) on out_ and f3 the same on out. f4 = f3 ×
    /// price − f2, where price comes from the currency_price row for curr_id whose f_date–t_date
    /// range contains t_date (today when "%"). An open range end counts as that date. Example: f3
    /// 100, price 3.5, f2 340 gives f4 10. Groups whose f4 sums to 0 are dropped.
    /// </summary>
    private string get_sql5(string f_date, string t_date,
        int comp_id, int round_)
    {
        string sql_ = $@" select a._id,a.cus_id,a.f1,sum(a.f2) f2,sum(a.f3) f3,sum(a.f4) f4,a.f5,a.f6,a.f7
   from
   (
  select a.f_id||'' as _id,-100 cus_id, a.f_name||COALESCE('-'||(select aa.name from account_tree aa,account_tree bb where aa.id=bb.parent_id and aa.comp_id=bb.comp_id and bb.comp_id=a.comp_id and bb.id=a.f_id ) ,'') f1, 
  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end) else 0 end )),0) AS f2,  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end) else 0 end )),0) 
 f3,
   (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end) else 0 end )),0) 
    ) *(select price from currency_price where curr_id=a.curr_id {(t_date == "%" ? " and date(now())" : " and '" + t_date + "'")} between f_date and COALESCE(t_date,{(t_date == "%" ? "  date(now())" : "'" + t_date + "'")} ))
   -( 
  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end) else 0 end )),0)) as f4 
   ,1 f5,a.date_,a.d_id f6,a.d_name f7
  FROM cus_tr_curr_view a 
  where  a.a_id is not null and a.comp_id={comp_id}  and a.d_id!=0 
{date_query("a.date_", f_date, t_date)}    group by a.f_name,a.f_id ,a.date_,a.d_id,a.d_name,a.curr_id,a.comp_id 
    union all
    
    select a.f_id||'' as _id,a.b_id cus_id, a.b_name f1,  
  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end) else 0 end )),0)
    AS f2,    
  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end) else 0 end )),0) 
    AS f3,
   
   (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else 
  (a.in*a.out) end) else 0 end )),0) 
    ) *(select price from currency_price where curr_id=a.curr_id {(t_date == "%" ? " and date(now())" : " and '" + t_date + "'")} between f_date and COALESCE(t_date,{(t_date == "%" ? "  date(now())" : "'" + t_date + "'")} ))
   -( 
  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)  end )),0) 
    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else 
  (a.in*a.out_) end) else 0 end )),0)) as f4  
   ,2 f5,a.date_ ,a.d_id f6,a.d_name f7   
 FROM cus_tr_curr_view a 
  where  a.a_id is not null and a.comp_id={comp_id}  and a.d_id!=0
{date_query("a.date_", f_date, t_date)}    group by a.f_name,a.f_id,a.b_id ,a.date_,a.d_id,a.d_name,a.curr_id,a.b_name,a.comp_id 
    order by 1,2) a  group by  a._id,a.cus_id,a.f1,a.f5,a.f6,a.f7
     having (sum(a.f4) )!=0     				
	 order by a._id,a.f6,a.cus_id,a.f7 ";
        return sql_;
    }
    /// <summary>
    /// Totals per customer, item, branch, currency and unit over bills of tr_type. Every term is
    /// multiplied by −1 when is_back is 1. f4 is the net quantity. f5 adds
    /// qty×u_val×(sls_u_price+cost_price) and qty×u_val×u_cost2, subtracts qty×d_amount, and adds
    /// t_val; each part is summed and rounded alone, with nulls read as 0. Example line: qty 2,
    /// u_val 1, price 10, u_cost2 1, d_amount 0.5, t_val 3 gives 20 + 2 − 1 + 3 = 24.
    /// </summary>
    private string get_sql6(string f_date, string t_date, int comp_id, int round_,
        int tr_type)
    {
        string sql_ = $@"select  a.cus_id ,d.id item_id,
a.cus_id cus_id,a.tr_type tr_type,
COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2) f1,d.name f2,'' f3,
round(sum(b.qty*(case when a.is_back=0 then 1 else -1 end)),{round_}) f4,
round(sum((b.qty*b.u_val)*(case when a.is_back=0 then 1 else -1 end) * (COALESCE(b.sls_u_price, 0)
+ COALESCE(b.cost_price, 0))),{round_})
+ round(sum((b.qty*b.u_val)*(case when a.is_back=0 then 1 else -1 end) * (COALESCE(b.u_cost2, 0)
 )),{round_})-round(sum((b.qty)*(case when a.is_back=0 then 1 else -1 end) * (COALESCE(b.d_amount, 0)
 )),{round_})+round(sum(COALESCE(b.t_val, 0)*(case when a.is_back=0 then 1 else -1 end)),{round_}) 
f5,c.name f6
,e.name f7,(select name from units where id=b.unit_id) f8,c.id br_id,e.id curr_id,b.unit_id
    from bills a, bill_transactions b,branches c, items d,bill_type f,currency e
      where a.id = b.bill_id
and a.curr_id=e.id
 and a.comp_id={comp_id} and a.br_id=c.id 
and b.item_id = d.id and a.bill_type=f.id
and a.tr_type = {tr_type} {date_query("a.date_", f_date, t_date)}
group by a.cus_id,d.id,d.name,a.tr_type,a.comp_id,
COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2)
,c.name,c.id,e.id,e.name,b.unit_id
order by d.name,a.cus_id";
        return sql_;
    }
    /// <summary>
    /// Bill-header totals per customer, branch and currency for one tr_type, signed −1 when is_back
    /// is 1. f4 counts distinct bills, and net_total is amount − tax_amount − cost2. Example: a
    /// bill of 115 with tax 15 and an is_back bill of 23 with tax 3 give f5 92 and net_total 100 −
    /// 20 = 80. d_amount is summed on its own and not subtracted.
    /// </summary>
    private string get_sql17(string f_date, string t_date, int comp_id, int round_,
        int tr_type)
    {
        string sql_ = $@"select  a.cus_id _id,
a.cus_id cus_id,a.tr_type tr_type,
COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2) f1,'' f3,
round(sum(a.amount*(case when a.is_back=0 then 1 else -1 end)),{round_}) f5,c.name f6
,e.name f7,count(distinct a.id) f4,c.id br_id,e.id curr_id
,round(sum(a.d_amount*(case when a.is_back=0 then 1 else -1 end)),{round_}) d_amount
,round(sum(a.tax_amount*(case when a.is_back=0 then 1 else -1 end)),{round_}) tax_amount
,round(sum(a.cost2*(case when a.is_back=0 then 1 else -1 end)),{round_}) cost2
,round(sum((a.amount-a.tax_amount-a.cost2)*(case when a.is_back=0 then 1 else -1 end)),{round_}) net_total
    from bills a,branches c,bill_type f,currency e
      where  a.curr_id=e.id
 and a.comp_id={comp_id} and a.br_id=c.id 
 and a.bill_type=f.id
and a.tr_type = {tr_type} {date_query("a.date_", f_date, t_date)}
group by a.cus_id,a.tr_type,a.comp_id,
COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2)
,c.name,c.id,e.name,e.id order by a.cus_id";
        return sql_;
    }
    /// <summary>
    /// Bill lines matching one get_sql6 row: same tr_type and dates, narrowed to one branch, item,
    /// unit and currency, and to cus_id, where a bill without a customer counts as 0. f6 is the
    /// line value, and other_amounts is the u_cost2 − d_amount + t_val part that get_sql6 adds into
    /// f5.
    /// </summary>
    private string get_sql7(string f_date, string t_date, int comp_id, int round_,
        int tr_type, int item_id, int br_id, int cus_id, int curr_id, int unit_id)
    {
        string sql_ = $@"select  a.id id,a.tr_type,d.id item_id,
a.bill_no2 ,a.date_ f2,f.name f3,d.name f4,sum(b.qty*(case when a.is_back=0 then 1 else -1 end)) f5,
round(sum((b.qty*b.u_val)*(case when a.is_back=0 then 1 else -1 end) * (COALESCE(b.sls_u_price, 0)
+ COALESCE(b.cost_price, 0))),{round_}) f6
,u.name f7,e.name f8,a.curr_price,a.is_back,a.tr_type,a.id bill_id
, round(sum((b.qty*b.u_val)*(case when a.is_back=0 then 1 else -1 end) * (COALESCE(b.u_cost2, 0)
 )),{round_})-round(sum((b.qty)*(case when a.is_back=0 then 1 else -1 end) * (COALESCE(b.d_amount, 0)
 )),{round_})+round(sum(COALESCE(b.t_val, 0)*(case when a.is_back=0 then 1 else -1 end)),{round_}) other_amounts

    from bills a, bill_transactions b, items d,bill_type f,currency e,units u,branches g
      where a.id = b.bill_id and a.curr_id=e.id 
and a.br_id=g.id and g.comp_id={comp_id} and g.id={br_id}
 and a.comp_id={comp_id} {date_query("a.date_", f_date, t_date)}
and b.item_id = d.id and a.bill_type=f.id and b.unit_id=u.id
and a.tr_type ={tr_type} and b.item_id={item_id} and coalesce(a.cus_id,0)={cus_id}
and u.id={unit_id} and e.id={curr_id}
group by a.cus_id,d.id,d.name,f.id,f.name,a.id,a.date_,a.bill_no2,a.tr_type,b.unit_id
,e.name,a.is_back,u.name
 order by a.id";
        // Writes the finished query text to standard output each time this report runs.
        Console.WriteLine(sql_);
        return sql_;
    }
    /// <summary>
    /// One row per bill and item for a tr_type, branch and currency. The customer matches when
    /// cus_id (null read as 0) equals the id, or when param2 equals its text. So cus_id 0 matches
    /// bills with no customer id as well as bills whose param2 is '0'.
    /// </summary>
    private string get_sql18(string f_date, string t_date, int comp_id, int round_,
    int tr_type, int cus_id, int br_id, int curr_id)
    {
        string sql_ = $@"select a.id, a.id bill_id,a.tr_type,d.id item_id,
a.bill_no2 ,a.date_ f2,f.name f3,d.name f4,sum(b.qty*(case when a.is_back=0 then 1 else -1 end)) f5,
round(sum((b.qty*b.u_val)*(case when a.is_back=0 then 1 else -1 end) * (COALESCE(b.sls_u_price, 0)
+ COALESCE(b.cost_price, 0))),{round_}) f6
,u.name f7,e.name f8,a.curr_price,a.is_back
, round(sum((b.qty*b.u_val)*(case when a.is_back=0 then 1 else -1 end) * (COALESCE(b.u_cost2, 0)
 )),{round_})-round(sum((b.qty)*(case when a.is_back=0 then 1 else -1 end) * (COALESCE(b.d_amount, 0)
 )),{round_})+round(sum(COALESCE(b.t_val, 0)*(case when a.is_back=0 then 1 else -1 end)),{round_}) other_amounts  

from bills a, bill_transactions b, items d,bill_type f,currency e,units u,branches g
      where a.id = b.bill_id and a.curr_id=e.id and e.id={curr_id} 
and a.br_id=g.id and g.comp_id={comp_id} and g.id={br_id}
 and a.comp_id={comp_id} {date_query("a.date_", f_date, t_date)}
and b.item_id = d.id and a.bill_type=f.id and b.unit_id=u.id
and a.tr_type ={tr_type}  and (COALESCE(a.cus_id,0)={cus_id} or COALESCE(a.param2,'')='{cus_id}') 

group by a.cus_id,d.id,d.name,f.id,f.name,a.id,a.date_,a.bill_no2,a.tr_type,e.name,u.name
,a.curr_price,a.is_back
 order by a.id,a.date_";
        return sql_;
    }
    /// <summary>
    /// Bill headers of one tr_type with every bills column (a.*), plus type, branch, currency and
    /// customer names (falling back to param2). net_total is amount − tax_amount − cost2.
    /// check_user must hold for r_user_id and user_id, and the newest date and id come first.
    /// </summary>
    private string get_sql9(string f_date, string t_date, int comp_id, int round_,
        int tr_type, int user_id)
    {
        string sql_ = $@"select a.id as _id, b.name bill_type_name,
        COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2)  cus_name
        ,d.name br_name,e.name curr_name, a.*,a.amount-a.tax_amount-a.cost2 net_total
from bills a,bill_type b,branches d,currency e
where a.bill_type=b.id 
and a.br_id=d.id and a.curr_id=e.id
         and  a.comp_id={comp_id} 
			 and check_user(a.r_user_id,{user_id}) and a.tr_type={tr_type} {date_query("a.date_", f_date, t_date)}
order by a.date_ desc,a.id desc";
        return sql_;
    }
    /// <summary>
    /// Transactions where a company customer is cus_id or t_cus_id, so a transfer between two
    /// customers appears once per side. _in is 0 when the customer is t_cus_id, otherwise in+1. _in
    /// 0 makes amount negative and puts out into db_amount; any other _in puts it into cr_amount.
    /// Example: in −1 on the source side gives _in 0, so an out of 50 shows −50 and db_amount 50.
    /// </summary>
    private string get_sql10(string f_date, string t_date, int comp_id, int round_,
        int user_id)
    {
        // p_id shows p_ref_no for bill rows, the row id when p_id is 0, and p_id when p_ref_no is
        // empty or null; otherwise it shows p_ref_no. doc_type is built from bill type names and
        // number when bill_id > 0, a tran_type name for −1 and −2, two tran_type names for −3, and
        // fixed text for 0. For bills, tr_type comes from bills_v.
        string sql_ = $@" SELECT a.ID as _id,a.id id, 
              
                a.date_ as date_,
(round((case when (case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end)=0 then -1*out else a.out end),{round_})) as amount
,d.name curr_name
                ,(case when (a.t_cus_id=b.id) then 'من '||(select name from customers where id=a.cus_id and comp_id=b.comp_id)||'//'||a.remarks 
                 when (a.cus_id=b.id and a.t_cus_id is not null) then 'لـ '
				  ||(select name from customers where id=a.t_cus_id and comp_id=b.comp_id)||'//'||a.remarks 
                  else (a.remarks) end)  as remarks  
                ,(case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end)  as _in
                ,0 as Bal, 
                a.date_ d,
                a.date_  d2,
                b.name cus_name,a.param1 param1,
                a.bill_id bill_id 
                ,a.remarks as org_remarks,
                  (case when a.bill_id>0 then a.p_ref_no::text  when a.p_id=0 then a.id::text
	  when a.p_ref_no::text=''
	  or a.p_ref_no is null then a.p_id::text else a.p_ref_no::text end) p_id 
                 ,(case when (a.t_cus_id=b.id) then 
				   (select name from customers where id=a.cus_id and comp_id=b.comp_id) 
                 when (a.cus_id=b.id and a.t_cus_id is not null) then (select name from customers 
                 where id=a.t_cus_id and comp_id=b.comp_id) else '-' end) other_account,
                 (case when a.bill_id>0 then (select (case when aa.is_back=1 then 'مرتجع ' else '' end)||
                cc.name||' '||bb.name from bills aa,bill_type bb,
                 tran_type cc where aa.id=a.bill_id  
                 and aa.bill_type=bb.id and aa.tr_type=cc.id)
				 ||(case when length(a.remarks)>0 then '#'||a.remarks 
					else (select '#'||bill_no2 from bills where id=a.bill_id) end) 
                 when  a.bill_id in (-1,-2) then (select cc.name from tran_type cc where cc.id=a.bill_id) 
				  ||(case when length(a.remarks)>0 then '#'||a.remarks else '#'
					 ||COALESCE( a.p_ref_no,a.id) end)
                 when  a.bill_id =-3 then (select dd.name||' '||cc.name from tran_type cc,
                 tran_type dd  where cc.id=a.tr_type and dd.id=a.bill_id) 
				||( '#'||COALESCE(a.remarks,'') ||a.p_ref_no||'#' )
                 when a.bill_id=0 then 'قيد يومي'  else '' end)  doc_type
,b.acc_p_id as p_acc_id ,
				 (case when a.bill_id>0 then (select aa.tr_type from bills_v aa where aa.id=a.bill_id)
	  else a.tr_type end) tr_type

				 ,a.p_id org_p_id ,
				 round( (case when (case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end)=0 then 0 else a.out end),{round_}) cr_amount,
				 round((case when (case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end)=0 then a.out else 0 end),{round_}) db_amount,
				 b.id b_id,(select name from customers where id=a.fund_id and comp_id=b.comp_id) fund_name,a.cus_id
,get_doc_type(a.bill_id,a.tr_type)  doc_type2
                 FROM transactions_v AS a, customers AS b ,currency d
              
                WHERE (a.cus_id = b.id or a.t_cus_id=b.id) and a.curr_id=d.id 
				and  b.comp_id={comp_id} and a.comp_id=b.comp_id
			 and check_user(a.r_user_id,{user_id})
			 
				{date_query("a.date_", f_date, t_date)}
ORDER BY (d2) desc ,1 desc";
        return sql_;
    }
    /// <summary>
    /// One row per p_id for transactions with bill_id −2 and in 1. p_amount converts each out as
    /// out × curr_price ÷ p_curr_price, reading a price of 0 as 1. Example: out 100, curr_price 2,
    /// p_curr_price 4 gives 50. max_id orders entries by their newest transaction id, descending.
    /// </summary>
    private string get_sql11(string f_date, string t_date, int comp_id, int round_,
        int user_id)
    {
        string sql_ = $@" SELECT distinct a.p_id ,a.p_date p_date  ,
            (case when a.in=1 then sum((a.in*out 
            *(case when curr_price=0 then 1 else curr_price end ) 
            /(case when p_curr_price=0 then 1 else p_curr_price end ) 
            )) 
             else 0 end ) 
             p_amount 
            , a.p_remarks p_remarks , 
            (select h.name from currency h where h.id=a.p_curr_id)
curr_name, 
(select h.name from customers h where h.id=a.cash_id and h.comp_id=a.comp_id ) cash_name, 
(select h.name from tran_type h where h.id=a.bill_id) doc_type, 
            a.p_ref_no p_ref_no ,max(a.id) max_id,a.tr_type,a.bill_id
             from transactions_v a   
             where  a.bill_id=-2 and a.in=1
				and  a.comp_id={comp_id} 
			 and check_user(a.r_user_id,{user_id}) {date_query("a.date_", f_date, t_date)}
 group by
a.p_id,a.comp_id,a.p_date,a.p_remarks,a.p_curr_id,a.p_ref_no,a.in ,a.cash_id,a.tr_type ,a.bill_id
            order by max_id desc,a.p_date
desc,a.p_id desc 
";
        return sql_;
    }
    /// <summary>
    /// Ledger of one item in one branch, using the same in/out split as GetItemsBalance report 2.
    /// With end_date_flag true, rows are limited to the given expiry text (null e_date read as '').
    /// f6 then becomes in-side minus out-side quantity over the item's rows with the same expiry
    /// and rowid up to this row's. That subquery has no branch or date condition, so earlier rows
    /// count too. With the flag false, f6 is n_q.
    /// </summary>
    private string get_sql13(string f_date, string t_date, int comp_id, int round_,
        int item_id, int br_id, string end_date, bool end_date_flag = true)
    {
        string sql_ = $@"select a.bill_id ,a.bill_id id,(case when a.is_back=1 then 'مرتجع'||' ' else '' end ) 
                 ||(case when a.tr_type=4 then (select name from adj_type where id=a.adj_id) else b.name end) f1,a.date_ f2, a.name||'#'||a.bill_no2  f3,  
                 round(( case when ( (a.tr_type in(2,21,211) and a.is_back=0)  or (a.tr_type=1 and a.is_back=1)  
                 or (a.tr_type in(3,31) and a.i_q!=0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4)))
						then a.i_q else 0 end)::numeric,{round_}) as f4 ,
round(( case when ( (a.tr_type in(2,21,211) and a.is_back=0)    
                 or (a.tr_type in(3,31) and a.i_q!=0) or a.tr_type=0) then a.i_u 
                  when (a.tr_type=1 and a.is_back=1) then a.r_u 
                  when  (a.tr_type=4 and a.adj_id in(2,4)) 
						then a.i_u else 0 end)::numeric,{round_}) as f4_ 						
                 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  or (a.tr_type=2 and a.is_back=1)  
                 or (a.tr_type in(3,31) and a.o_q!=0) or (a.tr_type=4 and a.adj_id not in(2,4))) 
						 then a.o_q else 0 end)::numeric,{round_}) as f5  
				 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  
                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q!=0)) then a.o_u  
                  when  (a.tr_type=4 and a.adj_id not in(2,4)) 
						 then a.o_u else 0 end)::numeric,{round_}) f5_  
                 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  
                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q!=0)) then a.o_u  
                  when  (a.tr_type=4 and a.adj_id not in(2,4)) 
						 then a.o_u else 0 end)::numeric,{round_}) f5_ ,

                 {(end_date_flag ? $@"(select sum(round(( case when ( (pr.tr_type in(2,21,211) and pr.is_back=0)  or (pr.tr_type=1 and pr.is_back=1)  
                 or (pr.tr_type in(3,31) and pr.i_q!=0) or pr.tr_type=0 or (pr.tr_type=4 and pr.adj_id in(2,4)))
						then pr.i_q else 0 end)::numeric,{round_})-round(( case when ( (pr.tr_type in(1,11) and pr.is_back=0)  or (pr.tr_type=2 and pr.is_back=1)  
                 or (pr.tr_type in(3,31) and pr.o_q!=0) or (pr.tr_type=4 and pr.adj_id not in(2,4))) 
						 then pr.o_q else 0 end)::numeric,{round_})) 
from items_cost_calc pr where pr.item_id=a.item_id and COALESCE(pr.e_date::text,'')=COALESCE(a.e_date::text,'')
and pr.rowid<=a.rowid)" : $" round(a.n_q::numeric,{round_}) ")} f6,a.bill_no2 ,  
                 round(( case when ( (a.tr_type in(2,21,211) and a.is_back=0)    
                 or (a.tr_type in(3,31) and a.i_q!=0) or a.tr_type=0) then a.i_q*a.i_u 
                  when (a.tr_type=1 and a.is_back=1) then a.i_q*a.r_u --fix return sales issue report
                  when  (a.tr_type=4 and a.adj_id in(2,4)) 
						then a.i_q*a.i_u else 0 end)::numeric,{round_}) f8  
                 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  
                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type in(3,31) and a.o_q!=0)) then a.o_q*a.o_u  
                  when  (a.tr_type=4 and a.adj_id not in(2,4)) 
						 then a.o_q*a.o_u else 0 end)::numeric,{round_}) f9  
                 ,round(a.n_u::numeric,{round_}) f10,round(a.n_t::numeric,{round_}) f11,a.name f12,a.tr_type f13,b.name item_name,
				 d.id br_id,d.name br_name  ,
				 (select name from units where id=c.unit_id) base_unit,a.bill_id,a.tr_type bill_tr_type
,COALESCE(a.e_date::text,'') f11,a.tr_type             
from items_cost_calc a,tran_type b,items c,branches d  
                  where a.tr_type=b.id and a.item_id=c.id and a.br_id=d.id 
				  and a.item_id={item_id} and d.id={br_id} and c.comp_id={comp_id} {(end_date_flag ? $@" and COALESCE(a.e_date::text,'')=trim('{end_date}') " : "")} {date_query("a.date_", f_date, t_date)} order by a.item_id,a.date_,a.bill_id ";
        return sql_;
    }
    /// <summary>
    /// Every movement of the company's items in the range, one row per items_cost_calc row, with
    /// the same in/out split and f6 as n_q. The outer order by (f6&lt;0) desc puts negative n_q
    /// rows first, since true sorts after false in ascending order.
    /// </summary>
    private string get_sql15(string f_date, string t_date, int comp_id, int round_)
    {
        string sql_ = $@"select * from (select a.bill_id as _id,(case when a.is_back=1 then 'مرتجع'||' ' else '' end ) 
                 ||(case when a.tr_type=4 then (select name from adj_type where id=a.adj_id) else b.name end) f1,a.date_ f2, a.name||'#'||a.bill_no2  f3,  
                 round(( case when ( (a.tr_type in(2,21,211) and a.is_back=0)  or (a.tr_type=1 and a.is_back=1)  
                 or (a.tr_type in(3,31) and a.i_q!=0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4)))
						then a.i_q else 0 end)::numeric,{round_}) as f4 ,
round(( case when ( (a.tr_type in(2,21,211) and a.is_back=0)    
                 or (a.tr_type in(3,31) and a.i_q!=0) or a.tr_type=0) then a.i_u 
                  when (a.tr_type=1 and a.is_back=1) then a.r_u --fix return sales issue report
                  when  (a.tr_type=4 and a.adj_id in(2,4)) 
						then a.i_u else 0 end)::numeric,{round_}) as f4_ 						
                 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  or (a.tr_type=2 and a.is_back=1)  
                 or (a.tr_type in(3,31) and a.o_q!=0) or (a.tr_type=4 and a.adj_id not in(2,4))) 
						 then a.o_q else 0 end)::numeric,{round_}) as f5  
				 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  
                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type in(3,31) and a.o_q!=0)) then a.o_u  
                  when  (a.tr_type=4 and a.adj_id not in(2,4)) 
						 then a.o_u else 0 end)::numeric,{round_}) f5_  
                 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  
                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q!=0)) then a.o_u  
                  when  (a.tr_type=4 and a.adj_id not in(2,4)) 
						 then a.o_u else 0 end)::numeric,{round_}) f5_ ,

                

round(a.n_q::numeric,{round_}) f6,a.bill_no2 f7,  
                 round(( case when ( (a.tr_type in(2,21,211) and a.is_back=0)    
                 or (a.tr_type in(3,31) and a.i_q!=0) or a.tr_type=0) then a.i_q*a.i_u 
                  when (a.tr_type=1 and a.is_back=1) then a.i_q*a.r_u --fix return sales issue report
                  when  (a.tr_type=4 and a.adj_id in(2,4)) 
						then a.i_q*a.i_u else 0 end)::numeric,{round_}) f8  
                 ,round(( case when ( (a.tr_type in(1,11) and a.is_back=0)  
                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q!=0)) then a.o_q*a.o_u  
                  when  (a.tr_type=4 and a.adj_id not in(2,4)) 
						 then a.o_q*a.o_u else 0 end)::numeric,{round_}) f9  
                 ,round(a.n_u::numeric,{round_}) f10,a.tr_type f13,c.name item_name,
				 d.id br_id,d.name br_name  ,
				 (select name from units where id=c.unit_id) base_unit,a.bill_id,a.tr_type bill_tr_type
,COALESCE(a.e_date::text,'') f11,a.tr_type,a.bill_id,a.bill_id as id            
from items_cost_calc a,tran_type b,items c,branches d  
                  where a.tr_type=b.id and a.item_id=c.id and a.br_id=d.id 
				    and c.comp_id={comp_id} {date_query("a.date_", f_date, t_date)} order by a.date_ desc,a.bill_id desc) as aa order by (f6<0) desc ";
        return sql_;
    }
    /// <summary>
    /// Balances for every company customer. The right join keeps customers without a row from
    /// get_total_accounts_report2, giving them net_bal 0 through COALESCE and the id of the
    /// customers row. net_bal = balance + cr1 − db1; for example, balance 0, cr1 200 and db1 50
    /// give 150. Rows join on id_no, and p_name is the account_tree name of acc_p_id.
    /// </summary>
    private string get_sql16(string f_date, string t_date, int comp_id, int round_)
    {
        string sql_ = $@"select a.id_no,COALESCE(a.id,b.id) as id,a.name,a.curr,COALESCE(round(a.balance+a.cr1-a.db1,{round_}),0) as net_bal,b.acc_no
                ,b.name cus_name,b.gsm cus_gsm,(select f.name from account_tree f where f.id=b.acc_p_id and f.comp_id=b.comp_id) p_name
                ,round(a.cr,{round_}) as cr_,round(a.db,{round_}) as db_
                ,round(a.cr1,{round_}) as cr1_,round(a.db1,{round_}) as db1_,a.curr_id
                from get_total_accounts_report2({comp_id},'{f_date}','{t_date}') a right join customers b 
                on ( a.id_no=b.id_no )
                where b.comp_id={comp_id} ";
        return sql_;
    }
    /// <summary>
    /// Same shape as get_sql16 over cc_customers, cc_account_tree and
    /// get_total_cc_accounts_report2, matching the layout ids 16 and 19 share in LoadReportPartial.
    /// </summary>
    private string get_sql19(string f_date, string t_date, int comp_id, int round_)
    {
        string sql_ = $@"select a.id_no,COALESCE(a.id,b.id) as id,a.name,a.curr,COALESCE(round(a.balance+a.cr1-a.db1,{round_}),0) as net_bal,b.acc_no
                ,b.name cus_name,b.gsm cus_gsm,(select f.name from cc_account_tree f 
where f.id=b.acc_p_id and f.comp_id=b.comp_id
            and f.comp_id={comp_id}) p_name
                ,round(a.cr,{round_}) as cr_,round(a.db,{round_}) as db_
                ,round(a.cr1,{round_}) as cr1_,round(a.db1,{round_}) as db1_,a.curr_id
                from get_total_cc_accounts_report2({comp_id},'{f_date}','{t_date}') a right join cc_customers b 
                on ( a.id_no=b.id_no )
                where b.comp_id={comp_id} ";
        return sql_;
    }
    /// <summary>
    /// Opens a fresh db handle and calls recreate_items_calc on it. Most report paths here call it
    /// on every request right before their query.
    /// </summary>
    private void refresh_items_calc()
    {var db_ = define_db();
            db_.recreate_items_calc();
    }
    /// <summary>
    /// Returns the count from get_neg_items_history_balance_CNT as a JSON number. Only the session
    /// is checked, not a permission id. The method is async but awaits nothing, so it completes
    /// synchronously.
    /// </summary>
    [HttpPost]
    [Route("Reports/Negative_items_balance_cnt")]
    public async Task<IActionResult> Negative_items_balance_cnt()
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        var db_ = define_db();
        int cnt = Services.ExternalService.get_neg_items_history_balance_CNT(db_);
        return Json(cnt);
    }
    /// <summary>
    /// Returns the value of get_br_account_diff, or the per-branch figure when that value rounds to
    /// zero. Math.Round rounds halves to even, so 0.4 and 0.5 both fall back to the per-branch
    /// call, while 0.6 is returned as is.
    /// </summary>
    [HttpPost]
    [Route("Reports/get_br_account_diff")]
    public async Task<IActionResult> get_br_account_diff()
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        var db_ = define_db();
        var cnt = Services.ExternalService.get_br_account_diff(db_);
        if (Math.Abs(Math.Round(cnt)) == 0)
        {
            cnt = Services.ExternalService.get_br_account_diff_per_branch(db_);
        }
        return Json(cnt);
    }
    /// <summary>
    /// Requires CanEdit rather than CanView on permission 23. It then passes three embedded
    /// resource names to read_TXT_resource in fixed order on one db_ handle, and returns "Finished"
    /// once all three calls return.
    /// </summary>
    [Route("Reports/fix_br_accounts")]
    public async Task<IActionResult> fix_br_accounts()
    {
        if (reset_sessions_info())
        {
            return redirect_login();
        }
        Services.ExternalService.VerifyPermission(_permissionService, 0, 23);
        if (!_permissionService.GetResult().CanEdit)
        {
            return redirect_forbid();
        }
        var db_ = define_db();
        db_.read_TXT_resource("PrileRex.sql.fix_br_account.txt");
        db_.read_TXT_resource("PrileRex.sql.fix_br_account_adj2_11.txt");
        db_.read_TXT_resource("PrileRex.sql.fix_br_account_adj4_1_3.txt");
        return Json("Finished");
    }
    /// <summary>
    /// Renders the Breadcrumb view component with name, id and t as its arguments; id and t are
    /// nullable so the query string can omit them. No session or permission check runs here.
    /// </summary>
    [HttpGet]
    public IActionResult BreadcrumbPartial(string name, int? id, int? t)
    {
        return ViewComponent("Breadcrumb", new { name = name, id = id, t = t });
    }
}
