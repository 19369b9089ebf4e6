/*
 * Support endpoints for the bill edit screen: barcode lookup, a refresh of the top button bar,
 * quantity and document number updates, and a recalculation of the session's temp line totals.
 * They also queue a background recalculation and serve a customer lookup. Most check the session
 * first and then the permission for the posted tr_type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using PrileRex.Models_db;
using DB;
using mohaseb;
using System.Data.Common;
using PrileRex.Models;
using PrileRex.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;


namespace PrileRex.Controllers
{
    public partial class BillsController : ControlBase
    {

        /// <summary>
        /// The dynamic body must hold tr_type, barcode and comp_id; the casts throw at runtime if a
        /// member has the wrong type. Viewing the document type is enough to look up an item.
        /// </summary>
        [HttpPost]
        public IActionResult get_item_id([FromBody] dynamic request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            ExternalService.update_tr_type_permission(_permissionService, (int)request.tr_type, true);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }
            var db = this.define_db();
            string barcode_ = (string)request.barcode;
            string comp_id_ = (string)request.comp_id;

            return Json(db.get_item_id(barcode_, comp_id_));
        }

        public IActionResult RefreshTopButton([FromBody] BillViewModel request)
        {
            if (request == null)
            {
                return BadRequest("Bill model is null.");
            }

            // A null tr_type becomes 0 through GetValueOrDefault. The reply is the rendered
            // TopButton component, not JSON.
            ExternalService.update_tr_type_permission(_permissionService, request.tr_type.GetValueOrDefault(), true);

            TopButtonComponentModel component = ExternalService.get_top_button_model(_permissionService, request, _context);
            return ViewComponent("TopButton", component);
        }

        [Route("Bills/UpdateItemsQty")]
        [HttpPost]
        public IActionResult UpdateItemsQty(
            int tr_id_,
            int b_tr_id_,
            int tr_type_,
            int is_back_,
            int br_id_,
            int comp_id_,
            string bill_date_)
        {
            try
            {
                if (reset_sessions_info())
                {
                    return redirect_login();
                }
                ExternalService.update_tr_type_permission(_permissionService, tr_type_, true);
                if (!_permissionService.GetResult().CanView)
                {
                    return redirect_forbid();
                }
                Console.WriteLine($"UpdateItemsQty:{tr_id_}:{bill_date_}");
                var db = this.define_db();
                // update_cnf_params must run first, because it fills ViewBag.sys_conf, and index
                // 25 is passed to update_item_qty.
                this.update_cnf_params();
                ExternalService.update_item_qty(
                    db,
                    tr_id_,
                    b_tr_id_,
                    tr_type_,
                    is_back_,
                    br_id_,
                    ViewBag.sys_conf[25],
                    bill_date_
                );
                string doc_no_bills = null;
                // A next document number is only computed for types 1 and 2; other types return
                // doc_no_bills as null.
                if (tr_type_ == 1 || tr_type_ == 2)
                {
                    doc_no_bills = ExternalService.get_doc_no_bills(db, comp_id_, tr_type_, br_id_, is_back_);
                }
                return Json(new { success = true, doc_no_bills });
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Server error: {ex.Message}:{ex.InnerException}");
                return StatusCode(500, "Server error: " + ex.Message);
            }
        }

        [Route("Bills/UpdateBillTotal")]
        [HttpPost]
        public IActionResult UpdateBillTotal(
            string d_val_,
            string cost2_,
            string curr_id_,
            string discount_id_,
            string bill_no_)
        {
            try
            {
                if (reset_sessions_info())
                {
                    return redirect_login();
                }


                // خاص لسند الصرف والانصراف إذا كان مرتبط بمرتجع مشتريات أو إذن رد مشتريات

                // الحصول على المبالغ من الفاتورة الأصلية حسب حالة الفاتورة الصراف الانصراف
                // في حالة سند صرف يتم الحصول على القيمة من إذن رد المشتريات
                // في حالة سند إنصراف يتم الحصول على القيمة من مرتجع المشتريات
                string new_cost2_ = cost2_;
                // A bill_no_ of "0" means no original bill is linked, and the submitted cost2_ is
                // used as is. Otherwise the original's cost2 is scaled by the return share. With
                // cost2_back 100 and per 0.25 the result is 25.00. If per gave more than the
                // original, as 1.2 giving 120, the submitted cost2_ is kept instead.
                if (bill_no_ != "0")
                {
                    int round = DB.fun.get_web_conf2("round");
                    decimal per = get_back_bill_per(bill_no_.ToString());
                    var totals = get_back_bill_cost_discount(bill_no_.ToString());
                    decimal cost2_back = totals.Item1;
                    decimal discount_back = totals.Item2;
                    int discount_id_back = totals.Item3;
                    decimal d_val_back = totals.Item4;
                    new_cost2_ = Math.Round(cost2_back * per, round).ToString();

                    if (Convert.ToDecimal(new_cost2_) > Convert.ToDecimal(cost2_back))
                    {
                        new_cost2_ = cost2_;
                    }
                }
                // The count returned by update_total is not used. The reply carries the cost value
                // that was applied.
                var ret = DataProvider.update_total(d_val_, new_cost2_, curr_id_, discount_id_);

                return Json(new { success = true, cost2_ = new_cost2_ });
            }
            catch (Exception ex)
            {
                
                return StatusCode(500, "Server error: " + ex.Message);
            }
        }


        /// <summary>
        /// Runs recreate_items_calc later on the queue's worker rather than in the request. The fun
        /// instance is captured and used after the request has returned.
        /// </summary>
        public void update_items_calc_thread(fun f)
        {
            _taskQueue.QueueBackgroundWorkItem(async (provider, token) =>
            {
                f.recreate_items_calc();
                await Task.CompletedTask;
            });
        }

        [HttpGet]
        public IActionResult CustomersLookup(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            var queryableData =
                from i in _context.customers
                orderby i.name
                select new { i.id, i.name };

            // DataSourceLoader applies the grid's paging, sorting and filtering from loadOptions
            // to the id and name query before it runs.
            return Json(DataSourceLoader.Load(queryableData, loadOptions));
        }

    }
}
