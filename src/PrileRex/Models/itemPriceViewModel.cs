/*
 * Price row for an item and type: a sales unit price and a cost price in a currency and unit,
 * dated by date_. local_curr is a string beside curr_id.
 */
namespace PrileRex.Models;

public class itemPriceViewModel
{
    public int id { get; set; }
    public int? item_id { get; set; }
    public int? type_id { get; set; }
    public decimal? sls_u_price { get; set; }
    public decimal? cost_price { get; set; }
    public string? local_curr { get; set; }
    public int? curr_id { get; set; }
    public int? unit_id { get; set; }
    public DateOnly? date_ { get; set; }
}
