/*
 * Converts between ImageSharp images and byte arrays: saving always encodes to PNG, whatever the
 * source format was, and loading lets Image.Load detect the format from the bytes.
 */
namespace PrileRex.App_Code
{
    using SixLabors.ImageSharp;
    using SixLabors.ImageSharp.Formats.Png;
    using SixLabors.ImageSharp.PixelFormats;
    using System.IO;

    public class ImageSharpHelper
    {
        // Image to byte[]
        public byte[] ConvertImageToBytes(Image image)
        {
            using var ms = new MemoryStream();
            image.Save(ms, new PngEncoder());
            return ms.ToArray();
        }

        // byte[] to Image
        public Image ConvertBytesToImage(byte[] bytes)
        {
            return Image.Load(bytes);
        }
    }
}
