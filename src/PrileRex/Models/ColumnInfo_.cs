/*
 * Export request with a grid table name, column headers, rows in two dictionary lists and footer
 * strings; any of these may be null. Each header gives a field, an optional caption and a
 * visibility flag.
 */
namespace PrileRex.Models;

public class ClientDataExportRequest
{
    public string? GridTable { get; set; }
    public List<ColumnInfo_>? Headers { get; set; }
    public List<Dictionary<string, object>>? Data { get; set; }
    public List<Dictionary<string, object>>? Rows { get; set; }
    public List<string>? Footer { get; set; }
}

public class ColumnInfo_
{
    public string DataField { get; set; }
    public string? Caption { get; set; }
    public bool Visible { get; set; }
}
