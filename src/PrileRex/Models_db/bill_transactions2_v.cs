/*
 * Holds one bill line as flat values: bill, item, currency, quantity, prices, unit, tax and
 * discount, with no navigation properties and no behaviour. Every member is nullable, id included,
 * so no field here guarantees a value or uniqueness, and readers must handle null in each column.
 */
using System;

namespace PrileRex.Models_db;

public class bill_transactions2_v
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

    public int? id { get; set; }

    /// <summary>
    /// c_val and tax_type_id appear here and in bill_transactions_v, but bill_transactions3 has
    /// neither.
    /// </summary>
    public decimal? c_val { get; set; }
}
