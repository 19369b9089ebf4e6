/*
 * Serves the screens for bills2 records whose tr_type is 7, 8, 9 or 71. It lists them, loads one
 * into an edit view, saves a header with its bill_transactions2 lines and deletes them, and for
 * types 7 and 71 it fills the session's items_temp rows from stock totals or count-difference
 * views. Most actions first call reset_sessions_info and redirect to login when it returns true.
 * They then load permissions for the transaction type into the injected IPermissionService and
 * read GetResult, so the update or verify call has to come before the check. Entity reads and
 * writes go through the EF dbcontext, while temp-table filling and posting run raw SQL on the
 * object returned by define_db, mostly through ExecuteTransaction. A type 71 bill points at a
 * range of type 7 bills through f_inv_id and t_inv_id. post_inv turns its negative and positive
 * differences into type 4 rows in bills linked back by p_inv_id, then sets the type 71 bill's
 * tran_status to 1.
 */
using DB;
using PrileRex.Services;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models_db;
using Microsoft.EntityFrameworkCore;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using PrileRex.Models;
using System.Text.Json;
using static PrileRex.Models.PgFuncs;
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using System;
using PrileRex;

namespace PrileRex.Controllers
{
    public class Bills2Controller : mohaseb.ControlBase
    {
        private readonly dbcontext _context;
        private readonly IMemoryCache _cache;
        private readonly IBackgroundTaskQueue _taskQueue;
        /// <summary>
        /// Holds per-request permission state: GetResult reflects whichever of
        /// update_tr_type_permission or VerifyPermission ran last, so every check below reads the
        /// flags of the type loaded just before it.
        /// </summary>
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// All four dependencies are injected per request; the controller keeps them as read-only
        /// fields.
        /// </summary>
        public Bills2Controller(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService)
        {
            _context = context;
            _cache = memoryCache;
            _taskQueue = taskQueue;
            _permissionService = permissionService;
        }



        // GET: Bills2
        public IActionResult Index()
        {
            // Logs the raw session user id before validation, so an empty value is printed when
            // the session has expired.
            Console.WriteLine("🔁 Index: user_id = " + HttpContext.Session.GetString("user_id"));
            if (reset_sessions_info())
            {
                Console.WriteLine("❌ Session invalid in Index.");
                return redirect_login();
            }

            int tr_type_;
            // TryParse leaves tr_type_ at 0 when "t" is missing or not numeric, which the next
            // check turns into a login redirect.
            var t = int.TryParse((string)HttpContext.Request.Query["t"], out tr_type_);
            int bill_id_;
            var id = int.TryParse((string)HttpContext.Request.Query["id"], out bill_id_);
            if (tr_type_ == 0) { return redirect_login(); }

            // Only these four transaction types are served here; any other value ends with 404
            // before permissions are loaded.
            var allowedTypes = new[] { 7, 8, 9, 71 };
            if (!allowedTypes.Contains(tr_type_))
                return NotFound(); // أو أي ردّ آخر مناسب

            // Loads the permission set for this type so that the CanView flag read on the next
            // line belongs to it.
            ExternalService.update_tr_type_permission(_permissionService, tr_type_);
            if (!_permissionService.GetResult().CanView)
            {

                return redirect_forbid();

            }

            // AJAX calls get the partial directly; a full page load is sent to Home/Default with
            // viewName set to "/bills2/load?t=" plus the type, e.g. t=8 gives "/bills2/load?t=8",
            // and that shell then requests the partial through Load.
            bool isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjax)
            {
                return PartialView("Index");
            }

            return RedirectToAction("Default", "Home", new { viewName = $"/bills2/load?t={tr_type_}" });

        }

        // GET: Bills2/Load
        public IActionResult Load(int t, int id)
        {
            // Load repeats the type whitelist and loads permissions for t, then returns the same
            // partial as Index; it performs no session or CanView test of its own.
            var allowedTypes = new[] { 7, 8, 9, 71 };
            if (!allowedTypes.Contains(t))
                return NotFound();

            ExternalService.update_tr_type_permission(_permissionService, t);

            return PartialView("Index");
        }

