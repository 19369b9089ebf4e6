/*
 * Loads one bill header for editing, or builds a new one that can be prefilled from an order, and
 * returns it as a partial view. The query value "t" selects the transaction type, which must be in
 * a fixed list, and the permission service is set up for that type before view rights are checked.
 * An existing bill is read with its related records, limited to the user's company and to users
 * accepted by check_user, and mapped into a BillViewModel. The header is then kept in
 * ViewBag.bill_hdr, which every later step reads and replaces. After the temporary items table and
 * config values are refreshed, a new header comes from get_empty_bill, and the query value "r" can
 * copy header fields and item lines from a production order or an offer. Item quantities and
 * totals are recalculated last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Threading.Tasks;
using DB;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using mohaseb;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrileRex.Controllers;

public partial class BillsController : ControlBase
{
    public async Task<IActionResult> Edit(int? id)
    {
        // When reset_sessions_info reports true, the user is sent to login before any query value
        // is read.
        if(reset_sessions_info()){return redirect_login();} 


    #region get request parameters
        // A missing or non-numeric "t" leaves tr_type at 0, which is not in the allowed list, so
        // it yields NotFound.
        int.TryParse(HttpContext.Request.Query["t"], out int tr_type);
        if (!new[] { 1, 2, 11, 21, 211, 3,31,4 }.Contains(tr_type)){ return NotFound();}      
    #endregion
   
    

    #region Permissions
        // The permission service is updated for this tr_type first, so the CanView check below
        // applies to that transaction type.
        ExternalService.update_tr_type_permission(_permissionService,tr_type, true);
        if (id == null || tr_type==0)
        {
            return NotFound();
        }

        if (!_permissionService.GetResult().CanView)
        {
            return redirect_forbid();
        }

    #endregion

    #region Initilize

        fun f = define_db();
                
        // An id of 0 means a new bill: the lookup is skipped and ViewBag.bill_hdr is filled later
        // by get_empty_bill.
        if (id != 0)
        {
            var user_= ExternalService.get_user_info();
            // When r_user_id is null, the current user's id is passed to check_user in its place.
            // The Include calls load the related rows whose names are copied into the view model.
            var bill = await _context.bills
                    .Include(b => b.tr_typeNavigation)
                    .Include(b => b.customer1)
                    .Include(b => b.br)
                    .Include(b => b.curr)
                    .Include(b => b.bill_typeNavigation)
                    .Include(b => b.cc_customer) // Include the cc_customer relationship
                    .Include(b=>b.z_statusNavigation)
                    .Where((b) => b.id == id && PgFuncs.check_user(b.r_user_id??user_.user_id, user_.user_id) && b.comp_id == user_.comp_id)
                    .ToListAsync()
                    ;

            // The mapping runs in memory. paid_amount is set to 0 when bill_type is 1, b_tr_id is
            // set to 0 when bill_no is null, and cus_vat_no is an empty string when there is no
            // customer.
            var model = bill.AsEnumerable().Select(b => new BillViewModel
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
                curr_mod = b.curr_mod,
                d_amount = b.d_amount,
                d_val = b.d_val,
                discount_id = b.discount_id,
                cost_id = b.cost_id,
                tax_amount = b.tax_amount,
                is_back = b.is_back,
                curr_price = b.curr_price,
                bill_no2 = b.bill_no2,
                paid_amount =b.bill_type==1?0: b.paid_amount,
                cost2 = b.cost2,
                b_tr_id = b.bill_no ?? 0,
                remarks = b.remarks,
                def_tax_id = ExternalService.get_def_tax_id(_context),
                adj_id=b.adj_id,
                to_br_id = b.to_br_id == null ? null : b.to_br_id,
                param2 =  b.param2,
                cus_vat_no = b.cus_id.GetValueOrDefault() != 0 && b.customer1 != null ? b.customer1.vat_no ?? "" : "",
                z_unit_id=b.z_unit_id,
                qr=b.qr,
                z_status=b.z_status,
                z_status_name=b.z_statusNavigation?.name
            }).ToList();


            if (model != null)
    #endregion
            {

                // If no row passed the id, company and user filter, the header is null and the
                // request is redirected to forbid rather than NotFound.
                ViewBag.bill_hdr = model.FirstOrDefault();
                if (ViewBag.bill_hdr== null)
                {
                    return redirect_forbid();
                }
            }
        }
        // This runs for both new and existing bills, so it gets id 0 for a new one.
        await ExternalService.Update_Items_tempProcedureAsync(f, id, tr_type);
        update_cnf_params();
        
        // The header is still null here only when id was 0.
        if (ViewBag.bill_hdr==null)
        {
            ViewBag.bill_hdr = get_empty_bill();
    #region Insert from Order Request
            // A missing or invalid "r" parses to 0, so no order data is copied.
            int.TryParse(HttpContext.Request.Query["r"], out int order_id_);
            if (order_id_ > 0)
            {
                #region Production Order
                // The source order is read from bills3s with tr_type 42 in the same company. Its
                // br_id1 becomes the bill's branch, and that branch is also used for the new
                // document number.
                if (tr_type == 21) // production order
                {
                    BillViewModel hdr = ViewBag.bill_hdr as BillViewModel;
                    // int.Parse throws if either session value is missing or not numeric.
                    int comp_id_ = int.Parse(SessionHelper.GetSessionValue("comp_id"));
                    int user_id_ = int.Parse(SessionHelper.GetSessionValue("user_id"));
                    var order_ = _context.bills3s
                                .Where(c => c.tr_type == 42 && c.id == order_id_ && c.comp_id == comp_id_).FirstOrDefault();
                    hdr.br_id = order_.br_id1;
                    hdr.curr_id = order_.curr_id;
                    hdr.remarks = $"توريد لأمر إنتاج # {order_.bill_no2}";
                    hdr.cc_cus_id=order_.cc_cus_id;
                    // get_doc_no_bills returns text, which is parsed into the numeric bill_no2.
                    hdr.bill_no2= int.Parse(ExternalService.get_doc_no_bills(f,comp_id_,hdr.tr_type.GetValueOrDefault(),order_.br_id1.GetValueOrDefault(),0));

                    hdr.order_id = order_id_;
                    // The ids and the session id are passed as strings to add the order's item
                    // balances to the item lines.
                    get_item_order_balance_insert(f, order_id_.ToString(), order_.br_id1.ToString(), comp_id_.ToString(), SessionHelper.GetSessionId(), user_id_.ToString());


                    ViewBag.bill_hdr = hdr;
                }
                #endregion
                #region Invoice Offer
                else if (tr_type == 1 || tr_type == 2) // invoice offer
                {
                    BillViewModel hdr = ViewBag.bill_hdr as BillViewModel;
                    int comp_id_ = int.Parse(SessionHelper.GetSessionValue("comp_id"));
                    int user_id_ = int.Parse(SessionHelper.GetSessionValue("user_id"));
                    // tr_type 1 reads offers of type 8, and tr_type 2 reads offers of type 9.
                    int tr_type_ = tr_type == 1 ? 8 : 9;
                    var order_ = _context.bills2s
                                .Where(c => c.tr_type == tr_type_ && c.id == order_id_ && c.comp_id == comp_id_).FirstOrDefault();
                    hdr.br_id = order_.br_id;

                    hdr.bill_no2 = int.Parse(ExternalService.get_doc_no_bills(f,comp_id_,tr_type,order_.br_id.GetValueOrDefault(),0));

                    hdr.cus_id = order_.cus_id;
                    hdr.curr_id = order_.curr_id;
                    hdr.curr_price = order_.curr_price;
                    // For example, an offer curr_price of 3.5 gives curr_mod 1, while 0 or null
                    // gives 0.
                    hdr.curr_mod = order_.curr_price>0?1:0;
                    hdr.d_val = order_.d_val;
                    hdr.d_amount = order_.d_amount;
                    hdr.discount_id = order_.discount_id;
                    hdr.remarks = order_.remarks;
                    get_item_offer_insert(f, order_id_.ToString(), comp_id_.ToString(), SessionHelper.GetSessionId(), user_id_.ToString());
                    ViewBag.bill_hdr = hdr;
                }
                #endregion
            }
            #endregion
        }

        // These values are cast from the dynamic ViewBag header, which is the loaded bill, the
        // empty bill or the prefilled one.
        int b_tr_id = (int)ViewBag.bill_hdr.b_tr_id;        
        ExternalService.update_item_qty(f, (int)ViewBag.bill_hdr.id, b_tr_id, (int)ViewBag.bill_hdr.tr_type, (int)ViewBag.bill_hdr.is_back, (int)ViewBag.bill_hdr.br_id, ViewBag.sys_conf[25], ExternalService.convert_date_format((DateOnly)ViewBag.bill_hdr.date_)); 
        // Totals are recalculated after the quantities are updated, so they use the new amounts.
        update_items_calc_thread(f);     
        return PartialView(ViewBag.bill_hdr as BillViewModel);


    }
}
