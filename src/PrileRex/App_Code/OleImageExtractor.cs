using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using static System.Net.Mime.MediaTypeNames;
using System.Reflection.Metadata;
using Microsoft.AspNetCore.Http;

namespace PrileRex.App_Code
{
    public static class OleImageExtractor
    {
        // magic numbers
        private static readonly byte[] BMP = new byte[] { 0x42, 0x4D }; // "BM"
        /// <summary>
        /// JPEG and PNG signatures; among BMP, JPEG and PNG the earliest offset wins, then the
        /// remaining marker types are tried in order.
        /// </summary>
        private static readonly byte[] JPG = new byte[] { 0xFF, 0xD8, 0xFF };
        private static readonly byte[] PNG = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private static readonly byte[] GIF8 = new byte[] { 0x47, 0x49, 0x46, 0x38 }; // "GIF8"
        private static readonly byte[] TIFF_LE = new byte[] { 0x49, 0x49, 0x2A, 0x00 };
        private static readonly byte[] TIFF_BE = new byte[] { 0x4D, 0x4D, 0x00, 0x2A };
        private static readonly byte[] ICO1 = new byte[] { 0x00, 0x00, 0x01, 0x00 };
        private static readonly byte[] ICO2 = new byte[] { 0x00, 0x00, 0x02, 0x00 };
        private static readonly byte[] SVG = System.Text.Encoding.ASCII.GetBytes("<svg");

        /// <summary>
        /// Used only when no signature is found; blobs of 78 bytes or less are then returned whole.
        /// </summary>
        private const int DEFAULT_OLEHEADERSIZE = 78; // إزاحة افتراضية لو ما لقينا marker

        /// <summary>
        /// Returns null for null, DBNull, a non-byte[] value or an empty array; otherwise returns
        /// the bytes from the detected image start to the end.
        /// </summary>
        public static byte[] ConvertOleObjectToByteArray(object content)
        {
            if (content == null || content is DBNull)
                return null;

            // اسحب البايتس من DataRow (هو مش بيبص على السترينج)
            byte[] oleBytes = content as byte[];
            if (oleBytes == null || oleBytes.Length == 0)
                return null;

            // Find known image start index (BMP / JPG / PNG / GIF / TIFF)
            int start = Earliest(IndexOf(oleBytes, BMP), IndexOf(oleBytes, JPG), IndexOf(oleBytes, PNG))
                ?? IndexOf(oleBytes, GIF8)
                ?? IndexOf(oleBytes, TIFF_LE)
                ?? IndexOf(oleBytes, TIFF_BE)
                ?? IndexOf(oleBytes, ICO1)
                ?? IndexOf(oleBytes, ICO2)
                ?? IndexOf(oleBytes, SVG)
                ?? -1;

            if (start < 0)
                start = oleBytes.Length > DEFAULT_OLEHEADERSIZE ? DEFAULT_OLEHEADERSIZE : 0;

            // A found start is always below the array length, so length is at least the marker
            // size here.
            int length = oleBytes.Length - start;
            if (length <= 0)
                return null;

            var imageBytes = new byte[length];
            Buffer.BlockCopy(oleBytes, start, imageBytes, 0, length);
            return imageBytes;
        }

        /// <summary>
        /// Naive first-occurrence scan; returns null for an empty needle or a haystack shorter than
        /// the needle.
        /// </summary>
        private static int? IndexOf(byte[] haystack, byte[] needle)
        {
            if (needle == null || needle.Length == 0)
                return null;

            if (haystack == null || haystack.Length < needle.Length)
                return null;

            for (int i = 0; i <= haystack.Length - needle.Length; i++)
            {
                bool ok = true;
                for (int j = 0; j < needle.Length; j++)
                {
                    if (haystack[i + j] != needle[j])
                    {
                        ok = false;
                        break;
                    }
                }
                if (ok)
                    return i;
            }
            return null;
        }

        private static int? Earliest(params int?[] offsets)
        {
            int? best = null;
            foreach (var o in offsets)
                if (o.HasValue && (best == null || o.Value < best.Value))
                    best = o;
            return best;
        }
    }
    public static class PdfImageHelper
    {
        /// <summary>
        /// Returns null on null or empty input. Tries WEBP, then ICO, then iTextSharp directly,
        /// then System.Drawing; exceptions from the last attempt propagate.
        /// </summary>
        public static iTextSharp.text.Image ToPdfImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return null;

