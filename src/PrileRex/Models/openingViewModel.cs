/*
 * Opening entry for a customer or fund, with separate credit and debit amounts, a currency and its
 * price, an optional cc_cus_id and bill_id, and a DateOnly date.
 */
namespace PrileRex.Models;

public class openingViewModel
{
    public int id { get; set; }
    public int? cus_id { get; set; }
    public int? fund_id { get; set; }
    public decimal? cr_amount { get; set; }
    public decimal? db_amount { get; set; }
    public string? remarks { get; set; }
    public int? curr_id { get; set; }
    public int? cc_cus_id { get; set; }
    public int? bill_id { get; set; }
    public DateOnly? date_ { get; set; }
    public decimal? curr_price { get; set; }
}
