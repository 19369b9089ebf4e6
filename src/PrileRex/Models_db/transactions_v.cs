/*
 * Row shape with the same fields as transaction, in the same order, but with a nullable id and no
 * navigation properties. Rows read through it carry only column values and cannot be followed to
 * related customers, users or currencies.
 */
using System;

namespace PrileRex.Models_db;

public partial class transactions_v
{
    /// <summary>
    /// This id is nullable, though transaction.id is a non-null int, so code moving values into a
    /// transaction must handle a null id.
    /// </summary>
    public int? id { get; set; }

    public int? cus_id { get; set; }

    /// <summary>
    /// As on transaction, _in is an int and _out is a decimal.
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
}
