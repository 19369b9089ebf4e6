/*
 * Serves a bill screen: one action stores a new currency price, and three actions feed lookup
 * lists. The price action checks the session and edit permission, then picks target tables from
 * the request's tr_type. For the bill-type branches it updates the bill header and the session's
 * temporary item rows together through the db helper's transaction call; otherwise it updates
 * per-session tr_p_temps rows. It then rebuilds the top-button component from the posted form
 * model. The lookup actions build id/name queries, and DataSourceLoader applies the client's
 * paging, filtering and sorting.
 */
#pragma warning disable CS8625, CS8600
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models;
using mohaseb;
using PrileRex.Models_db;
using PrileRex.Services;

namespace PrileRex.Controllers
{

 
    public partial class BillsController : mohaseb.ControlBase
    { 

        [HttpPost, ActionName("UpdateCurrPrice")]
        public async Task<IActionResult> CurrPriceShow([FromBody] Payload_curr_price request)
        {
            if (reset_sessions_info()) return redirect_login();
            int tr_type = request.values?.tr_type ?? 0;

            // Only the permission check uses the local tr_type, which a bill_id of -2 overrides;
            // branch selection below reads request.values.tr_type directly.
            if (request.values?.bill_id == -2) tr_type = -2;
            ExternalService.VerifyPermission(_permissionService, tr_type, 0);
            if (!_permissionService.GetResult().CanEdit) return redirect_forbid();


            
            // A non-positive price returns with no writes, and so does a missing values object; a
            // null price alone compares false here and continues.
            if (request.values?.price <= 0)
                return Ok();

            DB.fun db = define_db();
            string q_bill = "";
            string q_temp = "";
            Models.UserInfoDto user = ExternalService.get_user_info();
            // These are positional placeholders for the string.Format templates: {0} currency id,
            // {1} price, {2} bill id, {4} user, {5} session id, {6} p_id.
            object[] args = new object[7];
            args[0] = request.values?.id;
            args[1] = request.values?.price;
            args[2] = request.values?.bill_id;
            args[3] = 0;
            args[4] = user.user_id;
            args[5] = SessionHelper.GetSessionId();
            args[6] = request.values?.p_id;

            if (new int[] { 1, 11, 2, 21 }.Contains(request.values?.tr_type ?? 0))
            {
                // The bill header is only targeted for a saved bill with a positive id; otherwise
                // q_bill stays empty and only the temporary rows are meant to change.
                if (request.values?.bill_id > 0)
                    q_bill = string.Format("update bills set curr_mod=1,\r\ncurr_price={1},curr_id={0} where id={2}\r\n and user_id={3} ",
                        request.values?.id, request.values?.price, request.values?.bill_id, user.user_id);
                // This matches the user's session rows that are either not yet linked to a
                // transaction or linked to a transaction of this bill. For example, with bill_id
                // 15 it matches rows whose bill_tran_id is null or belongs to bill 15.
                q_temp = string.Format("update items_temp set \r\ncurr_price={1} , curr_id={0} \r\n where user_id={4} and session_id='{5}' and (bill_tran_id is null or bill_tran_id in(select id from bill_transactions where bill_id={2}))", args);
                db.ExecuteTransaction(new string[] { q_bill, q_temp }, (Models.UserInfoDto)null);
            }
            else if (new int[] { 8, 9 }.Contains(request.values?.tr_type ?? 0))
            {
                if (request.values?.bill_id > 0)
                    q_bill = string.Format("update bills2 set\r\ncurr_price={1},curr_id={0} where id={2}\r\n and user_id={3} ",
                        request.values?.id, request.values?.price, request.values?.bill_id, user.user_id);
                q_temp = string.Format("update items_temp set \r\ncurr_price={1} , curr_id={0} \r\n where user_id={4} and session_id='{5}' and (bill_tran_id is null or bill_tran_id in(select id from bill_transactions2 where bill_id={2}))", args);
                db.ExecuteTransaction(new string[] { q_bill, q_temp }, (Models.UserInfoDto)null);
            }
            else if (new int[] { 41 }.Contains(request.values?.tr_type ?? 0))
            {
                if (request.values?.bill_id > 0)
                    q_bill = string.Format("update bills3 set curr_mod=1,\r\ncurr_price={1},curr_id={0} where id={2}\r\n and user_id={3}",
                        request.values?.id, request.values?.price, request.values?.bill_id, user.user_id);
                q_temp = string.Format("update items_temp set \r\ncurr_price={1} , curr_id={0} \r\n where user_id={4} and session_id='{5}' and (bill_tran_id is null or bill_tran_id in(select id from bill_transactions3 where bill_id={2}))", args);
                db.ExecuteTransaction(new string[] { q_bill, q_temp }, (Models.UserInfoDto)null);
            }
            else
            {
                // Two statements cover the two roles a currency can have on a row: curr_price is
                // set where curr_id matches, and p_curr_price where p_curr_id matches. Rows are
                // narrowed by bill, p_id, user and session.
                q_bill = string.Format("update tr_p_temps set curr_mod=1,\r\ncurr_price={1} where curr_id={0}  and bill_id={2} and p_id={6}\r\n and user_id={4} and session_id='{5}'", args);
                q_temp = string.Format("update tr_p_temps set curr_mod=1,\r\np_curr_price={1} where p_curr_id={0}  and bill_id={2} and p_id={6}\r\n\r\n and user_id={4} and session_id='{5}'", args);
                db.ExecuteTransaction(new string[] { q_bill, q_temp }, (Models.UserInfoDto)null);
            }

            await _context.SaveChangesAsync();

            // formData is checked before formData_doc. The posted price is copied in only when the
            // changed currency is the form's current one, so the rebuilt buttons show the new
            // rate. For example, id 3 with formData.curr_id 3 sets curr_price; id 4 leaves it
            // unchanged.
            if (request.formData != null)
            {
                if (request.values?.price > 0)
                {
                    if (request.values?.id == request.formData.curr_id)
                        request.formData.curr_price = request.values?.price;
                }
                TopButtonComponentModel model = ExternalService.get_top_button_model(_permissionService, request.formData, _context);
                return ViewComponent("TopButton", model);
            }

            if (request.formData_doc != null)
            {
                if (request.values?.price > 0)
                {
                    // The document form compares against p_curr_id and uses the overload without
                    // the context.
                    if (request.values?.id == request.formData_doc.p_curr_id)
                        request.formData_doc.p_curr_price = request.values?.price;
                }
                TopButtonComponentModel model_doc = ExternalService.get_top_button_model(_permissionService, request.formData_doc);
                return ViewComponent("TopButton", model_doc);
            }

            return Ok();
        }

