/*
 * Holds a closing-balance marker with a required string date_, left null by null! until set, and
 * an optional int updated.
 */
namespace PrileRex.Models_db;

public class current_closing_balance
{
    public int id { get; set; }

    public string date_ { get; set; } = null!;

    public int? updated { get; set; }
}
