/*
 * Entity row with an id, an optional name and two params.
 */
namespace PrileRex.Models_db;

public partial class pay_type
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }
}
