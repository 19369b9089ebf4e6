/*
 * Entity for a user account with username and pw, contact fields, an is_active flag, a branch and
 * a role. It also holds collections of the rows that reference the user, and all of them start
 * empty. The bills2, bills3, cc_transaction and transaction collections come in pairs, named with
 * and without r_. bill has three: billusers, billr_users and billz_users.
 */
using System;
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class user
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? username { get; set; }

    public string? pw { get; set; }

    public string? desc_ { get; set; }

    /// <summary>
    /// all_br and admin_br are nullable ints, not bools, so code reading them has to decide what
    /// null means.
    /// </summary>
    public int? all_br { get; set; }

    public int? admin_br { get; set; }

    public string? gsm { get; set; }

    public string? phone { get; set; }

    public string? address { get; set; }

    public string? email { get; set; }

    public DateOnly? date_ { get; set; }

    /// <summary>
    /// is_active is a nullable int, as on role and tax, so null, 0, 1 and any other int can all be
    /// stored.
    /// </summary>
    public int? is_active { get; set; }

    public int? br_id { get; set; }

    public int? role_id { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual ICollection<api_token> api_tokens { get; set; } = new List<api_token>();

    public virtual branch? br { get; set; }

    public virtual ICollection<bill> billr_users { get; set; } = new List<bill>();

    public virtual ICollection<bills2> bills2r_users { get; set; } = new List<bills2>();

    public virtual ICollection<bills2> bills2users { get; set; } = new List<bills2>();

    public virtual ICollection<bills3> bills3r_users { get; set; } = new List<bills3>();

    public virtual ICollection<bills3> bills3users { get; set; } = new List<bills3>();

    public virtual ICollection<bill> billusers { get; set; } = new List<bill>();

    public virtual ICollection<bill> billz_users { get; set; } = new List<bill>();

    public virtual ICollection<cc_transaction> cc_transactionr_users { get; set; } = new List<cc_transaction>();

    public virtual ICollection<cc_transaction> cc_transactionusers { get; set; } = new List<cc_transaction>();

    public virtual ICollection<items_temp> items_temps { get; set; } = new List<items_temp>();

    public virtual role? role { get; set; }

    public virtual ICollection<tr_p_temp> tr_p_temps { get; set; } = new List<tr_p_temp>();

    public virtual ICollection<transaction> transactionr_users { get; set; } = new List<transaction>();

    public virtual ICollection<transaction> transactionusers { get; set; } = new List<transaction>();
}
