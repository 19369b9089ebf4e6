/*
 * Entity for a transaction row carrying _in and _out amounts and fields for customer, currency,
 * payment, cheque and bill. It has navigation properties to users, company, currencies, an item
 * and customers. Customer, cash and fund references come in pairs such as cus_id and cus_id_no.
 * The row reaches customer records through eight differently named navigation properties. Of
 * these, customer, customer1, customer2 and customerNavigation do not say by their names which
 * column they follow.
 */
using System;
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class transaction
{
    public int id { get; set; }

    public int? cus_id { get; set; }

    /// <summary>
    /// _in is an int? while _out is a decimal?, so the two amount sides differ in type and a
    /// fractional in amount cannot be held here.
    /// </summary>
    public int? _in { get; set; }

    public decimal? _out { get; set; }

    public DateOnly? date_ { get; set; }

    public string? remarks { get; set; }

    public DateOnly? now_ { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public int? t_cus_id { get; set; }

    public string? f1 { get; set; }

    public string? f2 { get; set; }

    public string? f3 { get; set; }

    public int? curr_id { get; set; }

    public int? comp_id { get; set; }

    public int? user_id { get; set; }

    public int? r_user_id { get; set; }

    public int? bill_id { get; set; }

    public int? p_id { get; set; }

    public string? p_remarks { get; set; }

    public decimal? p_amount { get; set; }

    public int? p_status { get; set; }

    public int? p_ref_no { get; set; }

    public decimal? d_amount { get; set; }

    public string? d_remarks { get; set; }

    public decimal? curr_price { get; set; }

    public int? p_curr_id { get; set; }

    public DateOnly? p_date { get; set; }

    public int? item_id { get; set; }

    public int? cash_id { get; set; }

    public int? fund_id { get; set; }

    public int? tr_type { get; set; }

    public decimal? p_curr_price { get; set; }

    public int? curr_mod { get; set; }

    public int? cc_cus_id { get; set; }

    public int? p_cc_cus_id { get; set; }

    public int? cus_id_no { get; set; }

    public int? t_cus_id_no { get; set; }

    public int? cash_id_no { get; set; }

    public int? fund_id_no { get; set; }

    public string? cheque_no { get; set; }

    public DateOnly? cheque_date { get; set; }

    public int? pay_id { get; set; }

    /// <summary>
    /// This starts empty and is the only collection on this entity; every other navigation property
    /// is a single reference.
    /// </summary>
    public virtual ICollection<cc_transaction> cc_transactions { get; set; } = new List<cc_transaction>();

    public virtual customer? cash_id_noNavigation { get; set; }

    /// <summary>
    /// There are two cc_customer references, cc_customer and cc_customerNavigation, beside the
    /// cc_cus_id and p_cc_cus_id fields.
    /// </summary>
    public virtual cc_customer? cc_customer { get; set; }

    public virtual cc_customer? cc_customerNavigation { get; set; }

    public virtual company? comp { get; set; }

    public virtual currency? curr { get; set; }

    public virtual customer? cus_id_noNavigation { get; set; }

    public virtual customer? customer { get; set; }

    public virtual customer? customer1 { get; set; }

    public virtual customer? customer2 { get; set; }

    public virtual customer? customerNavigation { get; set; }

    public virtual customer? fund_id_noNavigation { get; set; }

    public virtual item? item { get; set; }

    public virtual currency? p_curr { get; set; }

    public virtual user? r_user { get; set; }

    public virtual customer? t_cus_id_noNavigation { get; set; }

    public virtual user? user { get; set; }
}
