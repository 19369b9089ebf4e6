/*
 * Entity for a privilege. Its page_privilege collection starts empty and lists the page_privilege
 * rows attached to it.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class privilege
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? desc_ { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual ICollection<page_privilege> page_privileges { get; set; } = new List<page_privilege>();
}
