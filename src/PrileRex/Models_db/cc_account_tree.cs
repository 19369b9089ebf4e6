/*
 * Holds a node in a per-company tree with a long id and a nullable long parent_id. A null
 * parent_id makes the node a root. The cc_customers collection starts as an empty list.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public class cc_account_tree
{
    public long id { get; set; }

    public int id_no { get; set; }

    public string name { get; set; } = null!;

    public int comp_id { get; set; }

    public long? parent_id { get; set; }

    public int? p { get; set; }

    public int? cus_id { get; set; }

    public int? admin { get; set; }

    public int? is_active { get; set; }

    /// <summary>
    /// The null! initializer only silences the nullable warning, so comp stays null until it is
    /// assigned or loaded.
    /// </summary>
    public virtual company comp { get; set; } = null!;

    public virtual ICollection<cc_customer> cc_customers { get; set; } = new List<cc_customer>();
}
