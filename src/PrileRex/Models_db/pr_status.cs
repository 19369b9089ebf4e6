/*
 * Entity with a name and params, plus the bills3 rows that reference this status.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class pr_status
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual ICollection<bills3> bills3s { get; set; } = new List<bills3>();
}
