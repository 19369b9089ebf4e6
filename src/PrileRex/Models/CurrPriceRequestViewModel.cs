/*
 * Request body tying a currency id and price to a bill_id or p_id; date_ is a string, and every
 * field may be null.
 */
namespace PrileRex.Models;

public class CurrPriceRequestViewModel
{
    public int? bill_id { get; set; }
    public int? p_id { get; set; }
    public int? tr_type { get; set; }
    public int? user_id { get; set; }
    public string? date_ { get; set; }
    public int? curr_id { get; set; }
    public decimal? curr_price { get; set; }
}
