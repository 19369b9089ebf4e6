/*
 * Builds the Base64 payload of a ZATCA simplified-invoice QR code as a chain of TLV records. Each
 * record is a one-byte tag, a one-byte length and the value. Tags 1 to 5 carry UTF-8 text and tags
 * 6 to 9 raw bytes, concatenated in tag order.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Text;
using static System.Net.Mime.MediaTypeNames;
using Npgsql;
using PrileRex.Models_db;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace PrileRex.App_Code.zacat
{
    public static class ZatcaQr
    {
        // لفّة لإنشاء TLV بصيغة TAG-LEN-VALUE حيث Value نص UTF8
        internal static byte[] atc(byte tag, string s)
        {
            var v = Encoding.UTF8.GetBytes(s);
            // The limit counts UTF-8 bytes, not characters. Arabic letters take two bytes each, so
            // a 130-letter Arabic name (260 bytes) throws.
            if (v.Length > 255) throw new InvalidOperationException("TLV length > 255 not allowed by ZATCA QR guide.");
            return new byte[] { tag, (byte)v.Length }.Concat(v).ToArray();
        }

        // لفّة لإنشاء TLV بصيغة TAG-LEN-VALUE حيث Value خام بايت
        internal static byte[] atd(byte tag, byte[] raw)
        {
            // A null array throws NullReferenceException here, before any record is built.
            if (raw.Length > 255) throw new InvalidOperationException("TLV length > 255 not allowed by ZATCA QR guide.");
            return new byte[] { tag, (byte)raw.Length }.Concat(raw).ToArray();
        }
        public static string BuildSimplifiedQrBase64(
    string sellerNameAr,
    string sellerVat,
    DateTime issueLocal,
    decimal invoiceTotal,
    decimal vatTotal,
    byte[] invoiceHash32,
    byte[] ecdsaSignature,
    byte[] ecdsaPublicKeyBytes,
    byte[] zATCACryptoStampSig)
        {
            var parts = new List<byte[]>
               {
                   atc(1, sellerNameAr),
                   atc(2, sellerVat),
                   atc(3, issueLocal.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture)),
                   atc(4, invoiceTotal.ToString("0.00", CultureInfo.InvariantCulture)),
                   atc(5, vatTotal.ToString("0.00", CultureInfo.InvariantCulture)),
                   atd (6, invoiceHash32),
                   atd (7, ecdsaSignature),
                   atd (8, ecdsaPublicKeyBytes),
                   atd (9, zATCACryptoStampSig)  
                };

            // Records are flattened in list order, tags 1 to 9, into one byte array before
            // encoding.
            var bytes = parts.SelectMany(b => b).ToArray();
            return Convert.ToBase64String(bytes);
        }

    }
}
