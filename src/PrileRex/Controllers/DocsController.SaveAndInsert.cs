/*
 * Turns the per-session draft lines in tr_p_temps into posted rows in the transactions table, for
 * two kinds of document: cash vouchers (bill_id -3, tr_type 5 or 6) and journal entries (bill_id
 * -2). InsertItem adds draft lines for the current user and session, and GetItems reads them back
 * for the grid. Edit checks permission, licence and currency prices, then hands off to doc_save or
 * daily_save. Each of those builds raw SQL from a shared positional args array and runs it as one
 * database transaction. An empty string from a save method means success; any other string is
 * returned to the client as an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using mohaseb;
using Npgsql;
using System.Data;
using DevExtreme.AspNet.Data;
using Newtonsoft.Json;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;

namespace PrileRex.Controllers
{
    public partial class DocsController : ControlBase
    {

        /// <summary>
        /// Posts a cash voucher and returns an empty string on success or an error text. It rejects
        /// an unknown cash account or a reference number already used, then rewrites the draft
        /// lines and copies them into transactions. It also adds one balancing row on the cash
        /// account.
        /// </summary>
        string doc_save(bool reset, DocViewModel model_)
        {

            DB.fun db = define_db();
            string message = "";
            var user_ = ExternalService.get_user_info();
            // The cash account is looked up by id within the user's company; only its name is
            // kept, because the SQL later finds the id again by name and company.
            var cash_name = _context.customers.Where
        (c => c.comp_id == user_.comp_id && c.id == model_.cash_id).FirstOrDefault()?.name;
            if (cash_name == null)
            {
                return "الصندوق غير موجود";
            }
            // Checks for a duplicate reference number for this type, document, cash name and
            // company. For a new document (p_id 0) a second check runs against the freshly issued
            // id.
            if (db.get_doc_tr_id_check3(model_.p_ref_no.ToString(), model_.tr_type.GetValueOrDefault(), model_.p_id.ToString(),
                cash_name, user_.comp_id.ToString()) > 0)
            {
                return "رقم السند مستخدم سابقا";

            }
            string p_tr_id = "";
            if (model_.p_id == 0)
            { 
                p_tr_id= ExternalService.get_doc_tr_id2(db);
                if (db.get_doc_tr_id_check2(model_.p_ref_no.ToString(), model_.tr_type.GetValueOrDefault(), p_tr_id, user_.comp_id.ToString()) > 0)
                {
                    return "رقم السند مستخدم سابقا";

                }
            }

            // Positional values shared by every String.Format below. 0 is the document id and 1 is
            // the pending amount from get_doc_account_pending. 2 to 4 are remarks, reference and
            // date, 5 is bill_id -3 and 6 is tr_type. 7 to 9 are cash name, session and user, 10
            // is comp_id and 11 is r_user_id. 12 to 14 are cc_cus_id, pay_id and the temp-row
            // p_id. Single quotes are doubled so text fits inside quoted SQL literals.
            object[] args = new object[15]
{model_.p_id==0? p_tr_id : (object)model_.p_id,
 db.get_doc_account_pending(SessionHelper.GetSessionId(),
 user_.user_id.ToString(),model_.p_id.ToString(),
 user_.comp_id.ToString()),
 model_.p_remarks!=null? model_.p_remarks.Replace("'", "''") : "",
                model_.p_ref_no?.ToString().Replace("'", "''"),
                ExternalService.convert_date_format((DateOnly)model_.p_date),
                "-3",
                model_.tr_type,
                cash_name?.Replace("'", "''"),
                SessionHelper.GetSessionId()
                ,user_.user_id
                ,user_.comp_id
                ,user_.user_id
                ,model_.p_cc_cus_id
                ,model_.pay_id.GetValueOrDefault()
                ,model_.new_p_id==0? p_tr_id : (object)model_.new_p_id
                             };

            // When editing, the recording user already stored on the posted rows replaces the
            // current user in slot 11, so re-posting keeps the original r_user_id.
            if (model_.p_id > 0)
            {
                args[11] = db.excute_query(String.Format("select distinct r_user_id from transactions where p_id={0} and comp_id={10} \r\n   and bill_id=-3 and p_id<>0", args));
            }
            // An empty cost-centre value becomes the literal text null, so the unquoted {12} in
            // insert_cash_sql still forms valid SQL.
            if (args[12] == null || args[12].ToString().Length == 0) { args[12] = "null"; }
            // For an existing document the draft rows are matched on slot 14 and only the header
            // fields are refreshed.
            string update_sql = String.Format("update tr_p_temps set\r\np_amount={1},p_remarks='{2}',p_ref_no='{3}',p_date=date('{4}'),date_=date('{4}'),bill_id='{5}',tr_type='{6}',\r\ncash_id=(select id from customers where name='{7}' and comp_id='{10}'),pay_id={13}\r\nwhere p_id={14} and session_id='{8}' and user_id='{9}'\r\n", args);
            if (model_.p_id == 0)
            {
                // For a new document the draft rows still carry p_id 0; this version also stamps
                // them with the new id from slot 0.
                update_sql = String.Format("update tr_p_temps set\r\np_id={0},p_amount={1},p_remarks='{2}',p_ref_no='{3}',p_date=date('{4}'),date_=date('{4}'),bill_id='{5}',tr_type='{6}',\r\ncash_id=(select id from customers where name='{7}' and comp_id='{10}'),pay_id={13}\r\nwhere p_id=0 and session_id='{8}' and user_id='{9}'\r\n", args);
            }
           

            // Removes the previously posted rows of this voucher so that the inserts below replace
            // them rather than add to them.
            string delete_sql = String.Format("delete from transactions \r\nwhere p_id={0} and comp_id='{10}' and bill_id=-3 and p_id<>0 ", args);
            #region
            // Copies every draft line of this session into transactions, using r_user_id from slot
            // 11 and comp_id from slot 10.
            string insert_sql = String.Format("insert into transactions(p_id,p_amount,p_remarks,p_ref_no\r\n    ,cus_id,t_cus_id,out,\"in\",curr_id,p_curr_id,bill_id,remarks,date_,\r\n    p_date,curr_price,p_curr_price,tr_type,cash_id,curr_mod ,param1,param2,user_id,r_user_id,comp_id\r\n,cc_cus_id,pay_id,cheque_no,cheque_date)\r\n\r\n    select p_id,p_amount,p_remarks,p_ref_no\r\n,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,date_,p_date,curr_price,p_curr_price,tr_type,\r\ncash_id,curr_mod ,param1,param2,user_id,{11},{10} ,cc_cus_id,pay_id,cheque_no,cheque_date\r\n     from tr_p_temps where p_id={14} and session_id='{8}' and user_id='{9}' ", args);
          
            // Adds the cash-side row. The customer is the cash account, the amount is the pending
            // amount from slot 1 and the direction is in_ * -1, so it is the opposite of the line.
            // The remarks are built as type name, then "/" plus remarks when present, then "#"
            // plus the reference. The limit keeps it to a single row even when there are several
            // draft lines.
            string insert_cash_sql = String.Format("insert into transactions(p_id,p_amount,p_remarks,p_ref_no\r\n          ,cus_id,t_cus_id,out,\"in\",curr_id,p_curr_id,bill_id,remarks,date_,\r\n          p_date,curr_price,p_curr_price,tr_type,cash_id,curr_mod,param2,user_id,r_user_id,comp_id\r\n,p_cc_cus_id,pay_id)\r\n          select p_id,p_amount,p_remarks,p_ref_no\r\n          ,cash_id,t_cus_id\r\n          ,'{1}',in_*-1,\r\n          p_curr_id, p_curr_id\r\n          , bill_id, \r\n(select name from tran_type where id={6})||\r\n(case when p_remarks=null or p_remarks='' then '' else\r\n'/' || p_remarks end)\r\n          || '#' || p_ref_no,\r\n          date_, p_date,\r\n          p_curr_price, p_curr_price\r\n          , tr_type, cash_id, curr_mod, param2,user_id,{11},{10},{12},{13}\r\n           from tr_p_temps where p_id={14} and session_id='{8}' and user_id='{9}' \r\norder by p_id desc limit 1 ", args);
            #endregion

            // Loads the permissions for this tr_type into _permissionService before CanEdit or
            // CanAdd is read below.
            ExternalService.update_tr_type_permission(_permissionService, model_.tr_type.GetValueOrDefault(), true);

            int out_ = 0;

            // Editing runs update, delete and both inserts. A new voucher skips the delete. If the
            // permission is missing, nothing runs and out_ stays 0.
            if (model_.p_id > 0)
            {
                if (_permissionService.GetResult().CanEdit)
                    out_ = db.ExecuteTransaction(new[] {
                 update_sql,
                delete_sql,
                insert_sql,insert_cash_sql
 },
                 ExternalService.get_user_info());


            }
            else
            {
                if (_permissionService.GetResult().CanAdd)
                    out_ = db.ExecuteTransaction(new[] {
                 update_sql,
               insert_sql,insert_cash_sql
 },
                        ExternalService.get_user_info());

            }

            // A zero result, whether from a failed transaction or a missing permission, is
            // reported as "r:0:" followed by the DB error, p_id, the issued id and new_p_id.
            if (out_ == 0)
            {
                return $"r:{out_}:{DB.fun.error}:{model_.p_id}:{p_tr_id}:{model_.new_p_id}";

            }

            return message;
        }

        /// <summary>
        /// Posts a journal entry (bill_id -2). It rejects a reused reference number or unbalanced
        /// draft lines, then replaces the posted rows with the current drafts in one transaction.
        /// It returns an empty string on success.
        /// </summary>
        string daily_save(bool reset, DocViewModel model_)
        {
            int cc1 = 1;
            DB.fun db = define_db();
            String message = "";

            var user_ = ExternalService.get_user_info();
            string p_tr_id = "";
            // The reference number must be unused for bill_id -2 in this company. For a new entry
            // it is checked again against the newly issued id.
            if (db.get_doc_tr_id_check4(model_.p_ref_no.ToString(), -2, model_.p_id.ToString(), user_.comp_id.ToString()) > 0)
                {
                    return "رقم القيد مستخدم سابقا";

                }
            if (model_.p_id == 0)
            {
                p_tr_id = ExternalService.get_doc_tr_id2(db);
                if (db.get_doc_tr_id_check(model_.p_ref_no.ToString(), -2, p_tr_id, user_.comp_id.ToString()) > 0)
                {
                    return "رقم القيد مستخدم سابقا";

                }
            }
                // The number of decimal places used both in the balance query and when the
                // difference is shown.
                int round_ = DB.fun.get_web_conf2("round_");

                // Computes credits (in_ = 1) minus debits (in_ = -1), each multiplied by
                // curr_price, with a price of 0 treated as 1, and rounds to round_ places. For
                // example, credit 100 at price 0 and debit 99.5 at price 0 give a difference of
                // 0.5.
                string q_diff = String.Format("select round(round(sum(case when in_=1 then out\r\n" +
                    "*(case when curr_price=0 then 1 else curr_price end) else 0 end),{0})\r\n" +
                    "-round(sum(case when in_=-1 then out\r\n" +
                    "*(case when curr_price=0 then 1 else curr_price end) else 0 end),{0}),{0}) diff_\r\n" +
                    "from tr_p_temps where p_id={1} and user_id={2} and session_id='{3}'  ",
                round_, model_.p_id, model_.user_id, SessionHelper.GetSessionId());
                var diff_ = Math.Abs(Convert.ToDecimal(db.excute_query(q_diff)));
                // The entry is refused when the two header totals differ or the lines do not net
                // to zero; the message is the formatted difference followed by the Arabic
                // not-balanced text.
                if (model_.p_amount != model_.p_amount2 || diff_>0)
                {
                    var diff_show = ExternalService.format_number(diff_);

                    // With a document price above 1, the difference is shown in document currency
                    // when it is still non-zero after dividing. For example, 1500 / 1500 = 1.00.
                    // If it rounds to zero, as 0.5 / 1500 does, the raw figure is shown with the
                    // name of currency id 0 instead.
                    if (model_.p_curr_price > cc1)
                    {
                         if (Math.Round((decimal)(diff_ / model_.p_curr_price),round_)>0)
                        {
                            diff_show = ExternalService.format_number(Math.Round((decimal)(diff_ / model_.p_curr_price),round_));
                        }
                        else { diff_show = diff_show + " " + ExternalService.get_curr_name_by_id(db, 0); }
                        
                    }
                    return diff_show + ":غير متزن";
                }


                // Positional SQL values. 0 is the id, 1 the amount, 2 to 4 remarks, reference and
                // date, and 5 is bill_id -2. Slots 6 and 7 are unused by the formats below. 8 to
                // 11 are session, user, comp_id and r_user_id.
                object[] args = new object[12]
    {model_.p_id==0? p_tr_id : (object)model_.p_id, model_.p_amount,
                    model_.p_remarks!=null? model_.p_remarks.Replace("'", "''") : "",
                    model_.p_ref_no?.ToString().Replace("'", "''"),
                    ExternalService.convert_date_format((DateOnly)model_.p_date),
                    "-2",
                    null,
                    null,
                    SessionHelper.GetSessionId(),
                     user_.user_id,user_.comp_id,user_.user_id };
                // As in doc_save, an edit keeps the r_user_id already stored on the posted rows.
                if (model_.p_id > 0)
                {
                    args[11] = db.excute_query(String.Format("select distinct r_user_id from transactions where p_id={0} and comp_id={10} \r\n   and bill_id=-2 and p_id<>0", args));
                }
                string update_sql = String.Format("update tr_p_temps set\r\np_amount={1},p_remarks='{2}',p_ref_no='{3}',p_date=date('{4}'),date_=date('{4}'),bill_id='{5}'\r\nwhere p_id={0} and session_id='{8}' and user_id='{9}'\r\n", args);
                // New entries match drafts that still have p_id 0 and bill_id -2, and give them
                // the issued id.
                if (model_.p_id == 0)
                {
                    update_sql = String.Format("update tr_p_temps set\r\n                p_id={0} ,p_amount={1},p_remarks='{2}',p_ref_no='{3}',p_date=date('{4}'),date_=date('{4}'),bill_id='{5}'\r\n                where p_id=0 and bill_id={5} and session_id='{8}' and user_id='{9}'\r\n                ", args);
                }


                // Deletes the posted journal rows for this p_id so that the insert replaces them.
                string delete_sql = String.Format("delete from transactions \r\nwhere p_id={0} and comp_id='{10}' and bill_id=-2 and p_id<>0 \r\n", args);
                #region
                // Copies the draft lines into transactions; unlike vouchers, no balancing cash row
                // is added, because the lines must already net to zero.
                string insert_sql = String.Format("insert into transactions(p_id,p_amount,p_remarks,p_ref_no\r\n    ,cus_id,t_cus_id,out,\"in\",curr_id,p_curr_id,bill_id,remarks,date_,\r\n    p_date,curr_price,p_curr_price,curr_mod ,param1,param2,user_id,r_user_id,comp_id,cc_cus_id)\r\n\r\n    select p_id,p_amount,p_remarks,p_ref_no\r\n,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,date_,p_date,curr_price,p_curr_price,\r\ncurr_mod ,param1,param2,user_id,{11},{10} ,cc_cus_id\r\n     from tr_p_temps where p_id={0} and session_id='{8}' and user_id='{9}' ", args);
                #endregion
                int out_ = 0;
                if (model_.p_id > 0)
                {
                    if (_permissionService.GetResult().CanEdit)
                        out_ = db.ExecuteTransaction(new[] {
                 update_sql,
                delete_sql,
                insert_sql
 }, ExternalService.get_user_info());

                }
                else
                {
                    if (_permissionService.GetResult().CanAdd)
                        out_ = db.ExecuteTransaction(new[] {
                 update_sql,
               insert_sql
 }, ExternalService.get_user_info());
                }

                // A failed transaction or a missing permission yields "r:0:" followed by p_id and
                // the issued id.
                if (out_ == 0)
                    {
                        return $"r:{out_}:{model_.p_id}:{p_tr_id}";
                    }

           
                return message;
        }

        /// <summary>
        /// Saves the document posted from the form. It passes only when tr_type is 5 or 6 or
        /// bill_id is -2 or -3. Journal permissions are keyed on -2, voucher permissions on
        /// tr_type. It then checks the licence and currency prices and dispatches on bill_id. On
        /// success it redirects to a blank form of the same type.
        /// </summary>
        [HttpPost]
        public IActionResult Edit([FromForm] DocViewModel model, string BillTransactionsJson)
        {
            try
            {
                #region

                if (reset_sessions_info()) { return redirect_login(); }
                var tr_type = Convert.ToInt32(model.tr_type);
                var bill_id = Convert.ToInt32(model.bill_id);
                if (!new int[] { 5, 6 }.Contains(tr_type) && !new int[] { -2, -3 }.Contains(bill_id))
                { return redirect_forbid(); }
                ExternalService.update_tr_type_permission(_permissionService, bill_id == -2 ? -2 : tr_type, true);
                // Both p_id and p_date are needed; p_id 0 means a new document and needs CanAdd, a
                // positive p_id needs CanEdit.
                if (model.p_id == null || model.p_date == null) return NotFound();
                if (!_permissionService.GetResult().CanEdit && model.p_id > 0) { return redirect_forbid(); }
                if (!_permissionService.GetResult().CanAdd && model.p_id == 0) { return redirect_forbid(); }

                DB.fun t1 = define_db();
                if (!t1.check_lisence()) { return redirect_activate(); }

                #endregion
                try
                {

                    // The two currency-price checks must agree, because cc44 is always 0. Any
                    // mismatch is reported as a missing currency price.
                    int cc = ExternalService.check_curr_price_exist
(model.p_curr_id.ToString(), model.p_date.ToString(), model.bill_id, model.tr_type, model.user_id);
                    int cc33 = ExternalService.check_curr_price_exist2
(model.p_curr_id.ToString(), model.p_date.ToString(), model.bill_id, model.tr_type, model.user_id);
                    int cc44 = 0;
                    if (cc33 != cc + cc44)
                    {
                        return BadRequest(new { r = "لايوجد سعر للعملة " });
                    }
                    string message = "";
                    // A non-empty string from a save method is an error text and goes back as
                    // BadRequest with field r.
                    if (model.bill_id == -3)
                    {
                        message = doc_save(true, model);
                        if (message.Length > 0)
                        {
                            return BadRequest(new { r = message });
                        }
                    }
                    else if (model.bill_id == -2)
                    {
                        message = daily_save(true, model);
                        if (message.Length > 0)
                        {
                            return BadRequest(new { r = message });
                        }
                    }
                    else { return NotFound(); }

                }
                catch (Exception ex)
                {
                    Console.WriteLine("DB save failed: " + ex.Message + ":" + ex.InnerException);

                    return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));
                }
                // id 0 opens a new empty document; t is -2 for journals, otherwise the voucher
                // tr_type.
                return RedirectToAction("edit", new { id = 0, t = model.bill_id == -2 ? -2 : model.tr_type });
            }
            catch (Exception ex) { Console.WriteLine("🔥 Edit error: " + ex.Message + ":" + ex.InnerException + ":" + ex.StackTrace); return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context)); }
        }

        /// <summary>
        /// Feeds DevExtreme lookups with the doc_type list through ExternalService.get_data.
        /// </summary>
        [HttpGet]
        public object LoadDoc_Type(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) { return redirect_login(); }
            return ExternalService.get_data(_context, loadOptions, "doc_type");
        }

        /// <summary>
        /// Same as LoadDoc_Type, for the pay_type list.
        /// </summary>
        [HttpGet]
        public object LoadPay_Type(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) { return redirect_login(); }
            return ExternalService.get_data(_context, loadOptions, "pay_type");
        }

        /// <summary>
        /// Returns the current session's draft lines for a voucher type (5 or 6, read from bill_id
        /// -3) or for journals (-2). The result goes through DataSourceLoader so the grid can page,
        /// sort and filter it.
        /// </summary>
        [HttpGet("Docs/GetItems")]
        public IActionResult GetItems(DataSourceLoadOptions loadOptions, int tr_type)
        {

            if (reset_sessions_info()) { return redirect_login(); }
            if (tr_type == 0 || !new int[] { 5, 6, -2 }.Contains(tr_type)) { return redirect_forbid(); }

            int bill_id = tr_type == -2 ? -2 : -3;
            int round_ = DB.fun.get_web_conf2("round_"); var user_ = ExternalService.get_user_info();

            // Joins each draft line to the customer on either cus_id or t_cus_id, within the
            // user's company. cr_amount and db_amount split out by in_. The column curr_price
            // holds out * curr_price / p_curr_price, with zero prices treated as 1, negated on the
            // t_cus_id side. For example, 100 at 1500 with document price 1 gives 150000. For -2,
            // rows with tr_type 0 are included, and r_num numbers rows in physical order.
            string q = String.Format("select a.no_, b.id cus_id,a.date_,\r\n" +
                "round((case when a.in_=1  then a.out else 0 end),{0}) cr_amount,\r\n" +
                "round((case when a.in_=-1 then a.out else 0 end),{0}) db_amount\r\n" +
                "\t\t\t\t,round(a.out,{0}) amount\r\n"+
                ",a.remarks,\r\n" +
                "\r\na.curr_id,a.p_ref_no,a.p_date::text p_date,a.p_curr_id,\r\n" +
                "\t\t\t\tround(a.p_amount,{0}) p_amount,a.tr_type,\r\n" +
                " round((case when (a.t_cus_id=b.id) then -1*a.out*\r\n" +
                "(case when a.curr_price=0 then 1 else\r\n" +
                "a.curr_price end )\r\n" +
                "/(case when a.p_curr_price=0 then 1 else\r\n" +
                "a.p_curr_price end ) else  (a.in_*a.out*(case when a.curr_price=0 then 1 else\r\n" +
                "a.curr_price end )/(case when a.p_curr_price=0 then 1 else\r\n" +
                "a.p_curr_price end )) end),{0}) curr_price,a.curr_price curr_price2" +
                 ",a.cc_cus_id,a.cheque_no,a.cheque_date\r\n" +
                ", round((case when a.in_=1 then a.out*\r\n" +
                "(case when a.curr_price=0 then 1 else\r\n" +
                "a.curr_price end )\r\n" +
                "/(case when a.p_curr_price=0 then 1 else\r\n" +
                "a.p_curr_price end ) \r\n" +
                "else  0 end),{0}) cr_curr_price,\r\n" +
                "round((case when a.in_=-1 then a.out*\r\n" +
                "(case when a.curr_price=0 then 1 else\r\n" +
                "a.curr_price end )\r\n" +
                "/(case when a.p_curr_price=0 then 1 else\r\n" +
                "a.p_curr_price end ) \r\n" +
                "else  0 end),{0}) db_curr_price\r\n" +
                ",a.in_,a.p_id,a.bill_id,a.p_curr_price,a.p_id new_p_id,a.cash_id\r\n" +
                ",( ROW_NUMBER () OVER (order by a.ctid)) r_num\r\n" +
                "from tr_p_temps a,customers b,companies d \r\n" +
                "where (a.cus_id=b.id or a.t_cus_id=b.id)\r\n" +
                "and b.comp_id=d.id\r\n" +
                "and a.bill_id={1}\r\n\r\n" +
                "and a.user_id={2} \r\n" +
                "and d.id={3}\r\n" +
                "and a.session_id='{4}' \r\n" +
                "and (a.tr_type={5} or ({5}=-2 and a.tr_type=0))\r\n\r\n " +
                " order by a.no_",
                round_, bill_id, user_.user_id, user_.comp_id
                , SessionHelper.GetSessionId(),tr_type);

            // The SQL is mapped onto tr_p_tempsViewModel, so the column aliases must match its
            // properties.
            var tr_p_temps = _context.Set<tr_p_tempsViewModel>().FromSqlRaw(q, new object[] { });

            return Json(DataSourceLoader.Load(tr_p_temps, loadOptions));
        }

        /// <summary>
        /// Returns "Invalid." when the row, customer, currency or all three amount fields are
        /// missing, and an empty string otherwise.
        /// </summary>
        private string check_invalid(tr_p_tempsViewModel dto)
        {
            string m = "";

            if (dto == null || dto.cus_id == null
                || (dto.amount == null && dto.cr_amount == null && dto.db_amount == null)
                || dto.curr_id == null)
            {
                return "Invalid.";

            }
            return m;
        }
        /// <summary>
        /// Picks the line amount. Vouchers use amount. Journals use cr_amount if it is positive,
        /// else db_amount if it is positive. Anything else gives 0; for example, cr 0 and db 50
        /// gives 50.
        /// </summary>
        private decimal? get_amount(tr_p_tempsViewModel dto)
        { decimal value = 0;
            if (dto.bill_id == -3)
            {
                if (dto.amount != null) { return dto.amount; }
            }
            else if (dto.bill_id == -2)
            {
                if (dto.cr_amount != null && dto.cr_amount > 0) { return dto.cr_amount; }

else if (dto.db_amount != null && dto.db_amount > 0) { return dto.db_amount; }
            }

            return value;
        }
        /// <summary>
        /// Direction for the line. A voucher of tr_type 5 gives -1 and any other voucher type gives
        /// 1. Journals give 1 for a positive credit and -1 for a positive debit, checked in the
        /// same order as get_amount. The default is 1.
        /// </summary>
        private int? get_IN(tr_p_tempsViewModel dto)
        {
            var value = 1;
            if (dto.bill_id == -3) { return (dto.tr_type==5 ? -1 : 1); }
            else if (dto.bill_id == -2)
            {
                if (dto.cr_amount != null && dto.cr_amount > 0) { return 1; }
                else if(dto.db_amount != null&& dto.db_amount > 0) { return -1;}
            }

            return value;
        }
        /// <summary>
        /// Adds one draft line for the current user and session after the permission,
        /// required-field and model validation checks. Journal rows without a tr_type are checked
        /// as -2.
        /// </summary>
        [HttpPost]
        public IActionResult InsertItem([FromBody] tr_p_tempsViewModel dto)
        {
            if (reset_sessions_info()) { return redirect_login(); }
            var tr_type_ = dto.tr_type == null ? 0 : (int)(dto.tr_type);
            if (dto.bill_id == -2) { tr_type_ = tr_type_ == 0 ? -2 : tr_type_; }
            ExternalService.VerifyPermission(_permissionService, tr_type_, 0);
            if (!_permissionService.GetResult().CanAdd || !new int[] { 5, 6,-2 }.Contains(tr_type_)) { return redirect_forbid(); }
            string error = check_invalid(dto);
            if (error.Length > 0) { return BadRequest(new { r = error }); }
            if (!TryValidateModel(dto))
            {
                return BadRequest(new { r = ModelStateExtensions.GetFullErrorMessage(this.ModelState) });

            }
            if (!this.ModelState.IsValid)
            {

                return BadRequest(this.ModelState);
            }

            error = check_validation_row(dto);
            if (error.Length > 0) { return BadRequest(new { r = error }); }
            var user_=ExternalService.get_user_info();
            // The line is stored with the current session and user so that GetItems and the save
            // methods can find it; no_ starts at 0.
            var item = new tr_p_temp
            {
                cus_id=dto.cus_id,
                curr_id=dto.curr_id,

                _out =get_amount(dto),
                in_ =get_IN(dto),
                cheque_no=dto.cheque_no,
                cheque_date=dto.cheque_date,
                cc_cus_id=dto.cc_cus_id,
                remarks = dto.remarks,
                session_id = user_.session_id,
                 user_id = user_.user_id,
                p_id = dto.p_id,
                bill_id = dto.bill_id,
                tr_type = dto.tr_type,
              p_curr_id = dto.p_curr_id,
                no_ = 0

            };
            update_curr_price(dto,item);
            _context.tr_p_temps.Add(item);
            _context.SaveChanges();

            return Ok();
        }

        /// <summary>
        /// Sets the price fields from curr_price2; if it is null, they are left untouched. For
        /// example, line and document currency 2 at 1500 gives p_curr_price 1500, curr_price 1500
        /// and curr_mod 1. Line currency 0 with document currency 2 gives curr_price 0, which the
        /// queries read as 1, and curr_mod 1.
        /// </summary>
        private void update_curr_price(tr_p_tempsViewModel dto,tr_p_temp itemEntity)
        {
            if (dto.curr_price2 == null) { return; }
            itemEntity.p_curr_price = dto.p_curr_id == 0 ? 0 : dto.curr_price2;
            itemEntity.curr_price = dto.curr_id != dto.p_curr_id || dto.curr_id == 0 ? 0 : dto.curr_price2;
            itemEntity.curr_mod = ((dto.curr_id == dto.p_curr_id
                && dto.curr_price2 > 0 && dto.curr_id != 0)
                || (dto.curr_id == 0 && dto.p_curr_id != 0 && dto.curr_price2 > 0)) ? 1 : 0;
        }
    }
}
