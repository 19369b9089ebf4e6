using System;

namespace PrileRex.Models_db;

/// <summary>
/// Holds the scalar fields of currency_price without price_sar and without a navigation. Every
/// member is nullable, id included.
/// </summary>
public class currency_price_v
{
    public int? id { get; set; }

    public int? curr_id { get; set; }

    public DateOnly? f_date { get; set; }

    public DateOnly? t_date { get; set; }

    public decimal? price { get; set; }

    public int? is_new { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }
}
