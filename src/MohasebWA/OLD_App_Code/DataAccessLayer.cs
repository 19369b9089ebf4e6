/*
 * Read-only lookups for the accounting screens: each method gets a database helper from
 * mohaseb.ControlBase.define_db2, builds one select with its values inlined by string.Format, and
 * returns the rows as a DataTable or as a list of items_. Many methods read comp_id, user_id,
 * session_id, tr_type or round_ from SessionHelper instead of taking parameters, so they depend on
 * those keys being set for the current request. A missing key falls back to 0 or -1 instead of
 * failing, but a present, non-numeric value makes int.Parse throw. The class holds no fields, and
 * no method writes data.
 */
using PrileRex.Models_db;
using Npgsql;
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.XPath;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Drawing.Imaging;
using System.Runtime.InteropServices.ComTypes;
using Newtonsoft.Json.Linq;
using PrileRex.Services;

namespace MohasebWA.OLD_App_Code
{
    public class DataAccessLayer
    {
        public DataAccessLayer()
        {
        }



        /// <summary>
        /// Runs the same active-items query as GetItems_async and maps each row into an items_; id
        /// and item_id both come from the id column, and COALESCE makes barcode an empty string
        /// instead of null.
        /// </summary>
        public async Task<List<items_>> GetItems_asyncX(int comp_id)
        {
            List<items_> result = new List<items_>();

            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select id,name as name,id item_id,COALESCE(barcode,'') barcode
from items where comp_id={0} and is_active=1 order by name", comp_id));

            foreach (DataRow r1 in dt.Rows)
            {
                result.Add(new items_
                {
                    id = int.Parse(r1["id"].ToString()),
                    name = r1["name"].ToString(),
                    item_id = int.Parse(r1["item_id"].ToString()),
                    barcode = r1["barcode"].ToString()
                });
            }
            return result;
        }
public DataTable GetItems(int comp_id)
        {

           var dbf = mohaseb.ControlBase.define_db2();
            var dt = dbf.Get_Data(string.Format(@"select id,name as name,id item_id,COALESCE(barcode,'') barcode
from items where comp_id={0} and is_active=1 order by name",comp_id));


            return dt;
        }
        /// <summary>
        /// GetItems, GetItems_async and GetItems_asyncX repeat the same SQL text, so a change to
        /// one should be carried to the others.
        /// </summary>
        public async Task<DataTable> GetItems_async(int comp_id)
        {

            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select id,name as name,id item_id,COALESCE(barcode,'') barcode
from items where comp_id={0} and is_active=1 order by name", comp_id));


            return dt;
        }

        /// <summary>
        /// Returns the active cc_customers of the given company ordered by name, with id repeated
        /// under the alias cc_cus_id.
        /// </summary>
        public async Task<DataTable> GetCC_Accounts_async(int comp_id)
        {

            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select id,name ,id cc_cus_id from cc_customers where comp_id={0} and is_active=1 order by name", comp_id));


            return dt;
        }

        public async Task<DataTable> GetItemType_async()
        {

            // Unlike GetItems, comp_id comes from the session here; without that key the query
            // runs for company 0.
            var comp_id = PrileRex.Services.SessionHelper.GetSessionValue("comp_id") == null ? 0 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue("comp_id").ToString());
            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select id,name from item_type where comp_id={0} order by name",comp_id));


            return dt;
        }


        /// <summary>
        /// Returns a bill's currency id, name and price, but only for a bill of the session user
        /// whose curr_id is above zero; otherwise the table is empty.
        /// </summary>
        public async Task<DataTable> GetBillCurr_async(string bill_id)
        {
            var comp_id = PrileRex.Services.SessionHelper.GetSessionValue("comp_id") == null ? 0 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue("comp_id").ToString());
            var user_id = PrileRex.Services.SessionHelper.GetSessionValue("user_id") == null ? 0 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue("user_id").ToString());
            // For example "42" gives 42, while null, "" or "4a" give -1, so the query still runs
            // instead of throwing.
            var bill_id_num = long.TryParse(bill_id, out var parsed_bill_id) ? parsed_bill_id : -1;
            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select  a.curr_id as id,b.name  
          ,a.curr_price price from bills a,currency b 
                         where a.id={0} and a.curr_id=b.id and a.curr_id>0
                    and user_id={1} 
                         order by 1 desc", bill_id_num, user_id));


            return dt;
        }


