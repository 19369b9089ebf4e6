/*
 * Row shape with two optional strings, imei and imei_code, and no id.
 */
namespace PrileRex.Models_db;

public partial class valid
{
    public string? imei { get; set; }

    public string? imei_code { get; set; }
}
