/*
 * Holds one cost-centre money movement with optional links to a transaction, customers, a company,
 * users, an item and a bill. A second group of p_ fields (p_id, p_amount, p_curr_id, p_date,
 * p_curr_price, p_status) repeats part of the main amount, currency and date data for a separate
 * payment side. Two currencies, two users and several customer links each have their own
 * navigation, so every pair must be kept consistent on its own.
 */
using System;

namespace PrileRex.Models_db;

public class cc_transaction
{
    public int id { get; set; }

    public int? tr_id { get; set; }

    public int? cus_id { get; set; }

    public int? cc_cus_id { get; set; }

    /// <summary>
    /// _in is int? while _out is decimal?, so values written to _in are limited to whole numbers.
    /// </summary>
    public int? _in { get; set; }

    public decimal? _out { get; set; }

    public DateOnly? date_ { get; set; }

    public string? remarks { get; set; }

    public DateOnly? now_ { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public int? t_cus_id { get; set; }

    public int? cc_t_cus_id { get; set; }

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

    /// <summary>
    /// curr_price applies to curr_id, and p_curr_price applies to p_curr_id. Each amount needs the
    /// price of its own currency.
    /// </summary>
    public decimal? curr_price { get; set; }

    public int? p_curr_id { get; set; }

    public DateOnly? p_date { get; set; }

    public int? item_id { get; set; }

    public int? cash_id { get; set; }

    public int? fund_id { get; set; }

    public int? tr_type { get; set; }

    public int? p_cc_cus_id { get; set; }

    public decimal? p_curr_price { get; set; }

    public int? curr_mod { get; set; }

    public string? cheque_no { get; set; }

    public DateOnly? cheque_date { get; set; }

    public int? pay_id { get; set; }

    public virtual cc_customer? cc_customer { get; set; }

    public virtual cc_customer? cc_customer1 { get; set; }

    public virtual cc_customer? cc_customerNavigation { get; set; }

    public virtual company? comp { get; set; }

    public virtual currency? curr { get; set; }

    /// <summary>
    /// customer, customer1 and customer2 are declared non-nullable with null! initializers, so they
    /// read as null until they are loaded or set. customerNavigation is plainly nullable.
    /// </summary>
    public virtual customer customer { get; set; } = null!;

    public virtual customer customer1 { get; set; } = null!;

    public virtual customer customer2 { get; set; } = null!;

    public virtual customer? customerNavigation { get; set; }

    public virtual item? item { get; set; }

    /// <summary>
    /// p_curr is the navigation beside p_curr_id, kept apart from curr.
    /// </summary>
    public virtual currency? p_curr { get; set; }

    public virtual user? r_user { get; set; }

    public virtual transaction? tr { get; set; }

    public virtual user? user { get; set; }
}