        /// <summary>
        /// Reads the grid rows of the bill being edited from items_temp, for the session user and
        /// session id, in line order no_; each money and quantity column is rounded to round_
        /// places.
        /// </summary>
        public async Task<DataTable> GetBill_gv_async()
        {
            var user_id = PrileRex.Services.SessionHelper.GetSessionValue("user_id") == null ? 0 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue("user_id").ToString());
            var session_id = PrileRex.Services.SessionHelper.GetSessionValue("session_id") == null ? "-1" : PrileRex.Services.SessionHelper.GetSessionValue("session_id").ToString();
            // round_ defaults to 0 places; for example, price 12.345 with u_val 2 gives item_price
            // round(24.69, 0) = 25.
            var round_= PrileRex.Services.SessionHelper.GetSessionValue("round_") == null ? 0 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue("round_").ToString());
            var dbf = mohaseb.ControlBase.define_db2();
            // The subqueries turn unit_id into the unit's name and find the barcode for that item
            // and unit; t_val is multiplied by tax_type_id, and item_date is e_date as text or an
            // empty string.
            var dt = await dbf.Get_Data_async(string.Format(@"select a.no_ id,a.item_id,round(a.qty,{2}) qty
				,round(a.price,{2}) price,
round(a.price*a.u_val,{2}) item_price,
round(a.qty*a.price*a.u_val,{2}) item_total,
(select name from units where id=a.unit_id) unit_id,
(select barcode from unit_item  where item_id=a.item_id and unit_id=a.unit_id) barcode,
        a.u_val,a.tax_id,round(a.tax_type_id*a.t_val,{2}) t_val
				,a.remark,
        a.discount_id,round(a.d_val,{2}) d_val,
c.id curr_name,c.name curr,1 selected,a.e_date,COALESCE(a.e_date::text,'') item_date,
				round(a.u_cost2,{2}) u_cost2
from items_temp a,currency c
where  a.curr_id=c.id
and a.user_id={0} and a.session_id={1} 
 order by a.no_ ",user_id,
                session_id,round_));


            return dt;
        }


        /// <summary>
        /// Returns all currencies ordered by id, with id also given as curr_name and curr.
        /// </summary>
        public async Task<DataTable> GetCurr_async()
        {

            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select id,name,id curr_name,id curr from currency order by id"));


            return dt;
        }


        /// <summary>
        /// Returns only bill types 1 and 2, with all their columns.
        /// </summary>
        public async Task<DataTable> GetBillType_async()
        {

            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select * from bill_type where id in (1,2)"));


            return dt;
        }


        public async Task<DataTable> GetTax_async()
        {

            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select id,name,id tax_id from tax where is_active=1 order by id"));


            return dt;
        }


        public async Task<DataTable> GetBranches_async()
        {
            var comp_id = PrileRex.Services.SessionHelper.GetSessionValue("comp_id") == null ? 0 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue("comp_id").ToString());
            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select id,name ,id br_id from branches where comp_id={0} and is_active=1 order by id",comp_id));


            return dt;
        }

        /// <summary>
        /// Returns the customers of the session company except the one named fund_name. Quotes are
        /// doubled so a name like O'Hara compares as text, and a null fund_name becomes '', which
        /// drops empty names; null names never pass the != test.
        /// </summary>
        public async Task<DataTable> GetAccounts_async(string fund_name)
        {
            var comp_id = PrileRex.Services.SessionHelper.GetSessionValue("comp_id") == null ? 0 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue("comp_id").ToString());
            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select id,name,id cus_name,acc_no,gsm
from customers 
where comp_id={0}
and name!='{1}' order by name", comp_id, (fund_name ?? "").Replace("'", "''")));


            return dt;
        }

        /// <summary>
        /// Returns the header of one bill for its edit form, matched by session company, by the id
        /// in the session key named by session_tr_name and by the session tr_type (0 if absent).
        /// b_id is the customer id as text, or param2 when no customer with that id exists in the
        /// bill's company; cus_name is cus_id as text or param2, and fund_name is the name of the
        /// cash_id customer.
        /// </summary>
        public async Task<DataTable> GetBill_formLayout_async(string session_tr_name)
        {


            var comp_id = PrileRex.Services.SessionHelper.GetSessionValue("comp_id") == null ? 0 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue("comp_id").ToString());
            // Reads the bill id from the session key named by the session_tr_name parameter; a
            // missing value gives -1 and no rows.
            var  bill_id = PrileRex.Services.SessionHelper.GetSessionValue(session_tr_name) == null ? -1 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue(session_tr_name).ToString());
            var  tr_type = PrileRex.Services.SessionHelper.GetSessionValue("tr_type") == null ? 0 : int.Parse(PrileRex.Services.SessionHelper.GetSessionValue("tr_type").ToString());
            var dbf = mohaseb.ControlBase.define_db2();
            var dt = await dbf.Get_Data_async(string.Format(@"select a.id id, COALESCE((select id::text from customers 
        where id=a.cus_id and comp_id=a.comp_id),a.param2)
        b_id,a.date_,a.due_date,a.amount,
  a.d_amount,a.d_val
        ,a.tax_amount,a.remarks,a.cash_id,
(select name from customers where id=a.cash_id and comp_id=d.id) fund_name,
c.name curr_name,a.bill_no2,a.bill_no2 p_ref_no,a.tr_type,a.is_back,a.bill_type,c.id curr,a.id p_id,
        a.br_id,a.cus_id,COALESCE(a.cus_id::text,a.param2) cus_name,a.discount_id,a.cc_cus_id
				,a.cost2,a.cost_id,a.paid_amount
from bills a,currency c,companies d 
where  a.comp_id=d.id
and a.curr_id=c.id
and d.id={0} and a.id={1} and a.tr_type={2}",comp_id,bill_id,tr_type));


            return dt;
        }
    }

    /// <summary>
    /// Row shape filled by GetItems_asyncX, where id and item_id carry the same value.
    /// </summary>
    public class items_
    {
        public items_() { }

        public int id { get; set; }

        public string name { get; set; }

        public int item_id { get; set; }

        public string barcode { get; set; }
    }
}
