using Microsoft.AspNetCore.Mvc;
using mohaseb;
using PrileRex;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using Microsoft.AspNetCore.Authorization;
using Newtonsoft.Json;
using System.Data;
using Microsoft.AspNetCore.Identity;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Formatting = Newtonsoft.Json.Formatting;
using System.Data.Common;
using System.ComponentModel.Design;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Microsoft.JSInterop;
using System.Linq;
using QRCoder;

using Microsoft.Extensions.Localization;

using System.IO;
using System.IO.Compression;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using Microsoft.Extensions.Options;
using System;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;


namespace PrileRex.Controllers
{
    public partial class BillsController : mohaseb.ControlBase
    {
       [HttpGet]
        public IActionResult LoadCurrPriceGrid(int tr_type, int bill_id, int user_id, int p_id, string date_, int curr_id, decimal curr_price)
        {
            if (reset_sessions_info()) return redirect_login();
            int ch_tr_type = (bill_id == -2) ? -2 : tr_type;
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, ch_tr_type, 0);
            if (!_permissionService.GetResult().CanEdit) return redirect_forbid();
            var viewModel = new CurrPriceRequestViewModel
            {
                tr_type = ch_tr_type,
                bill_id = bill_id,
                user_id = user_id,
                p_id = p_id,
                date_ = date_,
                curr_id = curr_id,
                curr_price = curr_price
            };
            return PartialView("~/Views/Shared/Partial/_CurrPricePopup.cshtml", viewModel);
        }
        [HttpGet]
        [Route("Bills/GetCurrPrice")]
        public IActionResult GetCurrPrice(DataSourceLoadOptions loadOptions ,int tr_type,int bill_id,int user_id,int p_id, int curr_id, string date_, decimal curr_price)
        {
            if (reset_sessions_info()) return redirect_login();
            int ch_tr_type = tr_type;
            int? ch_bill_id = bill_id;
            if (ch_bill_id == -2)
            {
                ch_tr_type = -2;
            }
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, ch_tr_type, 0);
            if (!_permissionService.GetResult().CanEdit) return redirect_forbid();
            int round = DB.fun.get_web_conf2("round_");
            UserInfoDto user_info = PrileRex.Services.ExternalService.get_user_info();
            string query = "";
            string ch_view_table = ch_tr_type == 41 ? "bills3" : "bills";
            query = PrileRex.Services.ExternalService.GetCurrPrice_query(ch_tr_type, ch_bill_id.Value, user_info.user_id, p_id,false);
            List<CurrPriceViewModel> data = _context.Set<CurrPriceViewModel>().FromSqlRaw(query).ToList();
            if (curr_id != 0 )
            {
                if (data is null || data.Count == 0)
                {
                    DB.fun db = define_db();
                    CurrPriceViewModel new_data = new CurrPriceViewModel
                    {
                        bill_id = ch_bill_id.Value,
                        id = curr_id,
                        p_id = p_id,
                        no_ = "0",
                        tr_type = tr_type,
                        name = _context.currencies.Where(c => c.id == curr_id).FirstOrDefault().name,
                        price = (curr_price == 0.0m) ? db.get_currency_price(curr_id.ToString(), date_) : curr_price
                    };
                    data.ToList().Remove(data.ToList().Where(c => c.id == curr_id).ToList().FirstOrDefault());
                    data.Add(new_data);
                    data = data.Distinct().ToList();
                }
            }
            return Json(DataSourceLoader.Load(data, loadOptions));
        }
