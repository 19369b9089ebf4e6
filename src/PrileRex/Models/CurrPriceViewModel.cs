/*
 * Currency price row. Payload_curr_price wraps it with a bill form and a document form, so one
 * request body carries the price values and both forms.
 */
namespace PrileRex.Models;

public class CurrPriceViewModel
{
    public int? bill_id { get; set; }
    public int? p_id { get; set; }
    public int? id { get; set; }
    public string? name { get; set; }
    public int? tr_type { get; set; }
    public decimal? price { get; set; }
    public string? no_ { get; set; }
}

public class Payload_curr_price {
    public CurrPriceViewModel values { get; set; }
    public BillViewModel formData { get; set; }
    public DocViewModel formData_doc { get; set; }
}
