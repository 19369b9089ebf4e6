/*
 * Holds the same property names and types as bill_transactions2_v: a flat bill line with currency,
 * quantity, price, unit, tax and discount values and no navigations. Every member is nullable, id
 * included, so consumers must not assume any column is filled or unique.
 */
using System;

namespace PrileRex.Models_db;

public class bill_transactions_v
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

    public DateOnly? e_date { get; set; }

    public int? tax_id { get; set; }

    public decimal? t_val { get; set; }

    public int? discount_id { get; set; }

    public decimal? d_val { get; set; }

    public int? tax_type_id { get; set; }

    /// <summary>
    /// id is nullable here, unlike the required int id on bill_transactions3.
    /// </summary>
    public int? id { get; set; }

    public decimal? c_val { get; set; }
}
