/*
 * Static SQL helpers for the bill and document grids, run through the fun object from
 * ControlBase.define_db2. Text values are placed in quoted literals with quotes doubled, and
 * numbers are reparsed with the invariant culture. Stock figures come from the session DataTable
 * "item_balance" rather than from the database. The class looks up units, items and expiry batches
 * and builds the price and stock arrays for an item row. It also quick-adds accounts, items and
 * currency prices, and bulk-updates the current user's temp rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using Microsoft.AspNetCore.Http;
using System.ComponentModel.Design;
using static System.Net.Mime.MediaTypeNames;
using DB;
using PrileRex.Services;
using mohaseb;
namespace PrileRex.Models_web
{
    public static class DataProvider
    {

        /// <summary>
        /// Doubles each single quote so the value fits inside a '...' literal; for example, it's
        /// becomes it''s. Null stays null and is concatenated as empty text.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Parsing to long means only an integer reaches the SQL, and any other text throws
        /// FormatException. For example, "007" becomes "7".
        /// </summary>
        private static string SqlInt(string value)
        {
            return long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Float allows a sign, a decimal point, an exponent and surrounding spaces, but not
        /// thousands separators. The invariant culture always writes a dot, so " 2.50 " becomes
        /// "2.50".
        /// </summary>
        private static string SqlDecimal(string value)
        {
            return decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        public static IEnumerable GetUnits()
        {
            fun f2 = ControlBase.define_db2();
            DataTable dt_ = f2.Get_Data("select unit_id,(select name from units where id=unit_id) as name,item_id from unit_item ");
            List<Unit> ret = new List<Unit>();
            foreach (DataRow dr_ in dt_.Rows)
            {
                Unit temp = new Unit();
                temp.item_id = int.Parse(dr_["item_id"].ToString());
                temp.name = dr_["name"].ToString();
                temp.unit_id = int.Parse(dr_["unit_id"].ToString());
                ret.Add(temp);
            }
            return ret;

        }

        public static IEnumerable GetItems(string comp_id)
        {
            fun f2 = ControlBase.define_db2();
            DataTable dt_ = f2.Get_Data("select id,name,id item_id,COALESCE(barcode,'') barcode from items where comp_id='" + SqlText(comp_id) + "'");
            List<Item> ret = new List<Item>();
            foreach (DataRow dr_ in dt_.Rows)
            {
                Item temp = new Item();
                temp.item_id = int.Parse(dr_["item_id"].ToString());
                temp.name = dr_["name"].ToString();
                temp.barcode = dr_["barcode"].ToString();
                ret.Add(temp);
            }
            return ret;

        }

        /// <summary>
        /// An item id of 0 returns null rather than an empty list.
        /// </summary>
        public static IEnumerable GetItemUnits(int item_id)
        {
            if (item_id == 0)
                return null;

            fun f2 = ControlBase.define_db2();
            DataTable dt_ = f2.Get_Data("select unit_id,(select name from units where id=unit_id) as name,item_id from unit_item where item_id='" + item_id.ToString() + "'");
            List<Unit> ret = new List<Unit>();
            foreach (DataRow dr_ in dt_.Rows)
            {
                Unit temp = new Unit();
                temp.item_id = int.Parse(dr_["item_id"].ToString());
                temp.name = dr_["name"].ToString();
                temp.unit_id = int.Parse(dr_["unit_id"].ToString());
                ret.Add(temp);
            }
            return ret;
           }

        /// <summary>
        /// Lists one item's batches in one branch from the session balance table; the item_name
        /// column holds the item id. Rows with zero quantity are skipped. A DBNull date prints as
        /// "", which becomes an empty item_date, and dates that fail to convert leave item_date2 at
        /// its default. The method returns null when the session has no table.
        /// </summary>
        public static IEnumerable GetEnd_date(int item_id_, int br_id_)
        {
            System.Data.DataTable _dt = SessionHelper.GetDataTableFromSession("item_balance");
            if (_dt != null)
            {
                System.Data.DataRow[] _drr;
                _drr = _dt.Select(string.Format("item_name={0} and br_id={1}", item_id_,br_id_));
                List<End_date> ret = new List<End_date>();
                foreach (System.Data.DataRow _dr in _drr)
                {
                    if (double.Parse(_dr["item_qty"].ToString()) != 0)
                    {
                        End_date temp = new End_date();
                        temp.br_id = int.Parse(_dr["br_id"].ToString());
                        temp.item_id = int.Parse(_dr["item_name"].ToString());
                        temp.item_date = _dr["item_date"] == null || _dr["item_date"].ToString().Length == 0 ? "" : Convert.ToDateTime(_dr["item_date"]).ToString("yyyy-MM-dd");
                        if (temp.item_date.Length > 0)
                        {
                            try
                            {
                                temp.item_date2 = ExternalService.convert_date_only(temp.item_date).Value;
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        temp.item_qty = double.Parse(_dr["item_qty"].ToString());
                        ret.Add(temp);
                    }

                }


                return ret;

            }
            return null;
        }


        /// <summary>
        /// Returns 12 strings by position: cost, stock of the first positive batch, stock value,
        /// default tax id, total stock, first expiry date, an HTML batch list, barcode, the date,
        /// the echoed item_qty, sale value and discount id. Stock figures are in the chosen unit:
        /// batch quantities are divided by its u_val.
        /// </summary>
        public static string[] get_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, bool is_back_, string branch_id_, string b_tr_id, string bill_date_, bool end_date_flag, string tr_id_, string item_qty_)
        {

            fun f = ControlBase.define_db2();
            decimal cost = 0;
            // These types, and type 2 when it is a return, take the item cost from get_item_cost2;
            // all others take a price from get_item_price. Type 41 reads the branch from
            // get_br_id_param1 instead of the argument. An empty tr_id, or type 8, passes "0".
            if (tr_type_.Equals("11") || tr_type_.Equals("21") || tr_type_.Equals("41") || tr_type_.Equals("4") || tr_type_.Equals("3") || tr_type_.Equals("8") || tr_type_.Equals("31") || (tr_type_.Equals("2") & is_back_))
            {
                if (tr_type_.Equals("41"))
                {
                    branch_id_ = f.get_br_id_param1("-1", SessionHelper.GetSessionValue("comp_id").ToString());
                }
                cost = f.get_item_cost2(item_id_, unit_name_, curr_name_, bill_date_, branch_id_, tr_id_ == null || tr_id_.Length == 0 || tr_type_.Equals("8") ? "0" : tr_id_, int.Parse(tr_type_));
            }
            else
            {
                cost = f.get_item_price(item_id_, curr_name_, int.Parse(tr_type_), is_back_, is_back_ ? b_tr_id : "0", int.Parse(tr_type_), unit_name_, "0");
            }
            int round_ = fun.get_web_conf2("round");
            cost = Math.Round(decimal.Parse(cost.ToString()), round_);
            decimal store_qty_ = 0;
            decimal temp_qty0 = 0;
            string last_exp_date1 = "";
            string last_exp_date2 = "";
            decimal u_qty = decimal.Parse(f.excute_query("select round(a.u_val," + (round_ * 2).ToString() + ") from unit_item a,units b where a.unit_id=b.id  and a.item_id=" + SqlInt(item_id_) + " and b.name='" + SqlText(unit_name_) + "' "));
            System.Data.DataTable _dt = SessionHelper.GetDataTableFromSession("item_balance");
            if (_dt != null && _dt.Rows.Count > 0)
            {
                System.Data.DataRow[] _drr0 = null;
                _drr0 = _dt.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_));
                // Only the first batch with a positive quantity sets store_qty_, and its date is
                // kept only when end_date_flag is set. With u_val 12 and batches of 24 and 6,
                // store_qty_ is 2.
                foreach (System.Data.DataRow dr in _drr0)
                {
                    if (decimal.Parse(dr["item_qty"].ToString()) > 0)
                    {
                        store_qty_ = decimal.Parse(dr["item_qty"].ToString()) / u_qty;
                        store_qty_ = Math.Round(decimal.Parse(store_qty_.ToString()), round_);
                        if (!end_date_flag)
                            break;
                        last_exp_date1 = (dr["item_date"] == null || dr["item_date"].ToString().Length == 0 ? "" : Convert.ToDateTime(dr["item_date"]).ToString("yyyy-MM-dd"));
                        break;
                    }
                }

                _drr0 = _dt.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_));
                // This second pass adds every non-zero batch, negatives included, so with the
                // numbers above temp_qty0 is 2 + 0.5 = 2.5. It is rounded after each step, and
                // when end_date_flag is set, one line of date and raw quantity is appended per
                // batch.
                foreach (System.Data.DataRow dr1 in _drr0)
                {
                    if (decimal.Parse(dr1["item_qty"].ToString()) != 0)
                    {
                        temp_qty0 += decimal.Parse(dr1["item_qty"].ToString()) / u_qty;
                        temp_qty0 = Math.Round(decimal.Parse(temp_qty0.ToString()), round_);
                        if (end_date_flag)
                        {
                            last_exp_date2 += "<br />(" + dr1["item_date"].ToString() + ")" + dr1["item_qty"].ToString();
                        }
                    }
                }

            }

            decimal store_val = 0;
            string barcode = "";
            // The stock value is priced as type 1 for a return and type 2 otherwise, always in the
            // given branch.
            store_val = f.get_item_price(item_id_, curr_name_, (is_back_ ? 1 : 2), is_back_, is_back_ ? b_tr_id : "0", 2, unit_name_,branch_id_);
            store_val = Math.Round(decimal.Parse(store_val.ToString()), round_);
            barcode = f.excute_query("select COALESCE(a.barcode,'') barcode from unit_item a,units b  where a.unit_id=b.id and a.item_id=" + SqlInt(item_id_) + " and b.name='" + SqlText(unit_name_) + "'");


            decimal sale_val = 0;
            if (tr_type_.Equals("1") || tr_type_.Equals("42"))
            {
                sale_val = f.get_item_cost2(item_id_, unit_name_, curr_name_, bill_date_, branch_id_, tr_id_ == null || tr_id_.Length == 0 || tr_type_.Equals("8") ? "0" : tr_id_, int.Parse(tr_type_));
                sale_val = Math.Round(decimal.Parse(sale_val.ToString()), round_);
            }

            int? tax_id;
            // The tax starts as the first row marked is_default; a return replaces it and the
            // discount with those of the original bill b_tr_id.
            tax_id =  ExternalService.ToNullableInt(f.excute_query("select id from tax where is_default=1 limit 1"));

            int? disc_id;
            disc_id = null;
            if (is_back_)
            {
               (  int? taxRate,   int? discountType) = f.get_item_tax(b_tr_id, item_id_); 
               tax_id = taxRate;
               disc_id = discountType;
            }

            return new string[] { cost.ToString(), store_qty_.ToString(), store_val.ToString(), !tax_id.HasValue ? null : tax_id.ToString(), temp_qty0.ToString(), last_exp_date1, last_exp_date2, barcode, bill_date_, item_qty_, sale_val.ToString(), !disc_id.HasValue ? null : disc_id.ToString() };
        }

        /// <summary>
        /// Lighter version of get_qty using doubles. Cost is only looked up for type 4 and is 0
        /// otherwise, and u_val is read unrounded. A missing session table gives no rows, so both
        /// stock figures stay 0. It returns cost, first positive stock, total stock, first expiry
        /// date, the HTML batch list and barcode.
        /// </summary>
        public static string[] get_qty2(string item_id_, string unit_name_, string curr_name_, string tr_type_, bool is_back_, string branch_id_, string b_tr_id, string item_date_, bool end_date_flag)
        {

            fun f = ControlBase.define_db2();
            double cost = 0;
            if (tr_type_.Equals("4"))
            {
                cost = f.get_item_cost(item_id_);
            }
            int round_ = fun.get_web_conf2("round");
            cost = Math.Round(double.Parse(cost.ToString()), round_);
            double store_qty = 0;
            double temp_qty0 = 0;
            string last_exp_date1 = "";
            string last_exp_date2 = "";

            double u_qty = double.Parse(f.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id=" + SqlInt(item_id_) + " and b.name='" + SqlText(unit_name_) + "' "));
            System.Data.DataTable _dt = SessionHelper.GetDataTableFromSession("item_balance");

            System.Data.DataRow[] _drr0 = null;
            _drr0 = _dt?.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_)) ?? new System.Data.DataRow[0];
            _drr0 = _dt?.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_)) ?? new System.Data.DataRow[0];
            foreach (System.Data.DataRow dr in _drr0)
            {
                if (double.Parse(dr["item_qty"].ToString()) > 0)
                {
                    store_qty = double.Parse(dr["item_qty"].ToString()) / u_qty;
                    store_qty = Math.Round(double.Parse(store_qty.ToString()), round_);
                    if (!end_date_flag)
                        break;
                    last_exp_date1 = (dr["item_date"] == null || dr["item_date"].ToString().Length == 0 ? "" : Convert.ToDateTime(dr["item_date"]).ToString("yyyy-MM-dd"));
                    break;
                }
            }

            _drr0 = _dt?.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_)) ?? new System.Data.DataRow[0];
            foreach (System.Data.DataRow dr1 in _drr0)
            {
                if (double.Parse(dr1["item_qty"].ToString()) != 0)
                {
                    temp_qty0 += double.Parse(dr1["item_qty"].ToString()) / u_qty;
                    temp_qty0 = Math.Round(double.Parse(temp_qty0.ToString()), round_);
                    if (end_date_flag)
                    {
                        last_exp_date2 += "<br/>(" + dr1["item_date"].ToString() + ")" + dr1["item_qty"].ToString();
                    }
                }
            }


            string barcode = "";
            barcode = f.excute_query("select COALESCE(a.barcode,'') barcode from unit_item a,units b  where a.unit_id=b.id and a.item_id=" + SqlInt(item_id_) + " and b.name='" + SqlText(unit_name_) + "'");


            return new string[] { cost.ToString(), store_qty.ToString(), temp_qty0.ToString(), last_exp_date1, last_exp_date2, barcode };
        }

        /// <summary>
        /// Blank name or type returns null without touching the database. The new account's number
        /// comes from the database function get_acc_no for the parent and company. After a
        /// successful insert, the id is read back by name.
        /// </summary>
        public static string[] add_account(string item_name_, string item_type_, fun f)
        {
            if (item_name_ == null || item_name_.Length == 0 || item_type_ == null || item_type_.Length == 0)
                return null;
            object[] objArr = { SqlText(item_name_), SqlText(item_type_), SessionHelper.GetSessionValue("comp_id").ToString() };
            string _sql = string.Format("insert into customers(name,acc_p_id,comp_id,acc_no) values('{0}','{1}','{2}',\r\n" +
                    "get_acc_no('{1}', {2}))", objArr);
            int _ret = f.excute_query_update_del(_sql);
            if (_ret > 0)
                return f.get_account_id(item_name_, objArr[2].ToString());
            else
                return null;
        }

        public static string[] add_curr_price(string curr_name_,string curr_price_date_,string curr_price_value, fun f)
        {
            if (curr_name_ == null || curr_name_.Length == 0 || curr_price_date_ == null || curr_price_date_.Length == 0 || curr_price_value == null || curr_price_value.Length == 0)
                return null;
            object[] objArr = { SqlText(curr_name_), SqlText(curr_price_date_), SqlDecimal(curr_price_value) };
            // The currency is found by name, and the price is stored as its absolute value.
            string _sql = string.Format("insert into currency_price(curr_id,f_date,price)\r\n" +
                    "values((select id from currency where name='{0}'),'{1}',abs({2}))", objArr);
            int _ret = f.excute_query_update_del(_sql);

            // This touches every temp row that has a currency, setting columns to their own
            // values, and runs whether or not the insert succeeded.
            f.excute_query("update tr_p_temps set curr_id=curr_id,p_curr_id=p_curr_id where (curr_id!=0 or p_curr_id!=0) ;");
            if (_ret > 0)
                return new string[] { _ret.ToString() };
            else
                return null;
        }


        public static string[] add_item(string item_name_, string item_type_, fun f)
        {
            if (item_name_ == null || item_name_.Length == 0 || item_type_ == null || item_type_.Length == 0)
                return null;
            object[] objArr = { SqlText(item_name_), SqlText(item_type_), SessionHelper.GetSessionValue("comp_id").ToString() };
            // The new item's o_br_id is the company's lowest non-negative branch id.
            string _sql = string.Format("insert into items(name,item_type_id,comp_id,o_br_id) values('{0}','{1}','{2}'\r\n" +
                    ",(select id from branches where comp_id='{2}' and id>=0 order by id limit 1))", objArr);
            int _ret = f.excute_query_update_del(_sql);
            if (_ret > 0)
                return f.get_item_id2(item_name_, objArr[2].ToString());
            else
                return null;
        }
        /// <summary>
        /// Updates all items_temp rows of this session and user. Both amounts are made positive,
        /// and null counts as 0. With discount type "0" each row gets the whole discount; any other
        /// type splits it evenly over the rows, so 30 over 3 rows passes 10 each. The cost is
        /// always split evenly and applied with type 1. It returns the affected row count.
        /// </summary>
        public static string[] update_total(string _discount, string _cost2, string _curr, string _disc_type)
        {
            fun f2 = ControlBase.define_db2();
            string _sql = "";
            double _discount2 = Math.Abs(double.Parse(_discount == null ? "0" : _discount));
            double _cost3 = Math.Abs(double.Parse(_cost2 == null ? "0" : _cost2));

            // The ::numeric casts keep the row-count division fractional in PostgreSQL; an integer
            // count would truncate the share.
            _sql = string.Format("update items_temp set  curr_id='" + SqlText(_curr) + "',discount_id='" + SqlText(_disc_type) + "',d_val="+(_disc_type == "0"? "get_disc_value(" + SqlInt(_disc_type) + ", " + _discount2 + ", (qty * price * u_val)::numeric)" : "get_disc_value(" + SqlInt(_disc_type) + ", " + _discount2 + "/(select count(*)::numeric from items_temp where session_id='{0}' and user_id={1}), (qty * price * u_val)::numeric)") + ",u_cost2=get_disc_value(1, " + _cost3 + "/(select count(*)::numeric from items_temp where session_id='{0}' and user_id={1}), (qty * price * u_val)::numeric)   where session_id='{0}' and user_id={1}", SessionHelper.GetSessionId(), SessionHelper.GetSessionValue("user_id"));
            string _ret = "0";
            _ret = f2.excute_query_update_del(_sql).ToString();
            return new string[] { _ret };
        }

        public static string[] update_doc_total(bool new_p_id, string _tr_type, string _date, string _curr, string _fund_name, string _tr_id)
        {
            fun f2 = ControlBase.define_db2();
            string in_ = "0";
            // Type 5 marks rows with in_ = -1; every other type uses 1.
            if (int.Parse(_tr_type) == int.Parse("5"))
                in_ = "-1";
            else
                in_ = "1"; 
            string _sql = "";
            // For an existing document only rows with that p_id are changed. A new one stamps
            // p_id, tr_type and in_ onto every temp row of the session and user. Both paths reset
            // the currency prices and mod to 0 and find cash_id by fund name within the company.
            if (!new_p_id)
            {
                _sql = string.Format("update tr_p_temps set curr_price=0,p_date=date('" + SqlText(_date) + "'),date_=date('" + SqlText(_date) + "'),p_curr_id='" + SqlText(_curr) + "',p_curr_price=0,curr_mod=0,cash_id=(select id from customers where name='" + SqlText(_fund_name) + "'  and comp_id='" + SessionHelper.GetSessionValue("comp_id") + "')   where p_id=" + SqlInt(_tr_id) + " and session_id='{0}' and user_id={1}", SessionHelper.GetSessionValue("session_id"), SessionHelper.GetSessionValue("user_id"));
            }
            else
            {
                _sql = string.Format("update tr_p_temps set curr_price=0,p_date=date('" + SqlText(_date) + "'),date_=date('" + SqlText(_date) + "'),p_curr_id='" + SqlText(_curr) + "',p_curr_price=0,curr_mod=0,cash_id=(select id from customers where name='" + SqlText(_fund_name) + "'  and comp_id='" + SessionHelper.GetSessionValue("comp_id") + "')   , p_id=" + SqlInt(_tr_id) + ",tr_type=" + SqlInt(_tr_type) + ",in_=" + in_ + " where session_id='{0}' and user_id={1}", SessionHelper.GetSessionValue("session_id"), SessionHelper.GetSessionValue("user_id"));
            }
            string _ret = "0";
            _ret = f2.excute_query_update_del(_sql).ToString();
            return new string[] { _ret };
        }


    }


    public class Customer
    {
        public int CustomerID { get; set; }
        public string? CustomerName { get; set; }
        public int CountryID { get; set; }
        public int CityID { get; set; }

    }
    public class Country
    {
        public int CountryID { get; set; }
        public string? CountryName { get; set; }
    }
    public class Unit
    {
        public int unit_id { get; set; }
        public string? name { get; set; }
        public int item_id { get; set; }
    }

    public class Item
    {
        public int item_id { get; set; }
        public string? name { get; set; }
        public string? barcode { get; set; }
    }
    /// <summary>
    /// item_date is either a yyyy-MM-dd string or empty. item_date2 holds the same date parsed, or
    /// the default DateOnly when none was parsed.
    /// </summary>
    public class End_date
    {
        public int br_id { get; set; }
        public int item_id { get; set; }
        public string? item_date { get; set; }
        public DateOnly item_date2 { get; set; }
        public double item_qty { get; set; }
    }


}
