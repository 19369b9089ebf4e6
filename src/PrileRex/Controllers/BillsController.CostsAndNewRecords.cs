using System.Diagnostics;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using PrileRex;
using PrileRex.App_Code.zacat;
using PrileRex.Controllers;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Models_db.Enums;
using PrileRex.Services;
using Newtonsoft.Json;
using QRCoder;
using Rectangle = iTextSharp.text.Rectangle;
using System;
using DB;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Xml.Schema;

namespace PrileRex.Controllers{    
public partial class BillsController : mohaseb.ControlBase
    {
    
#if UNUSED // unused: the bill's XML is written by save_xml in BillsController.Save.cs
  public async Task save_xml2(bill billEntity, DB.fun f)
    {
        try
        {
            UTF8Encoding encoding = new UTF8Encoding();
            
            var vat_lst = File.ReadAllLines(Path.Combine(_env.ContentRootPath, "conf", "vat_config.txt")).ToList();

            var ZATCA1 = ConfigAccessor.GetConfigValue("zatca_xml");

            if (ZATCA1 == "0") return;
            var doc_ex = new XmlDocument();
            doc_ex.Load(Path.Combine(_env.ContentRootPath, "conf", "sample_ext.xml"));
            ubl_xml x = new ubl_xml();
            var export_xml = ubl_xml.get_config(vat_lst, "export_xml");
            if (export_xml == "0") return;
            var CrNo = get_sys_conf("20"); //Commercial Registration No.
            
            var id = f;
            var dt_bill = id.get_bill_info_qr(billEntity.comp_id.ToString(), billEntity.id.ToString(), billEntity.tr_type.ToString());



            // A zero tax amount ends the method here, so bills without VAT never get an XML file,
            // a QR code or a chain number.
            if (Convert.ToDouble(dt_bill.Rows[0]["tax_amount"].ToString()) == 0)
                return;


            var items = f.get_bill_info_items(billEntity.comp_id.ToString(), billEntity.id.ToString(), billEntity.tr_type.ToString());
            var lines_ = new List<InvoiceLineDto>();
            foreach (var item in items)
            {
                lines_.Add(new InvoiceLineDto
                {
                    LineNo = int.Parse(item.id),
                    NameAr = item.name,
                    Quantity = item.qty,
                    UnitCode = item.unit_code,
                    UnitPrice = item.unit_price,
                    VatCategoryId = "S",
                    VatPercent = decimal.Parse(dt_bill.Rows[0]["tax_per"].ToString()),
                    LineExtensionAmount = item.total,
                    LineTaxAmount = item.tax,

                    LineDiscountAmount = item.disc,
                 LineTotalAmount = item.total + item.tax
                });
            }
 
            var invoice = new InvoiceUblDto
            {
                InvoiceId = $"{dt_bill.Rows[0]["bill_id"]}",
                IssueDateTime = DateTime.Now,

                Kind = dt_bill.Rows[0]["cus_vat_no"]?.ToString()?.Length == 0 ? ZatcaInvoiceKind.Simplified : ZatcaInvoiceKind.Standard,

                SupplierNameAr = $"{dt_bill.Rows[0]["comp_name"]}",
                SupplierVat = $"{dt_bill.Rows[0]["tax_no"]}",
                BuyerNameAr = $"{dt_bill.Rows[0]["cus_name"]}",
                BuyerVat = $"{dt_bill.Rows[0]["cus_vat_no"]}",

                SupplierCountrySubentity = "SA-01",

                Lines = lines_,

                TaxExclusiveAmount = decimal.Parse(dt_bill.Rows[0]["tot_amount"].ToString()) - decimal.Parse(dt_bill.Rows[0]["tax_amount"].ToString()),
                TaxAmount = decimal.Parse(dt_bill.Rows[0]["tax_amount"].ToString()),
                TaxInclusiveAmount = decimal.Parse(dt_bill.Rows[0]["tot_amount"].ToString()),
                DiscountAmount = decimal.Parse(dt_bill.Rows[0]["d_amount"].ToString()),
                TaxPer = decimal.Parse(dt_bill.Rows[0]["tax_per"].ToString())
            };

           
            var ubl = ZatcaUblBuilder.Build(invoice, vat_lst);

            
            string qr = "";

            // Only Simplified invoices get a QR here. Standard invoices keep qr as an empty
            // string.
            if (invoice.Kind == ZatcaInvoiceKind.Simplified)
            {
                // The hash is taken over the unformatted XML before AttachSecurityInfo adds the
                // chain data and QR. Anything that changes the document before this point changes
                // the hash inside the QR.
                var ublBytes = System.Text.Encoding.UTF8.GetBytes(ubl.ToString(SaveOptions.DisableFormatting));
                var invHash = System.Security.Cryptography.SHA256.HashData(ublBytes);
                byte[] xmlHash = Array.Empty<byte>();
                // The signature, XML hash and public key are passed empty, so only the header
                // fields and the invoice hash carry data into this QR.
                byte[] sigBytes = Array.Empty<byte>();  // توقيع العملية هنا
                byte[] pubKey = Array.Empty<byte>();    // المفتاح العام

                qr = ZatcaQr.BuildSimplifiedQrBase64(
                    invoice.SupplierNameAr,
                    invoice.SupplierVat,
                    invoice.IssueDateTime,
                    invoice.TaxInclusiveAmount,
                    invoice.TaxAmount,
                    invHash, xmlHash, sigBytes, pubKey);
            }



            var pfxPath = Path.Combine(_env.ContentRootPath, ConfigAccessor.GetConfigValue("Zatca:DevicePfxPath"));
            var pfxPwd = ConfigAccessor.GetConfigValue("Zatca:DevicePfxPassword");
            var DeviceId = ConfigAccessor.GetConfigValue("Zatca:DeviceId");


            // حجز رقم الفاتورة + السابقة (من DB)
            var store = new InvoiceChainStore(f, _context);
            // The counter and previous hash are reserved once, before signing. The same pair goes
            // to AttachSecurityInfo and SignWithXades so the saved XML and the signature agree on
            // one chain position.
            var (icv, prevHash) = await store.ReserveNextAsync(DeviceId);

            // حقن بيانات الهاش والـ QR في XML
            ZatcaUblBuilder.AttachSecurityInfo(ubl, icv, prevHash, qr);

            System.Random generator = new System.Random();
            // One random suffix is shared by the unsigned and the signed file names, so the two
            // files of one bill can be matched.
            var rand_name = "_" + generator.Next().ToString();
            string p = ubl_xml.get_xml_name(Path.Combine(_env.ContentRootPath, "UploadFiles\\"), dt_bill.Rows[0]["bill_id"].ToString(), ExternalService.convert_date_format(billEntity.date_.Value), "invoice", rand_name);
            using (StreamWriter sw = new StreamWriter(p, false))
            {
                sw.WriteLine(ubl.ToString());
            }



            // The device certificate is loaded with its private key from the configured PFX path
            // and password. A wrong path or password throws and ends in the catch below.
            var cert = new X509Certificate2(System.IO.File.ReadAllBytes(pfxPath), pfxPwd, X509KeyStorageFlags.MachineKeySet);
            var signer = new ZatcaSigner(cert, new InvoiceChainStore(f, _context), DeviceId);
            var signed_ = await signer.SignWithXades(ubl, icv, prevHash);

            var signed = signed_;
            p = ubl_xml.get_xml_name(Path.Combine(_env.ContentRootPath, "UploadFiles\\"), dt_bill.Rows[0]["bill_id"].ToString(), ExternalService.convert_date_format(billEntity.date_.Value), "signed", rand_name);
            using (StreamWriter sw = new StreamWriter(p, false))
            {
                sw.WriteLine(signed.ToString());
            }


        }
        catch (Exception ex)
        {
            Console.WriteLine("xml_error:" + $"{ex.Message}:{ex.InnerException}:{ex.StackTrace}");
        }
    }
#endif
      /// <summary>
      /// This checks a return bill's fees (cost2) and discount against the original bill's values,
      /// scaled by the share being returned. The tuple holds errors, the mismatch flag, expected
      /// fee, expected discount, original discount type, original discount rate and the discount
      /// flag, in that order.
      /// </summary>
      public (string, int, decimal, decimal, int, decimal, int) check_c_cost(bool update_, BillViewModel b)
    {
        var errors = "";
        var _flag = 0;
        var _flag_dis = 0;
        decimal cost_calc = 0;
        decimal disc_calc = 0;
        var round = DB.fun.get_web_conf2("round");

        var back_per = get_back_bill_per(b.b_tr_id.ToString());

        var col_cur_cost_state = get_back_bill_cost_discount(b.b_tr_id.ToString());

        var cur_cost_calc = col_cur_cost_state.Item1; //التكلفة  الاصليه

        var cur_disc_calc = col_cur_cost_state.Item2;//الخصم الاصل

        var bill_state = col_cur_cost_state.Item3;//نوع الخصم الاصلي

        var bill_d_val = col_cur_cost_state.Item4; //نسبة الخصم الاصلي

        // A return ratio of 0.5 on an original fee of 20 gives an expected fee of 10. If the ratio
        // lookup failed it is 0, so the expected fee and discount are both 0.
        cost_calc = Math.Round(cur_cost_calc * back_per, round);
        disc_calc = Math.Round(cur_disc_calc * back_per, round);


        // Fees must match exactly after rounding. The discount may differ by less than 1 before it
        // counts as a mismatch.
        if (cost_calc != Math.Abs(b.cost2.GetValueOrDefault()) || Math.Abs(disc_calc - Math.Abs(b.d_amount.GetValueOrDefault())) >= 1)
        {
            if (cost_calc != Math.Abs(b.cost2.GetValueOrDefault()))
            {
                errors = "الرسوم:" + format_number(cost_calc);
                _flag = 1;
            }

            if (Math.Abs(disc_calc - Math.Abs(b.d_amount.GetValueOrDefault())) >= 1)
            {
                // Both messages are kept, separated by a space, when fee and discount both differ.
                errors = (errors.Length == 0 ? "" : errors + " ") + "الخصم:" + format_number(disc_calc);
                _flag = 1;
                _flag_dis = 0;//for chech bill discount diff
            }



            //for Discount and cost_diff 
            if (_flag_dis == 1)
            {
                if (b.confirm_flag.GetValueOrDefault() == 1)
                {
                    _flag = 0;
                    errors = "";
                }
            }
        }

        return (errors, _flag, cost_calc, disc_calc, bill_state, bill_d_val, _flag_dis);
    }



