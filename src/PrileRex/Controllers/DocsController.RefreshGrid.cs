/*
 * Refreshes a document grid row on POST. After session and permission checks, it either resets
 * pricing fields on the caller's temporary row or calls update_doc_total. It then returns the
 * resulting row id as JSON.
 */
using DB;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Patterns;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models;
using PrileRex.Services;
using Org.BouncyCastle.Crypto;
using System.Runtime;

namespace PrileRex.Controllers
{
    public partial class DocsController:mohaseb.ControlBase
    {
        /// <summary>
        /// Clears the price and currency-modifier columns and sets both dates and the currency id
        /// on the tr_p_temps row for p_id, limited to the current session and user.
        /// </summary>
        void update_daily_total(dynamic model_)
        {
            fun db = define_db();
            UserInfoDto user_info = ExternalService.get_user_info();
            // Single quotes in the currency id are doubled before embedding. The session id and
            // user id fill the {0} and {1} placeholders.
            String update_query = String.Format("update tr_p_temps set "
                + "curr_price=0,"
                + "p_date=date('" + ExternalService.convert_date_format((DateOnly)model_.p_date) + "'),"
                + "date_=date('" + ExternalService.convert_date_format((DateOnly)model_.p_date) + "'),"
                + "p_curr_id='" + Convert.ToString(model_.p_curr_id).Replace("'", "''") + "'"
                + ",p_curr_price=0,curr_mod=0"
                + "   where p_id=" + (int)model_.p_id + " and session_id='{0}' and user_id={1}"
                ,
                SessionHelper.GetSessionId(),
                user_info.user_id);
            int res = db.excute_query_update_del(update_query);
        }
        [HttpPost]
        public IActionResult refresh_doc_grid([FromBody]dynamic request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            int bill_id = (int)request.bill_id;
            // Only bill ids -2 and -3 are served; any other gets 404.
            if (!new int[2] { -2, -3 }.Contains(bill_id))
            {
                return NotFound();
            }
            // For -2, tr_type is fixed and request.tr_type is never read.
            int tr_type= bill_id == -2 ? -2 : (int)request.tr_type;
            int p_id = (int)request.p_id;
            ExternalService.update_tr_type_permission(_permissionService, tr_type,true);
            // A positive p_id needs edit permission and zero needs add permission; a negative p_id
            // passes both checks.
            if (!_permissionService.GetResult().CanEdit && p_id > 0)
            {
                return redirect_forbid();
            }
            if (!_permissionService.GetResult().CanAdd && p_id == 0)
            {
                return redirect_forbid();
            }
            // For -3, this becomes the id that update_doc_total returns.
            int doc_p_id = p_id;
            if (bill_id == -2)
            {
                update_daily_total(request);
            }else if (bill_id == -3)
            {
                doc_p_id = update_doc_total(request);
            }
            return Json(new OneValue<int>(doc_p_id));
        }
    }
}
