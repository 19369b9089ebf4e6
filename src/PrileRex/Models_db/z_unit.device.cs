namespace PrileRex.Models_db;

public partial class z_unit
{
    /// <summary>The device (DeviceHelper) that registered this unit with the gateway.</summary>
    public string? device_id { get; set; }
}