#if OTHER_PRODUCT // SQL Server code of another product; Bills/UpdateCurrPrice is CurrPriceShow in BillsController.Selects.cs
        [HttpPost]
        public async Task<IActionResult> UpdateCurrPrice([FromBody] Payload_curr_price request)
        {
            if (reset_sessions_info()) return redirect_login();
            UserInfoDto user_info = PrileRex.Services.ExternalService.get_user_info();
            int ch_tr_type = request.tr_type;
            if(request.bill_id == -2)
            {
                ch_tr_type = -2;
            }
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, ch_tr_type, 0);
            if (!_permissionService.GetResult().CanEdit) return redirect_forbid();

            DB.fun db = define_db();
            connect();
            username = user_info.user_name;
            int round = DB.fun.get_web_conf2("round_");
            if (request.tr_type == 41)
            {
                string query = $"delete from bills3_curr where bill_id = {request.bill_id} and p_id = {request.p_id}";
                command.CommandText = query;
                await command.ExecuteNonQueryAsync();
                query = PrileRex.Services.ExternalService.SpInsertStmt("bills3_curr", $"(bill_id,currency_id,curr_price,[date],is_original,comp_id,p_id)");
                var firstElement = request.grid_data.FirstOrDefault();
                // Access properties of the first element

                var currencyId = firstElement?.id;
                var currPrice = firstElement?.price;

                query = query.Replace("@bill_id", $"{request.bill_id}")
                    .Replace("@currency_id", $"{currencyId}")
                    .Replace("@curr_price", $"{Math.Round(currPrice.Value, round)}")
                    .Replace("@date", $"'{request.date_?.Replace("'", "''")}'")
                    .Replace("@is_original", "1")
                    .Replace("@comp_id", $"{comp_id}")
                    .Replace("@p_id", $"{request.p_id}");
                command.CommandText = query;

                await command.ExecuteNonQueryAsync();
                DataTable payments = new DataTable();
                bool payment_state = _context.Database.GetDbConnection().State == ConnectionState.Open;
                string payment_sql = $"SELECT id, curr_id, curr_price from payments where tr_type in (4101,5101) and bill_id = {request.bill_id}";
                if (!payment_state)
                {
                    command.CommandText = payment_sql;
                    DbDataReader sqlReader = await command.ExecuteReaderAsync();
                    payments.Load(sqlReader);
                }
                else
                {
                    payments.Load(_context.Database.GetDbConnection().CreateCommand().ExecuteQuery(payment_sql).DataReader);
                }
                if (payments.Rows.Count > 0)
                {
                    update_currency_prices_payments("payments", ref payments);
                }
                query = $@"update bills3 set
                    recalc_state = 1
                    , curr_id = @curr_id
                    , curr_sell_price = @curr_sell_price
                    , curr_price_sell = @curr_sell_price
                    WHERE bills3.id = {request.bill_id}";
                

                currencyId = firstElement?.id;
                currPrice = firstElement?.price;

                query =  query.Replace("@curr_id", $"{currencyId}")
                    .Replace("@curr_sell_price", $"{currPrice}")
                    .Replace("@curr_price_sell", $"{currPrice}");
                command.CommandText = query;

                await command.ExecuteNonQueryAsync();
                await db.reset_curr_orginal_table("bills3_curr", request.bill_id.ToString());
            }
            else {
                string query = $"delete from bills_curr where bill_id = {request.bill_id} and p_id = {request.p_id}";
                command.CommandText = query;
                await command.ExecuteNonQueryAsync();
                    await db.reset_curr_orginal_table("bills_curr", request.bill_id.Value.ToString());
                foreach (var firstElement in request.grid_data)
                {
                    query = PrileRex.Services.ExternalService.SpInsertStmt("bills_curr", $"(bill_id,currency_id,curr_price,[date],comp_id,is_original,p_id)");
                    var currencyId = firstElement?.id;
                    var currPrice = firstElement?.price;

                    query = query.Replace("@bill_id", $"{request.bill_id}")
                        .Replace("@currency_id", $"{currencyId}")
                        .Replace("@curr_price", $"{Math.Round(currPrice.Value, round)}")
                        .Replace("@date", $"'{request.date_?.Replace("'", "''")}'")
                        .Replace("@is_original", "0")
                        .Replace("@comp_id", $"{comp_id}")
                        .Replace("@p_id", $"{request.p_id}");
                    command.CommandText = query;
                    await command.ExecuteNonQueryAsync();
                }
                command.CommandText = $"exec Dcal.dbo.recalculate_bill {request.bill_id}";
                await command.ExecuteNonQueryAsync();

            }
            return Json(new {state = true});


        }
#endif

        public  IActionResult TopButtonPartial(int bill_id, int p_id, int tr_type, int curr_id, string date_, int user_id, int comp_id, decimal curr_price)
        {

            if (bill_id >= 0)
            {
                BillViewModel top_buttons = new BillViewModel
                {
                    id = bill_id,
                    curr_id = curr_id,
                    date_ = DateOnly.Parse(date_),
                    tr_type = tr_type,
                    user_id = user_id,
                    comp_id = comp_id,
                    curr_price = curr_price
                };

                PrileRex.Services.ExternalService.VerifyPermission(_permissionService, tr_type, 0);
                var model = PrileRex.Services.ExternalService.get_top_button_model(_permissionService, top_buttons, _context);
                
                

                return PartialView("~/Views/Shared/Components/TopButton/TopButton.cshtml", model);

            }
            else if (bill_id == -2 || bill_id == -3)
            {
                DocViewModel top_buttons = new DocViewModel
                {
                    bill_id = bill_id,
                    p_id = p_id,
                    p_curr_id = curr_id,
                    p_date = DateOnly.Parse(date_),
                    tr_type = tr_type,
                    user_id = user_id,
                    comp_id = comp_id
                    
                };
                PrileRex.Services.ExternalService.VerifyPermission(_permissionService, bill_id == -2 ? -2 : tr_type, 0);
                var model = PrileRex.Services.ExternalService.get_top_button_model(_permissionService, top_buttons);
                return PartialView("~/Views/Shared/Components/TopButton/TopButton.cshtml", model);
            }
            return null;
        }
#if OTHER_PRODUCT // SQL Server code of another product; LoadCustomersByType is cust_select in BillsController.Selects.cs
        [HttpGet]
        public async Task<object> LoadCustomersByType(DataSourceLoadOptions loadOptions ,int tr_type)
        {
            if (reset_sessions_info()) return redirect_login();
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, tr_type, 0);
            if (!_permissionService.GetResult().CanEdit) return redirect_forbid();
            UserInfoDto user_info = PrileRex.Services.ExternalService.get_user_info();
            if (tr_type == -2 || tr_type == -4)
            {
                List<lk_user_customersViewModel> lda = await _context.Database
                    .SqlQuery<lk_user_customersViewModel>($@"
                        select p.id p_id, p.name p_name, p.name2 p_name2
                        from lk_user_customers lk_user_customers
                        left join products p on lk_user_customers.product_id = p.id
                        where lk_user_customers.user_id = {user_info.user_id} and p.comp_id = {comp_id}")
                    .ToListAsync();
                return Json(DataSourceLoader.Load(lda, loadOptions));
            }
            else
            {
                string query = $"select * from dbo.get_customers_by_tr_type({tr_type},{user_info.user_id}, {comp_id})";
                List<lk_user_customersViewModel> lda = await _context.Database.SqlQuery<lk_user_customersViewModel>(FormattableStringFactory.Create(query)).ToListAsync();
                return Json(DataSourceLoader.Load(lda, loadOptions));
            }
            
        }
#endif

        [HttpPost]
        public IActionResult UpdateFormAndSummary([FromBody] dynamic req)
        {
            BillViewModel formData = ((JToken)req.formData).ToObject<BillViewModel>();
            dynamic summaryState = req.summaryState;

            decimal state_cost2;
            decimal data_sum_tax;
            decimal data_sum_discount;
            decimal data_sum_total;
            decimal calc_from_grid;


            state_cost2 = (formData.cost2 == null) ? 0.0m : formData.cost2.Value;
            data_sum_tax = (summaryState.tax != null) ? (decimal)summaryState.tax : 0.0m;
            data_sum_discount = (summaryState.disc != null) ? (decimal)summaryState.disc : 0.0m;
            data_sum_total = (summaryState.total != null) ? (decimal)summaryState.total : 0.0m;
            calc_from_grid = data_sum_total + data_sum_tax + state_cost2 - data_sum_discount;

            if (!new int[] { 41, 42 }.Contains(formData.tr_type ?? 0))
                formData.amount = calc_from_grid;
            else if (formData.tr_type == 41)
                formData.amount = (data_sum_total + formData.cost1 + formData.cost2 + formData.cost3);
            else if (formData.tr_type == 42)
                formData.amount = (data_sum_total + formData.cost_t);


            return Json(formData);
        }
        [HttpGet]
        public IActionResult GetBillId(int num,int tr_type)
        {
            var order = _context.bills.FirstOrDefault(b => b.bill_no2 == num && b.tr_type == tr_type);
            if (order == null)
            {
                return NotFound();
            }
            var url = Url.Action("Edit", "Bills", new { id = order.id,t = tr_type});
            return Json(new
            {
                state = url
            });
        }
    }
}