    /// <summary>
    /// This returns the returned share as the value of the current user's temporary items divided
    /// by the original bill's value, rounded, e.g. 50 / 200 = 0.25. A non-numeric id, an empty
    /// result or any error gives 0.
    /// </summary>
    public decimal get_back_bill_per(
               string org_bill_id)
    {
        var db = define_db3();
        var round = get_web_conf("round");
        decimal res = 0;
        var u_info = ExternalService.get_user_info();
        try
        {
            if (!long.TryParse(org_bill_id, out _))
                return res;

            // The original value uses cost_price plus sls_u_price as the unit price, times
            // quantity and unit factor.
            var query3 = string.Format(@"select round(
(select round(sum(qty*price*u_val),{0}) from items_temp
 where session_id='{1}' and user_id={3})/(select round(sum(qty*(cost_price+sls_u_price)*u_val),{0}) from bill_transactions where bill_id={2}),{0})",
                round,
                SessionHelper.GetSessionId(),
                org_bill_id,
                u_info.user_id);

            var res_back = db.excute_query(query3);
            if (res_back != null && res_back != "")
            {
                res = Convert.ToDecimal(res_back);
            }
            return res;
        }
        catch (Exception ex)
        {

            return res;
        }
    }
    /// <summary>
    /// This reads the original bill's fee, discount amount, discount type and discount rate,
    /// rounded. On a non-numeric id, no row or an error the defaults are 0, 0, 1 and 0.
    /// </summary>
    public (decimal,decimal,int,decimal) get_back_bill_cost_discount(
                string org_bill_id)
    {
        var db = define_db3();
        var round = get_web_conf("round");
        decimal res = 0;
        decimal res1 = 0;
        int bill_state=1;
        decimal bill_d_val =0;
        var u_info = ExternalService.get_user_info();
        try
        {
            if (!long.TryParse(org_bill_id, out _))
                return (res, res1, bill_state, bill_d_val);

          var query3 = string.Format(@"
SELECT 
    ROUND(cost2,{0}),
    ROUND(d_amount,{0}),
    discount_id,
    ROUND(d_val,{0})
FROM bills
WHERE id={1}
",  round, org_bill_id, u_info.user_id);

var res_back = db.excute_query_row(query3);
 


            if (res_back != null && res_back.Length > 1)
            {
                res = Convert.ToDecimal(res_back[0]);
                res1 = Convert.ToDecimal(res_back[1]);
                bill_state = Convert.ToInt32(res_back[2]);
                bill_d_val = Convert.ToDecimal(res_back[3]);
            }
            return (res, res1, bill_state,bill_d_val);
        }
        catch (Exception ex)
        {

            return (res, res1,bill_state,bill_d_val);
        }
    }
 
   
    /// <summary>
    /// This spreads the original bill's line discounts over the returned quantities. It counts only
    /// lines with the same item and price whose original quantity is at least the returned one, and
    /// only when the total stays within the original bill's discount. With col_ "u_cost2" the same
    /// is done for fees against cost2.
    /// </summary>
    public decimal get_back_bill_diff(string _bill_id, string col_)
    {
        var db = define_db3();
        var round = get_web_conf("round");
        decimal res = 0;
        try
        {
                if (!long.TryParse(_bill_id, out _))
                    return res;

                // Each per-unit amount is divided by the unit factor and c_val, then multiplied by
                // the returned quantity and its unit factor.
                var query3 = string.Format(@"select round(( select  sum(((d.d_amount/d.u_val)/c.c_val)*c.qty_pr*c.u_val)  from bill_transactions d,bill_transactions_v c where d.bill_id=a.bill_no and c.bill_id=a.id  and (d.sls_u_price+d.cost_price)=(c.sls_u_price+c.cost_price) and d.qty_pr*d.u_val>=c.qty_pr*c.u_val and d.item_id=c.item_id ),{0}) as _id from bills a,bills b where a.tr_type =b.tr_type and a.is_back =1  and b.is_back=0 and b.id=a.bill_no and b.d_amount!=0 and a.id=" + _bill_id + @" and round(( select  sum(((d.d_amount/d.u_val)/c.c_val)*c.qty_pr*c.u_val)  from bill_transactions d,bill_transactions_v c where d.bill_id=a.bill_no and c.bill_id=a.id  and (d.sls_u_price+d.cost_price)=(c.sls_u_price+c.cost_price) and d.qty_pr*d.u_val>=c.qty_pr*c.u_val and d.item_id=c.item_id  ),{0})<=b.d_amount", round);

                if (col_ == "u_cost2")
                {
                    query3 = string.Format(@"select round(( select  sum((d.u_cost2 /c.c_val)*c.qty_pr*c.u_val)  from bill_transactions d,bill_transactions_v c where d.bill_id=a.bill_no and c.bill_id=a.id  and (d.sls_u_price+d.cost_price)=(c.sls_u_price+c.cost_price) and d.qty_pr*d.u_val>=c.qty_pr*c.u_val and d.item_id=c.item_id  ),{0}) as _id from bills a,bills b where a.tr_type =b.tr_type and a.is_back =1  and b.is_back=0 and b.id=a.bill_no and b.cost2!=0 and a.id=" + _bill_id + @" and round(( select  sum((d.u_cost2 /c.c_val)*c.qty_pr*c.u_val)  from bill_transactions d,bill_transactions_v c where d.bill_id=a.bill_no and c.bill_id=a.id  and (d.sls_u_price+d.cost_price)=(c.sls_u_price+c.cost_price) and d.qty_pr*d.u_val>=c.qty_pr*c.u_val and d.item_id=c.item_id  ),{0})<=b.cost2", round);
                }
                var res_back = db.excute_query(query3);
                if (res_back != null && res_back != "")
                {
                    res = Convert.ToDecimal(res_back);
                }

            // No matching row or a non-numeric id yields 0.
            return res;
        }
        catch (Exception ex)
        {

            return res;
        }
    }
    [HttpPost]
    public IActionResult SaveCustomer([FromBody] dynamic request)
    {
        if (reset_sessions_info()) { return redirect_login(); }
        ExternalService.VerifyPermission(_permissionService, 0, 1);
        if (!_permissionService.GetResult().CanAdd)
            return redirect_forbid();
        if (string.IsNullOrWhiteSpace((string)request.name))
            return BadRequest("Invalid name");
        // The parent id comes from a dynamic JSON body and is cast to long. A non-numeric value
        // throws instead of returning BadRequest.
        if (request.parent_id == null)
            return BadRequest("Invalid parent");

        var parentId = (long)request.parent_id;
        var customer = new customer()
        {
            name = request.name,
            acc_p_id = parentId,
            comp_id = int.Parse(SessionHelper.GetSessionValue("comp_id")),
             
        };

        // The account number is worked out from the parent and company before the insert, so it is
        // stored in the same SaveChanges.
        customer.acc_no = ExternalService.get_acc_no(_context, customer.acc_p_id,customer.comp_id);
        _context.customers.Add(customer);
        // The new id is only filled in after SaveChanges, which is why the JSON is built
        // afterwards.
        _context.SaveChanges();

        return Json(new { Id = customer.id, Name = customer.name });
    }
    [HttpPost, HttpGet]
    public IActionResult AddCustomer(string name, int parent_id)
    {
        if (reset_sessions_info()) { return redirect_login(); }
        ExternalService.VerifyPermission(_permissionService, 0, 1);
        if (!_permissionService.GetResult().CanAdd)
            return redirect_forbid();
        if (string.IsNullOrWhiteSpace(name))
            return BadRequest("Invalid name");

        var dto = new CustomerDto() { name = name, parent_id = parent_id };
        return PartialView("~/Views/Shared/Partial/_AddCustomerPartial.cshtml", dto);
        
    }


    [HttpPost]
    public IActionResult AddCashCustomer([FromBody] CustomerDto dto)
    {
        if (reset_sessions_info()) { return redirect_login(); }
        ExternalService.VerifyPermission(_permissionService, 0, 1);
        if (!_permissionService.GetResult().CanAdd)
            return redirect_forbid();
        if (string.IsNullOrWhiteSpace(dto.name))
            return BadRequest("Invalid name");

        var customer = new customer()
        {
            name =  dto.name,
            acc_p_id = 121,
            comp_id = int.Parse(SessionHelper.GetSessionValue("comp_id"))
        };
        _context.customers.Add(customer);
        _context.SaveChanges();

        return Json(new { Id = customer.id, Name = customer.name });
    }

    [HttpPost]
    public IActionResult AddFundCustomer([FromBody] CustomerDto dto)
    {
        if (reset_sessions_info()) { return redirect_login(); }
        ExternalService.VerifyPermission(_permissionService, 0, 1);
        if (!_permissionService.GetResult().CanAdd)
            return redirect_forbid();
        if (string.IsNullOrWhiteSpace(dto.name))
            return BadRequest("Invalid name");

        var customer = new customer()
        {
            name = dto.name,
            acc_p_id = 211,
            comp_id = int.Parse(SessionHelper.GetSessionValue("comp_id"))
        };
        _context.customers.Add(customer);
        _context.SaveChanges();

        return Json(new { Id = customer.id, Name = customer.name });
    }
    [HttpPost, HttpGet]
    public IActionResult AddNewItem(string name, int parent_id)
    {

        if (reset_sessions_info()) { return redirect_login(); }
        ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
        if (!_permissionService.GetResult().CanAdd)
            return redirect_forbid();
        if (string.IsNullOrWhiteSpace(name))
            return BadRequest("Invalid name");
        var dto = new CustomerDto() { name = name, parent_id = parent_id };
        return PartialView("~/Views/Shared/Partial/_AddItemPartial.cshtml", dto);
        
    }
    [HttpPost]
    public IActionResult SaveItem([FromBody] CustomerDto dto)
    {
        try
        {
            // The name is checked before the session and permission checks, so an empty name
            // returns BadRequest even without a login.
            if (string.IsNullOrWhiteSpace(dto.name))
                return BadRequest("Invalid name");
            if (reset_sessions_info()) { return redirect_login(); }
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanAdd)
                return redirect_forbid();
            var new_item = new item()
            {
                name = dto.name,
                item_type_id = dto.parent_id,
                comp_id = int.Parse(SessionHelper.GetSessionValue("comp_id")),
                o_br_id = int.Parse(SessionHelper.GetSessionValue("br_id"))

            };
            _context.items.Add(new_item);
            _context.SaveChanges();

            return Json(new { Id = new_item.id, Name = new_item.name });
        }
        catch (Exception ex)
        {
            // Any failure, including a missing comp_id or br_id in the session, becomes a 500 with
            // the exception message.
            return StatusCode(500, ex.Message);
        }

       
    }

