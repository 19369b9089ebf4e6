/*
 * Entity for a transaction type. Its bills, bills2s and bills3s collections each start empty and
 * hold the rows of the bill, bills2 and bills3 entities that reference it.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class tran_type
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual ICollection<bill> bills { get; set; } = new List<bill>();

    public virtual ICollection<bills2> bills2s { get; set; } = new List<bills2>();

    public virtual ICollection<bills3> bills3s { get; set; } = new List<bills3>();
}
