/*
 * Row type for account_tree; comp is non-nullable but starts as null! until it is set or loaded,
 * and customers starts as an empty list, ready for adds.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class account_tree
{
    public long id { get; set; }

    public string? name { get; set; }

    public long? parent_id { get; set; }

    public int? p { get; set; }

    public int? cus_id { get; set; }

    public int? admin { get; set; }

    public int? is_active { get; set; }

    public int id_no { get; set; }

    public int comp_id { get; set; }

    public virtual company comp { get; set; } = null!;

    public virtual ICollection<customer> customers { get; set; } = new List<customer>();
}
