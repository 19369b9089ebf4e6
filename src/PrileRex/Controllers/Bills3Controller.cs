/*
 * Serves the list, edit form, save, delete and status actions for bills3 records whose tr_type is
 * 41 or 42, where a 42 record points at a 41 record through order_id. Actions first check the
 * session with reset_sessions_info. They then load permissions for the tr_type into the injected
 * permission service and read its GetResult flags. Reads and saves go through the EF context,
 * while cost recalculation and status changes go through the DB.fun helper from define_db, partly
 * as SQL text. The edit GET path stores the header in ViewBag.bill_hdr through get_edit_model, and
 * later steps read it back from there, so the order of those calls matters.
 */
using PrileRex.Models; // DTO لاستقبال البيانات المرسلة من الواجهة الأمامية
using PrileRex.Models_db;
using PrileRex.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System.Collections.Immutable;
using System.Data;
using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.Caching.Memory;
using DB;
using static PrileRex.Services.ExternalService;

namespace PrileRex.Controllers
{
    public class Bills3Controller : mohaseb.ControlBase
    {
        private readonly dbcontext _context;
        private readonly IMemoryCache _cache;
        /// <summary>
        /// Used only by update_items_calc_thread, so item recalculation runs outside the request.
        /// </summary>
        private readonly IBackgroundTaskQueue _taskQueue;
        /// <summary>
        /// Holds per-request permission state: each action loads it for a tr_type before reading
        /// GetResult, so the flags describe that type.
        /// </summary>
        private readonly IPermissionService _permissionService;
        public Bills3Controller(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService)
        {
            _context = context;
            _cache = memoryCache;
            _taskQueue = taskQueue;
            _permissionService = permissionService;
        }


