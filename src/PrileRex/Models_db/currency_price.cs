/*
 * Holds a currency price over the range f_date to t_date, with a second price in price_sar and an
 * is_new flag. Nothing here checks that f_date comes before t_date or that ranges do not overlap.
 */
using System;

namespace PrileRex.Models_db;

public class currency_price
{
    public int id { get; set; }

    public int? curr_id { get; set; }

    public DateOnly? f_date { get; set; }

    public DateOnly? t_date { get; set; }

    public decimal? price { get; set; }

    /// <summary>
    /// is_new is a nullable int, not a bool.
    /// </summary>
    public int? is_new { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public decimal? price_sar { get; set; }

    public virtual currency? curr { get; set; }
}