        // GET: Bills2/Get
        [HttpGet]
        public IActionResult Get(DataSourceLoadOptions loadOptions, int tr_type)
        {
            // A second reference to the same context, passed into get_adj_no and get_adj_info
            // inside the projection below.
            dbcontext context_ = _context;
            // AsNoTracking keeps the listed entities out of the change tracker, since this action
            // only reads.
            var billsQuery = _context.bills2s.AsNoTracking().AsQueryable();

            // A missing tr_type query value binds to 0 and is treated as a lost session.
            if (tr_type == 0)
            {
                return redirect_login();
            }
            if (reset_sessions_info())
            { return redirect_login(); }
            // Unlike the other actions this uses VerifyPermission; the CanView it leaves behind is
            // what the next check reads.
            ExternalService.VerifyPermission(_permissionService, tr_type);
            if (!_permissionService.GetResult().CanView)
            {

                return redirect_forbid();
            }
            billsQuery = billsQuery.Where(b => b.tr_type == tr_type);
            var user_ = ExternalService.get_user_info();
            // Restricts rows to the caller's company and to what check_user allows, passing the
            // bill's r_user_id or the current user id when r_user_id is null.
            billsQuery = billsQuery.Where(b => (check_user(b.r_user_id ?? user_.user_id, user_.user_id) && b.comp_id == user_.comp_id));
            // Most fields map to columns or navigation names; def_tax_id, adj_no and bills_4 come
            // from method calls that run their own queries for the returned bills. f_inv_no and
            // t_inv_no are filled only for type 71, and bill_no falls back to 0 as b_tr_id.
            var query = billsQuery
                .Select(b => new BillViewModel
                {
                    id = b.id,
                    comp_id = b.comp_id,
                    user_id = b.user_id,
                    r_user_id = b.r_user_id,
                    date_ = b.date_,
                    tr_type = b.tr_type,
                    amount = b.amount,
                    cus_id = b.cus_id,
                    cus_name = b.customerNavigation.name,
                    cash_id = b.cash_id,
                    cash_name = b.customer != null ? b.customer.name : null,
                    bill_type = b.bill_type,
                    tr_name = b.tr_typeNavigation.name,
                    br_id = b.br_id,
                    br_name = b.br.name,
                    curr_id = b.curr_id,
                    curr_name = b.curr.name,
                    d_amount = b.d_amount,
                    d_val = b.d_val,
                    discount_id = b.discount_id,
                    tax_amount = b.tax_amount,
                    is_back = b.is_back,
                    curr_price = b.curr_price ?? 0,
                    bill_no2 = b.bill_no2,
                    cost2 = 0,
                    b_tr_id = b.bill_no ?? 0,
                    remarks = b.remarks,
                    def_tax_id = ExternalService.get_def_tax_id(_context),
                    adj_id = b.adj_id,
                    to_br_id = b.to_br_id,
                    tran_status = b.tran_status,
                    f_inv_no = (tr_type == 71) ? b.f_inv.id : null,
                    t_inv_no = (tr_type == 71) ? b.t_inv.id : null,
                    adj_no = get_adj_no(context_, b),
                    bills_4 = get_adj_info(context_, b)
                })
                .OrderByDescending(b => b.id);

            // DataSourceLoader applies the grid's filter, sort, paging and grouping from
            // loadOptions on top of this query, which by default lists the newest id first.
            return Json(DataSourceLoader.Load(query, loadOptions));
        }

