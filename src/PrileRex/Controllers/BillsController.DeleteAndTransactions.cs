/*
 * Serves bill endpoints: downloading a bill's stored file, deleting a bill with its transaction
 * rows, and returning a bill's or a document's ledger lines as JSON. It also holds helpers that
 * build a blank bill and load system configuration into ViewBag. Each endpoint checks the session
 * first. It then calls ExternalService.update_tr_type_permission for a transaction type before
 * reading _permissionService.GetResult(), so that order must be kept. get_empty_bill reads
 * ViewBag.sys_conf, so update_cnf_params or update_lookup_list must run before it.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using PrileRex.Services;
using mohaseb;
using System.Threading;

namespace PrileRex.Controllers
{
    public partial class BillsController : mohaseb.ControlBase
    {
        private void Queue_update_items_calc_thread()
        {
            // Interlocked.Exchange sets the flag to 1 atomically and returns its old value; if it
            // was already 1, a calculation is queued or running and this call does nothing, so two
            // concurrent callers cannot both start one.
            if (Interlocked.Exchange(ref _calcQueuedOrRunning, 1) == 1)
                return;

            update_items_calc_thread(define_db());
        }

        public async Task<IActionResult> DownloadById(int? id)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }

            int tr_type_;
            // TryParse leaves 0 when "t" is missing or not numeric, and 0 is not in the list
            // below, so such requests end in NotFound; for example t=abc gives 0.
            int.TryParse(HttpContext.Request.Query["t"], out tr_type_);

            if (!(new[] { 1, 2, 11, 21, 211, 3, 31,4 }.Contains(tr_type_)))
                return NotFound(); // ← غير مصرح له
            // Loads the permissions for this transaction type into _permissionService; the CanView
            // check below reads that result.
            ExternalService.update_tr_type_permission(_permissionService, tr_type_);

            if (id == null || id == 0 || tr_type_ == 0)
                return NotFound(); // ← غير مصرح له

            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }

            DB.fun fn = define_db();

            Models.UserInfoDto userInfo = ExternalService.get_user_info();

            // The ownership filter passes r_user_id, or the current user's id when r_user_id is
            // null, to check_user; together with the comp_id match, a bill outside the caller's
            // reach yields an empty list.
            var bills = await _context.bills
                .Include(bill => bill.customer1)  // تحميل customer الرئيسي
                .Include(bill => bill.br)         // تحميل branch
                .Include(b => b.bill_typeNavigation)
                .Include(b => b.cc_customer)
                .Include(b => b.curr)
                .Include(b => b.tr_typeNavigation)
                .Where(b => b.id == id
                && Models.PgFuncs.check_user(b.r_user_id ?? userInfo.user_id, userInfo.user_id)
                && b.comp_id == userInfo.comp_id).ToListAsync();

            // Projects the entity to the view model; paid_amount is forced to 0 when bill_type is
            // 1, and b_tr_id becomes 0 when bill_no is null.
            var bill = bills.AsEnumerable().Select(b => new Models.BillViewModel
            {
                id = b.id,
                comp_id = b.comp_id,
                user_id = b.user_id,
                r_user_id = b.r_user_id,
                date_ = b.date_,
                tr_type = b.tr_type,
                amount = b.amount,
                cus_id = b.cus_id,
                cus_name = b.customer1?.name,
                cash_id = b.cash_id,
                cash_name = b.customer?.name,
                cc_cus_id = b.cc_cus_id,
                cc_cus_name = b.cc_customer?.name,
                bill_type = b.bill_type,
                bill_type_name = b.bill_typeNavigation?.name,
                tr_name = b.tr_typeNavigation?.name,
                br_id = b.br_id,
                br_name = b.br?.name,
                curr_id = b.curr_id,
                curr_name = b.curr?.name,
                d_amount = b.d_amount,
                d_val = b.d_val,
                discount_id = b.discount_id,
                cost_id = b.cost_id,
                tax_amount = b.tax_amount,
                is_back = b.is_back,
                curr_price = b.curr_price,
                curr_mod = b.curr_mod,
                bill_no2 = b.bill_no2,
                paid_amount = b.bill_type == 1 ? 0 : b.paid_amount,
                cost2 = b.cost2,
                b_tr_id = b.bill_no == null ? 0 : b.bill_no,
                remarks = b.remarks,
                def_tax_id = ExternalService.get_def_tax_id(_context),
                adj_id = b.adj_id,
                to_br_id = b.to_br_id,
                param2 = b.param2,
                xml_file = b.xml_file,
            }).FirstOrDefault();

            // A null here covers both a missing id and a bill the caller may not see, and both
            // redirect to the forbidden page.
            if (bill == null)
            {
                return redirect_forbid();
            }

            var facturesPath = Path.Combine(_env.ContentRootPath, "UploadFiles");
            // GetFileName keeps only the last path segment of the stored value, so "a/b/x.xml"
            // becomes "x.xml" and the file is always looked up directly under UploadFiles.
            var fileName = Path.GetFileName(bill.xml_file);
            var filePath = Path.Combine(facturesPath, fileName);

            if (!System.IO.File.Exists(filePath)) return NotFound();

            var contentType = "application/octet-stream" ;

            var fileBytes = System.IO.File.ReadAllBytes(filePath);
            // PhysicalFile streams the file from disk and sends fileName as the download name.
            return PhysicalFile(filePath, "application/octet-stream", fileName);
        }
        /// <summary>
        /// Builds the default view model for a new bill of the type given in query "t", with id 0,
        /// today's date, the session user's company, user and branch, and the next document number.
        /// </summary>
        private Models.BillViewModel get_empty_bill()
        {
            int tr_type;
            int.TryParse(HttpContext.Request.Query["t"], out tr_type);
            Models.UserInfoDto userInfo = ExternalService.get_user_info();
            var comp_id = userInfo.comp_id;
            var user_id = userInfo.user_id;
            var br_id = userInfo.br_id;

            DB.fun fn = define_db();

            var empty_bill = new Models.BillViewModel
            {
                id = 0,
                comp_id = comp_id,
                user_id = user_id,
                r_user_id = user_id,
                date_ = DateOnly.FromDateTime(DateTime.Now),
                tr_type = tr_type,

                cash_id = int.Parse(ViewBag.sys_conf[1]),

                tr_name = _context.tran_types.Where(c => c.id == tr_type).FirstOrDefault()!.name,

                br_id = br_id,
                curr_id = 0,
                d_amount = 0,
                d_val = 0,
                tax_amount = 0,
                is_back = 0,
                discount_id = 1,
                paid_amount = 0,
                bill_no2 = int.Parse(ExternalService.get_doc_no_bills(fn, comp_id, tr_type, br_id, 0)),
                cost2 = 0,
                cost_id = -24,
                b_tr_id = 0,
                def_tax_id = ExternalService.get_def_tax_id(_context),
                bill_type = ViewBag.sys_conf[17] == "0" ? 2 : 1,
                adj_id = 0,
                remarks = "",
            };

            return empty_bill;
        }
        private void update_cnf_params()
        {
            // Replaces ViewBag.sys_conf with every sys_confs row, keyed by id; get_empty_bill
            // indexes this dictionary directly.
            ViewBag.sys_conf = _context.sys_confs.ToDictionary(x => x.id, x => x.value_);
        }
        public void update_lookup_list(bool edit_ = false)
        {
            // hf_opt is 2 in edit mode and 1 otherwise.
            ViewBag.hf_opt = edit_ ? 2 : 1;

            update_cnf_params();
        }

        [HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("Bills/Delete")]
        public async Task<IActionResult> Delete([FromBody] int id)
        {
            var bill = await _context.bills.FindAsync(id);
            var bill_transaction = await _context.bill_transactions
                .Where(c => c.bill_id == id)
                .ToListAsync();

            if (bill == null || bill_transaction == null)
            {
                return NotFound();
            }

            if (reset_sessions_info())
            {
                return redirect_login();
            }

            Models.UserInfoDto userInfo = ExternalService.get_user_info();

            // Same ownership rule as DownloadById: same company, and check_user with r_user_id or
            // the current user as fallback.
            if (!await _context.bills.AnyAsync(b => b.id == id
                && Models.PgFuncs.check_user(b.r_user_id ?? userInfo.user_id, userInfo.user_id)
                && b.comp_id == userInfo.comp_id))
            {
                return redirect_forbid();
            }

            // Delete permission is judged by the bill's own transaction type, not by a query
            // value; a bill with a null tr_type throws here.
            int tr_type_ = bill.tr_type!.Value;

            ExternalService.update_tr_type_permission(_permissionService, tr_type_);
            if (!_permissionService.GetResult().CanDelete)
            {
                return redirect_forbid();
            }

            if (!_permissionService.GetResult().CanDelete)
            {
                return redirect_forbid();
            }

            // Both removals are committed by the single SaveChangesAsync below, so transactions
            // and bill are deleted together or not at all.
            _context.bill_transactions.RemoveRange(bill_transaction);
            _context.bills.Remove(bill);

            await _context.SaveChangesAsync();

            // Returns JSON rather than a redirect; the client navigates to a blank Edit form (id
            // 0) of the same transaction type.
            return Json(new { redirectUrl = Url.Action(nameof(Edit), "Bills", new { t = tr_type_, id = 0 }) });
        }

        [Microsoft.AspNetCore.Mvc.HttpGet]
        public async Task<IActionResult> GetTransactions(int bill_id)
        {
            var bill = _context.bills.Find(bill_id);

            if (bill == null)
            {
                return NotFound();
            }

            if (reset_sessions_info())
            {
                return redirect_login();
            }

            Models.UserInfoDto userInfo = ExternalService.get_user_info();

            if (!await _context.bills.AnyAsync(b => b.id == bill_id
                && Models.PgFuncs.check_user(b.r_user_id ?? userInfo.user_id, userInfo.user_id)
                && b.comp_id == userInfo.comp_id))
            {
                return redirect_forbid();
            }

            // View permission comes from the bill's stored transaction type.
            int tr_type_ = bill.tr_type!.Value;

            ExternalService.update_tr_type_permission(_permissionService, tr_type_);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }


            // A row is a debit when "in" is 1 and t_cus_id differs from b_id or is null, otherwise
            // a credit; amounts are rounded to 5 places. Example: in=1, t_cus_id=5, b_id=7,
            // out=12.3456789 gives debit 12.34568 and credit 0; with t_cus_id=7 the same amount
            // lands in credit.
            string sql = @"
select b_name acc_name,d_name curr_name,
(case when a.""in"" = 1 and (a.t_cus_id!=a.b_id or a.t_cus_id is null) then round(out,5) else 0 end )::numeric debit
,(case when not(a.""in"" = 1 and (a.t_cus_id!=a.b_id or a.t_cus_id is null)) then round(out,5) else 0 end )::numeric credit
,(select name from tran_type where id=a.tr_type and id<>0) remarks
from cus_tr_curr_view a
where bill_id={0}
";

            // FromSqlRaw turns the {0} placeholder into a database parameter, so bill_id is not
            // pasted into the SQL text.
            var result = await _context.Set<Models.Bill_Info_Dto>()
                .FromSqlRaw(sql, bill_id)
                .ToListAsync();

            return Json(result);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet]
        public async Task<IActionResult> GetTransactions_doc(int p_id, int tr_type)
        {
            // Same debit/credit split as GetTransactions, but rows are selected by p_id,
            // transaction type and company; remarks take p_remarks when cus_id equals cash_id.
            string sql = @"
select b_name acc_name,d_name curr_name,
(case when a.""in"" = 1 and (a.t_cus_id!=a.b_id or a.t_cus_id is null) then round(out,5) else 0 end )::numeric debit
,(case when not(a.""in"" = 1 and (a.t_cus_id!=a.b_id or a.t_cus_id is null)) then round(out,5) else 0 end )::numeric credit
,(case when cus_id=cash_id then p_remarks else remarks end) remarks
from cus_tr_curr_view a
where p_id={0} and tr_type={1} and a.comp_id={2}
";

            if (reset_sessions_info())
            {
                return redirect_login();
            }

            // Permission is checked against the tr_type supplied by the caller.
            ExternalService.update_tr_type_permission(_permissionService, tr_type);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }

            Models.UserInfoDto userInfo = ExternalService.get_user_info();

            // The three values fill {0}, {1} and {2} as parameters, and comp_id comes from the
            // session, so only rows of the caller's company are returned.
            var result = await _context.Set<Models.Bill_Info_Dto>()
                .FromSqlRaw(sql, p_id, tr_type, userInfo.comp_id)
                .ToListAsync();

            return Json(result);
        }
    }
}
