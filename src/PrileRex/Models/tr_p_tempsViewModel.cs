/*
 * Temporary line of a p_ document, keyed by no_. It holds an amount plus separate credit and debit
 * amounts, each with its own currency price, and also curr_price and curr_price2. It adds a cheque
 * number, cheque date and r_num. p_date is a string while cheque_date is a DateOnly, so the two
 * dates arrive in different forms.
 */
namespace PrileRex.Models;

public class tr_p_tempsViewModel
{
    public int no_ { get; set; }
    public int? p_id { get; set; }
    public int? p_curr_id { get; set; }
    public int? cus_id { get; set; }
    public int? in_ { get; set; }
    public decimal? amount { get; set; }
    public decimal? cr_amount { get; set; }
    public decimal? db_amount { get; set; }
    public decimal? cr_curr_price { get; set; }
    public decimal? db_curr_price { get; set; }
    public string? remarks { get; set; }
    public int? curr_id { get; set; }
    public decimal? curr_price { get; set; }
    public decimal? curr_price2 { get; set; }
    public int? cc_cus_id { get; set; }
    public int? bill_id { get; set; }
    public string? p_date { get; set; }
    public int? tr_type { get; set; }
    public int? cash_id { get; set; }
    public string? cheque_no { get; set; }
    public DateOnly? cheque_date { get; set; }
    public int? r_num { get; set; }

}
