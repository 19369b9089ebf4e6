/*
 * Data carriers for ZATCA unit rows and for a request that switches one unit's automatic sending
 * on or off.
 */
namespace PrileRex.Models
{
    public class ZatcaUnitDto
    {
        public long Id { get; set; }
        public string UnitName { get; set; }
        public int EnvironmentType { get; set; }
        public int Status { get; set; }
        public long LastIcv { get; set; }
    }

    public class UpdateAutoSendToZatcaDto
    {
        public int UnitId { get; set; }
        public bool AutoSendToZatca { get; set; }
    }
}
