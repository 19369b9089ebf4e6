/*
 * Entity for an item type row with id, name, remarks, two param strings and an optional company
 * id. Navigation properties lead to the company and to the bill transaction, item and items_temp
 * rows that reference this type. Every collection is created empty, so a new instance starts with
 * empty collections rather than null.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class item_type
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? remarks { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public int? comp_id { get; set; }

    public virtual ICollection<bill_transaction> bill_transactions { get; set; } = new List<bill_transaction>();

    public virtual ICollection<bill_transactions2> bill_transactions2s { get; set; } = new List<bill_transactions2>();

    public virtual ICollection<bill_transactions3> bill_transactions3s { get; set; } = new List<bill_transactions3>();

    public virtual company? comp { get; set; }

    public virtual ICollection<item> items { get; set; } = new List<item>();

    public virtual ICollection<items_temp> items_temps { get; set; } = new List<items_temp>();
}
