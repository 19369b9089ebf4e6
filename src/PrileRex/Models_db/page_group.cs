/*
 * Entity for a group of pages that holds descriptive strings, the params f1 to f3 and the pages
 * collection, which starts empty.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class page_group
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? desc_ { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public string? f1 { get; set; }

    public string? f2 { get; set; }

    public string? f3 { get; set; }

    public virtual ICollection<page> pages { get; set; } = new List<page>();
}
