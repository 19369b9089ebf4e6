/*
 * Entity row whose date is held as a string, with an optional status and two params.
 */
namespace PrileRex.Models_db;

public partial class notification
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? date_ { get; set; }

    public int? status { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }
}
