/*
 * Holds a branch that belongs to a company through comp_id and comp. It can point to a parent
 * branch through p_br_id and p_br, and it lists child branches in Inversep_br, which together form
 * a branch tree. Every collection starts as an empty list, so code can add to one without a null
 * check, though an empty list may also mean the related rows were not loaded.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public class branch
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? desc_ { get; set; }

    public int? comp_id { get; set; }

    /// <summary>
    /// The date is kept as a string, not a date type, so no format is enforced here.
    /// </summary>
    public string? date_ { get; set; }

    public int? is_active { get; set; }

    public string? address { get; set; }

    public string? gsm { get; set; }

    public string? remarks { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    /// <summary>
    /// If this is null, the branch has no parent and is a root of the tree.
    /// </summary>
    public int? p_br_id { get; set; }

    public string? cr_no { get; set; }

    public string? common_name { get; set; }

    public string? z_address { get; set; }

    public string? z_name { get; set; }

    public virtual company? comp { get; set; }

    public virtual customer? customer { get; set; }

    public virtual branch? p_br { get; set; }

    /// <summary>
    /// Holds the children whose p_br is this branch, which is the reverse side of p_br.
    /// </summary>
    public virtual ICollection<branch> Inversep_br { get; set; } = new List<branch>();

    public virtual ICollection<bill> billbrs { get; set; } = new List<bill>();

    public virtual ICollection<bills2> bills2s { get; set; } = new List<bills2>();

    /// <summary>
    /// bills3 is reached through five separate collections (br_id1, br_id2, br_id3, br and to_br).
    /// Pick the one that matches the link field being queried.
    /// </summary>
    public virtual ICollection<bills3> bills3br_id1Navigations { get; set; } = new List<bills3>();

    public virtual ICollection<bills3> bills3br_id2Navigations { get; set; } = new List<bills3>();

    public virtual ICollection<bills3> bills3br_id3Navigations { get; set; } = new List<bills3>();

    public virtual ICollection<bills3> bills3brs { get; set; } = new List<bills3>();

    public virtual ICollection<bills3> bills3to_brs { get; set; } = new List<bills3>();

    public virtual ICollection<bill> billto_brs { get; set; } = new List<bill>();

    public virtual ICollection<item> items { get; set; } = new List<item>();

    public virtual ICollection<user> users { get; set; } = new List<user>();

    public virtual ICollection<z_unit> z_units { get; set; } = new List<z_unit>();
}
