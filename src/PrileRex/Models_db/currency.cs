/*
 * Holds a currency record. It links to at most one currency_price_temp, many dated currency_price
 * rows and every bill, transaction, price-history and tr_p_temp row that uses it. Where another
 * type holds two currency links (curr and p_curr), this type has two matching collections, one for
 * each side. All collections start as empty lists.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public class currency
{
    public int id { get; set; }

    public string? name { get; set; }

    public int? curr_type { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public string? fils_name { get; set; }

    public string? code_name { get; set; }

    /// <summary>
    /// This is a single reference, not a collection, so a currency has at most one temporary price
    /// here.
    /// </summary>
    public virtual currency_price_temp? currency_price_temp { get; set; }

    public virtual ICollection<bill_transaction> bill_transactions { get; set; } = new List<bill_transaction>();

    public virtual ICollection<bill_transactions2> bill_transactions2s { get; set; } = new List<bill_transactions2>();

    public virtual ICollection<bill_transactions3> bill_transactions3s { get; set; } = new List<bill_transactions3>();

    public virtual ICollection<bill> bills { get; set; } = new List<bill>();

    public virtual ICollection<bills2> bills2s { get; set; } = new List<bills2>();

    public virtual ICollection<bills3> bills3s { get; set; } = new List<bills3>();

    /// <summary>
    /// cc_transactioncurrs is the reverse side of cc_transaction.curr, and cc_transactionp_currs is
    /// the reverse side of p_curr. The same row can appear in both if it uses this currency on both
    /// sides.
    /// </summary>
    public virtual ICollection<cc_transaction> cc_transactioncurrs { get; set; } = new List<cc_transaction>();

    public virtual ICollection<cc_transaction> cc_transactionp_currs { get; set; } = new List<cc_transaction>();

    public virtual ICollection<currency_price> currency_prices { get; set; } = new List<currency_price>();

    public virtual ICollection<item_price_history> item_price_histories { get; set; } = new List<item_price_history>();

    public virtual ICollection<tr_p_temp> tr_p_tempcurrs { get; set; } = new List<tr_p_temp>();

    public virtual ICollection<tr_p_temp> tr_p_tempp_currs { get; set; } = new List<tr_p_temp>();

    public virtual ICollection<transaction> transactioncurrs { get; set; } = new List<transaction>();

    public virtual ICollection<transaction> transactionp_currs { get; set; } = new List<transaction>();
}
