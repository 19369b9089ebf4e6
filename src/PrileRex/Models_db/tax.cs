/*
 * Entity for a tax with a percentage in per, a tax_type_id, and is_active and is_default flags
 * held as nullable ints. Each of its navigation collections starts empty and holds the bill
 * transaction, bills3 or items_temp rows that use this tax. tax_type links back to the tax's type.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class tax
{
    public int id { get; set; }

    public string? name { get; set; }

    public int? tax_type_id { get; set; }

    public decimal? per { get; set; }

    public int? is_active { get; set; }

    public int? is_default { get; set; }

    public virtual ICollection<bill_transaction> bill_transactions { get; set; } = new List<bill_transaction>();

    public virtual ICollection<bill_transactions2> bill_transactions2s { get; set; } = new List<bill_transactions2>();

    public virtual ICollection<bill_transactions3> bill_transactions3s { get; set; } = new List<bill_transactions3>();

    public virtual ICollection<bills3> bills3s { get; set; } = new List<bills3>();

    public virtual ICollection<items_temp> items_temps { get; set; } = new List<items_temp>();

    public virtual tax_type? tax_type { get; set; }
}
