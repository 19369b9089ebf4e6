/*
 * Edits and deletes rows of the per-user, per-session tr_p_temps line table, checks a line's
 * amount against the account balance, re-renders the TopButton view component and suggests earlier
 * remarks for an account. Each action first calls reset_sessions_info and, where it checks
 * permissions, asks ExternalService to load them into _permissionService before reading
 * _permissionService.GetResult(), so that load must come first. UpdateItem runs its checks in
 * order: check_invalid, model validation, then check_validation_row. Only then does it load and
 * change the entity. All database work goes through the shared _context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using mohaseb;
using DB;

namespace PrileRex.Controllers
{
    public partial class DocsController : ControlBase
    {
        [HttpPost]
        public async Task<IActionResult> UpdateItem([FromBody] tr_p_tempsViewModel dto)
        {
            if (reset_sessions_info())
                return redirect_login();

            // A null tr_type becomes 0. A bill_id of -2 with no type is then treated as type -2,
            // so it checks the -2 permission and passes the allowed-type list.
            int tr_type = dto.tr_type ?? 0;
            if (dto.bill_id == -2 && tr_type == 0)
                tr_type = -2;

            ExternalService.VerifyPermission(_permissionService, tr_type);
            // Since && binds tighter than ||, any one of three cases forbids: editing an existing
            // p_id without CanEdit, adding with p_id 0 without CanAdd, or a type other than 5, 6
            // or -2.
            if (!_permissionService.GetResult().CanEdit && dto.p_id > 0 ||
               !_permissionService.GetResult().CanAdd && dto.p_id == 0 || !new[] { 5, 6, -2 }.Contains(tr_type))
            {
                return redirect_forbid();
            }

            string verifyResult = check_invalid(dto);
            if (verifyResult.Length > 0)
                return BadRequest(new { ok = verifyResult });

            if (!TryValidateModel(dto))
            {
                return BadRequest(new { ok = this.ModelState.GetFullErrorMessage() });
            }

            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // The balance check runs last, after the cheaper format and model checks have passed.
            verifyResult = check_validation_row(dto);
            if (verifyResult.Length > 0)
                return BadRequest(new { ok = verifyResult });

            var entity = await _context.tr_p_temps.FindAsync(dto.no_);
            if (entity == null)
                return NotFound("Item not found.");

            var user = ExternalService.get_user_info();
            // A row owned by another user or session gets the same reply as a missing row.
            if (entity.user_id != user.user_id || entity.session_id != user.session_id)
                return NotFound("Item not found.");
            entity.cus_id = dto.cus_id;
            entity.curr_id = dto.curr_id;
            entity.cc_cus_id = dto.cc_cus_id;
            entity._out = get_amount(dto);
            entity.cheque_no = dto.cheque_no;
            entity.cheque_date = dto.cheque_date;
            entity.remarks = dto.remarks;
            entity.in_ = get_IN(dto);
            entity.user_id = user.user_id;

            // Runs before SaveChangesAsync, so whatever it sets on the entity is saved along with
            // the copied fields.
            update_curr_price(dto, entity);
            try
            {
                await _context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception ex)
            {
                return StatusCode(500, new { success = false, message = ex.Message });
            }
        }

        [HttpPost]
        [Route("Docs/DeleteItem")]
        public async Task<IActionResult> DeleteItem([FromBody] dynamic request)
        {
            if (reset_sessions_info())
                return redirect_login();

            // The type check is done by casting the dynamic body; the permissions loaded here are
            // the ones read on the lines below.
            ExternalService.VerifyPermission(_permissionService, (int)request.tr_type);
            // Extract p_id
            int p_id = (int)request.p_id;
            if (!_permissionService.GetResult().CanDelete && p_id > 0 ||
                !_permissionService.GetResult().CanAdd && p_id == 0
                || !new[] { 5, 6, -2 }.Contains((int)request.tr_type))
            {
                return redirect_forbid();
            }
            // Extract id
            int id = (int)request.id;
            var entity = await _context.tr_p_temps.FindAsync(id);
            var user = ExternalService.get_user_info();
            if (entity == null || entity.user_id != user.user_id || entity.session_id != user.session_id)
                return NotFound(new { ok = $"Item not found:{(int)request.id}" });
            // The first check used p_id from the request; this one repeats the CanDelete rule
            // using p_id as stored on the row.
            if (!_permissionService.GetResult().CanDelete && entity.p_id > 0)
                return redirect_forbid();

            _context.tr_p_temps.Remove(entity);
            await _context.SaveChangesAsync();

            return Ok();
        }
        /// <summary>
        /// Returns an empty string when the line passes, or a message naming the account and its
        /// remaining balance. Type 5 is never checked.
        /// </summary>
        public string check_validation_row(tr_p_tempsViewModel dto)
        {
            var res = "";
            if (dto.tr_type == 5)
            { // مسيرات يومية
                return res;
            }

            UserInfoDto user_ = ExternalService.get_user_info();

            string sessionId = SessionHelper.GetSessionId();
            int round = DB.fun.get_web_conf2("round");

            // Only bill_id -2 or -3 with a live session id gets past this point.
            if (!(new[] { -2, -3 }.Contains(dto.bill_id.GetValueOrDefault()))
                || string.IsNullOrEmpty(sessionId)
                || string.IsNullOrEmpty(user_.comp_id.ToString())) {
                return "Session expired or invalid.";
            }

            var db = define_db();
            // The balance check runs only when system setting 14 is "1"; otherwise the empty
            // result is returned.
            string str_account_validat = ExternalService.get_sys_conf(_context, 14);
            if (str_account_validat == "1")
            {

                decimal acc_bal = 0;
                if (dto.tr_type == 6)
                { // سند صرف
                    acc_bal = db.get_account_bal(dto.cash_id.ToString(),
                        user_.comp_id.ToString(),
                        dto.p_curr_id.ToString());
                }
                else
                {
                    // For types other than 6, an account that check_account_cash rejects skips the
                    // check.
                    if (!ExternalService.check_account_cash(_context, dto.cus_id))
                        return res;
                    acc_bal = db.get_account_bal(dto.cus_id.ToString(),
                        user_.comp_id.ToString(),
                        dto.curr_id.ToString());
                }

                // A missing or non-positive curr_price2 counts as a rate of 1.
                decimal curr_price = dto.curr_price2 > 0 ? dto.curr_price2.GetValueOrDefault() : 1;

                decimal amount_pending = 0;
                if (dto.tr_type == 6)
                { // سند صرف
                    amount_pending = db.get_doc_account_pending_doc_out(
                        sessionId, user_.user_id.ToString(),
                    dto.p_id.ToString(),
                        user_.comp_id.ToString());
                }
                else
                {
                    amount_pending = db.get_doc_account_pending_doc_out_daily(
                        sessionId, user_.user_id.ToString(),
                    dto.p_id.ToString(), user_.comp_id.ToString(), dto.cus_id.ToString());
                }


                decimal amount_ = dto.amount ?? 0;

                if (dto.bill_id == -2)
                { // سند قيد يومية
                    // Uses db_amount if present, otherwise the negated cr_amount, otherwise 0.
                    amount_ = dto.db_amount ?? -dto.cr_amount ?? 0;
                }

                decimal curr_price_doc = db.get_currency_price(dto.curr_id.ToString(),
                    dto.p_date);
                if (dto.bill_id == -2)
                { // سند قيد يومية
                    acc_bal *= curr_price_doc;
                }
                if (curr_price_doc > 0)
                {
                    if (dto.p_curr_id != dto.curr_id)
                    {
                        // Worked example: amount 100, document rate 3.75 and curr_price 1 give 375
                        // when the two currencies differ.
                        amount_ = amount_ * curr_price_doc / curr_price;
                    }
                }

                decimal amount_pending_tr_temp = 0;
                if (dto.tr_type == 6)
                { // سند صرف
                    amount_pending_tr_temp = db.get_doc_account_pending(
                        sessionId, user_.user_id.ToString(),
                        dto.p_id.ToString(),
                        user_.comp_id.ToString());
                }
                else
                {
                    amount_pending_tr_temp = db.get_doc_account_pending_daily(
                        sessionId, user_.user_id.ToString(),
                    dto.p_id.ToString(), user_.comp_id.ToString(), dto.cus_id.ToString());
                }
                // From here on, amount_pending_tr_temp holds only the part of the temp-table
                // pending total that is not in amount_pending.
                amount_pending_tr_temp -= amount_pending;

                if (dto.no_ == 0)
                { // اضافة
                    amount_ += amount_pending + amount_pending_tr_temp;
                }

                decimal bal_ = acc_bal - amount_pending_tr_temp;

                // Example for a new line: acc_bal 500, T 200, amount 350. Then 350 > 300, so the
                // message reports 300.
                if (amount_ - amount_pending - amount_pending_tr_temp > bal_)
                {
                    var customer = _context.customers.Where(c => c.comp_id == user_.comp_id &&
                    (dto.tr_type == 6 ?  c.id == dto.cash_id : c.id == dto.cus_id)).FirstOrDefault();

                    // For types other than 6, the balance is shown divided by the document rate
                    // when that rate is non-zero.
                    res = "رصيد ["
                    + customer.name
                    + "] المتبقي: " + ExternalService.format_number2(dto.tr_type == 6 || curr_price_doc == 0 ? bal_ : bal_ / curr_price_doc);
                }
            }
            return res;
        }

        public IActionResult RefreshTopButton([FromBody] DocViewModel request)
        {
            if (request == null)
            {
                return BadRequest("Doc model is null.");
            }

            if (reset_sessions_info())
                return redirect_login();
            // A null id or type turns into an empty string here, so TryParse leaves it 0.
            int.TryParse(request.tr_type.ToString(), out int tr_type);
            int.TryParse(request.bill_id.ToString(), out int bill_id);
            // The request is rejected only when the type is not 5 or 6 and bill_id is not -2 or
            // -3.
            if (!new[] { 5, 6 }.Contains(tr_type)
                && !new[] { -2, -3 }.Contains(bill_id))
            {
                return NotFound();
            }
            // Bill -2 loads permissions for type -2 whatever tr_type says, as UpdateItem does.
            ExternalService.update_tr_type_permission(_permissionService, bill_id == -2 ? -2 : tr_type, true);
            if (request.p_id == null || request.p_date == null)
            {
                return NotFound();
            }
            if (!_permissionService.GetResult().CanEdit && request.p_id > 0
                || !_permissionService.GetResult().CanAdd && request.p_id == 0)
            {
                return redirect_forbid();
            }

            var model = ExternalService.get_top_button_model(_permissionService, request);

            return ViewComponent("TopButton", model);
        }

        [HttpGet]
        public async Task<IActionResult> SuggestRemarks(string? term, int? accountId, int take = 20)
        {
            if (reset_sessions_info())
                return redirect_login();
            var user_ = ExternalService.get_user_info();
            // The account must belong to the caller's company before any of its remarks are
            // searched.
            if (!await _context.customers.AnyAsync(c => c.comp_id == user_.comp_id && c.id == accountId))
                return redirect_forbid();
            term = term ?? string.Empty;
            // take is held between 0 and 100, so a request cannot ask for an unbounded list.
            take = Math.Clamp(take, 0, 100);

            // Matches rows where the account is either cus_id or t_cus_id, with a case-insensitive
            // substring match on remarks. The distinct remarks are then sorted and each one
            // returned as both id and text.
            var q = _context.transactions_vs
                .Where(r => r.comp_id == user_.comp_id)
                .Where(r => r.cus_id == accountId || r.t_cus_id != null && r.t_cus_id == accountId)
                .Where(r => EF.Functions.ILike(r.remarks, $"%{term}%"))
                .Select(e=>e.remarks)
                .Distinct()
                .OrderBy(s => s)
                .Take(take)
                .Select(s => new { id = s, text = s });
            var data = await q.ToListAsync();
            return Json(data);
        }
    }
}
