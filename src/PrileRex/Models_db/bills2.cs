/*
 * Row type for a bill in bills2 form, with the navigation properties first and the scalar columns
 * after them. It refers to itself twice, through f_inv and t_inv, and each has its own inverse
 * collection. It holds lines in bill_transactions2s and bill rows in bills. Every scalar except id
 * is nullable.
 */
using System;
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class bills2
{
    public int id { get; set; }

    public virtual branch? br { get; set; }

    /// <summary>
    /// Inversef_inv holds the bills2 rows whose f_inv points at this one, and Inverset_inv does the
    /// same for t_inv; both start empty.
    /// </summary>
    public virtual ICollection<bills2> Inversef_inv { get; set; } = new List<bills2>();

    public virtual ICollection<bills2> Inverset_inv { get; set; } = new List<bills2>();

    public virtual ICollection<bill_transactions2> bill_transactions2s { get; set; } = new List<bill_transactions2>();

    public virtual ICollection<bill> bills { get; set; } = new List<bill>();

    public virtual company? comp { get; set; }

    public virtual currency? curr { get; set; }

    public virtual customer? customer { get; set; }

    public virtual customer? customerNavigation { get; set; }

    public virtual discount_type? discount { get; set; }

    /// <summary>
    /// f_inv and t_inv lead to other bills2 rows, so following them repeatedly walks a chain of
    /// bills2 rows.
    /// </summary>
    public virtual bills2? f_inv { get; set; }

    public virtual user? r_user { get; set; }

    public virtual bills2? t_inv { get; set; }

    public virtual tran_type? tr_typeNavigation { get; set; }

    public virtual user? user { get; set; }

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

    public int? bill_no2 { get; set; }

    public int? cash_id { get; set; }

    public int? adj_id { get; set; }

    public int? adj_acc { get; set; }

    public decimal? d_val { get; set; }

    public int? discount_id { get; set; }

    /// <summary>
    /// f_inv_id and t_inv_id are the scalar columns beside the f_inv and t_inv references.
    /// </summary>
    public int? f_inv_id { get; set; }

    public int? t_inv_id { get; set; }
}
