/*
 * Row type with the scalar columns of bill but no references or collections, so related data has
 * to be fetched by id. Every column, id included, is nullable, so no member is guaranteed to
 * identify a row. It ends at z_inv_hash and has neither curr_price_sar nor z_cleared_inv, so it
 * cannot hold a full bill.
 */
using System;

namespace PrileRex.Models_db;

public partial class bills_v
{
    /// <summary>
    /// id is int? here, though bill.id is int, so converting to a bill needs a rule for null.
    /// </summary>
    public int? id { get; set; }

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

    public int? id2 { get; set; }

    public int? discount_id { get; set; }

    public decimal? cost2 { get; set; }

    public int? cost_id { get; set; }

    public decimal? r_cost { get; set; }

    public decimal? paid_amount { get; set; }

    public int? order_id { get; set; }

    public int? curr_mod { get; set; }

    public string? time_ { get; set; }

    public string? xml_file { get; set; }

    /// <summary>
    /// upload_status, upload_resp and upload_date are each nullable, so a row may carry a status
    /// with no response or date.
    /// </summary>
    public int? upload_status { get; set; }

    public string? upload_resp { get; set; }

    public DateOnly? upload_date { get; set; }

    public int? cc_cus_id { get; set; }

    public int? cus_id_no { get; set; }

    public int? cash_id_no { get; set; }

    public int? p_inv_id { get; set; }

    public string? qr { get; set; }

    /// <summary>
    /// z_status is a plain int? here with no reference, unlike the z_statusNavigation on bill.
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
}
