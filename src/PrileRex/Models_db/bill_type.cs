/*
 * Holds a named bill category with two free-text params and a bills collection that starts as an
 * empty list, never null on construction.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public class bill_type
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual ICollection<bill> bills { get; set; } = new List<bill>();
}
