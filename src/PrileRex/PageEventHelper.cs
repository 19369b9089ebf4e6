using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PrileRex
{
    // The page event of Print_pdf's reports: the page number at the foot of each page.
    public class PageEventHelper : PdfPageEventHelper
    {
        public override void OnEndPage(PdfWriter writer, Document document)
        {
            var cb = writer.DirectContent;
            cb.BeginText();
            cb.SetFontAndSize(BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false), 8);
            cb.ShowTextAligned(Element.ALIGN_CENTER, writer.PageNumber.ToString(), (document.Left + document.Right) / 2, document.Bottom - 15, 0);
            cb.EndText();
        }
    }
}
