// Stand-in for ZXing.Net's SkiaSharp binding (no registry serves it): the BarcodeWriter that
// PdfController uses, drawing ZXing's encoded bit matrix onto an SKBitmap.
using SkiaSharp;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.SkiaSharp
{
    public class BarcodeWriter : BarcodeWriter<SKBitmap>
    {
        public BarcodeWriter() => Renderer = new SKBitmapRenderer();
    }

    public class SKBitmapRenderer : IBarcodeRenderer<SKBitmap>
    {
        public SKBitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public SKBitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var bitmap = new SKBitmap(matrix.Width, matrix.Height);
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    bitmap.SetPixel(x, y, matrix[x, y] ? SKColors.Black : SKColors.White);
            return bitmap;
        }
    }
}
