/*
 * Row holding an optional name and an optional integer flag.
 */
namespace PrileRex.Models_db;

public partial class app_ver
{
    public string? name { get; set; }

    public int? flag { get; set; }
}
