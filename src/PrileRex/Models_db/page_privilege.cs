/*
 * Entity that links one page to one privilege through the optional page_id and priv_id. It is in
 * turn listed by role_privilege rows, whose collection starts empty.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class page_privilege
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? desc_ { get; set; }

    public int? priv_id { get; set; }

    public int? page_id { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual page? page { get; set; }

    public virtual privilege? priv { get; set; }

    public virtual ICollection<role_privilege> role_privileges { get; set; } = new List<role_privilege>();
}
