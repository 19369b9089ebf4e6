/*
 * Entity that joins one item to one unit through the required item_id and unit_id, with a u_val
 * decimal, a barcode and a date held as a string. Its item and unit references are non-nullable
 * but start as null until loaded or set. The three bill transaction collections start empty.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class unit_item
{
    public int id { get; set; }

    public int item_id { get; set; }

    public int unit_id { get; set; }

    public decimal? u_val { get; set; }

    public string? date_ { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public string? param3 { get; set; }

    public string? barcode { get; set; }

    public virtual ICollection<bill_transaction> bill_transactions { get; set; } = new List<bill_transaction>();

    public virtual ICollection<bill_transactions2> bill_transactions2s { get; set; } = new List<bill_transactions2>();

    public virtual ICollection<bill_transactions3> bill_transactions3s { get; set; } = new List<bill_transactions3>();

    public virtual item item { get; set; } = null!;

    public virtual unit unit { get; set; } = null!;
}
