/*
 * Saves bills posted from the edit form and sends type 1 invoices for ZATCA e-invoicing. Edit
 * checks the session, the allowed tr_type values, permissions, the license and company ownership.
 * It then validates the currency price, return quantities, each line and the cash balance, and
 * copies the form onto the bill entity. It builds rounded bill_transaction rows and inserts the
 * bill or replaces its lines in one EF save, then runs raw SQL follow-ups and, when system setting
 * 18 is "1", save_xml. save_xml either calls _zatcaService.SubmitInvoice or writes a simple UBL
 * file. Zatca_Submit repeats the submission for an already saved type 1 bill when the user asks
 * for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models_db;
using System.Text.Json;
using System.Data;
using System.Linq.Expressions;
using PrileRex.Models;
using PrileRex.Services;
using Microsoft.AspNetCore.Hosting;
using static System.Net.WebRequestMethods;
using System.Text;
using System.Xml;
using Microsoft.JSInterop;
using System.Net.Mail;
using System.Diagnostics;
using System.Xml.Serialization;
using Org.BouncyCastle.Utilities;
using System.Xml.Schema;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using mohaseb;
using static DB.fun;
using QRCoder;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication;
using System.Security.Claims;
using HarfBuzzSharp;

namespace PrileRex.Controllers
{
    public partial class BillsController : ControlBase
    {
        /// <summary>
        /// Returns JSON holding a redirect url, or a BadRequest or 500 whose text the page shows.
        /// BillTransactionsJson carries the grid lines. When the bill is tr_type 21 and r (with
        /// quotes trimmed) is above zero, r is the id of the Bills3 record to return to.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Edit([FromForm] Models.BillViewModel model, string BillTransactionsJson, string r)
        {
            // Lines on a bill with no currency price get a price of 1 rather than 0. The factor
            // then leaves amounts unchanged in the validation below.
            int default_curr_price = 1;
            int unit_id_int;
            List<Items_TempDto> BillTransactions;
            string str_qry;
            int redirect_tr_type;
            try
            {
                if (reset_sessions_info())
                {
                    return redirect_login();
                }
                // A missing tr_type gives int.Parse a null, which throws; the outer catch turns
                // that into a 500.
                int tr_type = int.Parse(model.tr_type?.ToString());
                if (new int[] { 1, 2, 11, 21, 211, 3, 31, 4 }.Contains(tr_type) == false)
                {
                    return NotFound();
                }
                // This loads the permission result for this tr_type. It must run before the
                // GetResult checks below, or they would read rights for another document type.
                ExternalService.update_tr_type_permission(_permissionService, tr_type, true);

                if (tr_type == 0)
                {
                    return NotFound();
                }
                // Existing bills (id > 0) need CanEdit and new bills (id 0) need CanAdd, so one
                // user can be allowed to create bills but not change them.
                if (_permissionService.GetResult().CanEdit == false && model.id > 0)
                {
                    return redirect_forbid();
                }
                if (_permissionService.GetResult().CanAdd == false && model.id == 0)
                {
                    return redirect_forbid();
                }
                DB.fun f = define_db();
                if (f.check_lisence() == false)
                {
                    return redirect_activate();
                }
                // FindAsync returns null for an unknown id. A bill from another company is also
                // answered with NotFound, so its existence is not revealed.
                var billEntity = model.id == 0 ? new bill() : await _context.bills.FindAsync(model.id);
                var user_ = ExternalService.get_user_info();
                if (billEntity == null || (model.id != 0 && billEntity.comp_id != user_.comp_id))
                {
                    return NotFound();
                }
                if (model.curr_id != 0) // IF model.curr_id=0 (No currency Selected)
                {
                    if (ExternalService.check_curr_price_exist((model.curr_id.ToString()), model.date_.ToString(), 1, model.tr_type, model.user_id) == 0)
                    {
                        return BadRequest(new { message = ("لايوجد سعر للعملة : " + _context.currencies.Where(c => c.id == model.curr_id).FirstOrDefault().name) });
                    }
                }
                // With no currency chosen, any price or mod sent from the form is cleared, so the
                // bill never stores a rate without a currency.
                if (model.curr_id == 0)
                {
                    if ((model.curr_price == 0) == false)
                    {
                        model.curr_price = 0;
                        model.curr_mod = 0;
                    }
                }
                // Return bills (is_back 1) are checked against the original bill first. A
                // non-empty message stops the save, and the other tuple values go back under the
                // response keys the page reads.
                if (model.is_back == 1)
                {
                    var (back_msg, back_flag, cost_calc, disc_calc, org_discount_id, org_d_val, disc_flag) = check_c_cost(false, model);
                    if (back_msg.Length > 0)
                    {
                        return BadRequest(new { message = back_msg, flag = back_flag, qty = cost_calc, back_qty = disc_calc, it2 = org_discount_id, items14 = org_d_val, tr_type = disc_flag });
                    }
                }
                //define model values
                if (model.id != 0)
                {
                    // user_id, the creator, is set only when the bill is created. r_user_id below
                    // is overwritten with the current session user on every save.
                    billEntity.id = model.id;
                }
                else
                {
                    billEntity.user_id = int.Parse(SessionHelper.GetSessionValue("user_id"));
                }
                billEntity.bill_no2 = model.bill_no2;
                billEntity.tr_type = model.tr_type;
                // The company always comes from the logged-in user, never from the form, so a
                // posted comp_id cannot move the bill to another company.
                billEntity.comp_id = user_.comp_id;

                billEntity.r_user_id = int.Parse(SessionHelper.GetSessionValue("user_id"));
                billEntity.date_ = model.date_;
                billEntity.amount = model.amount;
                billEntity.cus_id = model.cus_id;
                billEntity.d_amount = model.d_amount;
                billEntity.tax_amount = model.tax_amount;
                billEntity.cost2 = model.cost2;
                // For bill_type 1 the paid amount is forced to 0 whatever the form sends.
                billEntity.paid_amount = model.bill_type == 1? 0:model.paid_amount;
                billEntity.bill_no = model.b_tr_id;
                billEntity.is_back = model.is_back;
                billEntity.br_id = model.br_id;
                billEntity.to_br_id = model.to_br_id;
                billEntity.cc_cus_id = model.cc_cus_id;
                billEntity.bill_type = model.bill_type;
                billEntity.curr_id = model.curr_id;
                billEntity.curr_price = model.curr_price;
                billEntity.curr_mod = model.curr_mod;
                billEntity.cash_id = model.cash_id;
                billEntity.cost_id = model.cost_id;
                billEntity.discount_id = model.discount_id;
                billEntity.d_amount = model.d_amount;
                billEntity.remarks = model.remarks??"";
                billEntity.d_val = model.d_val;
                billEntity.adj_id = model.adj_id;
                billEntity.param2 = ExternalService.NullIfEmpty(model.cus_name ?? "");
                // get_z_unit_id returns -1 when the branch has no e-invoicing unit. In that case
                // z_unit_id keeps its previous value.
                unit_id_int = ExternalService.get_z_unit_id(_context, billEntity.br_id);
                if (unit_id_int != -1)
                {
                    billEntity.z_unit_id = unit_id_int;
                }
                // A JSON body of "null" gives a null list, and the foreach then throws into the
                // outer catch.
                BillTransactions = JsonSerializer.Deserialize<List<Items_TempDto>>(BillTransactionsJson);
                str_qry = "";
                // Each line is stamped with the bill header (type, branch, currency, date, return
                // flag) before check_validation_row. The first line whose check returns text ends
                // the request with that text.
                foreach (Items_TempDto DtItem in BillTransactions)
                {
                    DtItem.tr_type = model.tr_type;
                    DtItem.bill_adj_id = model.adj_id;
                    DtItem.bill_br_id = model.br_id?.ToString();
                    DtItem.bill_curr_id = model.curr_id?.ToString();
                    DtItem.bill_curr_price = (model.curr_price == 0) ? default_curr_price : model.curr_price;
                    DtItem.bill_date = model.date_.ToString();
                    DtItem.bill_id = model.id;
                    DtItem.bill_is_back = model.is_back;
                    DtItem.bill_tr_type = model.tr_type;
                    str_qry = check_validation_row(DtItem);
                    if (str_qry.Length > 0)
                    {
                        return BadRequest(new { message = str_qry });
                    }
                }
                // The cash balance is checked once for the whole bill, after all lines pass.
                str_qry = check_validation_cash_bal(model);
                if (str_qry.Length > 0)
                {
                    return BadRequest(new { message = str_qry });
                }

                // Quantities and totals are rounded to round_ places, while unit factors and
                // prices use twice that. With round_ = 2, a qty of 1.2345 is stored as 1.23 and a
                // price of 10.123456 as 10.1235.
                int round_ = DB.fun.get_web_conf2("round");
                // qty is copied into qty, qty_t and qty_pr. item_type_id and base_unit come from
                // items, tax_type_id from taxes, and u_val from unit_items, defaulting to 1 when
                // the pair is missing. For tr_type 1 or 8 the base price fills sls_u_price and
                // cost_price is 0; for every other type the reverse. Each lookup is a separate
                // query per line.
                List<bill_transaction> transactions = BillTransactions.Select(temp =>
            new bill_transaction
            {
                item_id = temp.item_id,
                unit_id = temp.unit_id,
                qty = Math.Round(temp.qty ?? 0, round_),
                qty_t = Math.Round(temp.qty ?? 0, round_),
                qty_pr = Math.Round(temp.qty ?? 0, round_),
                u_cost2 = Math.Round(temp.u_cost2 ?? 0, round_),
                discount_id = temp.discount_id,
                d_val = temp.d_val,
                item_type_id = _context.items.Where(b => b.id == temp.item_id).Select(c => c.item_type_id).FirstOrDefault(),
                tax_type_id = _context.taxes.Where(b => b.id == temp.tax_id).Select(c => c.tax_type_id).FirstOrDefault(),
                u_val = Math.Round(_context.unit_items.Where(b => b.item_id == temp.item_id && b.unit_id == temp.unit_id).Select(s => s.u_val).FirstOrDefault() ?? 1m,round_*2),
                base_unit = _context.items.Where(b => b.id == temp.item_id).Select(c => c.unit_id).FirstOrDefault(),
                e_date = temp.item_date,
                tax_id = temp.tax_id,
                t_val = Math.Round(temp.t_val ?? 0, round_),
                sls_u_price = new[] { 1, 8 }.Contains(tr_type) ? Math.Round(ExternalService.get_item_base_price(_context, temp.item_id, temp.unit_id, temp.item_price) ?? 0, round_*2) : 0,
                cost_price = !new[] { 1, 8 }.Contains(tr_type) ? Math.Round(ExternalService.get_item_base_price(_context, temp.item_id, temp.unit_id, temp.item_price) ?? 0, round_*2) : 0,
                remark = temp.remark
            }).ToList();

                // A bill with no lines is refused before anything is written.
                if (transactions.Count == 0)
                {
                    return StatusCode(500, "Bill save failed: Not Items added for bill");
                }
                if (model.id == 0)
                {
                    billEntity.bill_transactions = transactions;
                    _context.bills.Add(billEntity);
                }
                else
                {
                    // billEntity was loaded by FindAsync in the same context, so this query
                    // returns the same tracked instance. The header values set above are therefore
                    // saved together with the replaced lines.
                    var bill = await _context.bills.Include(b => b.bill_transactions)
                        .FirstOrDefaultAsync(b => b.id == model.id);

                    if (bill == null)
                        return NotFound();
                    // Old lines are deleted and the new list attached, so an edit always rewrites
                    // every line rather than matching them.
                    _context.bill_transactions.RemoveRange(bill.bill_transactions);
                    bill.bill_transactions = transactions;
                }
                try
                {
                    // For a new bill the generated id is only known after this save. That is why
                    // the statements below pick billEntity.id when model.id is 0.
                    await _context.SaveChangesAsync();
                    if (model.cost2 != 0 || model.d_amount != 0)
                    {
                        // Both statements set columns to their current values, so they change no
                        // data. They only issue an update on the saved bill row.
                        f.ExecuteTransaction(new string[] { "update bills set cost2=cost2,d_amount=d_amount where id=" + (model.id == 0 ? billEntity.id : model.id) });
                    }
                    else if (model.tr_type == 3)
                    {
                        f.ExecuteTransaction(new string[] { "update bills set id=id where id=" + (model.id == 0 ? billEntity.id : model.id) });
                    }
                    // A new transfer (21) made from an order clears order_id and sets id2 to its
                    // own id. It then reloads the type 42 record named by model.order_id and
                    // recalculates that order's cost.
                    if (model.id == 0 && model.tr_type == 21)
                    {
                        if (model.order_id > 0)
                        {
                            f.ExecuteTransaction(new string[] { "update bills set order_id=0,id2=" + billEntity.id + " where id=" + billEntity.id });
                            bills3 tr_bill = _context.bills3s.Where(c => c.tr_type == 42 && c.id == model.order_id && c.comp_id == model.comp_id)
                                .FirstOrDefault();
                            f.update_cost_order(tr_bill.order_id.ToString(), f.get_br_id_param1("-1", model.comp_id.ToString()), model.tr_type ?? 0);
                        }
                    }
                    // save_xml catches and logs its own exceptions, so an e-invoice failure never
                    // undoes or fails the saved bill.
                    if (get_sys_conf("18") == "1")
                    {
                        await save_xml(billEntity, f);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($@"DB save failed: {model.id}:{ex.Message}:{ex.InnerException}");

                    return StatusCode(500, "ERROR: "+ExternalService.get_exception_error(ex,_context));
                }

                //End Model Entity obj 
                unit_id_int = 0;
                // By default the page is sent to a blank Bills form (id 0) of the same type. For a
                // transfer with r > 0 it goes to the Bills3 edit page of record r with t 42
                // instead; unit_id_int is reused as that id.
                redirect_tr_type = model.tr_type ?? 0;
                str_qry = "Bills";
                if (r != null && redirect_tr_type == 21 && Convert.ToInt32(r.Trim('"')) > 0)
                {
                    unit_id_int = Convert.ToInt32(r.Trim('"'));
                    str_qry = "Bills3";
                    redirect_tr_type = 42;
                }
                // save_xml sets z_status to 0 when it starts an automatic submission. Such bills
                // reopen on their own edit page instead of a blank form.
                if (billEntity.z_status != null)
                {
                    if (billEntity.z_status == 0)
                    {
                        return Json(new { url = Url.Action("Edit", "Bills", new { id = billEntity.id, t = billEntity.tr_type }) });
                    }
                }
                return Json(new
                {
                    url = Url.Action("edit", str_qry, new { id = unit_id_int, t = redirect_tr_type }),
                    bill_id = model.id == 0 ? billEntity.id : model.id,
                    comp_id = model.comp_id, user_id = model.user_id,
                    tr_type=model.tr_type,
                    bill_no2=model.bill_no2,
                    zatca_xml = get_sys_conf("19"),
                });
            }
            catch (Exception ex)
            {
                return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));
            }
        }

        /// <summary>
        /// Runs only for tr_type 1 and only when neither the zatca_xml setting nor export_xml in
        /// vat_config.txt is "0". It returns early if the bill has no item rows or if their count
        /// differs from the saved lines. When the bill row has a z_unit_id, it submits to ZATCA
        /// only if the branch still has a unit and unit_auto is "1"; otherwise it builds a simple
        /// UBL file. Exceptions are logged, not rethrown.
        /// </summary>
        public async Task save_xml(bill billEntity, DB.fun f)
        {
            try
            {
                if (billEntity.tr_type != 1) { return; }
                UTF8Encoding uTF8 = new UTF8Encoding();
                var conf_config = System.IO.File.ReadAllLines(Path.Combine(_env.ContentRootPath, "conf", "vat_config.txt")).ToList();
                if (ConfigAccessor.GetConfigValue("zatca_xml") == "0") { Console.WriteLine("xml_Exit1"); return; }
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(_env.ContentRootPath, "conf", "sample_ext.xml"));

                ubl_xml xml = new ubl_xml();
                if (ubl_xml.get_config(conf_config, "export_xml") == "0") { return; }
                string cert_filePath = get_sys_conf("20");
                string key_filePath = get_sys_conf("201");
                var dt_bill = f.get_bill_info_qr(billEntity.comp_id.ToString(), billEntity.id.ToString(), billEntity.tr_type.ToString());
                var invoice_items = f.get_bill_info_items(billEntity.comp_id.ToString(), billEntity.id.ToString(), billEntity.tr_type.ToString());
                // Rows[0] throws when get_bill_info_qr returns no row; the catch below logs it.
                Console.WriteLine($"z_unit_id={dt_bill.Rows[0]["z_unit_id"]}:{invoice_items.Length}");
                if (invoice_items.Length == 0 || invoice_items.Length != billEntity.bill_transactions.Count)
                {
                    Console.WriteLine($"xml_Exit3:{invoice_items.Length}:{billEntity.bill_transactions.Count}");
                    return;
                }
                if (!string.IsNullOrEmpty(dt_bill.Rows[0]["z_unit_id"].ToString()))
                {
                    int z_unit_id_ = ExternalService.get_z_unit_id(_context, billEntity.br_id);
                    if (z_unit_id_ != -1 && dt_bill.Rows[0]["unit_auto"].ToString() == "1")
                    {
                        // z_status is saved as 0 before SubmitInvoice, so Edit can see a
                        // submission in progress. A status already set is left alone.
                        if (billEntity.z_status == null)
                        {
                            billEntity.z_status = 0;
                        }
                        await _context.SaveChangesAsync();

                        var result = await _zatcaService.SubmitInvoice(_context, billEntity, dt_bill, invoice_items);
                    }

                    return;
                }

                xml.Create_ubl_simple(new UblInputModel(f, billEntity.id));
            }
            catch (System.Exception ex)
            {
                Console.WriteLine($"xml_error:{ex.Message}:{ex.InnerException}:{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Submits one saved type 1 bill on demand. Bills that have a qr and a z_status above 0
        /// count as already sent and get NotFound.
        /// </summary>
        [HttpPost]
        [Route("Bills/zatca_submit")]
        public async Task<IActionResult> Zatca_Submit([FromBody] int id)
        {
            try {
                Console.WriteLine($"Zatca_Submit:{id}");
                DB.fun f = define_db3();
                bill billEntity = await _context.bills.Include(b => b.bill_transactions).FirstOrDefaultAsync(x => x.id == id);
                if (reset_sessions_info())
                {
                    return redirect_login();
                }
                if (billEntity == null)
                {
                    return NotFound();
                }
                if (id == 0)
                {
                    return NotFound();
                }
                // The cast throws when tr_type is null; the catch returns a 500.
                int tr_type = (int)billEntity.tr_type;
                if (tr_type != 1)
                {
                    return NotFound();
                }
                ExternalService.update_tr_type_permission(_permissionService, tr_type, true);

                if (_permissionService.GetResult().CanEdit == false)
                {
                    return redirect_forbid();
                }
                if (!string.IsNullOrEmpty(billEntity.qr ?? ""))
                {
                    if (billEntity.z_status > 0)
                    {
                        return NotFound();
                    }
                }
                int z_unit_id_ = ExternalService.get_z_unit_id(_context, billEntity.br_id);
                // When the branch has a unit, z_unit_id is refreshed and a null z_status becomes
                // 0, so the z_status <= 0 test below passes. A null z_status would make that
                // lifted comparison false.
                if (z_unit_id_ != -1)
                {
                    billEntity.z_unit_id = z_unit_id_;
                    if ( billEntity.z_status==null)
                    {
                        billEntity.z_status = 0;
                    }
                    await _context.SaveChangesAsync();
                }
                if (billEntity.z_unit_id > 0)
                {
                    if (billEntity.z_status <= 0 && z_unit_id_ != -1)
                    {
                        var dt_bill = f.get_bill_info_qr(billEntity.comp_id.ToString(), id.ToString(), billEntity.tr_type.ToString());
                        var invoice_items = f.get_bill_info_items(billEntity.comp_id.ToString(), id.ToString(), billEntity.tr_type.ToString());
                        // If the item rows do not match the saved lines, a z_status of 0 is put
                        // back to null before the 404, so the bill does not stay marked as
                        // submitting.
                        if ( invoice_items.Length == 0 || invoice_items.Length != billEntity.bill_transactions.Count)
                        {
                            if (billEntity.z_status == 0)
                            {
                                billEntity.z_status = null;
                            }
                            await _context.SaveChangesAsync();
                            return StatusCode(404,$"ERROR:Items={invoice_items.Length}:{billEntity.bill_transactions.Count}");
                        }
                        
                            var result = await _zatcaService.SubmitInvoice(_context, billEntity, dt_bill, invoice_items);
                            // Status codes above 300 are failures. A backend error that
                            // ParseBackendError can read returns its own status and detail with
                            // the bill id appended; otherwise the raw status and validation text
                            // are returned.
                            if (result.HttpStatusCode > 300)
                            {
                                var item = ZatcaService.ParseBackendError(result.ValidationStatus);
                                if (item != null)
                                {
                                    return StatusCode(item.status,
                                    item.detail + $"[{id}]"
                                    );
                                }
                                return StatusCode(result.HttpStatusCode,
                                "ERROR:Submit=" + result.ValidationStatus + " "
                                );
                            }
                    }
                }
                // Branches without a unit only get a simple UBL file, and only when the bill has
                // no qr and a non-null z_status of 0 or less.
                if (z_unit_id_ == -1)
                {
                    if (string.IsNullOrEmpty(billEntity.qr ?? ""))
                    {
                        if (billEntity.z_status <= 0)
                        {
                            ubl_xml xml_ = new ubl_xml();
                            xml_.Create_ubl_simple(new UblInputModel(f, billEntity.id));
                        }
                    }
                }

                return Json(new
                {
                    success = true,
                    url = Url.Action("Edit", "Bills", new { id = id, t = billEntity.tr_type })
                });
            } catch (System.Exception ex)
            {
                Console.WriteLine("Zatca_Submit failed: "+id.ToString()+":" + ex.Message+":"+ex.InnerException);

                return StatusCode(500, "ERROR:Submit=" + ex.Message + " ");
            }
        }


    }


}
