/*
 * Entity for a unit with a required name, an optional code and params, plus collections of the
 * rows that reference it. The three bill transaction entities and bills3 each reach a unit two
 * ways, so each has two collections: one ending in base_unitNavigations and one ending in units.
 * Every collection starts empty.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class unit
{
    public int id { get; set; }

    /// <summary>
    /// Non-nullable, but it starts as null until assigned; null! only silences the nullable
    /// warning.
    /// </summary>
    public string name { get; set; } = null!;

    public string? code { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual ICollection<bill_transaction> bill_transactionbase_unitNavigations { get; set; } = new List<bill_transaction>();

    public virtual ICollection<bill_transaction> bill_transactionunits { get; set; } = new List<bill_transaction>();

    public virtual ICollection<bill_transactions2> bill_transactions2base_unitNavigations { get; set; } = new List<bill_transactions2>();

    public virtual ICollection<bill_transactions2> bill_transactions2units { get; set; } = new List<bill_transactions2>();

    public virtual ICollection<bill_transactions3> bill_transactions3base_unitNavigations { get; set; } = new List<bill_transactions3>();

    public virtual ICollection<bill_transactions3> bill_transactions3units { get; set; } = new List<bill_transactions3>();

    public virtual ICollection<bills3> bills3base_unitNavigations { get; set; } = new List<bills3>();

    public virtual ICollection<bills3> bills3units { get; set; } = new List<bills3>();

    public virtual ICollection<item_price_history> item_price_histories { get; set; } = new List<item_price_history>();

    public virtual ICollection<item> items { get; set; } = new List<item>();

    public virtual ICollection<items_temp> items_temps { get; set; } = new List<items_temp>();

    public virtual ICollection<unit_item> unit_items { get; set; } = new List<unit_item>();
}
