/*
 * Looks up a currency rate for a date and, for some transaction types, rescales the current user's
 * temporary bill lines to that rate before returning it. After the session and view-permission
 * checks, one SQL update converts the items_temp rows for this user and session that are unsaved
 * or belong to the given bill. Each group of tr_type values matches bill lines through a different
 * transactions table.
 */
using DB;
using PrileRex.Services;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;

namespace PrileRex.Controllers
{
    public partial class BillsController : mohaseb.ControlBase
    {

        [HttpPost]
        public IActionResult get_curr_price([FromBody] dynamic request)
        {
            // When reset_sessions_info returns true, the method redirects to login before any
            // permission or database work.
            if (reset_sessions_info())
                return redirect_login();

            // Permissions are set for the request's tr_type first, because the CanView check below
            // reads the service's result after this update.
            ExternalService.update_tr_type_permission(_permissionService, (int)request.tr_type, true);

            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();

            var db = define_db();

            string currency_id = ((int)request.curr_id).ToString();
            decimal curr_price = db.get_currency_price(currency_id, (string)request.date_);

            var user = ExternalService.get_user_info();

            if (new int[] { 1,11,2,21 }.Contains((int)request.tr_type))
            {
                // Each amount is converted from its stored rate to the new one. For example, a
                // price of 100 stored at rate 2 becomes 100*2/4 = 50 at rate 4, and a stored rate
                // of 0 or null counts as 1, giving 25. The new rate and currency id are then
                // written to the rows.
                string cmd = $@"update items_temp set price=price*(case when COALESCE(curr_price,0)=0 then 1 else curr_price end)/{curr_price}
,d_val=d_val*(case when COALESCE(curr_price,0)=0 then 1 else curr_price end)/{curr_price}
,t_val=t_val*(case when COALESCE(curr_price,0)=0 then 1 else curr_price end)/{curr_price}
,curr_price={curr_price} , curr_id={(int)request.curr_id} 
 where user_id={user.user_id} and session_id='{SessionHelper.GetSessionId()}' and (bill_tran_id is null or bill_tran_id in(select id from bill_transactions where bill_id={(int)request.p_id}))";

                db.ExecuteTransaction(new string[] { cmd }); 
            }
            else if (new int[] { 8, 9 }.Contains((int)request.tr_type))
            {
                // This is the same rescaling, but bill-linked rows are matched through
                // bill_transactions2.
                string cmd = $@"update items_temp set price=price*(case when COALESCE(curr_price,0)=0 then 1 else curr_price end)/{curr_price}
,d_val=d_val*(case when COALESCE(curr_price,0)=0 then 1 else curr_price end)/{curr_price}
,t_val=t_val*(case when COALESCE(curr_price,0)=0 then 1 else curr_price end)/{curr_price}
,curr_price={curr_price} , curr_id={(int)request.curr_id} 
 where user_id={user.user_id} and session_id='{SessionHelper.GetSessionId()}' and (bill_tran_id is null or bill_tran_id in(select id from bill_transactions2 where bill_id={(int)request.p_id}))";

                db.ExecuteTransaction(new string[] { cmd });

            }
            else if (new int[] { 41 }.Contains((int)request.tr_type))
            {
                // This is the same rescaling, matching bill-linked rows through
                // bill_transactions3.
                string cmd = $@"update items_temp set price=price*(case when COALESCE(curr_price,0)=0 then 1 else curr_price end)/{curr_price}
,d_val=d_val*(case when COALESCE(curr_price,0)=0 then 1 else curr_price end)/{curr_price}
,t_val=t_val*(case when COALESCE(curr_price,0)=0 then 1 else curr_price end)/{curr_price}
,curr_price={curr_price} , curr_id={(int)request.curr_id} 
 where user_id={user.user_id} and session_id='{SessionHelper.GetSessionId()}' and (bill_tran_id is null or bill_tran_id in(select id from bill_transactions3 where bill_id={(int)request.p_id}))";

                db.ExecuteTransaction(new string[] { cmd });
            } 
            // The rate is returned for every tr_type, including types that update no rows.
            return Json(curr_price);
        }
    }
}
