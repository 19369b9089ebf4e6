/*
 * Serves the invoice pages of an MVC controller: it checks the session and the permissions for a
 * transaction type, then returns the list page, a filtered grid of bills, or the pending invoice
 * lines of the current session in the DevExtreme loader format. Two helpers read raw bills rows
 * through Npgsql into DataTables by transaction type and optional id, outside the Entity Framework
 * context. check_validation_row vets one pending line against the available balance, the cost
 * price and, for returns, the original tax. It returns an empty string when the line passes, or a
 * message naming the item. Actions call reset_sessions_info first, then ask the permission service
 * about the type before reading its result.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Primitives;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using SkiaSharp;
using System;
using System.Data;
using System.Linq;
using System.IO.Compression;
using System.Threading.Tasks;
using QRCoder;
using Microsoft.EntityFrameworkCore;
using mohaseb;
using DB;


namespace PrileRex.Controllers
{
    public partial class BillsController : ControlBase

    {
        private readonly dbcontext _context;
        private readonly IPermissionService _permissionService;
        private readonly IMemoryCache _cache;
        private readonly IBackgroundTaskQueue _taskQueue;
        private readonly IWebHostEnvironment _env;
        private readonly ZatcaService _zatcaService;
        private static int _calcQueuedOrRunning;

        public BillsController(dbcontext context,IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService, IWebHostEnvironment env, ZatcaService zatcaService)
        {
            _context = context;
            _cache = memoryCache;
            _permissionService = permissionService;
           
            _env = env;
            _taskQueue = taskQueue;
            _zatcaService = zatcaService;

        }

       

        /// <summary>
        /// Opens its own connection from f.conn_string and loads every column of the bills rows for
        /// one tr_type into a new DataTable. Unlike Get, it adds no company or user filter. The
        /// table is fully loaded before the reader and connection are disposed, so callers can use
        /// it after the method returns.
        /// </summary>
        public  async Task<DataTable> GetBillsOverTypeAsync(fun f, int tr_type)
        {
            DataTable dt = new DataTable();
            // 1. جلب سلسلة الاتصال
            string connString = f.conn_string;

            // 2. استخدام using block لإدارة دورة حياة الاتصال والموارد
            await using (var conn = new NpgsqlConnection(connString))
            {
                // فتح الاتصال بشكل غير متزامن
                await conn.OpenAsync();

                // 3. تحديد SQL مع معلمة
                string sql = "SELECT * FROM bills WHERE tr_type = @tr_type";

                // 4. إعداد الأمر باستخدام using block
                await using (var cmd = new NpgsqlCommand(sql, conn))
                {
                    // 5. إضافة المعلمات بشكل آمن
                    cmd.Parameters.AddWithValue("tr_type", tr_type);

                    // 6. تنفيذ الأمر والحصول على القارئ بشكل غير متزامن
                    await using (var reader = await cmd.ExecuteReaderAsync())
                    {
                        // 7. تحميل البيانات من القارئ إلى DataTable
                        dt.Load(reader);
                        // Returning inside the using blocks still runs the awaited disposals on
                        // the way out, after dt.Load has read the reader to the end.
                        return dt;
                    }
                }
            }
        }

        /// <summary>
        /// Same as GetBillsOverTypeAsync, but it also narrows the rows to a single bill id, so the
        /// result holds at most the rows sharing that id.
        /// </summary>
        public async Task<DataTable> GetBillsOverType_ID_Async(fun f, int tr_type,int? tr_id)
        {
            DataTable dt = new DataTable();
            // 1. جلب سلسلة الاتصال
            string connString = f.conn_string;

            // 2. استخدام using block لإدارة دورة حياة الاتصال والموارد
            await using (var conn = new NpgsqlConnection(connString))
            {
                // فتح الاتصال بشكل غير متزامن
                await conn.OpenAsync();

                // 3. تحديد SQL مع معلمة
                string sql = "SELECT * FROM bills WHERE tr_type = @tr_type and id=@id";

                // 4. إعداد الأمر باستخدام using block
                await using (var cmd = new NpgsqlCommand(sql, conn))
                {
                    // 5. إضافة المعلمات بشكل آمن
                    cmd.Parameters.AddWithValue("tr_type", tr_type);

                    // A null tr_id is sent as DBNull. In SQL, id = NULL is never true, so a null
                    // id returns an empty table that still has the bills columns.
                    cmd.Parameters.AddWithValue("id", (object?)tr_id ?? DBNull.Value);

                    // 6. تنفيذ الأمر والحصول على القارئ بشكل غير متزامن
                    await using (var reader = await cmd.ExecuteReaderAsync())
                    {
                        // 7. تحميل البيانات من القارئ إلى DataTable
                        dt.Load(reader);
                        return dt;
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for the bills page. The type and id come from the raw query string, and
        /// int.TryParse leaves 0 on missing or bad input, which then fails the whitelist and
        /// returns 404.
        /// </summary>
        public IActionResult Index()
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }

            int tr_type = 0; int tr_id = 0;
            int.TryParse(HttpContext.Request.Query["t"], out tr_type);
            int.TryParse(HttpContext.Request.Query["id"], out tr_id);
         
            // The same whitelist appears in Load, so a new transaction type has to be added in
            // both places.
            if (!new[] { 1, 2,11,21,211,3,31,4 }.Contains(tr_type)) return NotFound();

            if (tr_type == 0) return redirect_login();

            ExternalService.update_tr_type_permission(this._permissionService, tr_type, true);
            if (!this._permissionService.GetResult().CanView) { return redirect_forbid(); }

            // Only Ajax requests get the partial view. A full page request goes to Home/Default
            // with load_page pointing at /bills/load, so the shell page fetches this view through
            // Load.
            bool IsAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (IsAjax)
            {
                // update configration params 
                update_cnf_params();
                return PartialView("Index");
            }
            else
            {
                return RedirectToAction("Default", "Home", new { load_page = "/bills/load?t=" + tr_type});
            }

        }
        /// <summary>
        /// Target of the load_page URL built by Index. It binds t from the query, applies the same
        /// whitelist and view permission, refreshes the configuration values and returns the
        /// partial view whatever the request type.
        /// </summary>
        public IActionResult Load(int t,int id)
        {
            if (!new[] { 1, 2, 11, 21, 211, 3, 31, 4 }.Contains(t)) return NotFound();

            ExternalService.update_tr_type_permission(this._permissionService, t, true);
            if (!this._permissionService.GetResult().CanView) { return redirect_forbid(); }
            // update configration params 
            
            update_cnf_params();
            return PartialView("Index");
           
        }
      
        /// <summary>
        /// Grid data source. The query stays an untracked IQueryable until DataSourceLoader.Load,
        /// so filtering, projection, sorting and paging can be applied together when the loader
        /// runs it. Permission is checked through VerifyPermission here rather than
        /// update_tr_type_permission.
        /// </summary>
        [HttpGet, HttpPost]
        public IActionResult Get(DataSourceLoadOptions loadOptions, int tr_type)
        {


            if (reset_sessions_info())
            {
                return redirect_login();
            }

            IQueryable<bill> query = _context.bills.AsNoTracking().AsQueryable();

            if (tr_type == 0) { return redirect_forbid(); }

            ExternalService.VerifyPermission(this._permissionService, tr_type, 0);
            if (!this._permissionService.GetResult().CanView) { return redirect_forbid(); }

            // Type 21 also lists bills of type 211, and type 3 also lists type 31. Every other
            // type matches exactly. For example, tr_type=3 returns rows whose tr_type is 3 or 31.
            if (tr_type ==21 )
            {
                query= query.Where(b=> b.tr_type == 21 || b.tr_type==211);
            }
            else if(tr_type== 3)
            {
                query = query.Where(b => b.tr_type == 3 || b.tr_type == 31);
            }
            else
            {
                query = query.Where(b => b.tr_type == tr_type );
            }

            var user_ = ExternalService.get_user_info();
            // Keeps only the current user's company and the rows for which PgFuncs.check_user
            // passes. A null r_user_id falls back to the caller's own user_id, so such rows are
            // checked with the same id twice.
            query = query.Where(c => PgFuncs.check_user((c.r_user_id ?? user_.user_id), user_.user_id) && c.comp_id == user_.comp_id);

            fun f = this.define_db(); 

            // cus_name falls back to param2 only for types 1 and 2 with bill_type 1 when no linked
            // customer name exists. adj2_id carries order_id for types 211 and 31 and is 0
            // otherwise. A missing bill_no becomes b_tr_id 0, and cus_vat_no is empty when there
            // is no customer.
            var bills = query
               .Select(b => new BillViewModel
               {
                   id = b.id,
                   comp_id = b.comp_id,
                   user_id = b.user_id,
                   r_user_id = b.r_user_id,
                   date_ = b.date_,
                   amount = b.amount,
                   cus_id = b.cus_id,
                   cus_name =  b.customer1.name 
                   ?? (new[] { 1, 2 }.Contains(b.tr_type ?? 0) && b.bill_type == 1 ? b.param2 : null) ,
                   cc_cus_name = b.cc_customer.name,
                   cc_cus_id = b.cc_cus_id,
                   bill_type_name = b.bill_typeNavigation.name,
                   bill_type = b.bill_type,
                   br_name = b.br.name,
                   br_id = b.br_id,
                   to_br_id = b.to_br_id,
                   to_br_name = b.to_br.name,
                   adj_id = b.adj_id,
                   adj_name = PgFuncs.get_adj_name(b.tr_type ?? 0,b.adj_id ?? 0,b.order_id ?? 0),
                   adj2_id = (new[] { 211,31}.Contains(b.tr_type ?? 0) ? (b.order_id ?? 0) : 0),
                   curr_name = b.curr.name,
                   curr_id = b.curr.id,
                   tr_name = b.tr_typeNavigation.name,
                   tr_type = b.tr_type,
                   d_amount = b.d_amount,
                   tax_amount = b.tax_amount,
                   is_back = b.is_back,
                   curr_price = b.curr_price,
                   bill_no2 = b.bill_no2,
                   b_tr_id = (b.bill_no ?? 0),
                   cost2 = b.cost2,
                   paid_amount = b.paid_amount,
                   remarks = b.remarks,
                   status = b.tran_status,
                   z_status_name = b.z_statusNavigation != null ? b.z_statusNavigation.name??"" : "", 
                   z_reply=b.z_reply,
                   z_status = b.z_status,
                   z_code = b.z_code,
                   xml_file = b.xml_file,
                   z_unit_id= b.z_unit_id,
                   qr=b.qr,
                   cus_vat_no = (b.cus_id ?? 0) != 0 && b.customer1 != null ? b.customer1.vat_no ?? "" : "",
               })
               .OrderByDescending(b => b.id)
                   
           ;

            // The loader applies the grid's filter, sort, group and paging options to the
            // projected query, with newest id first as the base order.
            return Json(DataSourceLoader.Load(bills, loadOptions));
         
           
        }

       
        /// <summary>
        /// Returns the pending lines of the caller's session for the line grid. AsEnumerable moves
        /// the work into memory so the indexed Select can number the rows. serial is the 1-based
        /// position after sorting by no_.
        /// </summary>
        [HttpGet("Bills/GetItems")]
        public IActionResult GetItems(DataSourceLoadOptions loadOptions, int tr_type, decimal curr_price,int bill_id,int b_tr_id)
        {
           
            try
            {
                //1 فاتورة مشتريات
                //11 مردود مشتريات
                //12 ادخال كميات
                //2 فاتورة مبيعات
                //21 مردود مبيعات
                //22 اخراج كميات
                //3 أمر شراء
                //31 إلغاء أمر شراء
                //4 أمر بيع
                //7 اضافة كميات للتسويات
                //71 اضافة كميات للتسويات/شاشة الترحيل المخزني
                if (reset_sessions_info())
                {
                    return redirect_login();
                }
                if (tr_type == 0) { return redirect_login(); }

                ExternalService.VerifyPermission(this._permissionService, tr_type, 0);
                if (!this._permissionService.GetResult().CanView) { return redirect_forbid(); }

                // Prices are scaled by u_val, and the bill-level values curr_price, bill_id and
                // b_tr_id come from the request, not the table. For example, qty_t 3, price 2.5
                // and u_val 12 give item_price 30 and item_total 90.
                var bills_temps = _context.items_temps.Where(b => b.session_id == SessionHelper.GetSessionId()).Include(b => b.item).Include(b => b.unit).AsEnumerable()
                               .OrderBy(c => c.no_)
                               .Select((b, index) => new Items_TempDto
                               {
                                   no_ = b.no_,
                                   barcode = b.item.barcode,
                                   item_name = b.item.name,
                                   item_id = b.item_id,
                                   item_type_id = b.item_type_id,
                                   qty = b.qty_t,
                                   unit_id = b.unit_id,
                                   base_unit = b.base_unit,
                                   item_price = b.price * b.u_val,
                                   d_val = b.d_val,
                                   discount_id=b.discount_id,
                                   tax_id=b.tax_id,
                                   tax_type_id=b.tax_type_id,
                                   tax_per=b.tax_per,
                                   t_val = b.t_val,
                                   u_val=b.u_val,
                                   item_date=b.e_date,
                                   u_cost2=b.u_cost2,
                                   remark=b.remark,
                                   item_total = b.qty_t * b.price * b.u_val,
                                   unit_name = b.unit.name,
                                   bill_tran_id = b.bill_tran_id,
                                   serial = index + 1,
                                   param1 = b.param1,
                                   param2= b.param2,
                                   param3= b.param3,
                                   bill_curr_price= curr_price,
                                   bill_id = bill_id,
                                   bill_b_tr_id = b_tr_id
                               }).ToList();

                // Types 7 and 71 are re-sorted by item name after serial was assigned, so their
                // serial numbers follow no_ and not the displayed order.
                if (new[] { 7,71 }.Contains(tr_type))
                {
                    bills_temps= bills_temps.OrderBy(c => c.item_name).ToList();
                }

                 return Json(DataSourceLoader.Load(bills_temps, loadOptions));
            } catch (Exception ex)
            {
               // Any exception becomes a 500 response whose body is the exception message.
               return StatusCode(500, ex.Message);
            }
           
           
        }

        /// <summary>
        /// Runs the checks in order and returns the first failure: session, then quantity, then the
        /// balance, cost and tax block, which applies only to types 1, 11, 3 and 4 with bill_adj_id
        /// 0, 1 or 3 (null counts as 0) and to type 2 when bill_is_back is 1.
        /// </summary>
        public string check_validation_row(Items_TempDto dto)
        {
            string msg = ""; 

            int tr_type = dto.tr_type ?? 0;
            string comp_id = SessionHelper.GetSessionValue("comp_id");
            var session_id = SessionHelper.GetSessionId();
            // Number of decimal places used for every rounding and comparison below.
            int round = fun.get_web_conf2("round");
           
            if (tr_type == 0 || string.IsNullOrEmpty(session_id) || string.IsNullOrEmpty(comp_id))
            {
                return "Session expired or invalid.";
            }

            // A zero or negative quantity is allowed only for types 7 and 71.
            if (dto.qty <= 0 && !new[] { 7, 71 }.Contains(tr_type))
            {
                return "Quantity must be greater than 0.";
            }

            fun f = define_db(); 

            double u_val = 0; string sell_below_cost = "";
            // When system setting 13 is "1", a type 1 line priced below cost is let through (see
            // the below-cost branch).
            sell_below_cost = ExternalService.get_sys_conf(this._context, 13);
            //التحقق من الأرصدة

            if ((new[] { 1, 11, 3, 4 }.Contains(tr_type) && new[] { 1, 3, 0 }.Contains(dto.bill_adj_id ?? 0))
               || (dto.bill_is_back == 1 && tr_type == 2))
            {

              
                // max_qty starts at 0, takes the matching balance row from the session if one
                // exists, then adds get_current_qty for this line.
                double max_qty = 0; double item_balance = 0; 
                u_val = f.get_item_u_val(dto.item_id.ToString(), dto.unit_id.ToString(), comp_id);

                // When no item_balance table is in the session, or it is empty, only the
                // get_current_qty part counts toward max_qty.
                var dataTable_balance= SessionHelper.GetDataTableFromSession("item_balance");
                if (dataTable_balance!=null && dataTable_balance.Rows.Count>0)
                {

                    DataRow[]? rows = null;
                    // With setting 25 set to "1", balances are matched per item, branch and
                    // item_date. Otherwise they are matched per item and branch only. The
                    // item_name column is compared with the item id.
                    if (get_sys_conf("25") == "1")
                    {
                        rows = dataTable_balance.Select(@$"item_name={dto.item_id} and br_id={dto.bill_br_id} and item_date='{dto.item_date}' ");
                    }
                    else
                    {
                        rows = dataTable_balance.Select(@$"item_name={dto.item_id} and br_id={dto.bill_br_id}");
                    }
                    if ( rows.Length > 0)
                    {
                        
                        // The first matching row's item_qty is divided by u_val to express it in
                        // the line's unit. For example, item_qty 24, u_val 12 and round 2 give 2.
                        max_qty = Math.Round(Double.Parse(rows[0]["item_qty"].ToString()) / u_val,round);
                    }

                }
                max_qty = max_qty + get_current_qty(dto, f, round, comp_id);


                // Fails with the available quantity when the rounded requested quantity exceeds
                // max_qty. The item date is shown too when setting 25 is on.
                if (Math.Round(Double.Parse(dto.qty.ToString()),round) > max_qty)
                {

                    if (get_sys_conf("25") == "1")
                    {
                        msg = $"الصنف:{ExternalService.get_item_name(_context,dto.item_id)}{" "} [{dto.item_date.ToString()}] {" "}*الكمية المتاحة[ {format_number(max_qty)}] ";
                    }
                    else
                    {
                        msg = $"الصنف:{ExternalService.get_item_name(_context,dto.item_id)}{" "} *الكمية المتاحة[ {format_number(max_qty)}] ";
                    }

                    return msg;
                }

           
                double costs_item = 0; double u_price = 0; double rate =0; 
                u_val = 0;
      
                u_val = f.get_item_u_val(dto.item_id.ToString(), dto.unit_id.ToString(), comp_id);
                // Cost comes from get_item_cost2 for type 1 non-returns, type 2 returns and types
                // 11, 4 and 3, and from get_item_cost_adj otherwise. A null bill_is_back makes
                // dto.bill_is_back == 0 false, so type 1 with a null flag takes the second source.
                if ((tr_type == 1 && dto.bill_is_back == 0)
                          || (tr_type == 2 && (dto.bill_is_back ?? 0) == 1)
                           || new[] { 11, 4, 3 }.Contains(tr_type))
                {
                    costs_item = Convert.ToDouble(Math.Round(f.get_item_cost2(dto.item_id.ToString(), dto.unit_name, dto.bill_curr_id, dto.bill_date, dto.bill_br_id, dto.bill_id.ToString(),tr_type), round));
                }
                else
                {
                    costs_item =f.get_item_cost_adj(dto.item_id.ToString(), dto.bill_date, comp_id, dto.unit_id.ToString(), dto.bill_curr_id);
                }

                costs_item = Math.Round(costs_item, round);

                // Line price converted by the bill's currency rate, with null taken as 1. For
                // example, price 10 at rate 3.75 gives 37.5.
                u_price = Math.Round(double.Parse(dto.item_price.ToString()) * (double)(dto.bill_curr_price ?? 1),round);
                // For bill_adj_id 1 or 3, any difference at round decimals between the converted
                // price and the cost fails, before the type-specific checks run.
                if(Math.Abs( Math.Round(u_price- costs_item,round))!=0)
                {
                    if (new[] { 1,3 }.Contains(dto.bill_adj_id ?? 0))
                    {

                        msg = $"الصنف:{ExternalService.get_item_name(_context,dto.item_id)}{" "} *سعر التكلفة: {format_number(costs_item)} ";
                        return msg;


                    }
              
                }

                // For type 11, the converted price is divided back by the rate and must equal the
                // cost. For example, 37.5 / 3.75 = 10 passes against a cost of 10.
                if (tr_type==11)
                {
                    rate = Math.Round(u_price / (double)(dto.bill_curr_price ?? 1), round);
                    Console.WriteLine($"{rate}:{costs_item}");
                    if (Math.Abs(Math.Round(rate - costs_item, round)) != 0)
                    {
                        msg = $"الصنف:{ExternalService.get_item_name(_context,dto.item_id)}{" "} *سعر التكلفة: {format_number(costs_item)} ";
                        return msg;

                    }
                }
                else if (tr_type == 3) {
                    // For type 3, a mismatch does not fail. The line's price is set to the cost
                    // and passed to UpdateItem, and validation goes on.
                    rate = Math.Round(u_price / (double)(dto.bill_curr_price ?? 1), round);
                    Console.WriteLine($"{rate}:{costs_item}");
                    if (Math.Abs(Math.Round(rate - costs_item, round)) != 0)
                    {
                        dto.item_price = Convert.ToDecimal(costs_item);
                        UpdateItem(dto);

                    }
                }
                else
                {
               
                    // Compares whole-number rounded values, so small gaps are ignored. For
                    // example, price 9.6 and cost 10.2 both round to 10 and pass. Returns skip
                    // this check.
                    if (Math.Round(u_price)< Math.Round(costs_item)
                        && (dto.bill_is_back??0)!=1 )
                    {
                        // Cost expressed in the bill currency, shown in brackets after the base
                        // cost.
                        rate = Math.Round(costs_item / (double)(dto.bill_curr_price ?? 1), round);

                        msg = $"الصنف:{ExternalService.get_item_name(_context,dto.item_id)}{" "} *سعر التكلفة: {format_number(costs_item)}{" "} [{ format_number(rate)}]";
                        if (sell_below_cost != null && sell_below_cost=="1" && tr_type== 1)
                        {
                            msg = "";
                        }
                        return msg;
                    }
               
                }

          
                // For returns, the line's tax id and tax type must match those that get_item_tax
                // reports for the item on the bill b_tr_id. Any difference fails with that tax's
                // name.
                if ((dto.bill_is_back ?? 0) == 1)
                {

                    //بالنسبة للمردود يجب التحقق من الضريبة لأنها قد تغيرت
                    (int? bill_tax_id, int? bill_tax_type) = f.get_item_tax((dto.bill_b_tr_id.ToString()), dto.item_id.ToString());

                    if (bill_tax_id != dto.tax_id || bill_tax_type != dto.tax_type_id)
                    {
                        msg = $"الصنف:{ExternalService.get_item_name(_context,dto.item_id)}{" "} *الضريبة : {ExternalService.get_tax_name(_context,bill_tax_id)} ";
                        return msg;
                    }
                }
            }
            // Empty when every applicable check passes. Types outside the main block only get the
            // session and quantity checks.
            return msg;
        }
      
      


    }
}
