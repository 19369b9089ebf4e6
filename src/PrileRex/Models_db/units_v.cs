/*
 * Row shape like unit, but id and name are nullable and there are no navigation properties.
 */
namespace PrileRex.Models_db;

public partial class units_v
{
    public int? id { get; set; }

    public string? name { get; set; }

    public string? code { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }
}
