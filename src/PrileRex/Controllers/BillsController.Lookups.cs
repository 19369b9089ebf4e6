/*
 * Serves the lookup lists that the bill screens bind to: customers, items, units, branches, types,
 * currencies, taxes, designs, batch dates and available quantities. Every action first calls
 * reset_sessions_info, and when that returns true it stops and answers with a login redirect or
 * the JSON string "Not_Allowed" instead of data. Most lists are handed to ExternalService.get_data
 * by a fixed key, while the rest query _context directly and filter on the company id kept in the
 * session under "comp_id". Batch dates come from DataProvider.GetEnd_date or from an
 * "item_balance" table cached in the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using PrileRex.Services;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models_db;
namespace PrileRex.Controllers
{
    public partial class BillsController : mohaseb.ControlBase
    {
        /// <summary>
        /// Like the simple loaders below, this passes the DevExtreme load options and a fixed list
        /// key to ExternalService.get_data, so paging, filtering and sorting follow whatever that
        /// helper does for the key.
        /// </summary>
        [HttpGet]
        public async Task<object> LoadCustomers(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "customers");
        }
        public async Task<object> LoadCustomers_Cash(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "customers_cash");
        }
        public async Task<object> LoadCustomers_Fund(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "customers_fund");
        }
        [HttpGet]
        public async Task<object> LoadItems(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "items");
        }
        [HttpGet]
        public async Task<object> LoadItems42(DataSourceLoadOptions loadOptions)
        {
            // The session check runs before the try, so a failed session gives a redirect rather
            // than a null result.
            if (reset_sessions_info()) {return redirect_login();}

            try
            {

                // A missing or non-numeric comp_id makes int.Parse throw, which the catch below
                // turns into a logged message and a null response.
                int comp_id_ = int.Parse(SessionHelper.GetSessionValue("comp_id"));

                    // Left join: an item with no qty_items row still appears, and an item with
                    // several qty_items rows appears once per row.
                    return DataSourceLoader.Load(
                        from item in _context.items
                        join qty_item in _context.qty_items on item.id equals qty_item.item_id into qty_item
                        from qty_item_ in qty_item.DefaultIfEmpty()
                        where item.comp_id == comp_id_
                        select new
                        {
                            id = item.id,
                            name = item.name,
                            item_qty = qty_item_.item_qty
                        }, loadOptions);

                }
            catch (Exception ex)
            {
                SysLog.write_notification("Error while call CashesController / LoadItems42 When try to get Data : " + ex.Message);
            }
            // Reached only after an exception was logged, so the client receives null rather than
            // an error page.
            return null;
        }
        [HttpGet]
        public async Task<object> LoadItemType(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "item_type");
        }
        [HttpGet]
        public async Task<object> LoadUnits(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "units");
        }
        [HttpGet]
        public async Task<object> LoadUnits2(DataSourceLoadOptions loadOptions, int? item_id)
        {
            if (reset_sessions_info()) {return redirect_login();}

            try
            {

                int comp_id_ = int.Parse(SessionHelper.GetSessionValue("comp_id"));
                    // Units are matched on item_id alone, and the unit name is read through the
                    // unit navigation.
                    return DataSourceLoader.Load(
                        from unit_item in _context.unit_items
                        where unit_item.item_id == item_id
                        select new
                        {
                            id = unit_item.unit_id,
                            name = unit_item.unit.name
                        }, loadOptions);

                }
            catch (Exception ex)
            {
                SysLog.write_notification("Error while call CashesController / LoadUnits2 When try to get Data : " + ex.Message);
            }
            // As in LoadItems42, any failure inside the try, including a bad comp_id, ends here
            // with null.
            return null;
        }
        [HttpGet]
        public async Task<object> LoadCC_Customers(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "cc_customers");
        }
        [HttpGet]
        public async Task<object> LoadBranches(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "branches");
        }
        [HttpGet]
        public async Task<object> LoadBranches_order(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "branches_order");
        }
        [HttpGet]
        public async Task<object> LoadBill_Type(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "bill_type");
        }
        [HttpGet]
        public async Task<object> LoadAdj_Type(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "adj_type");
        }
        [HttpGet]
        public async Task<object> LoadAdj_TypeManu(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "adj_type_manu");
        }
        [HttpGet]
        public async Task<object> LoadDiscount_Type(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "discount_type");
        }
        [HttpGet]
        public async Task<object> LoadCurrency(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "currency");
        }
        [HttpGet]
        public async Task<object> LoadTax(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "tax");
        }
        [HttpGet]
        public async Task<object> LoadDesigns(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info()) {return redirect_login();}
            return ExternalService.get_data(_context, loadOptions, "bills3");
        }
        public JsonResult LoadUnitsByItem(int itemId)
        {
            if (reset_sessions_info()) {return Json("Not_Allowed");}

            // An itemId of 0 disables the item filter, and Distinct then collapses the units
            // shared by several items to one id/name pair each.
            var units_ = _context.unit_items
                    .Where(u => u.item_id == itemId || itemId == 0)
                    .Select(u => new { id = u.unit_id, name = u.unit.name })
                    .Distinct()
                    .ToList();
            return Json(units_);
        }
        public JsonResult LoadDatesByItem(int item_id, int br_id, int tr_type)
        {
            if (reset_sessions_info()) {return Json("Not_Allowed");}

            int sp_br_id = br_id;
            DB.fun _db = define_db();
                // For transaction type 41 the branch passed by the caller is replaced with the
                // branch that get_br_id_param1 returns for "-1" and the session company.
                if (tr_type == 41)
                    sp_br_id = int.Parse(_db.get_br_id_param1("-1", SessionHelper.GetSessionValue("comp_id").ToString()));

            // Item 0 means "all items", which is served from the cached "item_balance" table in
            // the session instead of a database call.
            if (item_id == 0)
            {
                DataTable table_ = SessionHelper.GetDataTableFromSession("item_balance");
                if (table_ != null && table_.Rows.Count > 0)
                {
                    // The filter string becomes, for example, " br_id=3", so only the rows of that
                    // branch are read.
                    DataRow[] row_ = table_.Select(string.Format(" br_id=" + sp_br_id));
                    List<End_date> e_list = new List<End_date>();
                    if (row_ != null)
                    {
                        foreach (DataRow dr in row_)
                        {
                            // Rows whose quantity parses to 0 are skipped, e.g. "0" is dropped
                            // while "2.5" is kept.
                            if (double.Parse(dr["item_qty"].ToString()) != 0)
                            {
                                End_date ed_ = new End_date();
                                ed_.br_id = int.Parse(dr["br_id"].ToString());
                                // The item id is read from the item_name column, so that column
                                // must hold integer text or int.Parse throws.
                                ed_.item_id = int.Parse(dr["item_name"].ToString());
                                // A null or empty date becomes "", and any other value is
                                // reformatted as yyyy-MM-dd.
                                ed_.item_date = dr["item_date"] == null || dr["item_date"].ToString().Length == 0 ? "" : Convert.ToDateTime(dr["item_date"]).ToString("yyyy-MM-dd");
                                if (ed_.item_date.Length > 0)
                                {
                                    try
                                    {
                                        // If convert_date_only fails or returns no value, the
                                        // exception is swallowed and item_date2 keeps its default.
                                        ed_.item_date2 = ExternalService.convert_date_only(ed_.item_date).Value;
                                    }
                                    catch (Exception) { }

                                }
                                ed_.item_qty = double.Parse(dr["item_qty"].ToString());
                                e_list.Add(ed_);
                            }
                        }
                        // Distinct relies on End_date's own equality to drop repeated entries.
                        return Json(e_list.Distinct());
                    }
                }
            }
            else
            {
                var dates = (List<End_date>)DataProvider.GetEnd_date(item_id, sp_br_id);
                return Json(dates.Distinct());
            }
            // Reached when there is no cached table or it has no rows, giving an empty JSON array.
            return Json(new List<End_date>());
        }
        [HttpGet]
        public IActionResult LoadDatesById(string id, int item_id, int br_id, int tr_type)
        {
            if (reset_sessions_info()) {return redirect_login();}

            int sp_br_id = br_id;
            DB.fun _db = define_db();
            // Same branch substitution for type 41 as in LoadDatesByItem, so both actions look up
            // dates for the same branch.
            if (tr_type == 41)
                sp_br_id = int.Parse(_db.get_br_id_param1("-1", SessionHelper.GetSessionValue("comp_id").ToString()));

            var dates = (List<End_date>)DataProvider.GetEnd_date(item_id, sp_br_id);
            // The id is matched as an exact string against item_date, so it must be in the same
            // format that GetEnd_date produces, and null is returned when no date matches.
            var date_ = dates.Distinct().Where(c => c.item_date.Equals(id)).FirstOrDefault(); ;
            return Json(date_);
        }
        public JsonResult LoadDesignByItem(int itemId)
        {
            if (reset_sessions_info()) { return Json("Not_Allowed"); }
            int comp_id_ = int.Parse(SessionHelper.GetSessionValue("comp_id"));
            // Designs are bills3s rows of transaction type 41 for this item and company, shown by
            // their bill_no2.
            var designs_ = _context.bills3s
                    .Where(u => u.item_id == itemId && u.comp_id == comp_id_ && u.tr_type == 41)
                    .Select(u => new { id = u.id, name = u.bill_no2 })
                    .ToList();
            return Json(designs_);
        }
        [HttpGet]
        public IActionResult LoadUnitById(int id)
        {
            if (reset_sessions_info()) { return redirect_login(); }

            // The unit is looked up by id alone, and a missing id yields a JSON null.
            var unit_ = _context.units
                    .Where(u => u.id == id)
                    .Select(u => new { id = u.id, name = u.name })
                    .FirstOrDefault();
            return Json(unit_);
        }
        [HttpGet]
        public IActionResult LoadDesignById(int id)
        {
            if (reset_sessions_info()) {return redirect_login();}
            int comp_id_ = int.Parse(SessionHelper.GetSessionValue("comp_id"));

            // The id must also belong to the session company and to transaction type 41, otherwise
            // the result is null.
            var design_ = _context.bills3s
                    .Where(u => u.id == id && u.comp_id == comp_id_ && u.tr_type == 41)
                    .Select(u => new { id = u.id, name = u.bill_no2 })
                    .FirstOrDefault();
            return Json(design_);
        }
        [HttpGet]
        public JsonResult LoadItemsByBill(int billId, int br_id, int r_billId)
        {
            if (reset_sessions_info()) {return Json("Not_Allowed");}
            int comp_id_ = int.Parse(SessionHelper.GetSessionValue("comp_id"));
            // Either billId or r_billId may match, within the same company and branch, and with no
            // ordering FirstOrDefault takes whichever row the database returns first.
            PrileRex.Models_db.bill bills_ = _context.bills.Where(b => b.comp_id == comp_id_ && (b.id == billId || b.id== r_billId) && b.br_id== br_id).FirstOrDefault(); 
            // When no bill matches, 0 is used as the bill id, so the filter below looks for
            // transactions with bill_id 0.
            int bill_id_ = bills_ != null ? bills_.id : 0;
            // billId 0 turns off the bill filter, so every item that appears in any of the
            // company's transactions is listed, e.g. billId=0 lists all of them, while billId=5
            // with no match in the branch lists only items tied to bill 0.
            var items_ = _context.bill_transactions
                    .Where(u => (u.bill_id == bill_id_ || billId == 0) && u.item.comp_id == comp_id_)
                    .Select(u => new { id = u.item_id, name = u.item.name })
                    .Distinct()
                    .ToList();
            return Json(items_);
        }
        [HttpGet]
        public IActionResult LoadItemById(int id)
        {
            if (reset_sessions_info()) {return redirect_login();}

            int comp_id_ = int.Parse(SessionHelper.GetSessionValue("comp_id"));
            var item_ = _context.items
                    .Where(u => u.id == id && u.comp_id == comp_id_)
                    .Select(u => new { id = u.id, name = u.name })
                    .FirstOrDefault();
            return Json(item_);
        }
        public JsonResult GetAvailableQty(string item_id_, string unit_name_, string curr_name_, string tr_type_, int is_back_, string branch_id_, string b_tr_id, string bill_date_,bool end_date_flag,string tr_id_,string item_qty_)
        {
            if (reset_sessions_info()) { return Json("Not_Allowed"); }
            // is_back_ is converted to a flag that is true only for 1, and every other argument is
            // passed to DataProvider.get_qty unchanged as text.
            return Json(DataProvider.get_qty(item_id_, unit_name_, curr_name_, tr_type_, is_back_ == 1, branch_id_, b_tr_id, bill_date_,end_date_flag,tr_id_,item_qty_));
        }
    }
}
