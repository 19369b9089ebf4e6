/*
 * Entity for a page row: name, description, url, image and an optional page group id. Its
 * page_privilege rows and its group are navigation properties.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class page
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? desc_ { get; set; }

    public string? url { get; set; }

    public string? image { get; set; }

    public int? p_g_id { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual ICollection<page_privilege> page_privileges { get; set; } = new List<page_privilege>();

    public virtual page_group? p_g { get; set; }
}