        // GET: Bills2/Edit
        public async Task<IActionResult> Edit(int? id)
        {

            if (reset_sessions_info())
            { return redirect_login(); }
            int tr_type;
            // A missing or non-numeric "t" leaves 0, which fails the whitelist below and returns
            // 404.
            int.TryParse((string)HttpContext.Request.Query["t"], out tr_type);
            var allowedTypes = new[] { 7, 8, 9, 71 };
            if (!allowedTypes.Contains(tr_type))
                return NotFound(); // أو أي ردّ آخر مناسب

            ExternalService.update_tr_type_permission(_permissionService, tr_type);
            // A null id ends here, so from this point id is 0 (a new bill) or the key of an
            // existing one.
            if (id == null || tr_type == 0)
            {
                return NotFound();
            }
            if (!_permissionService.GetResult().CanView)
            {

                return redirect_forbid();
            }


            // This raw-SQL handle is shared by the temp-table procedure, update_item_qty and
            // recreate_items_calc further down.
            var db = define_db();
            Dictionary<int, string> system_configs;


            // For id 0 nothing is loaded, ViewBag.bill_hdr stays null, and get_empty_bill fills it
            // after the system configs are in place.
            if (id != null && id != 0)
            {
                var user_ = ExternalService.get_user_info();
                // The includes let the in-memory projection below read names, and the filter
                // matches the one in Get, so a bill of another company or one rejected by
                // check_user yields an empty list.
                var bill = await _context.bills2s
                   .Include(b => b.customerNavigation)
                   .Include(b => b.br)
                   .Include(b => b.curr)
                   .Include(b => b.tr_typeNavigation)
                   .Include(b => b.f_inv)
                   .Include(b => b.t_inv)
                   .Where(b => b.id == id && check_user(b.r_user_id ?? user_.user_id, user_.user_id) && b.comp_id == user_.comp_id)
                   .ToListAsync();
                // The projection runs in memory on the loaded entities, hence the explicit null
                // guards on each navigation name.
                var billViewModel = bill
                    .AsEnumerable()
                     .Select(b => new BillViewModel
                     {
                         id = b.id,
                         comp_id = b.comp_id,
                         user_id = b.user_id,
                         r_user_id = b.r_user_id,
                         date_ = b.date_,
                         tr_type = b.tr_type,
                         amount = b.amount,
                         cus_id = b.cus_id,
                         cus_name = (b.customerNavigation != null) ? b.customerNavigation.name : null,
                         cash_id = b.cash_id,
                         cash_name = (b.customer != null) ? b.customer.name : null,
                         bill_type = b.bill_type,
                         tr_name = (b.tr_typeNavigation != null) ? b.tr_typeNavigation.name : null,
                         br_id = b.br_id,
                         br_name = (b.br != null) ? b.br.name : null,
                         curr_id = b.curr_id,
                         curr_name = (b.curr != null) ? b.curr.name : null,
                         d_amount = b.d_amount,
                         d_val = b.d_val,
                         discount_id = b.discount_id,
                         tax_amount = b.tax_amount,
                         is_back = b.is_back,
                         curr_price = b.curr_price ?? 0,
                         bill_no2 = b.bill_no2,
                         cost2 = 0,
                         b_tr_id = b.bill_no ?? 0,
                         remarks = b.remarks,
                         def_tax_id = ExternalService.get_def_tax_id(_context),
                         adj_id = b.adj_id,
                         to_br_id = b.to_br_id,
                         tran_status = b.tran_status,
                         f_inv_no = (tr_type == 71) ? b.f_inv.id : null,
                         t_inv_no = (tr_type == 71) ? b.t_inv.id : null

                     }).ToList();

                if (billViewModel != null)
                {
                    // When no row matched, the request is answered with a forbid redirect rather
                    // than 404.
                    ViewBag.bill_hdr = billViewModel.FirstOrDefault();
                    if (ViewBag.bill_hdr == null)
                    {
                        return redirect_forbid();
                    }
                }


            }


            // Runs before update_item_qty so that the quantity update works on temp items prepared
            // for this bill id (0 for a new bill) and type.
            await ExternalService.Update_Items_tempProcedureAsync(db, id, tr_type);

            system_configs = _context.sys_confs.ToDictionary(x => x.id, x => x.value_);
            ViewBag.sys_conf = system_configs;
            if (ViewBag.bill_hdr == null)
                ViewBag.bill_hdr = get_empty_bill();

            // These reads work for both paths: a loaded bill supplies its own values, and an empty
            // bill gives id 0, b_tr_id 0 and the session branch.
            int id_ = (int)ViewBag.bill_hdr.id;
            int b_tr_id = (int)ViewBag.bill_hdr.b_tr_id;
            int tr_type_ = (int)ViewBag.bill_hdr.tr_type;
            int br_id_ = (int)ViewBag.bill_hdr.br_id;
            // The header date is converted with convert_date_format before it is passed on,
            // alongside config 25 and the bill's ids.
            ExternalService.update_item_qty(db, id_, b_tr_id, tr_type_, 0, br_id_, ViewBag.sys_conf[25], ExternalService.convert_date_format((DateOnly)ViewBag.bill_hdr.date_));

            // Recreated after the quantity update so the calculation reflects the rows just
            // written.
            db.recreate_items_calc();

            return PartialView(ViewBag.bill_hdr as BillViewModel);
        }
        /// <summary>
        /// Builds the header of an unsaved bill from the query type, session ids and system
        /// configs; it relies on ViewBag.sys_conf already being set.
        /// </summary>
        private BillViewModel get_empty_bill()
        {
            int tr_type_;
            int.TryParse((string)HttpContext.Request.Query["t"], out tr_type_);
            int comp_id_;
            // TryParse leaves these ids at 0 when the session lacks them, but br_id below uses
            // int.Parse and throws in that case.
            int.TryParse(SessionHelper.GetSessionValue("comp_id"), out comp_id_);
            int br_id_;
            int.TryParse(SessionHelper.GetSessionValue("br_id"), out br_id_);
            int user_id_;
            int.TryParse(SessionHelper.GetSessionValue("user_id"), out user_id_);


            var db = define_db();
            // bill_type is 2 when config 17 is "0" and 1 otherwise. cash_id comes from config 1,
            // and tr_name throws when the type is absent from tran_types, because FirstOrDefault
            // returns null. bill_no2 is the next document number from get_doc_no_bills, parsed to
            // int.
            var new_bill = new BillViewModel
            {
                id = 0,
                comp_id = comp_id_,
                user_id = user_id_,
                r_user_id = br_id_,
                date_ = DateOnly.FromDateTime(DateTime.Now),
                tr_type = tr_type_,

                cash_id = int.Parse(ViewBag.sys_conf[1]),
                bill_type = ViewBag.sys_conf[17] == "0" ? 2 : 1,

                tr_name = (_context.tran_types.Where(c => c.id == tr_type_)).FirstOrDefault().name,
                br_id = int.Parse(SessionHelper.GetSessionValue("br_id")),
                curr_id = 0,
                d_amount = 0,
                d_val = 0,
                tax_amount = 0,
                is_back = 0,
                discount_id = 1,

                paid_amount = 0.00M,
                bill_no2 = int.Parse(ExternalService.get_doc_no_bills(db, comp_id_, tr_type_, br_id_, 0)),
                cost2 = 0.00M,
                b_tr_id = 0,
                def_tax_id = ExternalService.get_def_tax_id(_context),
                adj_id = 0,
                remarks = "",

                f_inv_no = get_inv_no(_context, int.Parse(SessionHelper.GetSessionValue("br_id")), tr_type_),
                t_inv_no = get_inv_no(_context, int.Parse(SessionHelper.GetSessionValue("br_id")), tr_type_),



            };

            // Only type 71 starts with tran_status 0; post_inv later sets it to 1.
            if (tr_type_ == 71)
            {
                new_bill.tran_status = 0;
            }

            return new_bill;
        }

        /// <summary>
        /// For a type 71 bill, joins the bill_no2 values of the type 4 bills whose p_inv_id is this
        /// bill's id, e.g. two posted bills numbered 15 and 16 give "15, 16". No match gives an
        /// empty string, and any other type gives null.
        /// </summary>
        public static string get_adj_no(dbcontext _context, bills2 b)
        {
            if (b.tr_type != 71)
                return null;

            var numbers = _context.bills
                .Where(bb => bb.p_inv_id == b.id && bb.tr_type == 4)
                .Select(bb => bb.bill_no2.ToString()) // ✅ تحويل الرقم إلى نص
                .AsEnumerable();

            return string.Join(", ", numbers);
        }

        /// <summary>
        /// Returns one type 4 bill linked through p_inv_id, or null when none exists or the bill is
        /// not type 71; with no ordering, which match comes first is up to the database.
        /// </summary>
        public static bill get_adj_info(dbcontext _context, bills2 b)
        {
            if (b.tr_type != 71)
                return null;
            return _context.bills
              .Where(c => c.tr_type == 4 && c.p_inv_id == b.id)
              .FirstOrDefault();
        }

