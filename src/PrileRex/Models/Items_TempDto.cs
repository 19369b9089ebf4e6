/*
 * One temporary line of a bill being edited. It holds the item and unit, quantity, price, tax,
 * discount and totals of the line, and the bill header values copied onto the line under bill_
 * prefixes. Every field is nullable, and most amounts map to decimal(29, 5) when Entity Framework
 * maps the class. serial and param1 to param3 add extra numbers beside the priced values.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PrileRex.Models;

public class Items_TempDto
{
    public string? barcode { get; set; }
    public string? item_name { get; set; }
    public int? item_id { get; set; }
    public int? item_type_id { get; set; }
    public int? unit_id { get; set; }
    public int? base_unit { get; set; }
    public string? unit_name { get; set; }
    [Column(TypeName = "decimal(29, 5)")]
    public decimal? qty { get; set; }
    /// <summary>
    /// The blank line below does not detach this attribute; it still applies to item_price.
    /// </summary>
    [Column(TypeName = "decimal(29, 5)")]

    public decimal? item_price { get; set; }
    public DateOnly? item_date { get; set; }
    public string? remark { get; set; }
    public int? tax_id { get; set; }
    public int? tax_type_id { get; set; }
    public int? discount_id { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? item_total { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? u_val { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? d_val { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? t_val { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? tax_per { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? u_cost2 { get; set; }
    public int? no_ { get; set; }
    /// <summary>
    /// bill_date, bill_curr_id and bill_br_id are strings, while the other bill_ ids are ints, so
    /// callers must convert them.
    /// </summary>
    public string bill_date { get; set; }
    public string bill_curr_id { get; set; }
    public string bill_br_id { get; set; }
    public int? bill_tran_id { get; set; }
    public int? bill_is_back { get; set; }
    public int? bill_b_tr_id { get; set; }
    public int? bill_tr_type { get; set; }
    /// <summary>
    /// tr_type starts at 0, while bill_tr_type starts null, so the two can differ on a fresh line.
    /// </summary>
    public int? tr_type { get; set; } = 0;
    public int? serial { get; set; }
    public decimal? param1 { get; set; }
    public decimal? param2 { get; set; }
    public decimal? param3 { get; set; }
    public decimal? bill_curr_price { get; set; }
    public int? bill_id { get; set; }
    public int? bill_adj_id { get; set; }
}
