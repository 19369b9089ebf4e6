/*
 * Settings for a popup add component: its texts, the input type, the controller and table it
 * targets, company, id and type, grid visibility, and an optional max_qty.
 */
namespace PrileRex.Models;

public class PopupAddItemTypeComponentModel
{
    public string? popup_title { get; set; }
    public string? popup_placeholder { get; set; }
    public string? add_title { get; set; }
    public string? add_error { get; set; }
    public string? col_caption { get; set; }
    public string? def_input { get; set; }
    public string? input_type { get; set; }
    public string? controller { get; set; }
    public string? table { get; set; }
    public int? comp_id { get; set; }
    public int? id { get; set; }
    public int? tr_type { get; set; }
    public bool Visible_grid { get; set; }
    public decimal? max_qty { get; set; }
}
