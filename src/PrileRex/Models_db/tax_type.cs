/*
 * Entity for a tax type. taxes lists the tax rows of this type, and the other collections hold the
 * bill transaction and items_temp rows that reference it. Every collection starts empty.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class tax_type
{
    public int id { get; set; }

    public string? name { get; set; }

    public virtual ICollection<bill_transaction> bill_transactions { get; set; } = new List<bill_transaction>();

    public virtual ICollection<bill_transactions2> bill_transactions2s { get; set; } = new List<bill_transactions2>();

    public virtual ICollection<items_temp> items_temps { get; set; } = new List<items_temp>();

    public virtual ICollection<tax> taxes { get; set; } = new List<tax>();
}
