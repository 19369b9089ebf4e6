/*
 * Holds every cc_transaction field, with id made nullable, plus a_id and joined names: id and name
 * pairs for the prefixes b, c, d, e and f, along with id_no, g_id, gsm, out_, out_2 and cus_name.
 * Because it has no navigations, related names arrive as plain strings, and every member can be
 * null.
 */
using System;

namespace PrileRex.Models_db;

public class cost_tr_curr_view
{
    public int? a_id { get; set; }

    public int? id { get; set; }

    public int? tr_id { get; set; }

    public int? cus_id { get; set; }

    public int? cc_cus_id { get; set; }

    /// <summary>
    /// _in and _out match the cc_transaction fields of the same names.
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

    public int? b_id { get; set; }

    public int? id_no { get; set; }

    public string? b_name { get; set; }

    public int? c_id { get; set; }

    public string? c_name { get; set; }

    public int? d_id { get; set; }

    public string? d_name { get; set; }

    public int? g_id { get; set; }

    public int? e_id { get; set; }

    public string? e_name { get; set; }

    public string? gsm { get; set; }

    /// <summary>
    /// out_ and out_2 are separate properties from _out despite the similar names, so setting one
    /// leaves the others unchanged.
    /// </summary>
    public decimal? out_ { get; set; }

    /// <summary>
    /// f_id is long, unlike the int ids of the other prefixes.
    /// </summary>
    public long? f_id { get; set; }

    public string? f_name { get; set; }

    public decimal? out_2 { get; set; }

    public string? cus_name { get; set; }
}
