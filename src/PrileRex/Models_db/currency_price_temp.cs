/*
 * Holds a single undated price for a currency. currency.currency_price_temp reaches it as one
 * reference.
 */
namespace PrileRex.Models_db;

public class currency_price_temp
{
    public int id { get; set; }

    public int? curr_id { get; set; }

    public decimal? price { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual currency? curr { get; set; }
}
