/*
 * Row type for a bill: scalar columns come first, then references to related rows and one
 * collection of bill_transaction lines. Every scalar column except id is nullable, so reads must
 * handle null. The references are virtual and nullable and stay null until loaded or assigned,
 * while bill_transactions starts as an empty list that lines can be added to directly.
 */
using System;
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class bill
{
    public int id { get; set; }

    public DateOnly? date_ { get; set; }

    public DateOnly? due_date { get; set; }

    public string? remarks { get; set; }

    public int? bill_no { get; set; }

    public int? curr_id { get; set; }

    public int? comp_id { get; set; }

    public int? user_id { get; set; }

    public int? r_user_id { get; set; }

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

    public decimal? curr_price { get; set; }

    /// <summary>
    /// curr_price_sar sits beside curr_price; bills2 and bills3 carry only curr_price, so copying a
    /// bill into either of them drops this value.
    /// </summary>
    public decimal? curr_price_sar { get; set; }

    public int? bill_no2 { get; set; }

    public int? cash_id { get; set; }

    public int? adj_id { get; set; }

    public int? adj_acc { get; set; }

    public decimal? d_val { get; set; }

    public int? id2 { get; set; }

    public int? discount_id { get; set; }

    public decimal? cost2 { get; set; }

    public int? cost_id { get; set; }

    public decimal? r_cost { get; set; }

    public decimal? paid_amount { get; set; }

    public int? order_id { get; set; }

    public int? curr_mod { get; set; }

    /// <summary>
    /// time_ is kept as a string, separate from the date-only date_.
    /// </summary>
    public string? time_ { get; set; }

    public string? xml_file { get; set; }

    public int? upload_status { get; set; }

    public string? upload_resp { get; set; }

    public DateOnly? upload_date { get; set; }

    public int? cc_cus_id { get; set; }

    public int? cus_id_no { get; set; }

    public int? cash_id_no { get; set; }

    public int? p_inv_id { get; set; }

    public string? qr { get; set; }

    /// <summary>
    /// The z_ columns come with the z_statusNavigation, z_unit and z_user references; bills_v
    /// repeats these columns except z_cleared_inv.
    /// </summary>
    public int? z_status { get; set; }

    public int? z_unit_id { get; set; }

    public int? z_user_id { get; set; }

    public DateOnly? z_date { get; set; }

    public string? z_code { get; set; }

    public string? z_reply { get; set; }

    public string? z_uuid { get; set; }

    public string? z_pih { get; set; }

    public string? z_inv_hash { get; set; }

    public string? z_cleared_inv { get; set; }

    public virtual bill_type? bill_typeNavigation { get; set; }

    public virtual branch? br { get; set; }

    /// <summary>
    /// Five references are typed customer: this one, cus_id_noNavigation, customer, customer1 and
    /// customerNavigation. The names of the last three don't show which column each follows, so
    /// confirm the key before using one.
    /// </summary>
    public virtual customer? cash_id_noNavigation { get; set; }

    public virtual cc_customer? cc_customer { get; set; }

    public virtual company? comp { get; set; }

    public virtual currency? curr { get; set; }

    public virtual customer? cus_id_noNavigation { get; set; }

    public virtual ICollection<bill_transaction> bill_transactions { get; set; } = new List<bill_transaction>();

    public virtual customer? customer { get; set; }

    public virtual customer? customer1 { get; set; }

    public virtual customer? customerNavigation { get; set; }

    public virtual discount_type? discount { get; set; }

    /// <summary>
    /// p_inv points to a bills2 row; on bills2 the only collection of bill is bills.
    /// </summary>
    public virtual bills2? p_inv { get; set; }

    public virtual user? r_user { get; set; }

    public virtual branch? to_br { get; set; }

    public virtual tran_type? tr_typeNavigation { get; set; }

    public virtual user? user { get; set; }

    public virtual z_status? z_statusNavigation { get; set; }

    public virtual z_unit? z_unit { get; set; }

    public virtual user? z_user { get; set; }
}