            // لو الصورة جات بسبب إزاحة (49 / 55 بايت)، بندور على الـ "RIFF" أولاً
            int offset = FindWebpOffset(bytes);
            if (offset >= 0)
            {
                // خذ من الـ offset وللآخر
                var shifted = new byte[bytes.Length - offset];
                Buffer.BlockCopy(bytes, offset, shifted, 0, shifted.Length);

                // حوِّل من داخل shifted (اللي فيه RIFF في بدايته) إلى PNG عالي الجودة
                var png = WebpToPng(shifted);
                return iTextSharp.text.Image.GetInstance(png);
            }

            // ICO -> Drawing Bitmap
            if (IsIco(bytes))
            {
                using var ms = new MemoryStream(bytes);
                using var ico = new System.Drawing.Icon(ms);
                using var bmp = ico.ToBitmap();
                return iTextSharp.text.Image.GetInstance(BitmapToPngBytes(bmp));
            }

            // جرب iTextSharp مباشرة على JPEG/PNG/GIF/BMP
            try { return iTextSharp.text.Image.GetInstance(bytes); }
            catch { /* تجاهُل لأن بعض الأوائل ليست صور مدعومة مباشرة */ }

            // Fallback: System.Drawing.Image -> Bitmap -> PNG
            using (var ms2 = new MemoryStream(bytes))
            using (var img = System.Drawing.Image.FromStream(ms2, useEmbeddedColorManagement: true, validateImageData: true))
            using (var bmp = new System.Drawing.Bitmap(img))
            {
                return iTextSharp.text.Image.GetInstance(BitmapToPngBytes(bmp));
            }
        }

        // WEBP -> PNG (SixLabors.ImageSharp) لكي iTextSharp يشتغل عليه
        private static byte[] WebpToPng(byte[] webpBytes)
        {
            using (var img = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgba32>(webpBytes))
            using (var ms = new MemoryStream())
            {
                // حفظ باستخدام PngEncoder مباشرة
                img.Save(ms, new SixLabors.ImageSharp.Formats.Png.PngEncoder());
                return ms.ToArray();
            }
        }

        // حفظ System.Drawing.Bitmap إلى بايتات PNG
        private static byte[] BitmapToPngBytes(System.Drawing.Bitmap bmp)
        {
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        // كشف ICO
        private static bool IsIco(byte[] b)
        {
            // The ICO and CUR headers differ only in the third byte, which is 1 or 2.
            return b.Length >= 4 && b[0] == 0x00 && b[1] == 0x00 && (b[2] == 0x01 || b[2] == 0x02) && b[3] == 0x00;
        }

        // كشف WEBP بدقة: RIFF .... WEBP
        private static bool IsWebp(byte[] b)
        {
            return b.Length >= 12 &&
                   b[0] == 0x52 && b[1] == 0x49 && b[2] == 0x46 && b[3] == 0x46 && // RIFF
                   b[8] == 0x57 && b[9] == 0x45 && b[10] == 0x42 && b[11] == 0x50; // WEBP
        }

        // لو فيه إزاحة كبيرة (مثل 55) ابحث عن "RIFF" و "WEBP"
        private static int FindWebpOffset(byte[] b)
        {
            if (b == null || b.Length < 12) return -1;
            // RIFF and WEBP are eight bytes apart, so every position needs 12 bytes available; i +
            // 12 <= Length keeps b[i + 11] in range.
            for (int i = 0; i + 12 <= b.Length; i++)
            {
                if (b[i] == 0x52 && b[i + 1] == 0x49 && b[i + 2] == 0x46 && b[i + 3] == 0x46 && // RIFF
                    b[i + 8] == 0x57 && b[i + 9] == 0x45 && b[i + 10] == 0x42 && b[i + 11] == 0x50)  // WEBP
                    return i;
            }
            return -1;
        }
        public static bool IsWebpAnyOffset(byte[] b) => FindWebpOffset(b) >= 0;
    }
}
