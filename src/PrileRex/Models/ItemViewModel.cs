/*
 * Item form model that joins the item record with its opening values (o_qty, o_cost, o_br_id,
 * o_date), a currency and price, and one unit row with u_val, barcode and unit_item_id. date_ is a
 * string, while o_date and e_date are DateOnly.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PrileRex.Models;

public class ItemViewModel
{
    public int id { get; set; }
    public string? name { get; set; }
    public int? item_type_id { get; set; }
    public int? comp_id { get; set; }
    public string? date_ { get; set; }
    public int? is_active { get; set; }
    public decimal? o_qty { get; set; }
    public decimal? o_cost { get; set; }
    public int? o_br_id { get; set; }
    public DateOnly? o_date { get; set; }
    public DateOnly? e_date { get; set; }
    public string? remarks { get; set; }
    public int? curr_id { get; set; }
    public decimal? curr_price { get; set; }
    public string? param1 { get; set; }
    public string? param2 { get; set; }
    public int? unit_id { get; set; }
    public decimal? u_val { get; set; }
    public string? barcode { get; set; }
    public int? unit_item_id { get; set; }
}
