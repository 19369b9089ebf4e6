/*
 * Two POST endpoints of the bills controller. Each reads a JSON body, returns a login redirect
 * when reset_sessions_info reports true, rejects unlisted transaction types, and loads config and
 * per-type permissions before reading _permissionService.GetResult(). get_bill_no2 fetches a bill
 * document number, runs an item quantity update and returns the number. get_bill_qr_visible
 * returns three booleans derived from the branch's unit id and the bill's fields.
 */
using DB;
using Microsoft.AspNetCore.Mvc;
using mohaseb;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static PrileRex.Services.ExternalService;

namespace PrileRex.Controllers
{

    public partial class BillsController : mohaseb.ControlBase
    {

        [HttpPost]
        public async Task<IActionResult> get_bill_no2([FromBody] BillNoRequest request)
        {
            if (reset_sessions_info()) return redirect_login();
            // Only types 1 and 2 get past here.
            if (!new[] { 1, 2 }.Contains(request.tr_type_)) return redirect_forbid();
            update_cnf_params();
            // The permissions for this type must be loaded before GetResult is read on the next
            // line.
            update_tr_type_permission(_permissionService, request.tr_type_, true);
            if (!_permissionService.GetResult().CanView) return redirect_forbid();

            fun db = define_db();
            string result = ExternalService.get_doc_no_bills(db,
                request.comp_id_,
                request.tr_type_,
                request.br_id_,
                request.is_back_);
            // This runs after the number is fetched, and its outcome does not change the JSON,
            // which is always the string from get_doc_no_bills.
            ExternalService.update_item_qty(db,
                0,
                request.b_tr_id_,
                request.tr_type_,
                request.is_back_,
                request.br_id_,
                ViewBag.sys_conf[25],
                request.bill_date);
            return Json(result);
        }



        [HttpPost]
        public async Task<IActionResult> get_bill_qr_visible([FromBody] BillQrRequest request)
        {
            if (reset_sessions_info()) return redirect_login();
            // Only type 1 is accepted here.
            if (!new[] { 1 }.Contains(request.tr_type_)) return redirect_forbid();
            update_cnf_params();
            update_tr_type_permission(_permissionService, request.tr_type_, true);
            // All flags start false, so any path that skips setting one reports false for it.
            bool visible_qr = false;
            bool visible_qr_message = false;
            bool visible_qr_error = false;

            if (!_permissionService.GetResult().CanEdit)
                return Json(new
                {
                    visible_qr,
                    visible_qr_message,
                    visible_qr_error,
                });

            fun db = define_db();

            if (request.tr_type_ == 1 && _permissionService.GetResult().CanEdit)
            {
                if (request.id > 0)
                {

                    // A return of -1 is taken as no unit on the branch; with -1 and an empty or
                    // null qr, only visible_qr becomes true, while -1 with a non-empty qr leaves
                    // all three false.
                    int z_unit_id = PrileRex.Services.ExternalService.get_z_unit_id(_context, request.br_id_);

                    if (z_unit_id == -1 && string.IsNullOrEmpty(request.qr))
                    {
                        visible_qr = true;
                    }
                    else if (z_unit_id != -1)
                    {

                        // With a unit on the branch, a flag is raised only when the bill has its
                        // own unit id above zero and a status of zero or less; a null cus_vat_no
                        // counts as having none.
                        if (request.z_unit_id_.GetValueOrDefault() > 0)
                        {
                            if (request.z_status_.GetValueOrDefault() <= 0)
                            {
                                // At most one flag is set per call: error when a VAT number is
                                // present, otherwise message.
                                if (!string.IsNullOrEmpty(request.cus_vat_no))
                                {
                                    visible_qr_error = true;
                                }
                                else
                                {
                                    visible_qr_message = true;
                                }
                            }
                        }
                    }
                }
            }


            return Json(new
            {
                visible_qr,
                visible_qr_message,
                visible_qr_error,
            });
        }
    }


}
