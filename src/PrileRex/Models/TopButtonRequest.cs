/*
 * Request with a bill id, an optional type and an optional full BillViewModel.
 */
namespace PrileRex.Models;


public class TopButtonRequest
{
    public int id { get; set; }
    public int? tr_type_ { get; set; }
    public BillViewModel? bill_ { get; set; }
}