        // POST: bills2/Delete
        [HttpPost("Bills2/Delete")]
        public async Task<IActionResult> Delete([FromBody] int id)
        {



            // ToListAsync returns an empty list rather than null, so in practice only a missing
            // bill leads to 404 here.
            var bill = await _context.bills2s.FindAsync(id);
            List<bill_transactions2> bill_transactions2s = await _context.bill_transactions2s.Where(c => c.bill_id == id).ToListAsync();
            if (bill == null || bill_transactions2s == null)
            {
                return NotFound();
            }
            if (reset_sessions_info())
            { return redirect_login(); }
            // A bill of another company is reported as not found, so its existence is not
            // revealed.
            if (bill.comp_id != ExternalService.get_user_info().comp_id)
            {
                return NotFound();
            }

            // Permissions are loaded for the stored bill's own type, not for a type sent by the
            // client.
            int tr_type_ = (int)bill.tr_type;
            ExternalService.update_tr_type_permission(_permissionService, tr_type_);
            if (!_permissionService.GetResult().CanDelete)
            {
                return redirect_forbid();
            }
            if (!_permissionService.GetResult().CanDelete)
            {
                return redirect_forbid();
            }
            // إزالة السجلات المرتبطة أولاً من bill_transactions
            _context.bill_transactions2s.RemoveRange(bill_transactions2s);
            // ثم إزالة الفاتورة
            _context.bills2s.Remove(bill);
            await _context.SaveChangesAsync(); // تنفيذ الحذف

            // The client receives this URL as JSON and opens a blank edit form (id 0) of the same
            // type.
            string redirectUrl = Url.Action("Edit", "Bills2", new { t = tr_type_, id = 0 });
            // يمكنك إرجاع توجيه URL إلى View الرئيسية أو أي View تفضلها بعد الحذف

            return Json(new { redirectUrl });

        }


        /// <summary>
        /// Queues recreate_items_calc on the given fun instance to run on the background queue
        /// after the request returns; the instance captured here is the one used.
        /// </summary>
        public void update_items_calc_thread(fun f)
        {
            _taskQueue.QueueBackgroundWorkItem(async (provider, token) =>
            {
                // بإمكانك جلب DbContext جديد باستخدام IServiceScopeFactory
                f.recreate_items_calc();
                await Task.CompletedTask;
            });
        }




