/*
 * Grid payload: untyped row objects alongside a list of column configurations.
 */
namespace PrileRex.Models;

public class DynamicGridModel
{
    public List<Object> Data { get; set; }
    public List<DataGridColumnConfig> Columns { get; set; }
}
