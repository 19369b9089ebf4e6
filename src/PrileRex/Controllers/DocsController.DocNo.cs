/*
 * Builds blank voucher view models stamped with the next reference number, works out a record's
 * company through its user's branch, and serves a POST endpoint that hands back a fresh reference
 * number to the client. Both number lookups pass the session company and a cash id to
 * get_doc_no_Docs, which returns the number as a string.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Localization;
using mohaseb;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using Newtonsoft.Json;
using Document = iTextSharp.text.Document;


namespace PrileRex.Controllers
{
    public partial class DocsController : ControlBase
    {




        DocViewModel get_empty_bill()
        {
            // A failed parse leaves tr_type_ at 0, so a blank voucher is still built and numbered
            // with type 0.
            int.TryParse(HttpContext.Request.Query["t"], out int tr_type_);
            // The query value -2 selects bill id -2 and stores type 0, while any other value
            // selects bill id -3 and keeps the type. For example, t=5 gives bill -3 and type 5,
            // and t=-2 gives bill -2 and type 0.
            var bill_id = tr_type_ == -2 ? -2 : -3;
            var user_info = ExternalService.get_user_info();


            var db = define_db();
            // sys_conf[1] serves both as the cash id and as the cash key for the number lookup;
            // int.Parse throws if either value is not numeric.
            var empty_doc = new DocViewModel
            {
                p_id = 0,
                new_p_id = 0,
                comp_id = user_info.comp_id,
                cash_id = int.Parse(ViewBag.sys_conf[1]),
                user_id = user_info.user_id,
                p_curr_id = 0,
                r_user_id = user_info.user_id,
                p_date = DateOnly.FromDateTime(DateTime.Now), 
                p_ref_no = int.Parse(ExternalService.get_doc_no_Docs(db, user_info.comp_id, tr_type_, bill_id, int.Parse(ViewBag.sys_conf[1]))),
                tr_type = tr_type_ == -2 ? 0 : tr_type_,
                bill_id = bill_id,
                pay_id = 0
            };
            empty_doc.p_remarks = "";
            return empty_doc;
        }

        public int? get_comp_id(dbcontext  context_ , tr_p_temp b)
        {
            // An expired session gives null rather than a redirect.
            if (reset_sessions_info()) return null;
            // The company is found by going from user to branch to company, and a missing link at
            // any step yields null.
            var br_id = _context.users.Where(c=>c.id == b.user_id).FirstOrDefault()?.br_id;

            if (br_id.HasValue)
            {
                var comp_id = _context.branches.Where(c => c.id == br_id).FirstOrDefault()?.comp_id;
                if (comp_id is null) return null;

                return (int)comp_id;
            }
            return null;
        }
        
        
        [Microsoft.AspNetCore.Mvc.HttpPost]
        public IActionResult UpdateDocNo(int tr_id_, int tr_type_, int cash_id_,int comp_id_)
        {
            try
            {



                // The login redirect happens before any database access.
                if (reset_sessions_info()) return redirect_login();

                var db = define_db();
                var user_info = ExternalService.get_user_info();

                update_cnf_params();
                
                string p_ref_no = null;

                // Only new records (tr_id_ 0) of types 5 and 6 get a number; every other call
                // still reports success, with a null number.
                if (tr_type_ == 5 || tr_type_ == 6)
                {
                    if (tr_id_ == 0)
                    {
                        p_ref_no = ExternalService.get_doc_no_Docs(db,  user_info.comp_id, tr_type_, -3, cash_id_);
                    }
                }
                // The cash id is echoed back to the caller unchanged.
                return Json(new ThreeValues<bool, string, int>(true, p_ref_no, cash_id_));
            }
            catch (Exception e)
            {
                Console.WriteLine($"Server error: {e.Message}:{e.InnerException}");
                // Any failure becomes a 500 response carrying the exception message.
                return StatusCode(500, "Server error: " + e.Message);
            }
        }
    }
    

}
