/*
 * Entity row pairing a description with a value string.
 */
namespace PrileRex.Models_db;

public partial class sys_conf
{
    public int id { get; set; }

    public string? desc_ { get; set; }

    public string? value_ { get; set; }
}