        // POST: Bills2/Edit
        [HttpPost]
        public async Task<IActionResult> Edit([FromForm] BillViewModel model, string BillTransactionsJson)
        {
            // The outer try turns any unhandled error, including bad JSON or casts, into a 500
            // whose text comes from get_exception_error.
            try

            {

                if (reset_sessions_info())
                { return redirect_login(); }
                int tr_type = int.Parse(model.tr_type.ToString());
                var allowedTypes = new[] { 7, 8, 9, 71 };
                if (!allowedTypes.Contains(tr_type))
                    return NotFound(); // أو أي ردّ آخر مناسب

                ExternalService.update_tr_type_permission(_permissionService, tr_type);

                int bill_id_ = model.id;
                if (tr_type == 0)
                {
                    return NotFound();
                }
                // An existing bill (id > 0) needs CanEdit, while a new one (id 0) needs CanAdd.
                if (!_permissionService.GetResult().CanEdit && model.id > 0)
                {

                    return redirect_forbid();

                }
                if (!_permissionService.GetResult().CanAdd && model.id == 0)
                {

                    return redirect_forbid();

                }
                var f = define_db();
                // When check_lisence fails the user is sent to activation before anything is read
                // or written.
                if (!f.check_lisence())
                {
                    return redirect_activate();
                }

                var user_ = ExternalService.get_user_info();
                bills2 billEntity;
                if (model.id == 0)
                {
                    billEntity = new bills2();
                }
                else
                {
                    // An existing bill is loaded with its lines and only within the caller's
                    // company; its old lines are marked for removal so the posted list replaces
                    // them.
                    billEntity = await _context.bills2s
                                 .Include(b => b.bill_transactions2s)
                                 .FirstOrDefaultAsync(b => b.id == model.id && b.comp_id == user_.comp_id);
                    if (billEntity == null)
                    {
                        return NotFound();
                    }

                    _context.bill_transactions2s.RemoveRange(billEntity.bill_transactions2s);
                }
                // A foreign currency needs a price on the bill date; check_curr_price_exist
                // returning 0 ends with 400 naming that currency.
                if (model.curr_id != 0)
                {
                    var currency_price = ExternalService.check_curr_price_exist(model.curr_id.ToString(), model.date_.ToString(), 1, model.tr_type, model.user_id);
                    if (currency_price == 0)
                        return BadRequest(new { error = "لايوجد سعر للعملة : " + _context.currencies.Where(c => c.id == model.curr_id).FirstOrDefault().name + "" });
                }
                // Currency 0 is treated as local and has its price forced to 0.
                if (model.curr_id == 0 && model.curr_price != 0)
                {
                    model.curr_price = 0;
                }

                // New bills take the creator from the session, and existing ones keep their stored
                // user_id. r_user_id and comp_id are set from the session and user info on every
                // save, not from the form.
                if (model.id != 0)
                {
                    billEntity.id = model.id;
                }
                else
                {
                    billEntity.user_id = int.Parse(SessionHelper.GetSessionValue("user_id"));
                }


                billEntity.bill_no2 = model.bill_no2;
                billEntity.tr_type = model.tr_type;
                billEntity.comp_id = user_.comp_id;
                billEntity.r_user_id = int.Parse(SessionHelper.GetSessionValue("user_id"));
                billEntity.date_ = model.date_;
                billEntity.amount = model.amount;
                billEntity.cus_id = model.cus_id;
                billEntity.d_amount = model.d_amount;
                billEntity.tax_amount = model.tax_amount;
                billEntity.bill_no = model.b_tr_id;
                billEntity.is_back = model.is_back;

                billEntity.br_id = model.br_id;
                billEntity.to_br_id = model.to_br_id;
                billEntity.bill_type = model.bill_type;
                billEntity.curr_id = model.curr_id;
                billEntity.cash_id = model.cash_id;
                billEntity.discount_id = model.discount_id;
                billEntity.d_amount = model.d_amount;
                billEntity.remarks = model.remarks ?? "";

                billEntity.d_val = model.d_val;
                billEntity.adj_id = model.adj_id;
                // param2 stores cus_name run through NullIfEmpty, with null first turned into an
                // empty string.
                billEntity.param2 = ExternalService.NullIfEmpty(model.cus_name ?? "");
                // Only new type 71 bills get tran_status 0, so saving an already posted one keeps
                // its status; the range bounds are stored on every save.
                if (model.tr_type == 71)
                {
                    if (model.id == 0) { billEntity.tran_status = 0; }
                    billEntity.f_inv_id = model.f_inv_no;
                    billEntity.t_inv_id = model.t_inv_no;
                }
                // The lines arrive as a JSON array of Items_TempDto in a separate form field, not
                // in the bound model.
                var items = JsonSerializer.Deserialize<List<Items_TempDto>>(BillTransactionsJson);

                // round_ is the number of decimal places: quantities and t_val use it and prices
                // and unit factors use twice as many, e.g. round 3 turns qty 2.34567 into 2.346
                // and keeps prices to 6 places.
                int round_ = fun.get_web_conf2("round");
                // Each line runs its own lookups for item type, tax type, unit factor and base
                // unit. u_val defaults to 1 when no unit_items row exists, and qty, qty_t and
                // qty_pr all get the same rounded quantity.
                var billTransactions = items
                     .Select(temp => new bill_transactions2
                     {
                         //   bill_id has been set so no need to it more
                         item_id = temp.item_id,
                         unit_id = temp.unit_id,
                         qty = Math.Round(temp.qty ?? 0, round_),
                         qty_t = Math.Round(temp.qty ?? 0, round_),
                         qty_pr = Math.Round(temp.qty ?? 0, round_),
                         discount_id = temp.discount_id,
                         d_val = temp.d_val,
                         item_type_id = _context.items.Where(b => b.id == temp.item_id).Select(c => c.item_type_id).FirstOrDefault(),
                         tax_type_id = _context.taxes.Where(b => b.id == temp.tax_id).Select(c => c.tax_type_id).FirstOrDefault(),
                         u_val = Math.Round((_context.unit_items.Where(b => b.item_id == temp.item_id && b.unit_id == temp.unit_id).Select(s => s.u_val).FirstOrDefault()??1),round_*2),
                         base_unit = _context.items.Where(b => b.id == temp.item_id).Select(c => c.unit_id).FirstOrDefault(),
                         e_date = temp.item_date,
                         tax_id = temp.tax_id,
                         t_val = Math.Round(temp.t_val ?? 0, round_),
                         sls_u_price = (new int[] { 1, 8 }.Contains(tr_type) ? Math.Round((ExternalService.get_item_base_price(_context, temp.item_id, temp.unit_id, temp.item_price)??0), round_ * 2) : 0),
                         cost_price = (new int[] { 1, 8 }.Contains(tr_type) ? 0 : Math.Round((ExternalService.get_item_base_price(_context, temp.item_id, temp.unit_id, temp.item_price)??0), round_ * 2)),
                         remark = temp.remark,
                         param1 = temp.param1.ToString(),
                         param2 = temp.param2.ToString(),
                         param3 = temp.param3.ToString()
                     }).ToList();

                // An empty line list is rejected before any change is saved.
                if (billTransactions.Count == 0)
                    return StatusCode(500, "Bill save failed: Not Items added for bill");

                if (model.id == 0)
                {
                    // Attaching the lines to a new header lets one SaveChanges insert both and
                    // fill the lines' bill_id from the generated key.
                    billEntity.bill_transactions2s = billTransactions;

                    _context.bills2s.Add(billEntity);
                }
                else
                {
                    if (billEntity == null)
                    {
                        return NotFound();
                    }


                    _context.bill_transactions2s.RemoveRange(billEntity.bill_transactions2s);
                    // Assigning the new list makes EF insert these lines for the tracked bill in
                    // the same save as the removals.
                    billEntity.bill_transactions2s = billTransactions;
                }

                // Database failures are logged to the console and returned as 500 without reaching
                // the outer catch.
                try
                {
                    await _context.SaveChangesAsync();

                }
                catch (Exception pe)
                {
                    Console.WriteLine("DB save failed: " + pe.Message + ":" + pe.InnerException);
                    return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(pe,_context));

                }




                // Types 7 and 71 go back to the listing. The others get JSON with a blank-form
                // URL, the saved id (the generated one for a new bill) and config 19 as
                // _restore_bill for the client.
                if (model.tr_type == 7 || model.tr_type == 71) { return RedirectToAction("load", new { t = model.tr_type }); }
                string redirectUrl = Url.Action("edit", new { id = 0, t = model.tr_type });
                string _restore_bill = get_sys_conf("19");

                return Json(new { redirectUrl, id = model.id == 0 ? billEntity.id : model.id, comp_id = model.comp_id, user_id = model.user_id, tr_type = model.tr_type, bill_no2 = model.bill_no2, _restore_bill });

            }
            catch (Exception ex)
            {
                Console.WriteLine("🔥 Edit error: " + ex.Message + ":" + ex.InnerException + ":" + ex.StackTrace);
                return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex,_context));

            }
        }


        [HttpPost]
        public async Task<IActionResult> add_inv_items([FromBody] dynamic request)
        {
            // The dynamic casts throw when a field is missing or of the wrong type, and there is
            // no try block in this action.
            var tr_type_ = (int)request.tr_type;
            var id_ = (int)request.tr_id;
            var br_name = (string)request.br_name;
            var date_ = (string)request.date_;
            var br_id = (int)request.br_id;
            if (reset_sessions_info())
            { return redirect_login(); }
            // Stock can be pulled only into type 7 bills.
            var allowedTypes = new[] { 7 };
            if (!allowedTypes.Contains(tr_type_))
                return NotFound();
            ExternalService.update_tr_type_permission(_permissionService, tr_type_);
            if (!_permissionService.GetResult().CanEdit && id_ > 0)
            {

                return redirect_forbid();

            }
            if (!_permissionService.GetResult().CanAdd && id_ == 0)
            {

                return redirect_forbid();

            }
            var user_ = ExternalService.get_user_info();
            var f = define_db();


            // Recreated before the insert because query2 reads quantities from items_cost_calc.
            f.recreate_items_calc();

            int round_ = fun.get_web_conf2("round");

            // Doubling single quotes lets the date and branch name sit inside the quoted SQL
            // literals below.
            string date_sql = date_?.Replace("'", "''");
            string br_name_sql = br_name?.Replace("'", "''");

            // Clears the rows this user and session already hold in items_temp so the fill starts
            // empty.
            string query3 = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_.user_id, SessionHelper.GetSessionId());




            // Computes each item's quantity at the named branch up to the date as incoming minus
            // outgoing movements from items_cost_calc, with the direction decided by tr_type,
            // is_back and adj_id; e.g. 10 in and 4 out give 6. Rounded negatives are stored as 0,
            // and the branch is found by name within the company.
            string query2 = string.Format(
                @"
insert into items_temp  (item_id,item_type_id  ,qty,qty_t, price,curr_id,remark,unit_id,u_val,base_unit,qty_pr,user_id,session_id ) 
 select item_id,item_type_id,greatest(round(qty,{2}),0),greatest(round(qty,{2}),0),0,0,'',unit_id,1 ,unit_id,greatest(round(qty,{2}),0) ,{0},'{1}' 
 from (select b.id item_id,b.item_type_id,b.unit_id,'' e_date,
    sum( case when ( (a.tr_type  in(2,21,211) and a.is_back=0)  or (a.tr_type=1 and a.is_back=1) 
     or (a.tr_type in(3,31) and a.i_q<>0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4))) then a.i_q else 0 end) - 
    sum( case when ( (a.tr_type in(1,11) and a.is_back=0)  or (a.tr_type=2 and a.is_back=1) 
     or (a.tr_type in(3,31) and a.o_q<>0) or (a.tr_type=4 and a.adj_id not in(2,4))) then a.o_q else 0 end) qty  from items_cost_calc a,items b
 where a.date_<='{3}'and a.br_id=(select id from branches c where c.name='{4}' and c.comp_id={5})and a.item_id=b.id 
group by b.id,b.item_type_id,b.unit_id order by b.name) a ", user_.user_id, SessionHelper.GetSessionId(), round_, date_sql, br_name_sql, user_.comp_id);

            // When config 25 is "1", the grouping also splits by e_date and adds the default tax
            // type, so one item with two expiry dates yields two rows.
            if (get_sys_conf("25") == "1")
            {
                query2 = string.Format(
                   @"
insert into items_temp  (item_id,item_type_id  ,qty,qty_t, price,curr_id,remark,unit_id,u_val,base_unit,qty_pr,user_id,session_id,e_date,tax_type_id ) 
 select item_id,item_type_id,greatest(round(qty,{2}),0),greatest(round(qty,{2}),0),0,0,'',unit_id,1 ,unit_id,greatest(round(qty,{2}),0) ,{0},'{1}',e_date,tax_type_id  
 from (select b.id item_id,b.item_type_id,b.unit_id,a.e_date e_date,(select id from tax where is_default=1 order by id limit 1) tax_type_id,
    sum( case when ( (a.tr_type  in(2,21,211) and a.is_back=0)  or (a.tr_type=1 and a.is_back=1) 
     or (a.tr_type in(3,31) and a.i_q<>0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4))) then a.i_q else 0 end) - 
    sum( case when ( (a.tr_type in(1,11) and a.is_back=0)  or (a.tr_type=2 and a.is_back=1) 
     or (a.tr_type in(3,31) and a.o_q<>0) or (a.tr_type=4 and a.adj_id not in(2,4))) then a.o_q else 0 end) qty  from items_cost_calc a,items b
 where a.date_<='{3}'and a.br_id=(select id from branches c where c.name='{4}' and c.comp_id={5})and a.item_id=b.id 
group by b.id,b.item_type_id,b.unit_id,a.e_date order by b.name ) a ", user_.user_id, SessionHelper.GetSessionId(), round_, date_sql, br_name_sql, user_.comp_id);

            }

            // Removes rows of this session whose rounded qty is below zero.
            string query5 = string.Format(@"delete from items_temp where check_user(user_id,{0}) 
and session_id='{1}' and round(qty,{2})<0 ", user_.user_id, SessionHelper.GetSessionId(), round_);
            int result_ = 0;

            // Clear, fill and prune run in one transaction in this order; a result of 1 leads to
            // the quantity update and success, anything else to 500.
            result_ = f.ExecuteTransaction(new[] { query3, query2, query5 });
            if (result_ == 1)
            {
                ExternalService.update_item_qty(f, id_, 0, tr_type_, 0, br_id, get_sys_conf("25"), date_);
                return Json(new
                {
                    success = true
                });

            }


            return StatusCode(500, "Server error: ");


        }

        /// <summary>
        /// Declared as object so the same action can return a redirect result or the DevExtreme
        /// load result.
        /// </summary>
        [HttpGet]
        public object LoadInvNo(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
            { return redirect_login(); }
            ExternalService.VerifyPermission(_permissionService, 0, 8);
            if (!_permissionService.GetResult().CanView)
            {

                return redirect_forbid();
            }
            var user_ = ExternalService.get_user_info();
            // Lists the company's type 7 bills newest first, with bill_no2 as the display name and
            // br_id kept so the client can filter by branch.
            var bills_query = _context.bills2s
                .OrderByDescending(r => r.id)
                .Where(c => c.tr_type == 7 && c.comp_id == user_.comp_id);

            var result = bills_query.Select(b => new
            {
                id = b.id,
                name = b.bill_no2,
                br_id = b.br_id
            }).AsQueryable();

            return DataSourceLoader.Load(result, loadOptions);

        }

        /// <summary>
        /// Returns -1 for types other than 71, an expired session or missing view permission.
        /// Otherwise it returns the id of the branch's type 7 bill with the highest bill_no2, e.g.
        /// bills numbered 3 and 9 give the id of number 9, or 0 when the branch has none.
        /// </summary>
        public int get_inv_no(dbcontext context_, int br_id, int tr_type)
        {
            if (tr_type != 71)
                return -1;


            if (reset_sessions_info())
            { return -1; }
            ExternalService.VerifyPermission(_permissionService, 0, 8);
            if (!_permissionService.GetResult().CanView)
            {
                return -1;
            }
            var max_ = _context.bills2s
                .Where(c => c.tr_type == 7 && c.br_id == br_id)
                .OrderByDescending(c => c.bill_no2)
                .FirstOrDefault();
            return max_?.id ?? 0;
        }

        [HttpPost]
        public IActionResult add_inv_post_items([FromBody] dynamic request)
        {
            if (reset_sessions_info())
            { return redirect_login(); }
            // Only type 71 may load count differences; other types get the forbid redirect.
            if ((int)request.tr_type != 71)
            { return redirect_forbid(); }
            ExternalService.update_tr_type_permission(_permissionService, (int)request.tr_type);
            if (!_permissionService.GetResult().CanAdd)
            {

                return redirect_forbid();

            }
            var f = define_db();

            f.recreate_items_calc();
            // Finds the latest date among the branch's type 7 bills in the id range; LEAST and
            // GREATEST make the bound order irrelevant, e.g. f_inv_no 40 and t_inv_no 25 search
            // ids 25 to 40.
            string last_inv_date = f.excute_query(string.Format(@"select max(date_)::text from bills2  where tr_type=7 and br_id= {0} and id between  ", (int)request.br_id)
                + " LEAST(" + (int)request.f_inv_no + " , "
                + (int)request.t_inv_no + ")" + " and " + " GREATEST("
                 + (int)request.f_inv_no + " , "
                  + (int)request.t_inv_no + " ) ");
            int round_ = fun.get_web_conf2("round");
            // Positions matter: 0 branch, 1 last date, 2 and 3 range bounds, 4 rounding, 5 the
            // view-name suffix, where "-" becomes "_", e.g. branch -3 gives "_3".
            object[] inv_check_args = {

                (int)request.br_id,
                last_inv_date,
                (int)request.f_inv_no,
                (int)request.t_inv_no,
                round_,
                ((int)request.br_id).ToString().Replace("-", "_")
            };
            var user_ = ExternalService.get_user_info();

            f.recreate_items_calc();


            // Builds the per-branch inv_check view that query2 reads, using the range and the
            // latest count date found above.
            f.create_inv_check_view(inv_check_args[0].ToString(), inv_check_args[2].ToString(), inv_check_args[3].ToString(), inv_check_args[1].ToString());

            string query3 = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_.user_id, SessionHelper.GetSessionId());


            // Copies every item with a nonzero rounded difference from the view into items_temp.
            // Quantities are set to 1, count, branch and difference quantities go to param1,
            // param2 and param3, item_cost goes to price, the unit is matched by name, and no_
            // numbers the rows in view order.
            string query2 = string.Format(@"
insert into items_temp  (item_id,item_type_id,qty,qty_t,qty_pr,param1,param2,param3, price,curr_id,remark,unit_id,u_val
                                 ,base_unit,user_id,session_id,e_date,tax_type_id,no_ )
select a.item_id,(select item_type_id from items where id=a.item_id) item_type_id 
,1,1,1
,trim_zero(round(a.inv_qty,{1})) inv_qty
,trim_zero(round(a.br_qty,{1})) br_qty
,trim_zero(round(a.diff_qty,{1})) diff_qty
,round(a.item_cost,{1}),0,'',(select id from units where name=a.unit_item) unit_id,1,
(select unit_id from items where id=a.item_id) base_unit,{2},'{3}'
,(case when a.e_date='' then null else date(a.e_date) end) e_date,
(select id from tax where is_default=1 limit 1) tax_type_id
,( ROW_NUMBER () OVER (order by a._id)) r_num
from inv_check_v_{4} a where round(a.diff_qty::numeric,{1})<>0 and a.br_id={0}  ",

  inv_check_args[0], inv_check_args[4], user_.user_id, SessionHelper.GetSessionId(), inv_check_args[5]);




            int result_ = 0;

            result_ = f.ExecuteTransaction(new[] { query3, query2 });





            // The date string is returned to the client as JSON.
            return Json(last_inv_date);


        }


        [HttpPost]
        public IActionResult post_inv([FromBody] dynamic request)
        {
            var tr_type_ = (int)request.tr_type;
            var tr_id = (int)request.tr_id;
            var br_name = (string)request.br_name;
            var date_ = (string)request.date_;
            var br_id = (int)request.br_id;
            var f_inv_no_ = (int)request.f_inv_no;
            var t_inv_no_ = (int)request.t_inv_no;
            if (reset_sessions_info())
            { return redirect_login(); }
            // Posting is limited to type 71 bills.
            var allowedTypes = new[] { 71 };
            if (!allowedTypes.Contains(tr_type_))
                return NotFound(); // أو أي ردّ آخر مناسب
            ExternalService.VerifyPermission(_permissionService, 4, 0);
            if (!_permissionService.GetResult().CanAdd)
            {

                return redirect_forbid();

            }
            var user_ = ExternalService.get_user_info();
            var f = define_db();
            int round_ = fun.get_web_conf2("round");
            string date_sql = date_?.Replace("'", "''");
            // A return of 0 from building the check view aborts with 500 before any bill is
            // written.
            if (f.create_inv_check_view(br_id.ToString(), f_inv_no_.ToString(), t_inv_no_.ToString(), date_sql)==0)
            {
                return StatusCode(500," 0*** فشلت العملية");
 

            }
            bool adj_posted = false;
            // Negative differences are posted with adj_id 1 and positive ones with adj_id 2;
            // either call returning nonzero counts as a successful post.
            if (inv_adj_bill(" <0 ",1, tr_id, f_inv_no_, t_inv_no_, br_id, date_, user_.comp_id)!=0)
            {

                adj_posted = true;

            }

            if (inv_adj_bill(" >0 ",2, tr_id, f_inv_no_, t_inv_no_, br_id, date_, user_.comp_id)!=0)
            {

                adj_posted = true;

            }
            
          

            
           if (adj_posted==true)
            {
                // Marks the type 71 bill as posted, which also keeps later saves from resetting
                // tran_status.
                f.excute_query("update bills2 set tran_status=1 where tr_type=71 and id=" + tr_id);
                // The redirect goes to the bills listing of type 4 when CanView is set, otherwise
                // back to the bills2 listing of type 71.
                return Json(new{ redirectUrl= Url.Action("load", _permissionService.GetResult().CanView==true?"bills":"bills2", new { t=_permissionService.GetResult().CanView==true? 4:71})}); }

            return StatusCode(500, " 1-2*** فشلت العملية");

        }


        /// <summary>
        /// Creates one type 4 bill in bills, with its lines, from the saved lines of type 71 bill
        /// p_inv_id whose param3 matches cond. cond is placed verbatim into the SQL as a comparison
        /// such as " &lt;0 ". It returns the transaction result, or 0 when the check view has no
        /// matching rows.
        /// </summary>
        private int inv_adj_bill(string cond, int adj_id,int p_inv_id, int f_bill_no, int t_bill_no, int br_id, string date_, int comp_id)
        {
            string query_ = "";
            string query2_ = "";
            int result = 0;
            var f = define_db();
            string date_sql = date_?.Replace("'", "''");
            // Reads the bill_no2 of both range bounds for use in the remarks text.
            string f_bill_no2_ = f.excute_query("select bill_no2 from bills2 where tr_type=7 and id=" + f_bill_no);
            string t_bill_no2_ = f.excute_query("select bill_no2 from bills2 where tr_type=7 and id=" + t_bill_no);
            if (f.get_inv_check_cnt(cond, br_id.ToString()) != 0)
            {
                // _bill_id becomes the new row's key, and calc_b_tr_id, from the type-specific
                // overload, is stored as bill_no2.
                int _bill_id = f.get_bill_tr_id();
                int calc_b_tr_id = f.get_bill_tr_id(4, 0, br_id.ToString());
                // The header amount is the sum of abs(param3 × cost_price), e.g. differences -2 at
                // cost 5 and -1 at cost 10 give 20. The remarks are a fixed text followed by the
                // two bound numbers joined by ":" and then "#" and the date.
                query_ = "insert into bills " +
                       " (id, tr_type, date_, amount, br_id, adj_id, tran_status, bill_type,bill_no2,remarks,curr_id,bill_no,comp_id,p_inv_id) values(" + _bill_id + "," + 4 + ",'" + date_sql + @"'," +
                       @"(select sum(abs(param3::numeric*cost_price)) from bill_transactions2  where  round(param3::numeric, 7) " + cond + @" and bill_id = '" + p_inv_id.ToString() +
                       "')," + br_id + @"," + adj_id + " ," + 2 + @",0,'" + calc_b_tr_id + "','" +
                       @"ترحيل فوارق الجرد:" + f_bill_no2_ + ":" + t_bill_no2_ + "#" + date_sql + "'" + @",0,0 ,'" + comp_id +"',"+ p_inv_id + ")";
                // Each matching line is copied with abs(param3) rounded to 7 places as qty, qty_t
                // and qty_pr, abs(cost_price) as cost, unit and u_val from items, and an empty
                // e_date stored as null.
                query2_ = @"insert into bill_transactions(bill_id, item_id, item_type_id, qty, qty_t, qty_pr, curr_id, remark,unit_id,u_val,base_unit,cost_price,e_date) " +
                                 " select " + _bill_id + ",b.item_id ,(select c.item_type_id from items c where c.id = b.item_id) " +
                                 ",round(abs(b.param3::numeric)::numeric,7) ,round(abs(b.param3::numeric)::numeric,7),round(abs(b.param3::numeric)::numeric,7) ,0,''," +
                                 "(select c.unit_id from items c where  c.id = b.item_id),(select c.u_val from items c where " +
                                 "c.id = b.item_id),b.base_unit,round(abs(b.cost_price)::numeric, 7),(case when e_date::text='' then null else date(e_date) end) e_date " +
                                 " from bill_transactions2 b  where round(b.param3::numeric,7) " + cond + @" and bill_id='" + p_inv_id.ToString() + "'";

                // Header and lines are inserted in one transaction so neither is kept without the
                // other.
                result = f.ExecuteTransaction(new[] { query_, query2_ });

            }

            return result;
        }
    }
}
