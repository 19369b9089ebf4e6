/*
 * Describes one flat row that combines transaction, payment and party fields, with no methods or
 * relations; values move in and out only through the auto-properties. Every value-type member is
 * nullable and the non-nullable strings start as null, so a consumer must check each field before
 * arithmetic or formatting.
 */
using System;

namespace PrileRex.Models_db;

public partial class cus_tr_curr_view
{
    public int? a_id { get; set; }
    public int? id { get; set; }
    public int? cus_id { get; set; }
    /// <summary>
    /// _in is int? while _out, out_ and out_2 are decimal?, so combining _in with them promotes it
    /// to decimal, and a null on either side yields null.
    /// </summary>
    public int? _in { get; set; }
    public decimal? _out { get; set; }
    public DateOnly? date_ { get; set; }
    public string remarks { get; set; } = null!;
    public DateOnly? now_ { get; set; }
    public string param1 { get; set; } = null!;
    public string param2 { get; set; } = null!;
    public int? t_cus_id { get; set; }
    public string f1 { get; set; } = null!;
    public string f2 { get; set; } = null!;
    public string f3 { get; set; } = null!;
    public int? curr_id { get; set; }
    public int? comp_id { get; set; }
    public int? user_id { get; set; }
    public int? r_user_id { get; set; }
    public int? bill_id { get; set; }
    public int? p_id { get; set; }
    public string p_remarks { get; set; } = null!;
    public decimal? p_amount { get; set; }
    public int? p_status { get; set; }
    public int? p_ref_no { get; set; }
    public decimal? d_amount { get; set; }
    public string d_remarks { get; set; } = null!;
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
    /// <summary>
    /// Each *_id_no member here is its own property beside the matching *_id one; setting one never
    /// updates the other.
    /// </summary>
    public int? cus_id_no { get; set; }
    public int? t_cus_id_no { get; set; }
    public int? cash_id_no { get; set; }
    public int? fund_id_no { get; set; }
    /// <summary>
    /// Unlike the other strings here, cheque_no is declared nullable, so null is an expected value
    /// for it.
    /// </summary>
    public string? cheque_no { get; set; }
    public DateOnly? cheque_date { get; set; }
    public int? pay_id { get; set; }
    public int? b_id { get; set; }
    public int? id_no { get; set; }
    public string b_name { get; set; } = null!;
    public int? c_id { get; set; }
    public string c_name { get; set; } = null!;
    public int? d_id { get; set; }
    public string d_name { get; set; } = null!;
    public int? g_id { get; set; }
    public int? e_id { get; set; }
    public string e_name { get; set; } = null!;
    public string gsm { get; set; } = null!;
    public decimal? out_ { get; set; }
    public long? f_id { get; set; }
    public string f_name { get; set; } = null!;
    public decimal? out_2 { get; set; }
}
