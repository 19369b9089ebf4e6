/*
 * Row type with an id, an optional name and two optional integer columns.
 */
namespace PrileRex.Models_db;

public partial class adj_type
{
    public int id { get; set; }

    public string? name { get; set; }

    public int? acc_id { get; set; }

    public int? in_ { get; set; }
}
