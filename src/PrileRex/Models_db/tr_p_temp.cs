/*
 * Entity row keyed by no_ and tagged with user_id and session_id. Its fields mirror the
 * transaction entity, but comp_id, r_user_id, d_amount, d_remarks, item_id, fund_id and all the
 * *_no fields are absent. session_id appears here but not on transaction. Its only navigation
 * properties are two currency links and one user link.
 */
using System;

namespace PrileRex.Models_db;

public partial class tr_p_temp
{
    public int no_ { get; set; }

    public int? cus_id { get; set; }

    /// <summary>
    /// This field is named in_ where transaction uses _in, so code copying between the two must map
    /// the names by hand. It is typed int? while _out is decimal?, so this side holds no fraction.
    /// </summary>
    public int? in_ { get; set; }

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

    public int? p_curr_id { get; set; }

    public int? user_id { get; set; }

    public string? session_id { get; set; }

    public int? bill_id { get; set; }

    public int? p_id { get; set; }

    public string? p_remarks { get; set; }

    public decimal? p_amount { get; set; }

    public int? p_status { get; set; }

    public int? p_ref_no { get; set; }

    public decimal? curr_price { get; set; }

    public DateOnly? p_date { get; set; }

    public int? cash_id { get; set; }

    public decimal? p_curr_price { get; set; }

    public int? tr_type { get; set; }

    public int? curr_mod { get; set; }

    public int? cc_cus_id { get; set; }

    public int? p_cc_cus_id { get; set; }

    public string? cheque_no { get; set; }

    public DateOnly? cheque_date { get; set; }

    public int? pay_id { get; set; }

    public virtual currency? curr { get; set; }

    public virtual currency? p_curr { get; set; }

    public virtual user? user { get; set; }
}
