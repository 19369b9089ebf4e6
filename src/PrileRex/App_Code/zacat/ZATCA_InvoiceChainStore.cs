/*
 * Keeps a per-device invoice counter and hash chain in PostgreSQL using raw Npgsql commands.
 * ReserveNextAsync hands out the next counter value inside a transaction and then reads the stored
 * hash of the invoice before it. CommitAsync later records the hash for a reserved value. The
 * previous-hash lookup only finds rows written by CommitAsync, so a value that is reserved but
 * never committed leaves the following invoice with a null previous hash.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using DB;
using PrileRex.Models_db;
using Npgsql;
using System.Security.Cryptography;

namespace PrileRex.App_Code.zacat
{
    public sealed class InvoiceChainViewModel
    {
        public long Id { get; set; }
        public string DeviceId { get; set; }
        public long Icv { get; set; }
        public byte[] InvoiceHash { get; set; } = Array.Empty<byte>();
        public DateTime CreatedAtUtc { get; set; }
    }

    public class ZatcaSequence
    {
        public int Id { get; set; }            
        public string DeviceId { get; set; }   
        public long LastIcv { get; set; }       
        public byte[] LastPih { get; set; }
    }

    /// <summary>
    /// Mirrors a device_counters row; NextIcv starts at 1, the same value the insert in
    /// ReserveNextAsync seeds.
    /// </summary>
    public sealed class DeviceCounter
    {
        public string DeviceId { get; set; }
        public long NextIcv { get; set; } = 1;
        public DateTime UpdatedAtUtc { get; set; }
    }

    public sealed class InvoiceChainStore : IZatcaSequenceStore
    {
        private readonly fun _f;
        private readonly dbcontext _context;
        public InvoiceChainStore(fun f, dbcontext context)
        {
            _f = f;
            _context = context;
        }


 
        public async Task<(long NextIcv, string PreviousHashBase64)> ReserveNextAsync(string deviceId)
        {
            // A null device id becomes the empty string, so every null caller shares one counter
            // row.
            string deviceIdValue = deviceId ?? string.Empty;

            // Seeds a row at 1 only for a new device; ON CONFLICT turns the insert into a no-op
            // for existing ones and needs a unique index on device_id.
            string queryininsert = @"
            insert into device_counters(device_id, next_icv)
            values (@device_id, 1)
            on conflict (device_id) do nothing;";
            
            // Increments the counter and returns the value it held before. On the first call the
            // seeded 1 becomes 2 and 1 is returned; the next call returns 2. The row lock taken by
            // UPDATE makes concurrent reservations for the same device wait, so each one receives
            // a distinct value.
            string queryinupdate = @"
            update device_counters
            set next_icv = next_icv + 1,
                updated_at_utc = now() at time zone 'utc'
            where device_id = @device_id
            returning next_icv - 1;";

            await using var conn = new NpgsqlConnection(_f.conn_string);
            await conn.OpenAsync();

            long NextIcv;
            await using (var tx = await conn.BeginTransactionAsync())
            {
                await using (var insertCmd = new NpgsqlCommand(queryininsert, conn, tx))
                {
                    insertCmd.Parameters.AddWithValue("device_id", deviceIdValue);
                    await insertCmd.ExecuteNonQueryAsync();
                }
                await using (var updateCmd = new NpgsqlCommand(queryinupdate, conn, tx))
                {
                    updateCmd.Parameters.AddWithValue("device_id", deviceIdValue);
                    // The value returned by the UPDATE is the one reserved by this call. If parsing
                    // fails, the value is 0 and no previous hash is looked up.
                    long.TryParse(Convert.ToString(await updateCmd.ExecuteScalarAsync()), out NextIcv);
                }
                // The reservation is committed before the hash lookup. That lookup runs on the
                // same connection but outside the transaction.
                await tx.CommitAsync();
            }

            string prevHashB64 = null;
            // Invoice 1 has no predecessor, so its previous hash stays null.
            if (NextIcv > 1)
            {
                var query = @"
                select invoice_hash
                from invoice_chain
                where device_id = @device_id and icv = @icv
                limit 1;";

                await using var hashCmd = new NpgsqlCommand(query, conn);
                hashCmd.Parameters.AddWithValue("device_id", deviceIdValue);
                // Reserving 5 reads the hash stored for 4.
                hashCmd.Parameters.AddWithValue("icv", NextIcv - 1);
                var bytes = await hashCmd.ExecuteScalarAsync() as byte[];
                // Null when no row exists for the previous value, for example when 4 was reserved
                // but never committed.
                prevHashB64 = bytes == null ? null : Convert.ToBase64String(bytes);
  
            }

            return (NextIcv, prevHashB64);
        }

        
        /// <summary>
        /// Inserts one row with no conflict clause. The hash stored here is what the next
        /// ReserveNextAsync for this device returns as the previous hash.
        /// </summary>
        public async Task CommitAsync(string deviceId, long icv, byte[] invoiceHash)
        {
            // افتح اتصال خام لضمان تنفيذ INSERT خارج EF
            await using var conn = new NpgsqlConnection(_f.conn_string);

            await conn.OpenAsync();
            await using var cmd = new NpgsqlCommand(
                @"insert into invoice_chain(device_id,icv,invoice_hash) values(@device_id,@icv,@invoice_hash)",
                conn);
            cmd.Parameters.AddWithValue("device_id", deviceId);
            cmd.Parameters.AddWithValue("icv", icv);
            cmd.Parameters.AddWithValue("invoice_hash", invoiceHash);
            await cmd.ExecuteNonQueryAsync();
        }

        private static bool IsUniqueViolation(DbUpdateException ex)
        {
            // Npgsql (PostgreSQL) SqlState: 23505 = unique_violation
            return ex.InnerException is Npgsql.PostgresException pg && pg.SqlState == "23505";
        }
        private static object[] Params(params (string name, object value)[] items)
            => items.Select(t => new NpgsqlParameter(t.name, t.value)).ToArray();
    }
}
