/*
 * Row type for one line of a bill: bill_id and the bill reference tie it to its parent, whose
 * bill_transactions collection holds the lines. Every column except id is nullable, so quantities
 * and prices may be missing and any arithmetic on them needs null handling.
 */
using System;

namespace PrileRex.Models_db;

public partial class bill_transaction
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
    /// id is the only non-nullable column, and it is declared after the data columns.
    /// </summary>
    public int id { get; set; }

    /// <summary>
    /// tax_per is a nullable decimal stored next to tax_id and t_val, so all three can be absent
    /// together.
    /// </summary>
    public decimal? tax_per { get; set; }

    public virtual unit? base_unitNavigation { get; set; }

    public virtual bill? bill { get; set; }

    public virtual currency? curr { get; set; }

    public virtual discount_type? discount { get; set; }

    public virtual item? item { get; set; }

    public virtual item_type? item_type { get; set; }

    public virtual tax? tax { get; set; }

    public virtual tax_type? tax_type { get; set; }

    public virtual unit? unit { get; set; }

    public virtual unit_item? unit_item { get; set; }
}