        [HttpGet, ActionName("LoadCustomersByType")]
        public async Task<object> cust_select(DataSourceLoadOptions loadOptions, int tr_type)
        {
            if (reset_sessions_info()) return redirect_login();
            Models.UserInfoDto user_ = ExternalService.get_user_info();
            string filter_ = "";
            // tr_types 1 and 5 and tr_type 2 keep only customers whose acc_p_id, read as text,
            // starts with the given prefix. Any other type leaves the prefix empty, and the Length
            // check then admits every customer of the user's company.
            if (tr_type == 1 || tr_type == 5)
                filter_ = "123";
            else if (tr_type == 2)
                filter_ = "221";
            
            var src = from c in _context.customers where c.comp_id == user_.comp_id &&
                      (c.acc_p_id.ToString().StartsWith(filter_)  || filter_.Length==0)


                      select new IdName<int,string> { id = c.id, name = c.name };

            return Json(DataSourceLoader.Load(src, loadOptions));

       }

    public async Task<object> items_select_2(DataSourceLoadOptions loadOptions)
        {
            // Unlike the other actions, this one answers an expired session with a JSON string
            // instead of a login redirect.
            if (reset_sessions_info()) return Json("Not_Allowed");

            IQueryable<IdName<int?, string>> src = from u  in _context.bills3s.AsNoTracking()
                        
                        where u.tr_type == 41
                                select new IdName<int?, string>(u.item_id,u.item.name)  ;
            // Distinct collapses repeated items, so an item on many tr_type 41 rows appears once.
            return DataSourceLoader.Load(src.Distinct(), loadOptions);

        

        }
       
        public async Task<object> unit_items_select(DataSourceLoadOptions loadOptions, int? item_id)
        {
            if (reset_sessions_info()) return redirect_login();

            IQueryable<IdNameParent<int, string,int>> src = from u in _context.unit_items 
                                                  
                      where u.item_id == item_id
                      
                      select new IdNameParent<int,string,int>(u.unit_id,u.unit.name,u.item_id);
                
            return DataSourceLoader.Load(src, loadOptions);



        }

    }
}
