using System.Threading.Tasks;

namespace PrileRex.App_Code.zacat
{
    /// <summary>
    /// Reserves a monotonic ICV per device and persists the hash of the newly
    /// signed invoice so the next one can link to it via PIH.
    /// Implement with a DB row-lock (FOR UPDATE) to survive concurrent writers.
    /// </summary>
    public interface IZatcaSequenceStore
    {
        /// <returns>(NextIcv, PreviousHashBase64)</returns>
        Task<(long NextIcv, string PreviousHashBase64)> ReserveNextAsync(string deviceId);
        /// <summary>
        /// Must be called with the ICV returned by ReserveNextAsync for the same device, after
        /// signing, so the next invoice gets this hash as PIH.
        /// </summary>
        Task CommitAsync(string deviceId, long icv, byte[] invoiceHash);
    }
}
