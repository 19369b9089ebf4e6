/*
 * Entity row with an id and an optional name.
 */
namespace PrileRex.Models_db;

public partial class revenue_type
{
    public int id { get; set; }

    public string? name { get; set; }
}
