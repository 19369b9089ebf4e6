/*
 * Serves a document list and edit form for the transaction type codes 5, 6 and -2, and rejects any
 * other code. Index and Load check the code and the view permission, then render the Index partial
 * view; Index sends full-page requests to Home/Default with Load's URL instead. Get builds a
 * grouped SQL query over transactions_v for the user's company and hands it to DataSourceLoader
 * for the grid. Edit runs a stored procedure, then reads header rows from tr_p_temps and fills
 * ViewBag before rendering. Each action calls update_tr_type_permission before it reads
 * GetResult().CanView.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using mohaseb;
using Newtonsoft.Json;

namespace PrileRex.Controllers
{
    public partial class DocsController : ControlBase
    {
        /// <summary>
        /// Used for the raw-SQL grid query and for the temp-table, config and currency lookups.
        /// </summary>
        private readonly dbcontext _context;
        private readonly IMemoryCache _cache;
        private readonly IBackgroundTaskQueue _taskQueue;
        private readonly IPermissionService _permissionService;

        public DocsController(dbcontext context,
            IMemoryCache memoryCache,
            IBackgroundTaskQueue taskQueue,
            IPermissionService permissionService)
        {
            _context = context;
            _cache = memoryCache;
            _taskQueue = taskQueue;
            _permissionService = permissionService;
        }


        // GET: /<controller>/
        public IActionResult Index()
        {
            if (reset_sessions_info())
                return redirect_login();

            // A missing or non-numeric t leaves 0, which fails the allowed-code check below and
            // returns NotFound.
            int.TryParse(HttpContext.Request.Query["t"], out int tr_type);

            int.TryParse(HttpContext.Request.Query["id"], out int r_id);


            if (!(new int[] {
             5,
             6,
             -2
            }.Contains(tr_type)))
            {
                return NotFound();
            }

            // This must come before GetResult, which reports the permission for the type set here.
            ExternalService.update_tr_type_permission(_permissionService, tr_type, true);

            if (_permissionService.GetResult().CanView == false)
                return redirect_forbid();

            // Direct navigation is redirected so the page loads inside Home/Default; for example,
            // t=6 gives f="/docs/load?t=6".
            var isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjax)
            {
                return PartialView("Index");
            }
            else
            {
                return RedirectToAction("Default", "Home", new { f = $"/docs/load?t={tr_type}" });
            }
        }

        public IActionResult Load(string? t)
        {
            // A null t fails this check, so t is non-null from here on.
            if (!(new string[] {
             "5",
             "6",
             "-2"
            }.Contains(t)))
            {
                return NotFound();
            }

            // For "-2", sign is -1 and Replace leaves "2", so the parsed type is 2 * -1 = -2; for
            // "5" it stays 5.
            var sign = t.Contains("-") ? -1 : 1;


            ExternalService.update_tr_type_permission(_permissionService, int.Parse(t.Replace("-", "")) * sign, true);

            if (_permissionService.GetResult().CanView == false)
                return redirect_forbid();

            return PartialView("Index");
        }

        [HttpPost, HttpGet]
        public IActionResult Get(DataSourceLoadOptions loadOptions, string tr_type)
        {
            if (reset_sessions_info())
                return redirect_login();
            var user_info = ExternalService.get_user_info();

            // int.Parse below throws if the cleaned string is not numeric, and the permission is
            // updated before the allowed-code check.
            var tr_type_cleaned = Services.ExternalService.SanitizeNumericString(tr_type);

            ExternalService.update_tr_type_permission(_permissionService, int.Parse(tr_type_cleaned, provider_En()), true);

            if (_permissionService.GetResult().CanView == false)
                return redirect_forbid();


            if (!(new string[] {
             "5",
             "6",
             "-2"
            }.Contains(tr_type_cleaned)))
            {
                return BadRequest(new { e = tr_type_cleaned });
            }

            // Types 5 and 6 query bill id -3; type -2 queries bill id -2.
            string bill_id_ = "-3";
            if (tr_type_cleaned == "-2")
            {
                bill_id_ = "-2";
            }

            // The placeholders are {0} company, {1} user, {2} type and {3} bill id. Rows are
            // summed per p_id, with a zero price treated as 1; for example, in=1, out=100,
            // curr_price=2, p_curr_price=0 gives 200. Rows with tr_type 0 match only when the bill
            // id is -2, and they report bill_id as their tr_type. The subquery picks one non-null
            // p_cc_cus_id per p_id and comp_id.
            var sql = @"SELECT 
    a.p_id,
    a.p_id AS new_p_id,
    a.comp_id,
    a.p_date,
    SUM((a.in * out *
        (CASE WHEN curr_price = 0 THEN 1 ELSE curr_price END) /
        (CASE WHEN a.p_curr_price = 0 THEN 1 ELSE a.p_curr_price END)
    )) AS p_amount,
    a.p_remarks,
    curr.name AS curr_name,
    a.p_curr_id,
    cust.name AS cash_name,
    a.cash_id,
    tr.name AS doc_type,
    a.p_ref_no,
    MAX(a.id) AS max_id,
    (CASE WHEN a.tr_type = 0 THEN a.bill_id ELSE a.tr_type END) AS tr_type,

    cc_cus.name AS cc_cus_name,
    subq.p_cc_cus_id,

    pay.name AS pay_type,
    a.pay_id,
    a.bill_id,
    a.user_id,
    0 AS p_amount2,
   max( a.p_curr_price) p_curr_price,
    a.r_user_id

FROM 
    transactions_v a

-- JOINs to replace scalar subqueries
LEFT JOIN currency curr ON curr.id = a.p_curr_id
LEFT JOIN customers cust ON cust.id = a.cash_id AND cust.comp_id = a.comp_id
LEFT JOIN tran_type tr ON tr.id = a.tr_type
LEFT JOIN pay_type pay ON pay.id = a.pay_id

-- Precompute subquery for cc_cus
LEFT JOIN (
    SELECT DISTINCT ON (p_id, comp_id)
        bb.p_id, bb.comp_id, bb.p_cc_cus_id
    FROM transactions_v bb
    WHERE bb.p_cc_cus_id IS NOT NULL
) subq ON subq.p_id = a.p_id AND subq.comp_id = a.comp_id

LEFT JOIN cc_customers cc_cus ON cc_cus.id = subq.p_cc_cus_id AND cc_cus.comp_id = a.comp_id

WHERE
    a.bill_id = {3}
    AND a.in = 1
    AND a.comp_id = {0}
    AND check_user(a.r_user_id, {1})
    AND (a.tr_type = {2} OR ({3} = -2 AND a.tr_type = 0))

GROUP BY
    a.p_id,
    a.comp_id,
    a.p_date,
    a.p_remarks,
    a.p_curr_id,
    curr.name,
    a.p_ref_no,
    a.in,
    a.cash_id,
    cust.name,
    a.tr_type,
    tr.name,
    a.pay_id,
    a.bill_id,
    a.user_id,
    a.r_user_id,
    pay.name,
    cc_cus.name,
    subq.p_cc_cus_id

ORDER BY
    a.p_date DESC,
    a.p_id DESC
";


            // string.Format reads every brace in the SQL as a placeholder, so a literal brace
            // added to the query must be doubled, or Format throws FormatException.
            sql = string.Format(sql, user_info.comp_id, user_info.user_id, tr_type_cleaned, bill_id_);

            var x = _context.Set<DocViewModel>().FromSqlRaw(sql);

            // DataSourceLoader applies the grid's filtering, sorting and paging from loadOptions
            // on top of the raw query.
            return Json(DataSourceLoader.Load(x, loadOptions));
        }


        public async Task<IActionResult> Edit(int? id)
        {


            if (reset_sessions_info())
                return redirect_login();

            int.TryParse(HttpContext.Request.Query["t"].ToString(), provider_En(), out int tr_type);

            if (!(new int[] {
             5,
             6,
             -2
            }.Contains(tr_type)))
            {
                // The error echoes the raw and parsed values; for example, t=abc gives "abc:0".
                return BadRequest(new { e = (HttpContext.Request.Query["t"].ToString() + ":" + tr_type) });
            }


            ExternalService.update_tr_type_permission(_permissionService, tr_type, true);




            if (id == null || tr_type == 0)
            {
                return BadRequest(new { e = $"{HttpContext.Request.Query["t"]}:{tr_type}:{id}" });
        }

            if (_permissionService.GetResult().CanView == false)
                return redirect_forbid();


            var db = define_db();
            // This uses the same type-to-bill-id mapping as Get.
            int bill_id_ = tr_type == -2 ? -2 : -3;
            var user_info = ExternalService.get_user_info();


            // The procedure is awaited before the tr_p_temps query below, which reads rows for
            // this id and bill id.
            await PrileRex.Services.ExternalService.Update_tr_p_tempProcedureAsync(db, id, bill_id_, tr_type);

            // An id of 0 skips the lookup, so get_empty_bill supplies the model further down.
            if (id != 0)
            {
                // For type -2, rows of any tr_type under bill id -2 match. The projection runs in
                // memory after ToListAsync because get_comp_id is a C# call made per row, and only
                // the first row is used.
                var bill_hdr_list = (await _context.tr_p_temps.Where(b => b.p_id == id && b.bill_id == bill_id_ && (b.tr_type == tr_type || tr_type == -2)).ToListAsync()).AsEnumerable()
                .Select(b => new DocViewModel
                {
                   user_id =b.user_id,
                    p_id = b.p_id,
                    new_p_id = b.p_id,
                    p_curr_price = b.p_curr_price,
                    p_remarks = b.p_remarks,
                    cash_id = b.cash_id,
                    p_cc_cus_id = b.p_cc_cus_id,
                    p_curr_id = b.p_curr_id,
                    p_amount = b.p_amount,
                    p_date = b.p_date,
                    tr_type = b.tr_type,
                    pay_id = b.pay_id,
                    p_ref_no = b.p_ref_no,
                    bill_id = b.bill_id,
                    comp_id = get_comp_id(_context, b)
                }).ToList();

                // When no row matches, the request gets redirect_forbid instead of an empty form.
                if (bill_hdr_list != null)
                {
                    ViewBag.bill_hdr = bill_hdr_list.FirstOrDefault();
                    if (bill_hdr_list.FirstOrDefault() == null)
                    return redirect_forbid();
                }
                        
                    }

            // Both dictionaries are loaded on every Edit call and used by the view; ToDictionary
            // throws ArgumentException on a duplicate id.
            update_cnf_params();
            update_curr_list();
            if (ViewBag.bill_hdr == null)
            {
                ViewBag.bill_hdr = get_empty_bill();
            }

            // The cast yields null if bill_hdr holds anything other than a DocViewModel.
            return PartialView(ViewBag.bill_hdr as DocViewModel);
        }

        private void update_cnf_params()
        {
            ViewBag.sys_conf = _context.sys_confs.ToDictionary(x => x.id, x => x.value_);
        }
        private void update_curr_list()
        {
            ViewBag.curr_list = _context.currencies.ToDictionary(x => x.id, x => x.name);
        }

    }
}
