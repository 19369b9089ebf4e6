/*
 * Entity with the same fields as item_type except comp_id, and a single items collection that
 * starts empty.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class item_type_
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? remarks { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual ICollection<item> items { get; set; } = new List<item>();
}
