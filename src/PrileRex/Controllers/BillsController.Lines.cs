/*
 * Checks and edits the temporary line items of a bill being entered in the current session, and
 * checks whether a cash or customer account can cover a bill's payment. InsertItem, UpdateItem and
 * DeleteItem each first check the session, then the permissions for the transaction type, and only
 * then touch the items_temps table. Inserts and updates fill each row the same way: base price,
 * tax type and percentage, tax value from the database function get_tax_value, and unit factor.
 * For purchases that are not returns, the item price is then updated through update_item_price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models_db;
using PrileRex.Models;
using System.Threading.Tasks;
using DevExtreme.AspNet.Mvc;
using Npgsql;
using PrileRex.Services;
using mohaseb;

namespace PrileRex.Controllers
{
    public partial class BillsController : ControlBase
    {
        /// <summary>
        /// Returns an empty string when the balance is enough or the check does not apply, and an
        /// Arabic message naming the account and its remaining balance when it is not. The balance
        /// check runs only when system setting 14 is "1".
        /// </summary>
        public string check_validation_cash_bal(BillViewModel dto)
        {
            int? cash_id_;
            string error = "";

            int tr_type = dto.tr_type ?? 0;
            // Bills of type 1 are checked only for transaction types 1, 2 and 21; every other bill
            // type goes on to the checks below.
            if (new int[] { 2, 21, 1 }.Contains(tr_type) == false && dto!.bill_type == 1)
            {
                return error;
            }

            UserInfoDto user_info = ExternalService.get_user_info();
            string session_id = SessionHelper.GetSessionId();
            int round_ = DB.fun.get_web_conf2("round");
            if (tr_type == 0 || string.IsNullOrEmpty(session_id) || string.IsNullOrEmpty(user_info.comp_id.ToString()))
            {
                return $"Session expired or invalid.{tr_type}";
            }

            DB.fun f = define_db();

            string _cash_check = ExternalService.get_sys_conf(this._context,14);
            if (_cash_check == "1")
            {
                decimal all_bal;
                all_bal = 0;
                decimal doc_out_, avilable_bal;
                // This default account is always replaced by one of the three branches below
                // before it is used.
                cash_id_ = tr_type == 2 ? dto.cash_id : dto.cus_id; // cash acount_id
                decimal sign_1 = new int[] { 2, 21 }.Contains(tr_type) ? 1 : -1;
                // Amount to draw from the account. For types 2 and 21 paid_amount and cost2 are
                // added; otherwise paid_amount is subtracted. Example: amount 100, paid 20, cost2
                // 5 gives 125 for type 2, but 80 for type 1.
                decimal curr_amount = (dto.amount ?? 0) + sign_1 * (dto.paid_amount ?? 0) + (new int[] { 2, 21 }.Contains(tr_type) ? dto.cost2 ?? 0 : 0);
                // Returns reverse the direction, so the amount becomes a credit to the account.
                decimal sign_2 = (decimal)(dto.is_back == 1 ? -1 : 1);

                if (tr_type == 2 && dto.bill_type == 1 ||
                    tr_type == 1 && dto.bill_type == 1 && dto.is_back == 1)
                {
                    cash_id_ = dto.cash_id;
                }
                else if (ExternalService.check_account_cash(this._context, dto.cus_id) == false)
                {
                    // If either value is null the sum is null and the test is false, so the check
                    // carries on with the cash account.
                    if ((dto.cost2 + dto.paid_amount) == 0)
                    {
                        return error;
                    }
                    cash_id_ = dto.cash_id;
                    // The customer is not a cash account, so only the part settled in cash counts:
                    // paid_amount plus cost2 for types 2 and 21, or minus paid_amount otherwise.
                    curr_amount = (dto.paid_amount ?? 0) * sign_1 + (new int[] { 2, 21 }.Contains(tr_type) ? dto.cost2 ?? 0 : 0);
                }
                else
                {
                    cash_id_ = dto.cus_id;
                }
                curr_amount = sign_2 * curr_amount;
                all_bal = f.get_account_bal((cash_id_).ToString(), user_info.comp_id.ToString(), dto.curr_id.ToString());
                doc_out_ = 0;
                // Amounts already pending against the same account in this session's other
                // documents are subtracted along with the current amount.
                doc_out_ = f.get_doc_account_pending_doc_out_bill(session_id, user_info.user_id.ToString(), dto.id.ToString(), user_info.comp_id.ToString(), cash_id_!.ToString());
                // When a positive rate is found for the bill date, the balance and the amount are
                // both multiplied by it before they are compared.
                decimal curr_price = f.get_currency_price(dto.curr_id.ToString(), ExternalService.convert_date_format(dto.date_!.Value));
                if (curr_price > 0)
                {
                    all_bal *= curr_price;
                }
                if (curr_price > 0)
                {
                    curr_amount *= curr_price;
                }
                // Example: balance 500, pending 300, amount 250 gives -50, so the message below is
                // built.
                avilable_bal = Math.Round(all_bal - doc_out_ - curr_amount, round_);
                Console.WriteLine($"{ExternalService.format_number2(all_bal)}:pending_amount={ExternalService.format_number2(doc_out_)}:avilable_bal_={ExternalService.format_number2(avilable_bal)}:curr_amount={ExternalService.format_number2(curr_amount)}");
                if (avilable_bal < 0)
                {
                    // The balance is divided back by the rate, so it is shown in the bill
                    // currency. The name lookup assumes the account exists as a customer of the
                    // company.
                    error = "رصيد [" + _context.customers.Where(c => c.comp_id == user_info.comp_id && c.id == cash_id_).FirstOrDefault()!.name + "] المتبقي: " + ExternalService.format_number2(curr_price > 0 ? all_bal / curr_price : all_bal);
                }
            }
            return error;
        }

        /// <summary>
        /// Walks every temporary row for the item and returns a signed quantity, in the unit of the
        /// row being edited. Quantities come from saved transactions on returns, and unsaved rows
        /// from other lines are subtracted.
        /// </summary>
        public double get_current_qty(Items_TempDto dto, DB.fun f, int round_, string comp_id_)
        {
            double qty_return = 0;
            double b_qty = 0;
            var rows = _context.items_temps.Where(c => c.item_id == dto.item_id).ToList();
            if (rows == null || rows.Count == 0) { return 0; }
            foreach (var row in rows!)
            {
                var b_tran_row = _context.bill_transactions.Find(row.bill_tran_id);
                // This lookup does not depend on the loop row, and a non-numeric bill_br_id makes
                // int.Parse throw.
                var b_row = _context.bills.Where(c => c.id == dto.bill_id && c.br_id == int.Parse((dto.bill_br_id ?? "-10"))).FirstOrDefault();
                if (b_tran_row != null && b_row != null)
                {
                    b_qty = Convert.ToDouble(b_tran_row.qty);
                    if (b_tran_row.unit_id != dto.unit_id)
                    {
                        double u_val_ = f.get_item_u_val(dto.item_id.ToString(), b_tran_row.unit_id.ToString(), comp_id_);
                        // Converts to the edited row's unit by dividing by the factor of the
                        // stored unit, rounded to round_ places. Example: 12 divided by a factor
                        // of 4 gives 3.
                        b_qty = Math.Round(b_qty / u_val_, round_);
                    }
                    if (dto.bill_is_back == 1)
                    {
                        qty_return += b_qty;
                    }
                    if (dto.no_ != null && dto.no_ == row.no_ && dto.qty == b_tran_row.qty && b_tran_row.unit_id == dto.unit_id)
                    {
                        continue;
                    }
                }
                else
                {
                    // Rows with no linked transaction are lines still unsaved in the temporary
                    // table.
                    if (row.bill_tran_id == null)
                    {
                        b_qty = Convert.ToDouble(row.qty);
                        if (row.unit_id != dto.unit_id)
                        {
                            double u_val_ = f.get_item_u_val(row.item_id.ToString(), row.unit_id.ToString(), comp_id_);
                            b_qty = Math.Round(b_qty / u_val_, round_);
                        }
                        // The edited row's own quantity is not counted against itself.
                        if (dto.no_ != row.no_)
                        {
                            qty_return -= b_qty;
                        }
                    }

                }

            }
            // new row
            if (dto.no_ == null)
            {
                b_qty = Convert.ToDouble(dto.qty);
                double u_val_ = f.get_item_u_val(dto.item_id.ToString(), dto.unit_id.ToString(), comp_id_);
                b_qty = Math.Round(b_qty / u_val_, round_);
            }

            return qty_return;

        }

        /// <summary>
        /// Returns 0 when the tax, price or quantity is missing. Otherwise it rounds price times
        /// quantity and passes it to the database function get_tax_value.
        /// </summary>
        public decimal get_tax_value(int? tax_id, decimal? item_price, decimal? qty)
        {
            if (!tax_id.HasValue || !item_price.HasValue || !qty.HasValue)
                return 0;

            int round_ = DB.fun.get_web_conf2("round_");

            // حساب المجموع
            decimal? _item_total = item_price * qty;
            decimal item_total = Math.Round(_item_total ?? 0, round_);

            // Uses the context's own connection and opens it only if needed.
            var connection = _context.Database.GetDbConnection();
            using var command = connection.CreateCommand();

            command.CommandText = "SELECT get_tax_value(@tax_id, @item_total)";
            command.CommandType = System.Data.CommandType.Text;

            var taxParam = new Npgsql.NpgsqlParameter("tax_id", tax_id);
            var totalParam = new Npgsql.NpgsqlParameter("item_total", item_total);

            command.Parameters.AddRange(new[] { taxParam, totalParam });

            if (connection.State != System.Data.ConnectionState.Open)
                connection.Open();

            var result = command.ExecuteScalar();

            // Example: price 10.005, qty 2 and round_ 2 gives a total of 20.01 before the tax is
            // worked out.
            return Math.Round(Convert.ToDecimal(result), round_);
        }


        [HttpPost]
        public IActionResult InsertItem([FromBody] Items_TempDto dto)
        {

            // Each check returns early in order: session, add permission for tr_type, a missing
            // item, model validation, then row rules.
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            int tr_type = dto.tr_type ?? 0;
            ExternalService.VerifyPermission(this._permissionService, tr_type);
            if (!_permissionService.GetResult().CanAdd)
            {
                return redirect_forbid();
            }

            if (dto is null || dto!.item_id is null)
            {
                return BadRequest(new { error_mess = "Invalid Item." });
            }

            if (!TryValidateModel(dto))
            {
                return BadRequest(new { error_mess = ModelStateExtensions.GetFullErrorMessage(this.ModelState) });
            }
            if (!ModelState.IsValid)
            {

                return BadRequest(ModelState);
            }

            string row_error = "";

            row_error = check_validation_row(dto);
            if (row_error.Length > 0)
            {
                return BadRequest(new { error_mess = row_error });
            }
            var user_ = ExternalService.get_user_info();

            var entity = new items_temp();


            entity.item_id = dto.item_id;
            entity.unit_id = dto.unit_id;
            entity.qty_t = dto.qty;
            entity.qty = dto.qty;
            entity.qty_pr = dto.qty;
            entity.curr_id = int.Parse(dto.bill_curr_id);
            entity.item_type_id = dto.item_type_id;
            // If the tax id matches no row, these two get the default value of their type.
            entity.tax_type_id = (from b in _context.taxes
                                  where b.id == dto.tax_id
                                  select b.tax_type_id).FirstOrDefault();
            entity.tax_per = (from b in _context.taxes
                              where b.id == dto.tax_id
                              select b.per).FirstOrDefault();
            entity.price = ExternalService.get_item_base_price(this._context, dto.item_id, dto.unit_id, dto.item_price);
            entity.e_date = dto.item_date;
            entity.remark = dto.remark;
            entity.tax_id = dto.tax_id;
            entity.t_val = get_tax_value(dto.tax_id, dto.item_price, dto.qty);
            entity.session_id = SessionHelper.GetSessionId();
            // The unit must be defined for the item, or dereferencing the lookup throws.
            entity.u_val = _context.unit_items.Where(c => c.item_id == dto.item_id && c.unit_id == dto.unit_id).FirstOrDefault()!.u_val;
            entity.base_unit = _context.items.Where(c => c.id == dto.item_id).FirstOrDefault()!.unit_id;
            entity.curr_price = dto.bill_curr_price;

            entity.user_id = user_.user_id;
            entity.no_ = 0;
            // param1 to param3 are stored only for that transaction type.
            if (dto.bill_tr_type == (int)enum_tr_type_.tanencial_sell)
            {
                entity.param1 = dto.param1;
                entity.param2 = dto.param2;
                entity.param3 = dto.param3;
            }
            // Must follow the t_val assignment, since it may overwrite it with zero.
            update_tax_val(dto, entity);
            this._context.items_temps.Add(entity);


            this._context.SaveChanges();

            // The price update runs only after the row is saved, so a failed save never changes
            // the item price.
            if (tr_type == (int)enum_tr_type_.purch && dto.bill_is_back == 0)
            {
                update_cnf_params();
                DB.fun f = define_db();
                string query_ = string.Format("select update_item_price({0},{1},{2},{3})", dto.item_id, dto.unit_id, dto.bill_curr_id, dto.item_price);
                f.excute_query_update_del(query_);

            }


            return Ok();
        }
        /// <summary>
        /// Zeroes the tax for bill transaction types outside the list. Note that it checks
        /// bill_tr_type, not the tr_type used for permissions.
        /// </summary>
        private void update_tax_val(Items_TempDto dto, items_temp itemEntity)
        {
            if (!(new int[] { 1, 11, 2, 21, 211, 4, 8, 9 }.Contains(dto.bill_tr_type ?? 0)))
            {
                itemEntity.t_val = 0;
            }
        }


        [HttpPost]
        public async Task<IActionResult> UpdateItem([FromBody] Items_TempDto dto)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            int tr_type = dto.tr_type ?? 0;
            ExternalService.VerifyPermission(this._permissionService, tr_type);
            // add || edit
            if ((!_permissionService.GetResult().CanEdit && (dto.bill_id ?? 0) > 0) || (!_permissionService.GetResult().CanAdd && dto.bill_id == 0))
            {
                return redirect_forbid();
            }

            if (dto is null || dto!.item_id is null)
            {
                return BadRequest(new { error_mess = "Invalid Item." });
            }

            if (!TryValidateModel(dto))
            {
                return BadRequest(new { error_mess = ModelStateExtensions.GetFullErrorMessage(this.ModelState) });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            string row_error = "";
            row_error = check_validation_row(dto);
            if (row_error.Length > 0)
            {
                return BadRequest(new { error_mess = row_error });
            }

            // no_ is the temporary row's key, sent back by the client.
            var entity = await this._context.items_temps.FindAsync(dto.no_);


            items_temp lastRow = entity!;

            if (lastRow == null)
            {
                return NotFound("Item not found.");
            }
            var user_ = ExternalService.get_user_info();

            lastRow.item_id = dto.item_id;
            lastRow.unit_id = dto.unit_id;
            lastRow.qty_t = dto.qty;
            lastRow.qty = dto.qty;
            lastRow.qty_pr = dto.qty;
            lastRow.curr_id = int.Parse(dto.bill_curr_id);
            lastRow.item_type_id = dto.item_type_id;
            lastRow.tax_type_id = (from b in _context.taxes
                                   where b.id == dto.tax_id
                                   select b.tax_type_id).FirstOrDefault();
            lastRow.tax_per = (from b in _context.taxes
                               where b.id == dto.tax_id
                               select b.per).FirstOrDefault();
            lastRow.price = ExternalService.get_item_base_price(this._context, dto.item_id, dto.unit_id, dto.item_price);
            lastRow.e_date = dto.item_date;
            lastRow.remark = dto.remark;
            lastRow.tax_id = dto.tax_id;
            lastRow.t_val = get_tax_value(dto.tax_id, dto.item_price, dto.qty);
            lastRow.session_id = SessionHelper.GetSessionId();
            lastRow.u_val = _context.unit_items.Where(c => c.item_id == dto.item_id && c.unit_id == dto.unit_id).FirstOrDefault()!.u_val;
            // Unlike InsertItem, the base unit is taken from the request, not looked up from the
            // item.
            lastRow.base_unit = dto.base_unit;
            lastRow.curr_price = dto.bill_curr_price;
            lastRow.user_id = user_.user_id;
            if (dto.bill_tr_type == (int)enum_tr_type_.tanencial_sell)
            {
                lastRow.param1 = dto.param1;
                lastRow.param2 = dto.param2;
                lastRow.param3 = dto.param3;
            }
            update_tax_val(dto, lastRow);
            // Failures in the save or the price update are returned as status 500 with the
            // exception message.
            try
            {
                await this._context.SaveChangesAsync();
                if (tr_type == (int)enum_tr_type_.purch && dto.bill_is_back == 0)
                {
                    update_cnf_params();
                    DB.fun f = define_db();
                    string query_ = string.Format("select update_item_price({0},{1},{2},{3})", dto.item_id, dto.unit_id, dto.bill_curr_id, dto.item_price);
                    f.excute_query_update_del(query_);

                }
                return Ok();
            }

            catch (Exception ex)
            {
                return StatusCode(500, new { error = false, message = ex.Message });
            }
        }

        [HttpPost]
        [Route("Bills/DeleteItem")]
        public async Task<IActionResult> DeleteItem([FromBody] dynamic request)
        {

            if (reset_sessions_info())
            {
                return redirect_login();
            }
            ExternalService.VerifyPermission(this._permissionService, (int)request!.tr_type!);

            int p_id = (int)request!.p_id!;
            // Saved bills need delete rights, unsaved bills (p_id 0) need add rights, and a
            // negative p_id passes both tests.
            if ((!_permissionService.GetResult().CanDelete && p_id > 0) || (!_permissionService.GetResult().CanAdd && p_id == 0))
            {
                return redirect_forbid();
            }

            var entity = await this._context.items_temps.FindAsync((int)request!.id!);

            if (entity == null)
            {
                return NotFound(new { error_mess = $"Item not found:{(int)request!.id!}" });
            }

            // Only the temporary row is removed here.
            this._context.items_temps.Remove(entity);
            await this._context.SaveChangesAsync();

            return Ok();
        }



    }
}
