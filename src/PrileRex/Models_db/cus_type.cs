/*
 * Defines a named type record whose two collections start as empty lists, so callers can add to
 * them without a null check.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class cus_type
{
    public int id { get; set; }
    public string name { get; set; } = null!;
    public string param1 { get; set; } = null!;
    public string param2 { get; set; } = null!;
    public virtual ICollection<cc_customer> cc_customers { get; set; } = new List<cc_customer>();
    public virtual ICollection<customer> customers { get; set; } = new List<customer>();
}
