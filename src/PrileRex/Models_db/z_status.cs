/*
 * Entity with an id and a name that lists the bill rows referencing it.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class z_status
{
    public int id { get; set; }

    public string? name { get; set; }

    public virtual ICollection<bill> bills { get; set; } = new List<bill>();
}