    /// <summary>
    /// This copies an offer's lines into the temporary items of the given session and user. Price
    /// becomes cost_price plus sls_u_price, with nulls counted as 0.
    /// </summary>
    public void get_item_offer_insert(DB.fun f, string tr_id_, string comp_id_, string session_id_, string user_id_)
    {
        if (!long.TryParse(tr_id_, out _))
            return;
        var query = string.Format(
            @"insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,tax_type_id,discount_id,d_val,e_date,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,COALESCE(cost_price,0)+COALESCE(sls_u_price,0),curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,tax_type_id,discount_id,d_val,e_date,'{1}','{2}'
                 from bill_transactions2 where bill_id={0} ", tr_id_, session_id_?.Replace("'", "''"), user_id_?.Replace("'", "''"));
        var val = f.excute_query_update_del(query);
    }
    public void get_item_order_balance_insert(DB.fun f, string tr_id_, string br_id_, string comp_id_, string session_id_, string user_id_)
    {
        // The user id is checked as numeric because it is spliced into the SQL without quotes.
        if (!long.TryParse(user_id_, out _))
            return;
        // The balance query must return its columns in the order item_id, item_type_id, qty,
        // qty_t, price, curr_id, remark, unit_id, u_val, base_unit, qty_pr, because aa.* fills the
        // insert list after session_id and user_id.
        var query = @"insert into items_temp  (session_id,user_id,item_id,item_type_id  ,qty,qty_t, price,curr_id,remark,unit_id,u_val,base_unit,qty_pr ) select  
'" + session_id_?.Replace("'", "''") + "'," + user_id_ + ",aa.* from ( " + ExternalService.get_item_order_balance_query(tr_id_, br_id_, comp_id_) + ") aa ";
        var val = f.excute_query_update_del(query);
    }
    }
   
}
