/*
 * Row type that puts bill header columns and a single item line on one row: item_id, unit_id, qty
 * and the costs sit beside the date, branch and customer columns, while bill_transactions3s still
 * holds further lines. Every column except id is nullable. The references are declared in one
 * block between the scalar columns, and all of them start null; only the collection starts as an
 * empty list.
 */
using System;
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class bills3
{
    public int id { get; set; }

    public DateOnly? date_ { get; set; }

    public string? remarks { get; set; }

    /// <summary>
    /// bill_no is a string here, while bill and bills2 store it as int?, so copying between them
    /// needs a conversion that can fail on text that is not a number.
    /// </summary>
    public string? bill_no { get; set; }

    public int? curr_id { get; set; }

    public int? bill_type { get; set; }

    public int? tr_type { get; set; }

    public int? is_back { get; set; }

    public int? br_id { get; set; }

    public int? cus_id { get; set; }

    public int? tran_status { get; set; }

    public int? to_br_id { get; set; }

    public decimal? amount { get; set; }

    public decimal? d_amount { get; set; }

    public decimal? tax_amount { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public string? param3 { get; set; }

    public int? cash_id { get; set; }
    public virtual unit? base_unitNavigation { get; set; }

    /// <summary>
    /// There are four branch references: br, to_br, and br_id1Navigation to br_id3Navigation, which
    /// sit beside the br_id1 to br_id3 columns.
    /// </summary>
    public virtual branch? br { get; set; }

    public virtual branch? br_id1Navigation { get; set; }

    public virtual branch? br_id2Navigation { get; set; }

    public virtual branch? br_id3Navigation { get; set; }

    public virtual ICollection<bill_transactions3> bill_transactions3s { get; set; } = new List<bill_transactions3>();

    public virtual company? comp { get; set; }

    public virtual currency? curr { get; set; }

    /// <summary>
    /// Five references are typed customer and have generic names, so the name doesn't show which
    /// column each one follows.
    /// </summary>
    public virtual customer? customer { get; set; }

    public virtual customer? customer1 { get; set; }

    public virtual customer? customer2 { get; set; }

    public virtual customer? customer3 { get; set; }

    public virtual customer? customerNavigation { get; set; }

    public virtual discount_type? discount { get; set; }

    public virtual item? item { get; set; }

    public virtual user? r_user { get; set; }

    /// <summary>
    /// statusNavigation is typed pr_status and sits alongside the status column.
    /// </summary>
    public virtual pr_status? statusNavigation { get; set; }

    public virtual tax? tax { get; set; }

    public virtual branch? to_br { get; set; }

    public virtual tran_type? tr_typeNavigation { get; set; }

    public virtual unit? unit { get; set; }

    public virtual user? user { get; set; }

    public decimal? curr_price { get; set; }

    public int? bill_no2 { get; set; }

    public int? adj_id { get; set; }

    public int? adj_acc { get; set; }

    public int? curr_mod { get; set; }

    public int? discount_id { get; set; }

    public decimal? d_val { get; set; }

    public int? online { get; set; }

    public int? online_ref { get; set; }

    public int? tax_id { get; set; }

    public decimal? t_val { get; set; }

    public decimal? r_cost { get; set; }

    public int? item_id { get; set; }

    public int? unit_id { get; set; }

    public decimal? u_val { get; set; }

    public int? base_unit { get; set; }

    public decimal? qty { get; set; }

    /// <summary>
    /// cost1 to cost3 each pair with cost1_id to cost3_id; cost_t is a separate nullable decimal,
    /// and nothing here keeps it equal to their sum.
    /// </summary>
    public decimal? cost1 { get; set; }

    public int? cost1_id { get; set; }

    public decimal? cost2 { get; set; }

    public int? cost2_id { get; set; }

    public decimal? cost3 { get; set; }

    public int? cost3_id { get; set; }

    public decimal? cost_t { get; set; }

    public int? br_id1 { get; set; }

    public int? br_id2 { get; set; }

    public int? br_id3 { get; set; }

    public int? order_id { get; set; }

    public int? comp_id { get; set; }

    public int? user_id { get; set; }

    public int? r_user_id { get; set; }

    public int? status { get; set; }

    public decimal? qty_p { get; set; }

    public decimal? qty_t { get; set; }

    public int? no_211 { get; set; }

    public int? no_4 { get; set; }

    public int? cc_cus_id { get; set; }
}
