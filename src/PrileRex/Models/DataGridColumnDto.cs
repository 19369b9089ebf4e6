/*
 * Grid column settings: field, caption, numeric data type, format string, visibility and a
 * print_num flag.
 */
namespace PrileRex.Models;

public class DataGridColumnDto
{
    public string DataField { get; set; }
    public string Caption { get; set; }
    public int DataType { get; set; }
    public string Format { get; set; }
    public bool Visible { get; set; }
    public bool print_num { get; set; }
}
