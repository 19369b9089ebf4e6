/*
 * Holds one bill line with a required int id, nullable link values (bill_id, item_id, curr_id,
 * unit_id, base_unit, tax_id, discount_id) and navigation properties of the related types. Every
 * link value and every navigation is nullable, so a line can exist with no related object set or
 * loaded. Unlike the flat bill-line records, it has tax_per and no c_val or tax_type_id.
 */
using System;

namespace PrileRex.Models_db;

public class bill_transactions3
{
    public int id { get; set; }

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

    public decimal? tax_per { get; set; }

    public int? discount_id { get; set; }

    public decimal? d_val { get; set; }

    /// <summary>
    /// Two navigations share the unit type. base_unitNavigation sits beside base_unit and unit sits
    /// beside unit_id, so setting one leaves the other untouched.
    /// </summary>
    public virtual unit? base_unitNavigation { get; set; }

    /// <summary>
    /// This navigation is typed bills3, not bill, even though the property is named bill.
    /// </summary>
    public virtual bills3? bill { get; set; }

    public virtual currency? curr { get; set; }

    public virtual discount_type? discount { get; set; }

    public virtual item? item { get; set; }

    public virtual item_type? item_type { get; set; }

    public virtual tax? tax { get; set; }

    public virtual unit? unit { get; set; }

    public virtual unit_item? unit_item { get; set; }
}
