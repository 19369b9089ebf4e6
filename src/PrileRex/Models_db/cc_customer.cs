/*
 * Holds a customer record owned by a company. comp_id is required, and comp is declared
 * non-nullable but starts as null! until it is set. acc_no and acc_p_id are long, matching
 * cc_account_tree's long id. Five collections hold the transaction and cc_transaction rows that
 * refer to this customer through different link fields, and each starts as an empty list.
 */
using System;
using System.Collections.Generic;

namespace PrileRex.Models_db;

public class cc_customer
{
    /// <summary>
    /// id_no and id are separate ints, so setting one does not fill the other.
    /// </summary>
    public int id_no { get; set; }

    public long? acc_no { get; set; }

    public int id { get; set; }

    public string? name { get; set; }

    public string? gsm { get; set; }

    public int? g_id { get; set; }

    public int? cus_type_id { get; set; }

    public DateOnly? date_ { get; set; }

    public string? address { get; set; }

    public string? email { get; set; }

    public string? remarks { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public string? f1 { get; set; }

    public string? f2 { get; set; }

    public string? f3 { get; set; }

    public int comp_id { get; set; }

    public int? is_active { get; set; }

    public long? acc_p_id { get; set; }

    public virtual cc_account_tree? cc_account_tree { get; set; }

    public virtual company comp { get; set; } = null!;

    public virtual cus_type? cus_type { get; set; }

    public virtual group? g_idNavigation { get; set; }

    public virtual ICollection<bill> bills { get; set; } = new List<bill>();

    /// <summary>
    /// The three cc_transaction collections are separate reverse sides. Each matches a different
    /// cc_customer navigation on cc_transaction, so adding a row to one does not place it in the
    /// others.
    /// </summary>
    public virtual ICollection<cc_transaction> cc_transactioncc_customer1s { get; set; } = new List<cc_transaction>();

    public virtual ICollection<cc_transaction> cc_transactioncc_customerNavigations { get; set; } = new List<cc_transaction>();

    public virtual ICollection<cc_transaction> cc_transactioncc_customers { get; set; } = new List<cc_transaction>();

    public virtual ICollection<transaction> transactioncc_customerNavigations { get; set; } = new List<transaction>();

    public virtual ICollection<transaction> transactioncc_customers { get; set; } = new List<transaction>();
}
