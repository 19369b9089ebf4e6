/*
 * Declares Entity Framework Core entity classes whose public properties map to table or query
 * columns, plus an empty partial of the dbcontext class. Each class is a plain property bag with
 * no behavior. Relationships appear as virtual reference properties for one related row and as
 * virtual ICollection properties, started as empty List instances, for many related rows. Several
 * classes repeat another class's columns with every property nullable and no navigations, such as
 * items_v against item and items_cost_calc_v against items_cost_calc. Nothing here validates
 * values, so ranges and required fields depend on the database and on the code that fills these
 * objects.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Diagnostics.CodeAnalysis;

namespace PrileRex.Models_db
{
public partial class dbcontext : DbContext
{
}

/// <summary>
/// Holds one long counter per device_id string. next_icv is a long like invoice_chain.icv, so a
/// counter value can be assigned to an icv without a cast. Nothing in this class advances the
/// counter or makes a read-and-advance atomic; that happens wherever rows are updated.
/// </summary>
public class device_counter
{
    public int id { get; set; }
    public string device_id { get; set; }
    public long next_icv { get; set; }
    /// <summary>
    /// A plain DateTime does not enforce UTC, so its Kind is whatever the writer or the database
    /// provider supplies.
    /// </summary>
    public DateTime updated_at_utc { get; set; }
}

public class discount_type
{
    public int id { get; set; }
    public string name { get; set; }
    /// <summary>
    /// Each collection starts as an empty List, so related rows can be added to a new discount_type
    /// before it is saved, and iteration never meets null unless the property is set to null
    /// explicitly.
    /// </summary>
    public virtual ICollection<bill_transaction> bill_transactions { get; set; } = new List<bill_transaction>();
    public virtual ICollection<bill_transactions2> bill_transactions2s { get; set; } = new List<bill_transactions2>();
    public virtual ICollection<bill_transactions3> bill_transactions3s { get; set; } = new List<bill_transactions3>();
    public virtual ICollection<bill> bills { get; set; } = new List<bill>();
    public virtual ICollection<bills2> bills2s { get; set; } = new List<bills2>();
    public virtual ICollection<bills3> bills3s { get; set; } = new List<bills3>();
    public virtual ICollection<items_temp> items_temps { get; set; } = new List<items_temp>();
}

public class excel_log
{
    public int id { get; set; }
    /// <summary>
    /// All eight fields are strings, so any text fits without conversion, including values that
    /// would not parse as numbers or dates.
    /// </summary>
    public string f1 { get; set; }
    public string f2 { get; set; }
    public string f3 { get; set; }
    public string f4 { get; set; }
    public string f5 { get; set; }
    public string f6 { get; set; }
    public string f7 { get; set; }
    public string f8 { get; set; }
    public int? user_id { get; set; }
    public string error { get; set; }
}

public class group
{
    public int id { get; set; }
    public string name { get; set; }
    public string param1 { get; set; }
    public string param2 { get; set; }
    public virtual ICollection<cc_customer> cc_customers { get; set; } = new List<cc_customer>();
}

public class hd_exclude
{
    public int id { get; set; }
    public string f1 { get; set; }
}

public class hd_valid
{
    public int id { get; set; }
    public string f1 { get; set; }
    public string f2 { get; set; }
    public string f3 { get; set; }
    public string f4 { get; set; }
}

public class invoice_chain
{
    public long id { get; set; }
    public string device_id { get; set; }
    public long icv { get; set; }
    /// <summary>
    /// A byte array compares by reference in C#, so two hashes with equal contents are not == each
    /// other; comparing them needs a sequence comparison such as SequenceEqual.
    /// </summary>
    public byte[] invoice_hash { get; set; }
    public DateTime created_at_utc { get; set; }
}

public class item
{
    public int id { get; set; }
    public string name { get; set; }
    public int? item_type_id { get; set; }
    public int? comp_id { get; set; }
    /// <summary>
    /// date_ is a string while o_date, e_date and e_date2 are DateOnly?, so sorting or comparing
    /// date_ follows text order, not calendar order, unless the stored format happens to sort the
    /// same way.
    /// </summary>
    public string date_ { get; set; }
    public int? is_active { get; set; }
    public decimal? o_qty { get; set; }
    public decimal? o_cost { get; set; }
    public int? o_br_id { get; set; }
    public DateOnly? o_date { get; set; }
    public DateOnly? e_date { get; set; }
    public string pic { get; set; }
    public string remarks { get; set; }
    public decimal? qty { get; set; }
    public decimal? price { get; set; }
    public int? curr_id { get; set; }
    public decimal? curr_price { get; set; }
    public string param1 { get; set; }
    public string param2 { get; set; }
    /// <summary>
    /// item_type_id_ and item_type_id are separate columns with separate navigations: item_type of
    /// type item_type, and item_type_id_Navigation of type item_type_. Setting one does not change
    /// the other.
    /// </summary>
    public int? item_type_id_ { get; set; }
    public int? unit_id { get; set; }
    /// <summary>
    /// u_val is an int here but a decimal? in items_temp, so copying a temp line's value into an
    /// item needs an explicit cast, which truncates any fraction; for example 2.5 becomes 2.
    /// </summary>
    public int? u_val { get; set; }
    public string barcode { get; set; }
    public DateOnly? e_date2 { get; set; }
    /// <summary>
    /// Virtual reference navigations can be overridden by EF Core lazy-loading proxies when proxies
    /// are enabled. Otherwise they stay null unless loaded with Include or set by code.
    /// </summary>
    public virtual company comp { get; set; }
    public virtual item_type item_type { get; set; }
    public virtual item_type_ item_type_id_Navigation { get; set; }
    public virtual branch o_br { get; set; }
    public virtual unit unit { get; set; }
    public virtual ICollection<bill_transaction> bill_transactions { get; set; } = new List<bill_transaction>();
    public virtual ICollection<bill_transactions2> bill_transactions2s { get; set; } = new List<bill_transactions2>();
    public virtual ICollection<bill_transactions3> bill_transactions3s { get; set; } = new List<bill_transactions3>();
    public virtual ICollection<bills3> bills3s { get; set; } = new List<bills3>();
    public virtual ICollection<cc_transaction> cc_transactions { get; set; } = new List<cc_transaction>();
    public virtual ICollection<item_price_history> item_price_histories { get; set; } = new List<item_price_history>();
    public virtual ICollection<items_temp> items_temps { get; set; } = new List<items_temp>();
    public virtual ICollection<transaction> transactions { get; set; } = new List<transaction>();
    public virtual ICollection<unit_item> unit_items { get; set; } = new List<unit_item>();
}

public class items_closing_balance
{
    /// <summary>
    /// Unlike item.id, this id is nullable, and every property here is nullable, so rows with
    /// missing values still materialize. e_qty is the only column that item does not have.
    /// </summary>
    public int? id { get; set; }
    public string name { get; set; }
    public int? item_type_id { get; set; }
    public string date_ { get; set; }
    public int? is_active { get; set; }
    public decimal? o_qty { get; set; }
    public decimal? o_cost { get; set; }
    public int? o_br_id { get; set; }
    public DateOnly? o_date { get; set; }
    public string remarks { get; set; }
    public decimal? qty { get; set; }
    public decimal? price { get; set; }
    public int? curr_id { get; set; }
    public string param1 { get; set; }
    public string param2 { get; set; }
    public decimal? e_qty { get; set; }
    public virtual item_type item_type { get; set; }
}

public class items_cost_calc
{
    /// <summary>
    /// Every property is nullable, so C# arithmetic on these values yields null whenever either
    /// operand is null; for example, an i_q of 5 minus a null o_q gives null, not 5.
    /// </summary>
    public long? rowid { get; set; }
    public int? item_id { get; set; }
    public int? br_id { get; set; }
    public int? to_br_id { get; set; }
    public DateOnly? date_ { get; set; }
    public int? bill_id { get; set; }
    public int? tr_type { get; set; }
    public int? is_back { get; set; }
    public string name { get; set; }
    public int? bill_no { get; set; }
    public int? bill_no2 { get; set; }
    public decimal? i_q { get; set; }
    public decimal? i_u { get; set; }
    public decimal? o_q { get; set; }
    public decimal? o_u { get; set; }
    public decimal? n_q { get; set; }
    public decimal? n_u { get; set; }
    public decimal? n_t { get; set; }
    public decimal? r_u { get; set; }
    public int? adj_id { get; set; }
    public DateOnly? e_date { get; set; }
    public int? curr_id { get; set; }
    public decimal? curr_price { get; set; }
    public decimal? org_u { get; set; }
    public int? id2 { get; set; }
}

public class items_cost_calc_m
{
    public long? id { get; set; }
    /// <summary>
    /// month_ is a double while avg_month, the quantities and n_u are decimal. C# has no implicit
    /// conversion between double and decimal, so combining them needs an explicit cast.
    /// </summary>
    public double? month_ { get; set; }
    public int? item_id { get; set; }
    public decimal? avg_month { get; set; }
    public decimal? tot_qty { get; set; }
    public decimal? net_qty { get; set; }
    public decimal? n_u { get; set; }
}

public class items_cost_calc_v
{
    /// <summary>
    /// Declares the same 25 properties, with the same names and types in the same order, as
    /// items_cost_calc, so a row of one can be copied to the other member by member.
    /// </summary>
    public long? rowid { get; set; }
    public int? item_id { get; set; }
    public int? br_id { get; set; }
    public int? to_br_id { get; set; }
    public DateOnly? date_ { get; set; }
    public int? bill_id { get; set; }
    public int? tr_type { get; set; }
    public int? is_back { get; set; }
    public string name { get; set; }
    public int? bill_no { get; set; }
    public int? bill_no2 { get; set; }
    public decimal? i_q { get; set; }
    public decimal? i_u { get; set; }
    public decimal? o_q { get; set; }
    public decimal? o_u { get; set; }
    public decimal? n_q { get; set; }
    public decimal? n_u { get; set; }
    public decimal? n_t { get; set; }
    public decimal? r_u { get; set; }
    public int? adj_id { get; set; }
    public DateOnly? e_date { get; set; }
    public int? curr_id { get; set; }
    public decimal? curr_price { get; set; }
    public decimal? org_u { get; set; }
    public int? id2 { get; set; }
}

public class items_temp
{
    /// <summary>
    /// There is no id property, and no_ is the only non-nullable scalar, so a new instance has no_
    /// equal to 0 until it is set.
    /// </summary>
    public int? item_id { get; set; }
    public int? item_type_id { get; set; }
    public int? curr_id { get; set; }
    public decimal? qty { get; set; }
    public decimal? price { get; set; }
    public int no_ { get; set; }
    public int? user_id { get; set; }
    /// <summary>
    /// Rows carry both user_id and session_id, and neither is required, so filtering by user or by
    /// session has to allow for null.
    /// </summary>
    public string session_id { get; set; }
    public string remark { get; set; }
    public int? unit_id { get; set; }
    public decimal? u_val { get; set; }
    public int? base_unit { get; set; }
    public decimal? qty_pr { get; set; }
    public decimal? qty_t { get; set; }
    public decimal? u_cost2 { get; set; }
    public DateOnly? e_date { get; set; }
    public int? tax_id { get; set; }
    public decimal? t_val { get; set; }
    public int? discount_id { get; set; }
    public decimal? d_val { get; set; }
    public decimal? cost2 { get; set; }
    public int? tax_type_id { get; set; }
    public int? bill_tran_id { get; set; }
    public decimal? param1 { get; set; }
    public decimal? param2 { get; set; }
    public decimal? param3 { get; set; }
    public decimal? curr_price { get; set; }
    public decimal? tax_per { get; set; }
    public virtual discount_type discount { get; set; }
    public virtual item item { get; set; }
    public virtual item_type item_type { get; set; }
    public virtual tax tax { get; set; }
    public virtual tax_type tax_type { get; set; }
    public virtual unit unit { get; set; }
    public virtual user user { get; set; }
}

public class items_v
{
    /// <summary>
    /// Repeats the 24 scalar columns of item, with id made nullable and no navigation properties,
    /// so loading this type never pulls related rows.
    /// </summary>
    public int? id { get; set; }
    public string name { get; set; }
    public int? item_type_id { get; set; }
    public int? comp_id { get; set; }
    public string date_ { get; set; }
    public int? is_active { get; set; }
    public decimal? o_qty { get; set; }
    public decimal? o_cost { get; set; }
    public int? o_br_id { get; set; }
    public DateOnly? o_date { get; set; }
    public DateOnly? e_date { get; set; }
    public string pic { get; set; }
    public string remarks { get; set; }
    public decimal? qty { get; set; }
    public decimal? price { get; set; }
    public int? curr_id { get; set; }
    public decimal? curr_price { get; set; }
    public string param1 { get; set; }
    public string param2 { get; set; }
    public int? item_type_id_ { get; set; }
    public int? unit_id { get; set; }
    public int? u_val { get; set; }
    public string barcode { get; set; }
    public DateOnly? e_date2 { get; set; }
}

public class item_avg_cost
{
    public DateOnly? date_ { get; set; }
    /// <summary>
    /// Currency and branch are carried as name strings rather than ids, so these fields alone
    /// cannot be joined back to their rows by key.
    /// </summary>
    public string curr_name { get; set; }
    public string br_name { get; set; }
    public int? item_id { get; set; }
    public decimal? in_qty { get; set; }
    public decimal? net_qty { get; set; }
    public decimal? s_qty { get; set; }
    public decimal? issue_qty { get; set; }
    public decimal? cost_avg { get; set; }
    public decimal? s_amount { get; set; }
    public decimal? p_amount { get; set; }
    public decimal? d_amount { get; set; }
    public int? type_ { get; set; }
}

public class item_avg_cost2
{
    public DateOnly? date_ { get; set; }
    public string curr_name { get; set; }
    public int? item_id { get; set; }
    public decimal? qty { get; set; }
    public decimal? cost_price { get; set; }
    public decimal? tot_cost { get; set; }
}

public class item_avg_cost4
{
    public int? id { get; set; }
    public DateOnly? date_ { get; set; }
    public string br_name { get; set; }
    public string cus_name { get; set; }
    public string item_name { get; set; }
    public decimal? qty { get; set; }
    public string name { get; set; }
    public int? tr_type { get; set; }
    public decimal? price { get; set; }
}

public class item_price
{
    /// <summary>
    /// Has no id, unlike item_price_history, which holds the same eight scalar columns and adds id
    /// and log_date. A history row can therefore take each scalar here unchanged and add only its
    /// own id and log_date.
    /// </summary>
    public int? item_id { get; set; }
    public int? curr_id { get; set; }
    public decimal? sls_u_price { get; set; }
    public DateOnly? date_ { get; set; }
    public string remarks { get; set; }
    public string param1 { get; set; }
    public string param2 { get; set; }
    public int? unit_id { get; set; }
    public virtual currency curr { get; set; }
    public virtual item item { get; set; }
    public virtual unit unit { get; set; }
}

public class item_price_history
{
    public int id { get; set; }
    public int? item_id { get; set; }
    public int? curr_id { get; set; }
    public decimal? sls_u_price { get; set; }
    public DateOnly? date_ { get; set; }
    public DateOnly? log_date { get; set; }
    public string remarks { get; set; }
    public string param1 { get; set; }
    public string param2 { get; set; }
    public int? unit_id { get; set; }
    public virtual currency curr { get; set; }
    public virtual item item { get; set; }
    public virtual unit unit { get; set; }
}
}
