/*
 * Holds a flat, navigation-free copy of a bill line in which every member is nullable, id
 * included. It has tax_per, like bill_transactions3, and c_val, like the other flat bill-line
 * records, but no tax_type_id. Code that moves values between these types must map the fields that
 * differ by hand.
 */
using System;

namespace PrileRex.Models_db;

public class bill_transactions3_v
{
    public int? bill_id { get; set; }

    public int? item_id { get; set; }

    public int? item_type_id { get; set; }

    public int? curr_id { get; set; }

    public decimal? qty { get; set; }

    public decimal? cost_price { get; set; }

    public decimal? sls_u_price { get; set; }

    public decimal? d_amount { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public string? param3 { get; set; }

    public int? cash_id { get; set; }

    public string? remark { get; set; }

    public int? unit_id { get; set; }

    public decimal? u_val { get; set; }

    public int? base_unit { get; set; }

    public decimal? qty_pr { get; set; }

    public decimal? qty_t { get; set; }

    public decimal? u_cost2 { get; set; }

    public int? tax_id { get; set; }

    public decimal? t_val { get; set; }

    public int? discount_id { get; set; }

    public decimal? d_val { get; set; }

    public int? id { get; set; }

    public DateOnly? e_date { get; set; }

    /// <summary>
    /// tax_per has no matching tax_type_id here, so a tax type cannot be read from this record.
    /// </summary>
    public decimal? tax_per { get; set; }

    public decimal? c_val { get; set; }
}
