/*
 * Models one customer record, with scalar columns first and navigation properties to related
 * records after them. The class has no behavior, and related data is reached only through the
 * virtual navigation members, which a derived type can override. Collections start as empty lists,
 * and the single-record references are null until set, including comp despite its non-nullable
 * declaration.
 */
using System;
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class customer
{
    /// <summary>
    /// id_no and id are both non-nullable ints that default to zero on a new instance, so an unset
    /// key reads as 0 rather than null.
    /// </summary>
    public int id_no { get; set; }
    public long? acc_no { get; set; }
    public int id { get; set; }
    public string name { get; set; } = null!;
    public string gsm { get; set; } = null!;
    public int? g_id { get; set; }
    public int? cus_type_id { get; set; }
    public DateOnly? date_ { get; set; }
    public string address { get; set; } = null!;
    public string email { get; set; } = null!;
    public string remarks { get; set; } = null!;
    public string param1 { get; set; } = null!;
    public string param2 { get; set; } = null!;
    public string f1 { get; set; } = null!;
    public string f2 { get; set; } = null!;
    public string f3 { get; set; } = null!;
    /// <summary>
    /// comp_id is non-nullable while br_id and cus_type_id are nullable, just as comp is declared
    /// non-nullable and br and cus_type are declared nullable.
    /// </summary>
    public int comp_id { get; set; }
    /// <summary>
    /// is_active is an int?, not a bool, so code testing it must compare against a number and treat
    /// null separately.
    /// </summary>
    public int? is_active { get; set; }
    public long? acc_p_id { get; set; }
    public string vat_no { get; set; } = null!;
    public int? cc_cus_id { get; set; }
    public int? br_id { get; set; }
    public string cr_no { get; set; } = null!;
    public virtual account_tree? account_tree { get; set; }
    /// <summary>
    /// Several collections share an element type, such as the five bill lists. Each is a separate
    /// List instance, so adding a bill to one leaves the others unchanged.
    /// </summary>
    public virtual ICollection<bill> billcash_id_noNavigations { get; set; } = new List<bill>();
    public virtual ICollection<bill> billcus_id_noNavigations { get; set; } = new List<bill>();
    public virtual ICollection<bill> billcustomer1s { get; set; } = new List<bill>();
    public virtual ICollection<bill> billcustomerNavigations { get; set; } = new List<bill>();
    public virtual ICollection<bill> billcustomers { get; set; } = new List<bill>();
    public virtual ICollection<bills2> bills2customerNavigations { get; set; } = new List<bills2>();
    public virtual ICollection<bills2> bills2customers { get; set; } = new List<bills2>();
    public virtual ICollection<bills3> bills3customer1s { get; set; } = new List<bills3>();
    public virtual ICollection<bills3> bills3customer2s { get; set; } = new List<bills3>();
    public virtual ICollection<bills3> bills3customer3s { get; set; } = new List<bills3>();
    public virtual ICollection<bills3> bills3customerNavigations { get; set; } = new List<bills3>();
    public virtual ICollection<bills3> bills3customers { get; set; } = new List<bills3>();
    public virtual branch? br { get; set; }
    /// <summary>
    /// These four cc_transaction collections are also separate lists; clearing or replacing one
    /// property does not affect the rest.
    /// </summary>
    public virtual ICollection<cc_transaction> cc_transactioncustomer1s { get; set; } = new List<cc_transaction>();
    public virtual ICollection<cc_transaction> cc_transactioncustomer2s { get; set; } = new List<cc_transaction>();
    public virtual ICollection<cc_transaction> cc_transactioncustomerNavigations { get; set; } = new List<cc_transaction>();
    public virtual ICollection<cc_transaction> cc_transactioncustomers { get; set; } = new List<cc_transaction>();
    public virtual company comp { get; set; } = null!;
    public virtual cus_type? cus_type { get; set; }
    public virtual ICollection<transaction> transactioncash_id_noNavigations { get; set; } = new List<transaction>();
    public virtual ICollection<transaction> transactioncus_id_noNavigations { get; set; } = new List<transaction>();
    public virtual ICollection<transaction> transactioncustomer1s { get; set; } = new List<transaction>();
    public virtual ICollection<transaction> transactioncustomer2s { get; set; } = new List<transaction>();
    public virtual ICollection<transaction> transactioncustomerNavigations { get; set; } = new List<transaction>();
    public virtual ICollection<transaction> transactioncustomers { get; set; } = new List<transaction>();
    public virtual ICollection<transaction> transactionfund_id_noNavigations { get; set; } = new List<transaction>();
    public virtual ICollection<transaction> transactiont_cus_id_noNavigations { get; set; } = new List<transaction>();
}
