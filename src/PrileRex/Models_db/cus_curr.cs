/*
 * Holds one row of customer balance data as plain properties with no logic. Every numeric and date
 * member is nullable, so readers must handle null, and the non-nullable strings start as null
 * until assigned.
 */
using System;

namespace PrileRex.Models_db;

public partial class cus_curr
{
    public int? id { get; set; }
    
    public int? id_no { get; set; }
    
    public string name { get; set; } = null!;
    
    public string gsm { get; set; } = null!;
    
    public int? g_id { get; set; }
    
    public string? g_name { get; set; } = null!;
    
    public long? f_id { get; set; }
    
    public string? f_name { get; set; } = null!;
    
    public decimal? cr { get; set; }
    
    public decimal? db { get; set; }
    
    public decimal? balance { get; set; }
    
    public string curr { get; set; } = null!;
    
    public int? curr_id { get; set; }
    
    public string phone { get; set; } = null!;
    
    /// <summary>
    /// The type is DateOnly?, and the space before the ? does not change it.
    /// </summary>
    public DateOnly ?d { get; set; }
    
    public int? days_late { get; set; }
    
    public int? max_id { get; set; }
    
    public long? cnt { get; set; }
}
