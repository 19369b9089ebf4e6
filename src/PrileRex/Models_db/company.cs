/*
 * Holds a company record. Its name, contact details, tax and registration numbers, and an optional
 * logo as raw bytes, sit beside collections for the records that refer to it: branches, customers,
 * bills, transactions, items and trees. Every collection starts as an empty list, so a new company
 * can take children without a null check. taxer_id is a long, while cr_no and tax_no are strings.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public class company
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? desc_ { get; set; }

    public string? date_ { get; set; }

    /// <summary>
    /// is_active is a nullable int, not a bool, so code must decide how null and values other than
    /// 0 and 1 are read.
    /// </summary>
    public int? is_active { get; set; }

    public string? address { get; set; }

    public string? gsm { get; set; }

    public string? remarks { get; set; }

    /// <summary>
    /// The logo is stored as a raw byte array with no type or size limit set here.
    /// </summary>
    public byte[]? logo { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public string? tax_no { get; set; }

    public string? org_name { get; set; }

    public string? country_code { get; set; }

    public string? industry_category { get; set; }

    public long? taxer_id { get; set; }

    public string? cr_no { get; set; }

    public virtual ICollection<account_tree> account_trees { get; set; } = new List<account_tree>();

    public virtual ICollection<bill> bills { get; set; } = new List<bill>();

    public virtual ICollection<bills2> bills2s { get; set; } = new List<bills2>();

    public virtual ICollection<bills3> bills3s { get; set; } = new List<bills3>();

    /// <summary>
    /// Each branch here has comp set to this company, the reverse side of branch.comp.
    /// </summary>
    public virtual ICollection<branch> branches { get; set; } = new List<branch>();

    public virtual ICollection<cc_account_tree> cc_account_trees { get; set; } = new List<cc_account_tree>();

    public virtual ICollection<cc_customer> cc_customers { get; set; } = new List<cc_customer>();

    public virtual ICollection<cc_transaction> cc_transactions { get; set; } = new List<cc_transaction>();

    public virtual ICollection<customer> customers { get; set; } = new List<customer>();

    public virtual ICollection<item_type> item_types { get; set; } = new List<item_type>();

    public virtual ICollection<item> items { get; set; } = new List<item>();

    public virtual ICollection<transaction> transactions { get; set; } = new List<transaction>();
}
