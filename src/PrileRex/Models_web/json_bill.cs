using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;


namespace PrileRex.Models_web
{
    /// <summary>
    /// Bill payload with text fields and line items, plus Base64 deflate helpers.
    /// </summary>
    public class json_bill
    {
        public string logo;
        public string title;
        public string name;
        public string address;
        public string gsm;
        public string tax_no;
        public string comp_name;
        public string bill_no;
        public string bill_date;
        public string bill_cus;
        public string bill_time;
        public string bill_pro;
        public string cus_name;
        public string tr_type;
        public string amount;
        public string d_amount;
        public string tax_amount;
        public string total;
        public string remarks;
        public string qr;

        public List<invoice_item> items = new List<invoice_item>();



        /// <summary>
        /// Writes raw deflate without zlib or gzip headers, so only Decompress or another raw
        /// DeflateStream reader can read it. An empty string still yields a short valid stream.
        /// </summary>
        public string Compress(string uncompressedString)
        {
            byte[] compressedBytes;

            using (var uncompressedStream = new MemoryStream(Encoding.UTF8.GetBytes(uncompressedString)))
            {
                using (var compressedStream = new MemoryStream())
                {
                    // setting the leaveOpen parameter to true to ensure that compressedStream will not be closed when compressorStream is disposed
                    // this allows compressorStream to close and flush its buffers to compressedStream and guarantees that compressedStream.ToArray() can be called afterward
                    using (var compressorStream = new DeflateStream(compressedStream, CompressionLevel.Optimal, true))
                    {
                        uncompressedStream.CopyTo(compressorStream);
                    }

                    // call compressedStream.ToArray() after the enclosing DeflateStream has closed and flushed its buffer to compressedStream
                    compressedBytes = compressedStream.ToArray();
                }
            }

            return Convert.ToBase64String(compressedBytes);
        }

        /// <summary>
        /// Static, unlike Compress, and it expects Compress output. Non-Base64 text throws a
        /// FormatException, and data that is not deflate throws when read.
        /// </summary>
        public static string Decompress(string compressedString)
        {
            byte[] decompressedBytes;

            var compressedStream = new MemoryStream(Convert.FromBase64String(compressedString));

            // Without leaveOpen, disposing the DeflateStream also disposes compressedStream.
            using (var decompressorStream = new DeflateStream(compressedStream, CompressionMode.Decompress))
            {
                using (var decompressedStream = new MemoryStream())
                {
                    decompressorStream.CopyTo(decompressedStream);

                    decompressedBytes = decompressedStream.ToArray();
                }
            }

            return Encoding.UTF8.GetString(decompressedBytes);
        }
    }
}
