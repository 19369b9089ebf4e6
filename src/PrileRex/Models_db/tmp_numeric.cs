/*
 * Row shape with a single nullable decimal r and no id.
 */
namespace PrileRex.Models_db;

public partial class tmp_numeric
{
    public decimal? r { get; set; }
}
