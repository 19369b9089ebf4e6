/*
 * Request body with an optional company id and an optional table id.
 */
namespace PrileRex.Models;

public class CompRequestViewModel
{
    public int? comp_id { get; set; }
    public int? table_id { get; set; }
}
