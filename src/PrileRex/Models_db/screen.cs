/*
 * Entity row with an id, an optional name and an optional p_id.
 */
namespace PrileRex.Models_db;

public partial class screen
{
    public int id { get; set; }

    public string? name { get; set; }

    public int? p_id { get; set; }
}
