/*
 * Holds a flat per-customer balance row with group and f_ names, cr, db and balance totals,
 * currency name and id, a date and late-day count. Nothing here ties balance to cr and db, so any
 * consistency comes from where the row is filled.
 */
using System;

namespace PrileRex.Models_db;

public class cost_curr
{
    public int? id { get; set; }

    public int? id_no { get; set; }

    public string? name { get; set; }

    public string? gsm { get; set; }

    public int? g_id { get; set; }

    public string? g_name { get; set; }

    public long? f_id { get; set; }

    public string? f_name { get; set; }

    public decimal? cr { get; set; }

    public decimal? db { get; set; }

    public decimal? balance { get; set; }

    public string? curr { get; set; }

    public int? curr_id { get; set; }

    public string? phone { get; set; }

    public DateOnly? d { get; set; }

    public int? days_late { get; set; }

    public int? max_id { get; set; }

    /// <summary>
    /// cnt is long while max_id is int.
    /// </summary>
    public long? cnt { get; set; }
}
