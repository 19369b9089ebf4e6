/*
 * Builds Code 39 and Code 128 barcodes with iTextSharp and turns each into an Image rendered
 * through the given content byte, ready to place in a PDF.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace CreatePDF
{
    public class BarcodeHelper
    {
        public static Image GetBarcode39(PdfContentByte pdfContentByte, string code, bool extended)
        {
            var barcode = new Barcode39
            {
                Code = code,
                StartStopText = false,
                Extended = extended
            };
            // Null bar and text colors leave both at the library default.
            return barcode.CreateImageWithBarcode(pdfContentByte, null, null);
        }

        public static Image GetBarcode128(PdfContentByte pdfContentByte, string code, bool extended, int codeType)
        {
            var barcode = new Barcode128
            {
                CodeType = codeType,
                Code = code,
                Extended = extended
            };
            return barcode.CreateImageWithBarcode(pdfContentByte, null, null);
        }
    }
}