        // Default Page to redict the view
        public IActionResult Index()
        {
            // A true result ends the request at the login page before any query value is read.
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            int tr_type_;
            // A missing or non-numeric "t" leaves tr_type_ at 0, which sends the user to login
            // rather than to a 404.
            int.TryParse(HttpContext.Request.Query["t"], out tr_type_);
            int id;
            int.TryParse(HttpContext.Request.Query["id"], out id);
            if (tr_type_ == 0) { return redirect_login(); }
            // Only types 41 and 42 belong to this controller; for example, t=40 gives NotFound.
            if (!(new[] { 41, 42 }).Contains(tr_type_))
            {
                return NotFound();
            }
            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, tr_type_, true);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }
            // Ajax calls get the list partial directly; a full page load is redirected to
            // Home/Default with a returnUrl pointing at Load, so the shell page fetches the list
            // itself.
            bool isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjax)
            {
                return PartialView("Index");
            }
            return RedirectToAction("Default", "Home", new { returnUrl = $"/bills3/load?t={tr_type_}" });
        } //this  end of Index





        /// <summary>
        /// Target of the returnUrl built by Index: it accepts only t=41 or 42, loads permissions
        /// for t and returns the list partial.
        /// </summary>
        public IActionResult Load(int t, int id)
        {
            if (!(new[] { 41, 42 }).Contains(t))
            {
                return NotFound();
            }
            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, t, true);
            return PartialView("Index");
        } //this  end of Load

        // GET: Bills3/Get — the rows of the list screen (Views/Bills3/Index) for one type, as Bills2/Get does.
        [HttpGet]
        public IActionResult Get(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions, int tr_type)
        {
            if (reset_sessions_info()) { return redirect_login(); }
            if (!(new[] { 41, 42 }).Contains(tr_type)) { return NotFound(); }
            ExternalService.VerifyPermission(_permissionService, tr_type);
            if (!_permissionService.GetResult().CanView) { return redirect_forbid(); }
            var user_ = ExternalService.get_user_info();
            // Keeps rows of the given type and the user's company that pass PgFuncs.check_user,
            // with r_user_id replaced by the current user's id when it is null. Newest ids come
            // first, and navigation names are projected so the query stays an IQueryable for the
            // loader.
            var query = _context.bills3s.AsNoTracking()
                .Where(b => b.tr_type == tr_type && PgFuncs.check_user(b.r_user_id ?? user_.user_id, user_.user_id) && b.comp_id == user_.comp_id)
                .OrderByDescending(b => b.id)
                .Select(b => new { b.id, b.bill_no2, b.date_, b.tr_type, item_name = b.item.name, unit_name = b.unit.name, b.qty, b.amount, b.order_id, status_name = b.statusNavigation.name, br_name = b.br.name, b.remarks });
            // DataSourceLoader applies the grid's paging, sorting and filtering from loadOptions
            // to the query before it runs.
            return Json(DevExtreme.AspNet.Data.DataSourceLoader.Load(query, loadOptions));
        }




        /// <summary>
        /// Returns the 41 record whose id equals b.order_id, with its unit loaded; FirstOrDefault
        /// gives null when order_id is null or nothing matches.
        /// </summary>
        public static bills3 get_design_info(dbcontext _context, bills3 b)
        {
            return _context.bills3s.Include(b => b.unit).Where(c => c.tr_type == 41 && c.id == b.order_id).FirstOrDefault();

        }




        /// <summary>
        /// A 41 record gives null. Any other record gives the bill_no2 values of tr_type 211 bills
        /// whose order_id is its id, joined as for example "12, 15", or an empty string when there
        /// are none.
        /// </summary>
        public static string get_adj_no(dbcontext _context, bills3 b)
        {
            if (b.tr_type == 41)
            {
                return null;
            }
            return string.Join(", ", _context.bills.Where(bb => bb.order_id == b.id && bb.tr_type == 211).Select(bb => bb.bill_no2.ToString()));

        }




        // عرض صفحة التعديل
        public async Task<IActionResult> Edit(int? id)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            int tr_type;
            // The type comes from the query string, while id comes from model binding, so the two
            // can arrive in different ways.
            int.TryParse(HttpContext.Request.Query["t"], out tr_type);
            if (!(new[] { 41, 42 }).Contains(tr_type))
            {
                return NotFound();
            }
            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, tr_type, true);

            // This check runs after permissions are loaded; a null id ends the request with
            // NotFound.
            if (!id.HasValue || tr_type == 0)
            {
                return NotFound();
            }
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }
            var f = define_db();
            // For an existing 41 record, its cost is recalculated before the form data is read, so
            // the form shows current costs.
            if (tr_type == 41 && id > 0)
            {
                var user_ = ExternalService.get_user_info();
                f.update_cost_order(id.ToString(), f.get_br_id_param1("-1", user_.comp_id.ToString()), tr_type);
            }
            if (tr_type == 42 && id > 0)
            {
                // Loads the 42 record first to learn its status, order_id and br_id1 before the
                // recalculation.
                var b_42 = await get_edit_model(f, id, tr_type);
                // Only status 0 records are recalculated: first the linked 41 record through
                // order_id, then the 42 record itself on its own br_id1.
                if (b_42.status == 0)
                {
                    var user_ = ExternalService.get_user_info();
                    f.update_cost_order(b_42.order_id.ToString(), f.get_br_id_param1("-1", user_.comp_id.ToString()), tr_type);
                    f.update_cost_order(id.ToString(), b_42.br_id1.ToString(), tr_type);
                }
            }
            await ExternalService.Update_Items_tempProcedureAsync(f, id, tr_type);

            // بيانات النموذج الأساسي
            ViewBag.sys_conf = _context.sys_confs.ToDictionary(
                x => x.id,
                x => x.value_
            );
            // Calling this again after the recalculation re-queries the record and overwrites
            // ViewBag.bill_hdr, so the returned model carries the updated values.
            var bill = await get_edit_model(f, id, tr_type);
            // When an id was requested but no row matched the company and user filter,
            // get_edit_model returns the empty bill with id 0, and the user is sent to forbid.
            if (id != 0 && bill.id == 0)
            {
                return redirect_forbid();
            }


            // Reads the header back from ViewBag as dynamic; the casts need id, b_tr_id, tr_type,
            // br_id1 and date_ to hold values, which the empty bill also supplies.
            ExternalService.update_item_qty(f, (int)ViewBag.bill_hdr.id, (int)ViewBag.bill_hdr.b_tr_id, (int)ViewBag.bill_hdr.tr_type, 0, (int)ViewBag.bill_hdr.br_id1, ViewBag.sys_conf[25], ExternalService.convert_date_format((DateOnly)ViewBag.bill_hdr.date_));

            // تحديث العمليات في قائمة الانتظار
            update_items_calc_thread(f);
            return PartialView(bill);
        }


        /// <summary>
        /// Fills ViewBag.bill_hdr and returns it as a BillViewModel. For a non-zero id it loads
        /// that record for the user's company and ownership check. When id is 0 or no row matched,
        /// it falls back to an empty bill, optionally prefilled from the 41 record named by query
        /// "r".
        /// </summary>
        private async Task<BillViewModel> get_edit_model(DB.fun f, int? id, int tr_type)
        {
            if (id != 0)
            {
                var user_ = ExternalService.get_user_info();
                var bills = await _context.bills3s
    .Include(b => b.tr_typeNavigation)
    .Include(b => b.curr)
    .Include(b => b.br)
    .Include(b => b.br_id1Navigation)
    .Include(b => b.br_id2Navigation)
    .Include(b => b.br_id3Navigation)
    .Include(b => b.customer3)
    .Where(b => b.id == id && PgFuncs.check_user(b.r_user_id ?? user_.user_id, user_.user_id) && b.comp_id == user_.comp_id).ToListAsync();
                // The projection runs in memory after ToListAsync so it can call helpers.
                // int.Parse on bill_no throws for non-numeric text. factor_qty is 1 for 41, and
                // for 42 it is computed with qty defaulting to 1. orders_cnt issues one count of
                // the 42 records pointing at this 41 record.
                List<BillViewModel> bill_list = bills.AsEnumerable().Select(b => new BillViewModel
                {
                    id = b.id,
                    comp_id = b.comp_id,
                    user_id = b.user_id,
                    r_user_id = b.r_user_id,
                    date_ = b.date_,
                    tr_type = b.tr_type,
                    amount = b.amount,
                    cus_id = b.cus_id,
                    cus_name = b.customer3?.name,
                    cash_id = b.cash_id,
                    cash_name = b.customer?.name,
                    bill_type = b.bill_type,
                    tr_name = b.tr_typeNavigation?.name,
                    br_id = b.br_id,
                    br_name = b.br?.name,
                    curr_id = b.curr_id,
                    curr_name = b.curr?.name,
                    d_amount = b.d_amount,
                    d_val = b.d_val,
                    discount_id = b.discount_id,
                    tax_amount = b.tax_amount,
                    is_back = b.is_back,
                    curr_price = b.curr_price,
                    curr_mod = b.curr_mod,
                    bill_no2 = b.bill_no2,
                    b_tr_id = int.Parse(b.bill_no),
                    remarks = b.remarks,
                    def_tax_id = ExternalService.get_def_tax_id(_context),
                    adj_id = b.adj_id,
                    to_br_id = b.to_br_id,
                    item_id = b.item_id,
                    unit_id = b.unit_id,
                    base_unit = b.base_unit,
                    u_val = b.u_val,
                    qty = b.qty,
                    cost1 = b.cost1,
                    cost2 = b.cost2,
                    cost3 = b.cost3,
                    cost_t = b.cost_t,
                    cost1_id = b.cost1_id,
                    cost2_id = b.cost2_id,
                    cost3_id = b.cost3_id,
                    br_id1 = b.br_id1,
                    br_id2 = b.br_id2,
                    br_id3 = b.br_id3,
                    order_id = b.order_id,
                    status = b.status,
                    qty_p = b.qty_p,
                    qty_t = b.qty_t,
                    no_211 = b.no_211,
                    no_4 = b.no_4,
                    factor_qty = b.tr_type == 41 ? 1 : ExternalService.get_bills3_42_factor_qty(f, b.item_id.GetValueOrDefault(), b.unit_id.GetValueOrDefault(), b.order_id.GetValueOrDefault(), b.qty.GetValueOrDefault(1), b.status.GetValueOrDefault()).factor_qty,
                    orders_cnt = tr_type == 41 ? _context.bills3s.Where(c => c.tr_type == 42 && c.order_id == b.id).Count() : 0
                }).ToList();
                // حفظ بيانات الفاتورة في ViewBag
                if (bill_list != null)
                {
                    // Since id is the key, the list holds at most one row; an empty list stores
                    // null, which leads into the empty-bill branch below.
                    ViewBag.bill_hdr = bill_list.FirstOrDefault();
                }
            }

            // تعبئة حقول الفاتورة
            if (ViewBag.bill_hdr == null)
            {
                // Relies on ViewBag.sys_conf having been set by the caller.
                ViewBag.bill_hdr = get_empty_bill();
                int design_id;
                // Query "r" names a 41 record whose item, unit, quantity, costs and branches are
                // copied into the new bill.
                int.TryParse(HttpContext.Request.Query["r"], out design_id); // design_id
                if (design_id > 0)
                {
                    var hdr = ViewBag.bill_hdr as BillViewModel;
                    // The lookup is limited to 41 records of the session company. order_id is set
                    // to design_id, which links the new record to that 41 record.
                    var design_ = _context.bills3s.Where(c => c.tr_type == 41 && c.id == design_id && c.comp_id == int.Parse(SessionHelper.GetSessionValue("comp_id"))).FirstOrDefault();
                    hdr.item_id = design_.item_id;
                    hdr.unit_id = design_.unit_id;
                    hdr.base_unit = design_.base_unit;
                    hdr.qty = design_.qty;
                    hdr.order_id = design_id;
                    hdr.cost1 = design_.cost1;
                    hdr.cost2 = design_.cost2;
                    hdr.cost3 = design_.cost3;
                    hdr.cost_t = design_.cost_t;
                    hdr.br_id1 = design_.br_id1;
                    hdr.br_id2 = design_.br_id2;
                    hdr.br_id3 = design_.br_id3;
                    ViewBag.bill_hdr = hdr;
                }
            }
            return ViewBag.bill_hdr as BillViewModel;
        }




        /// <summary>
        /// Builds an unsaved bill from the query type, the session company, user and branch,
        /// today's date, sys_conf defaults and the next document number. It also uses fixed cost
        /// and branch ids, for example cost1_id -21 and br_id1 -1.
        /// </summary>
        private BillViewModel get_empty_bill()
        {
            int base_u_val = 1;

            {
                int tr_type_;
                int.TryParse(HttpContext.Request.Query["t"], out tr_type_);
                int comp_id;
                int.TryParse(SessionHelper.GetSessionValue("comp_id"), out comp_id);
                int br_id;
                int.TryParse(SessionHelper.GetSessionValue("br_id"), out br_id);
                int user_id;
                int.TryParse(SessionHelper.GetSessionValue("user_id"), out user_id);
                // Used only to fetch the next document number, which int.Parse requires to be
                // numeric.
                var db = define_db();
                // إنشاء نموذج فارغ لفاتورة جديدة
                var bill = new BillViewModel
                {
                    id = 0,
                    comp_id = comp_id,
                    user_id = user_id,
                    r_user_id = br_id,
                    date_ = DateOnly.FromDateTime(DateTime.Now),
                    tr_type = tr_type_,
                    cash_id = int.Parse(ViewBag.sys_conf[1]),
                    bill_type = ViewBag.sys_conf[17] == "0" ? 2 : 1,
                    tr_name = _context.tran_types.Where(c => c.id == tr_type_).FirstOrDefault().name,
                    br_id = int.Parse(SessionHelper.GetSessionValue("br_id")),
                    curr_id = 0,
                    d_amount = (decimal)0,
                    d_val = (decimal)0,
                    tax_amount = (decimal)0,
                    is_back = 0,
                    discount_id=1,
                    paid_amount = (decimal)0,
                    bill_no2 = int.Parse(ExternalService.get_doc_no_bills(db, comp_id, tr_type_, br_id, 0)),
                    b_tr_id = 0,
                    def_tax_id = ExternalService.get_def_tax_id(_context),
                    adj_id = 0,
                    remarks = "",
                    tran_status = 0,
                    u_val = base_u_val,
                    cost1=(decimal)0,
                    cost2=(decimal)0,
                    cost3=(decimal)0,
                    cost_t=(decimal)0,
                    cost1_id=-21,
                    cost2_id=-22,
                    cost3_id=-23,
                    br_id1=-1,
                    br_id2=-2,
                    br_id3=0,
                    order_id = 0,
                    status=0,
                    qty_p=(decimal)0,
                    qty_t=(decimal)0,
                    no_211 = 0,
                    no_4 = 0,
                    factor_qty=(decimal)0,
                    orders_cnt =0
                };
                return bill;
            }
        }




        // Delete action
        [HttpPost("Bills3/Delete")]
        public async Task<IActionResult> Delete([FromBody] int id)
        {
            // The bill and its lines are loaded before the session check; a missing bill ends the
            // request with NotFound.
            var bill = await _context.bills3s.FindAsync(id);

            var billTransactions = await _context.bill_transactions3s.Where(c => c.bill_id == id).ToListAsync();

            if (bill == null || billTransactions == null)
            {
                return NotFound();
            }
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            var user_ = ExternalService.get_user_info();
            // A bill from another company is answered like a missing one, so its existence is not
            // revealed.
            if (bill.comp_id != user_.comp_id)
            {
                return NotFound();
            }
            int tr_type_ = (int)bill.tr_type;
            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, tr_type_, true);
            // Requires both CanDelete and a 41 or 42 type; otherwise the user is sent to forbid.
            if (!_permissionService.GetResult().CanDelete || !(new[] { 41, 42 }).Contains(tr_type_))
            {
                return redirect_forbid();
            }
            if (!_permissionService.GetResult().CanDelete)
            {
                return redirect_forbid();
            }


            // Lines and header are removed in a single SaveChangesAsync, which EF Core runs as one
            // transaction, so both are deleted or neither is.
            _context.bill_transactions3s.RemoveRange(billTransactions);
            _context.bills3s.Remove(bill);
            await _context.SaveChangesAsync();

            // Returns a JSON redirect to a blank Edit form of the same type for the client to
            // follow.
            return Json(new { redirectUrl = Url.Action("Edit", "Bills3", new { t = tr_type_, id = 0 }) }); // إعادة التوجيه إلى صفحة Edit
        }

        public void update_items_calc_thread(DB.fun f)
        {


            // The closure captures the request's f object and calls recreate_items_calc on it when
            // the queue runs the item; the provider and token arguments are not used.
            _taskQueue.QueueBackgroundWorkItem(async (IServiceProvider provider, CancellationToken token) =>
            {
                f.recreate_items_calc();
                await Task.CompletedTask;
            });


        }




    // حفظ الفاتورة
    [HttpPost]
        public async Task<IActionResult> Edit(
         [FromForm] BillViewModel model,
         string BillTransactionsJson)
        {
            // Any exception not caught further in becomes a 500 whose text comes from
            // get_exception_error.
            try
            {
                if (reset_sessions_info()) { return redirect_login(); }
                var tr_type = model.tr_type.GetValueOrDefault();
                if (!(new[] { 41, 42 }).Contains(tr_type))
                {
                    return NotFound();
                }
                // Check permissions
                ExternalService.update_tr_type_permission(_permissionService, tr_type, true);

                var id = model.id;
                if (tr_type == 0)
                {
                    return NotFound();
                }
                // CanEdit governs updates (id > 0) and CanAdd governs new bills (id == 0).
                if (!_permissionService.GetResult().CanEdit && model.id > 0)
                {
                    return redirect_forbid();
                }
                if (!_permissionService.GetResult().CanAdd && model.id == 0)
                {
                    return redirect_forbid();
                }
                var f = define_db();
                // A failed license check stops the save before anything is written.
                if (!f.check_lisence())
                {
                    return redirect_activate();
                }
                // An id of 0 creates a new entity; otherwise the tracked row is loaded, and a
                // missing row or another company's row gives NotFound.
                var bill = model.id == 0 ? new bills3() : await _context.bills3s.FindAsync(model.id);
                var user_ = ExternalService.get_user_info();
                if (bill == null || (model.id != 0 && bill.comp_id != user_.comp_id))
                    return NotFound();
                if (model.curr_id.GetValueOrDefault() != 0)
                {
                    // A currency other than 0 needs a price on the bill date; a result of 0 means
                    // there is none, and the client gets 400 with the currency name.
                    int curr_price_exist = ExternalService.check_curr_price_exist(model.curr_id.ToString(), model.date_.ToString(), 1, model.tr_type, model.user_id);
                    if (curr_price_exist == 0) { return BadRequest(new { message = "لايوجد سعر للعملة : " + _context.currencies.Where(c => c.id == model.curr_id).FirstOrDefault().name }); }
                }

                // Only new bills get user_id, so the creator is kept on later saves, while
                // r_user_id below is set to the current user on every save.
                if (model.id != 0)
                    bill.id = model.id;
                else
                    bill.user_id = int.Parse(SessionHelper.GetSessionValue("user_id"));
                // تحديث بيانات الفاتورة
                bill.bill_no2 = model.bill_no2;  // رقم التسلسلي
                bill.tr_type = model.tr_type;  // نوع العملية
                bill.comp_id = user_.comp_id;  // رقم الشركة
                bill.r_user_id = int.Parse(SessionHelper.GetSessionValue("user_id"));
                bill.date_ = model.date_;  // تاريخ الفاتورة
                bill.amount = model.amount;  // مبلغ الفاتورة
                bill.cus_id = model.cus_id;  // معرف العميل
                bill.d_amount = model.d_amount;  // قيمة الخصم
                bill.tax_amount = model.tax_amount;  // قيمة الضريبة
                // The numeric b_tr_id is stored as text here; get_edit_model parses it back with
                // int.Parse.
                bill.bill_no = model.b_tr_id.ToString();  // رقم الفاتورة
                bill.is_back = model.is_back;  // فاتورة مرتجع؟
                bill.br_id = model.br_id;  // الفرع
                bill.to_br_id = model.to_br_id;  // الفرع -للنقل
                bill.bill_type = model.bill_type;  // نوع الفاتورة
                bill.curr_id = model.curr_id;  // العملة
                bill.cash_id = model.cash_id;  // معرف النقد أو البنك
                bill.discount_id = model.discount_id;
                bill.d_amount = model.d_amount;
                bill.remarks = model.remarks ?? "";
                bill.d_val = model.d_val;
                bill.adj_id = model.adj_id;  // رقم التسوية
                // model.item_id must name an existing item; otherwise FirstOrDefault returns null
                // and this lookup, like the base_unit one, throws into the outer catch.
                bill.param2 = ExternalService.NullIfEmpty(_context.items.Where(c => c.id == model.item_id).FirstOrDefault().name ?? "");
                bill.cost1 = model.cost1;
                bill.cost2 = model.cost2;
                bill.cost3 = model.cost3;
                // For 41 the total is the sum of the three costs, for example 10 + 5 + 2.5 = 17.5,
                // and it becomes null if any of them is null. For 42 the posted total is kept.
                bill.cost_t = model.tr_type == 41 ? model.cost1 + model.cost2 + model.cost3 : model.cost_t;
                bill.br_id1 = model.br_id1;
                bill.br_id2 = model.br_id2;
                bill.br_id3 = model.br_id3;
                bill.cost1_id = model.cost1_id;
                bill.cost2_id = model.cost2_id;
                bill.cost3_id = model.cost3_id;
                bill.qty = model.qty;
                bill.qty_p = model.qty_p;
                bill.qty_t = model.qty_t;
                bill.item_id = model.item_id;
                bill.unit_id = model.unit_id;
                bill.base_unit = _context.items.Where(c => c.id == model.item_id).FirstOrDefault().unit_id;
                // u_val is the factor of the chosen unit for the item, taken from the item-unit
                // pair row.
                bill.u_val = _context.unit_items.Where(c => c.item_id == model.item_id && c.unit_id == model.unit_id).FirstOrDefault().u_val;
                bill.order_id = model.order_id;

                // قراءة عمليات الفاتورة من JSON
                var transactionsData = System.Text.Json.JsonSerializer.Deserialize<List<PrileRex.Models.Items_TempDto>>(BillTransactionsJson);

                // Quantities, costs and tax are rounded to 5 places, for example 1.2345678 to
                // 1.23457, while u_val and prices use 10 places. Each line's qty fills qty, qty_t
                // and qty_pr. A line u_val is 1 when no unit row exists. Because tr_type here is
                // only 41 or 42, never 1 or 8, sls_u_price is 0 and cost_price carries the base
                // price.
                const int round_ = 5;
                // تحويل العمليات إلى الكيان المناسب

                var transactions = transactionsData.Select(temp => new bill_transactions3
                {
                    item_id = temp.item_id,
                    unit_id = temp.unit_id,
                    qty = Math.Round(temp.qty.GetValueOrDefault(), round_),
                    qty_t = Math.Round(temp.qty.GetValueOrDefault(), round_),
                    qty_pr = Math.Round(temp.qty.GetValueOrDefault(), round_),
                    u_cost2 = Math.Round(temp.u_cost2.GetValueOrDefault(), round_),
                    discount_id = temp.discount_id,
                    d_val = temp.d_val,
                    item_type_id = _context.items.Where(b => b.id == temp.item_id).Select(c => c.item_type_id).FirstOrDefault(),
                    u_val = Math.Round(_context.unit_items.Where(b => b.item_id == temp.item_id && b.unit_id == temp.unit_id).Select(s => s.u_val).FirstOrDefault().GetValueOrDefault(1), round_ * 2),
                    base_unit = _context.items.Where(b => b.id == temp.item_id).Select(c => c.unit_id).FirstOrDefault(),
                    e_date = temp.item_date,
                    tax_id = temp.tax_id,
                    t_val = Math.Round(temp.t_val.GetValueOrDefault(), round_),
                    sls_u_price = new[] { 1, 8 }.Contains(tr_type) ? Math.Round(ExternalService.get_item_base_price(_context, temp.item_id, temp.unit_id, temp.item_price).GetValueOrDefault(), round_ * 2) : 0,
                    cost_price = !new[] { 1, 8 }.Contains(tr_type) ? Math.Round(ExternalService.get_item_base_price(_context, temp.item_id, temp.unit_id, temp.item_price).GetValueOrDefault(), round_ * 2) : 0,
                    remark = temp.remark,

                }).ToList();
                // A bill without lines is rejected with a 500 before anything is saved.
                if (transactions.Count == 0)
                {
                    return StatusCode(500, "Bill save failed: Not Items added for bill");
                }
                // حفظ في قاعدة البيانات
                if (model.id == 0) // فاتورة جديدة
                {
                    // Attaching the lines before Add lets EF insert the header and its lines
                    // together and fill their bill_id from the new key.
                    bill.bill_transactions3s = transactions;
                    _context.bills3s.Add(bill);
                }
                else // تحديث فاتورة موجودة
                {
                    // EF identity resolution returns the same tracked instance as bill, so the
                    // header changes above are saved together with the replaced lines.
                    var existingBill = await _context.bills3s.Include(b => b.bill_transactions3s)
                        .FirstOrDefaultAsync(b => b.id == model.id);

                    if (existingBill == null)
                        return NotFound();

                    // حذف العمليات السابقة
                    _context.bill_transactions3s.RemoveRange(existingBill.bill_transactions3s);

                    // إضافة العمليات الجديدة
                    existingBill.bill_transactions3s = transactions;

                }


                try
                {
                    // A save failure is logged and answered with a 500 carrying the error text, so
                    // the client sees why it failed.
                    await _context.SaveChangesAsync();
                }
                catch (Exception ex1)
                {
                    Console.WriteLine("DB save failed: " + ex1.Message + ":" + ex1.InnerException?.ToString());
                    return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex1, _context));
                }


                // On success, the client is redirected to the list of the same type.
                return RedirectToAction("load", new { t = model.tr_type });
            }
            catch (Exception ex)
            {
                Console.WriteLine("🔥 Edit error: " + ex.Message + ":" + ex.InnerException?.ToString() + ":" + ex.StackTrace);
                return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));
            }

        }




        /// <summary>
        /// Valid only for 42. It recalculates cost for the record given in bill_no2_, then returns
        /// the factor quantity. bill_no2_ goes where get_edit_model passes order_id, so the client
        /// sends the linked 41 record's id in it.
        /// </summary>
        [HttpPost]
        public IActionResult get_bills3_factor_qty([FromBody] Models.Bill3Request request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            if (request.tr_type_ != 42) { return NotFound(); }
            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, request.tr_type_, true);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }

            var f = define_db();
            var user_ = ExternalService.get_user_info();
            f.update_cost_order(request.bill_no2_.ToString(), f.get_br_id_param1("-1", user_.comp_id.ToString()), request.tr_type_);
            return Json(ExternalService.get_bills3_42_factor_qty(f, request.item_id_, request.unit_id_, request.bill_no2_, request.qty_, request.status_));

        }

        /// <summary>
        /// Counts the 42 records whose order_id equals designNo, the same figure get_edit_model
        /// puts in orders_cnt.
        /// </summary>
        [HttpGet]
        public IActionResult GetProductionOrderCount(int designNo)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // Check permissions
            ExternalService.VerifyPermission(_permissionService, 42, 0);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }

            var count = _context.bills3s
                    .Count(p => p.tr_type == 42 && p.order_id == designNo);
            return Json(new { count });
        }


        /// <summary>
        /// Moves a 42 record from status 0 to 1. The answer is the row count from
        /// get_item_order_balance when that query returns rows, 0 on success, and -1 when no row
        /// changed.
        /// </summary>
        [HttpPost]
        public IActionResult start_bill([FromBody] Models.Bill3Request request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            if (request.tr_type_ != 42) { return NotFound(); }
            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, request.tr_type_, true);
            if (!_permissionService.GetResult().CanEdit)
            {
                return redirect_forbid();
            }
            var f = define_db();
            var user_ = ExternalService.get_user_info();
            // Any row returned by the balance query blocks the status change.
            var item_order_balance = get_item_order_balance(f, request.id_, request.br_id_.ToString(), user_.comp_id.ToString());
            if (item_order_balance != null && item_order_balance.Rows.Count > 0)
            {
                return Json(item_order_balance.Rows.Count);
            }
            // The status=0 condition makes the change one-way; a second call updates no rows and
            // returns -1.
            var query_ = $"update bills3 set status=1 where status=0 and tr_type=42 and comp_id={user_.comp_id} and id={request.id_}  ";
            var result = f.excute_query_update_del(query_);
            if (result > 0)
            {
                return Json(0);
            }
            return Json(-1);

        }

        /// <summary>
        /// Moves a 42 record from status 1 to 2. It answers 0 when a row changed and -1 otherwise,
        /// for example when the record is still at status 0.
        /// </summary>
        [HttpPost]
        public IActionResult finish_bill([FromBody] Models.Bill3Request request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            if (request.tr_type_ != 42) { return NotFound(); }

            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, request.tr_type_, true);
            if (!_permissionService.GetResult().CanEdit)
            {
                return redirect_forbid();
            }
            var f = define_db();
            var user_ = ExternalService.get_user_info();
            var query_ = $"update bills3 set status=2 where status=1 and tr_type=42 and comp_id={user_.comp_id} and id={request.id_}  ";
            var result = f.excute_query_update_del(query_);
            if (result > 0)
            {
                return Json(0);
            }
            return Json(-1);

        }




        /// <summary>
        /// Copies the dynamic body's fields into the popup model, but comp_id comes from the
        /// session rather than the body. The int and decimal casts require tr_type, id and max_qty
        /// to be present.
        /// </summary>
        [HttpPost]
        public IActionResult LoadPopupContent([FromBody] dynamic request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // Check permissions
            ExternalService.VerifyPermission(_permissionService, 42, 0);
            if (!_permissionService.GetResult().CanEdit)
            {
                return redirect_forbid();
            }
            var user_ = ExternalService.get_user_info();

            var model = new PrileRex.Models.PopupAddItemTypeComponentModel
            {
                popup_title = request.popup_title,
                popup_placeholder = request.popup_placeholder,
                add_title = request.add_title,
                add_error = request.add_error,
                input_type = request.input_type,
                controller = request.controller,
                table = request.table,
                tr_type = (int)request.tr_type,
                comp_id = user_.comp_id,
                id = (int)request.id,
                max_qty = (decimal)request.max_qty,
                def_input = request.def_input,
                Visible_grid = request.Visible_grid,
                col_caption = request.col_caption
            };

            return PartialView("~/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml", model);
        }



        /// <summary>
        /// Loads permissions for the type in the body and passes its title and message to the
        /// shared alert partial.
        /// </summary>
        public IActionResult LoadPopupAlert([FromBody] dynamic request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, (int)request.tr_type, true);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }
            var user_ = ExternalService.get_user_info();
            var model = new { title = request.title, message = request.message };
            return PartialView("~/Views/Shared/Partial/_infoPopupAlertPartial.cshtml", model);
        }




        /// <summary>
        /// Records produced quantity on a 42 record at status 2, with the quantity sent in
        /// request.name. Any value that fails invariant-culture parsing returns -1.
        /// </summary>
        [HttpPost]
        public IActionResult AddItemType([FromBody] dynamic request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            if (request.tr_type != 42)
            {
                return NotFound();
            }
            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, (int)request.tr_type, true);
            if (!_permissionService.GetResult().CanEdit)
            {
                return redirect_forbid();
            }
            var f = define_db();
            var user_ = ExternalService.get_user_info();
            int comp_id_;
            int id_;
            decimal qty_;
            if (!int.TryParse(Convert.ToString((object)user_.comp_id, CultureInfo.InvariantCulture), out comp_id_)
                || !int.TryParse(Convert.ToString((object)request.id, CultureInfo.InvariantCulture), out id_)
                || !decimal.TryParse(Convert.ToString((object)request.name, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out qty_))
            {
                return Json(-1);
            }

            // The conditions use the values before the update. For example, with qty 100 and qty_p
            // 70, adding 30 passes and qty_p becomes 100, while adding 40 fails and returns -1.
            // qty_t keeps only the latest amount.
            var query_ = "update bills3 set qty_t={2},qty_p=qty_p+{2} where tr_type=42 and status=2 and comp_id={0} and id={1}  and qty-qty_p>={2}::real  ";
            var result = f.excute_query_update_del(string.Format(CultureInfo.InvariantCulture, query_, comp_id_, id_, qty_));
            if (result > 0)
            {
                // Moves the record to status 3 once qty_p reaches qty; its row count is not
                // checked, and 0 is returned either way.
                var query_2 = "update bills3 set status=3  where tr_type=42 and status=2 and comp_id={0} and id={1}  and qty=qty_p  ";
                var result2 = f.excute_query_update_del(string.Format(query_2, comp_id_, id_));
                return Json(0);
            }
            return Json(-1);

        }

        /// <summary>
        /// Valid only for 41: it answers 0 when update_cost_order returns 1 and -1 otherwise.
        /// </summary>
        [HttpPost]
        public IActionResult refresh_cost([FromBody] Models.Bill3Request request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            if (request.tr_type_ != 41) { return NotFound(); }
            // Check permissions
            ExternalService.update_tr_type_permission(_permissionService, request.tr_type_, true);
            if (!_permissionService.GetResult().CanEdit)
            {
                return redirect_forbid();
            }
            var f = define_db();

            var user_ = ExternalService.get_user_info();
            if (f.update_cost_order(request.id_.ToString(), f.get_br_id_param1("-1", user_.comp_id.ToString()), request.tr_type_) == 1) { return Json(0); } else { return Json(-1); }

        }




        /// <summary>
        /// Builds the balance query text with ExternalService and runs it through f.Get_Data;
        /// start_bill treats any returned row as blocking.
        /// </summary>
        private DataTable get_item_order_balance(DB.fun f, int tr_id_, string br_id_, string comp_id_)
        {
            var query = ExternalService.get_item_order_balance_query(tr_id_.ToString(), br_id_, comp_id_);
            return f.Get_Data(query);

        }

    }
}
