/*
 * Draws thermal receipts and barcode label sheets with System.Drawing. Print copies the
 * transaction and path details into instance fields and, for transaction types 1 and 2, passes
 * Print_BILL to the base class's Print routine as the page-drawing callback. Print_BILL2 is a
 * second layout that works in device pixels with measured, wrapped text blocks. Both layouts read
 * the shop header, the bill header and the line items through the database helper, then move a
 * running Y cursor down the page. Print_barcode sets the QR paths, calls Print_thermal and then
 * Print_BARCODE, which tiles a resized QR image across pages from a PrintPage handler. A qr_path
 * of "0" means no QR and also hides the tax-invoice lines.
 */
using PrileRex;
using PrileRex.Services;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.CompilerServices;



namespace Printer
{
    /// <summary>
    /// Inherited members such as width, page_width, pd, DrawTextColumns, Draw_line and DrawQR_code
    /// come from PrintBase. The instance fields below carry per-job state from the public entry
    /// points into the drawing methods, which take only a Graphics.
    /// </summary>
    public class ReceiptPrint : PrintBase
    {
        static float fnt_h1 = 11;
        /// <summary>
        /// These font sizes are parsed once, when the type is initialised. float.Parse follows the
        /// current culture's decimal separator, and a value it cannot parse makes the type
        /// initializer throw, so the class then cannot be used at all.
        /// </summary>
        static float fnt_h = float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_font_h"));
        static float fnt_s = float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_font_s"));
        static float fnt_s2 = float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_font_s2"));
        /// <summary>
        /// Print sets these fields before it starts printing. The drawing callback reads them
        /// later, so they must be in place before the base routine invokes Print_BILL.
        /// </summary>
        private string tr_id;
        private string comp_id;
        /// <summary>
        /// Holds a file path to a QR image, or the literal "0" for none. Every check calls
        /// qr_path.Equals, so the value must not be null.
        /// </summary>
        private string qr_path;
        private string folder_path;
        /// <summary>
        /// Written by get_line_char as a side effect. It holds how many copies of the measured
        /// character span page_width.
        /// </summary>
        private float no_char;
        /// <summary>
        /// Only tr_type 1 or 2 produces output. Any other type stores the fields and returns
        /// without printing.
        /// </summary>
        public void Print(string printerName, string tr_id, int tr_type, string comp_id, string qr_path, string folder_path)
        {
            this.tr_id = tr_id;
            this.comp_id = comp_id;
            this.qr_path = qr_path;
            this.folder_path = folder_path;

            if (tr_type == 1 || tr_type == 2)
            {
                Print(printerName, Print_BILL);
            }
        }

        /// <summary>
        /// Print_thermal runs first, then Print_BARCODE attaches its own PrintPage handler to pd
        /// and starts the job. tr_id and comp_id are not set on this path.
        /// </summary>
        public void Print_barcode(string printerName, string qr_path, string folder_path)
        {
            this.qr_path = qr_path;
            this.folder_path = folder_path;

            Print_thermal(printerName);
            Print_BARCODE(); 
        }

        /// <summary>
        /// Builds a filler line half as long as the page in characters, rounded up. Example:
        /// page_width 280 and a 7-unit wide "-" give no_char 40, so the loop runs while i &lt; 20
        /// and returns 20 dashes. A width of 7.5 gives 37.33, so the loop runs while i &lt; 18.67
        /// and returns 19.
        /// </summary>
        string get_line_char(string chr, Graphics g)
        {
            var pxWidth = g.MeasureString(chr, new Font(FontFamily.GenericSansSerif, fnt_s)).Width;
            no_char = (PrintBase.page_width) / pxWidth;
            string st = "";
            for(int i=0; i<(no_char / 2); i++) { st += chr; }
            return st;
        }
        /// <summary>
        /// The caller owns the returned bitmap and must dispose it.
        /// </summary>
        public Bitmap ByteArrayToImage(byte[] byteArrayIn)
        {
            using (var ms = new MemoryStream(byteArrayIn))
            {
                // copy the image so it no longer depends on the stream that is disposed here
                using (Bitmap image = new Bitmap(ms))
                {
                    return new Bitmap(image);
                }
            }
        }
        /// <summary>
        /// Pixel-based receipt layout. Each DrawTextBlock returns the wrapped height it used, and y
        /// advances by that height, so long names or addresses push everything below them down. Any
        /// exception, including a missing column or an empty bill-info table, is logged, and the
        /// page is left as drawn so far.
        /// </summary>
        private void Print_BILL2(Graphics g)
        {
            try
            {
                UseThermalTextRendering(g);
                // width is treated as millimetres here: it goes through MmToPx for the page extent
                // and, as qr_h, for the QR box.
                float pageW = width;
                float empty_h = 3f;
                float logo_h =(width * 3f) / 4f;
                float qr_h = (width * 3f) / 4f;
                float _lineY = 0;
                // Both spacing values are 0, so every MmToPx(g, row_h) or MmToPx(g, gap_h) step
                // below adds nothing. Raising them adds that many millimetres of space at each
                // step.
                float row_h = 0;
                float gap_h = 0;

                var black = Brushes.Black;
                using (var fText = new Font(FontFamily.GenericSansSerif, 9.5f, FontStyle.Bold))
                using (var fMed = new Font(FontFamily.GenericSansSerif, 8.5f, FontStyle.Bold))
                using (var fSmall = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular))
                using (var fTiny = new Font(FontFamily.GenericSansSerif, 7f, FontStyle.Regular))
                {
                    // ---- margins & area ----
                    float leftPx = MmToPx(g, pageW);
                    // Example at DpiY 203 with width 80: leftPx = 203 × 80 / 25.4 ≈ 639.4 px and
                    // marginPx ≈ 24.0 px, so text spans roughly 24 to 615 px, an innerWidth of
                    // about 591 px.
                    float marginMm = empty_h;               // ~3mm inner margins
                    float marginPx = MmToPx(g, marginMm);

                    float innerLeft = marginPx;
                    float innerRight = (leftPx - marginPx);
                    float innerWidth = innerRight - innerLeft;

                    float y = marginPx; // running Y cursor starts inside the top margin

                    // ---- header from DB ----
                    var fn = dortenor.ControlBase.define_db2();
                    // Only the first row of the header table is used. With no rows, the whole
                    // header block, logo included, is skipped.
                    System.Data.DataTable d = fn.header_info(comp_id);
                    Image img = null;
                    if (d != null && d.Rows.Count > 0)
                    {
                        var r = d.Rows[0];
                        string name = r["name"]?.ToString() ?? "";
                        string addr = r["address"]?.ToString() ?? "";
                        string gsm = r["gsm"]?.ToString() ?? "";
                        string tax = r["tax_no"]?.ToString() ?? "";
                        // A DBNull or non-binary logo cell gives null here, so no logo is drawn.
                        var logo = r["logo"] as byte[];

                        if (logo != null && logo.Length > 0)
                        {
                            img = ByteArrayToImage(logo);
                            // The logo box spans the full inner width with height width*3/4, taken
                            // as a pixel value without MmToPx. DrawScaledImage fits and centres
                            // the image in that box, and y advances by the whole box height, not
                            // the drawn image height.
                            float lh = (width * 3f) / 4f; // max logo height
                            Console.WriteLine($"logo:{lh}:{y}:{width}");
                            var rcLogo = new RectangleF(innerLeft, y, innerWidth, lh);
                            DrawScaledImage(g, img, rcLogo);
                            y += lh + MmToPx(g, row_h);
                        }

                        // The tax-invoice heading appears only when a QR file is supplied. The
                        // tax-number line further down uses the same gate.
                        if (!qr_path.Equals("0"))
                        {
                            float h1 = DrawTextBlock(g, "فاتورة ضريبية مبسطة",
                                       fText, black,
                                       new RectangleF(innerLeft, y, innerWidth, 2000),
                                       Center());
                            y += h1 + MmToPx(g, row_h);
                        }
                        y += DrawTextBlock(g, name,
                                      fText, black,
                                      new RectangleF(innerLeft, y, innerWidth, 2000),
                                      Center());

                        y += DrawTextBlock(g, addr,
                                        fSmall, black,
                                        new RectangleF(innerLeft, y, innerWidth, 2000),
                                        Center());

                        y += DrawTextBlock(g, gsm,
                                        fSmall, black,
                                        new RectangleF(innerLeft, y, innerWidth, 2000),
                                        Center());

                        // The tax number is printed only if it is non-blank and a QR path is set.
                        // RtlFar places it against the left edge.
                        if (!string.IsNullOrWhiteSpace(tax) && !qr_path.Equals("0"))
                        {
                            y += DrawTextBlock(g, tax + "  :الرقم الضريبي",
                                            fSmall, black,
                                            new RectangleF(innerLeft, y, innerWidth, 2000),
                                            RtlFar());
                        }
                    }

                    // The dotted separator sits at y, with gap_h spacing above and below it.
                    y += MmToPx(g, gap_h);
                    DrawSeparatorDotted(g, y, innerLeft, innerRight);
                    y += MmToPx(g, gap_h);

                    // ---- invoice header info ----
                    var dt = fn.get_bill_info2(tr_id);
                    // dt2 supplies both the header fields from its first row and the item rows. If
                    // it is null or empty, the method returns after the shop header, with no
                    // separator content, items or totals.
                    var dt2 = fn.get_bill_info(tr_id);
                    if (dt2 == null || dt2.Rows.Count == 0) return;

                    string billNo = dt2.Rows[0]["f2"]?.ToString() ?? "";
                    string billDate = dt2.Rows[0]["f3"]?.ToString() ?? "";
                    string store = dt2.Rows[0]["f4"]?.ToString() ?? "";
                    // dt is read through dt?.Rows[0]: a null dt gives an empty string, but a dt
                    // with no rows throws here, and the outer catch ends the drawing.
                    string time = dt?.Rows[0]["time_"]?.ToString() ?? "";
                    // The title is an optional return marker when f5 is "1", then f7, "#" and
                    // dt2's f11. Example: f5 "0", f7 "12", f11 "7" gives "12#7".
                    string title = ((dt?.Rows[0]["f5"]?.ToString() == "1") ? "مرتجع# " : "")
                                              + dt?.Rows[0]["f7"]?.ToString()
                                              + "#" + dt2.Rows[0]["f11"]?.ToString();

                    y += DrawTextBlock(g, title,
                                    fTiny, black,
                                    new RectangleF(innerLeft, y, innerWidth, 2000),
                                    Center());
                    // Either branch prints the date line and then the invoice-number line, each on
                    // its own line and placed by RtlFar.
                    if (pageW > 49)//5080
                    {
                        y += DrawTextBlock(g, billDate + "  :التاريخ",
                                   fSmall, black,
                                   new RectangleF(innerLeft, y, innerWidth, 2000),
                                   RtlFar());
                        y += DrawTextBlock(g, billNo + "  :رقم الفاتورة",
                                            fSmall, black,
                                            new RectangleF(innerLeft, y, innerWidth, 2000),
                                            RtlFar());
                    }
                    else//5840
                    {
                        y += DrawTextBlock(g, billDate + "  :التاريخ",
                                                           fSmall, black,
                                                           new RectangleF(innerLeft, y, innerWidth, 2000),
                                                           RtlFar());
                        y += DrawTextBlock(g, billNo + "  :رقم الفاتورة",
                                            fSmall, black,
                                            new RectangleF(innerLeft, y, innerWidth, 2000),
                                            RtlFar());

                    }
                        y += DrawTextBlock(g, store,
                                       fSmall, black,
                                       new RectangleF(innerLeft, y, innerWidth, 2000),
                                       Center());

                    y += DrawTextBlock(g, time + "  :الوقت",
                                       fSmall, black,
                                       new RectangleF(innerLeft, y, innerWidth, 2000),
                                       RtlFar());

                    y += MmToPx(g, gap_h);
                    DrawSeparatorDotted(g, y, innerLeft, innerRight);
                    y += MmToPx(g, gap_h);

                    // ---- items table (RTL) with auto wrap + row heights ----
                    float qtyW = innerWidth * 0.30f;
                    float priceW = innerWidth * 0.20f;
                    float totalW = innerWidth * 0.25f;
                    float itemW = innerWidth * 0.25f;

                    // The columns are laid out right to left. Example with innerWidth 400: the
                    // rectangles start at 300, 200, 120 and 0 relative to innerLeft, with widths
                    // 100, 100, 80 and 120. The last one ends exactly at innerLeft.
                    float xRightEdge =   innerLeft; // start at right
                                  xRightEdge = innerRight - itemW;
                    // header row
                    DrawTextBlock(g, "المجموع", fMed, black,
                        new RectangleF(xRightEdge, y, itemW, 1000), RtlNear()); xRightEdge -= totalW;
                    DrawTextBlock(g, "السعر", fMed, black,
                        new RectangleF(xRightEdge, y, totalW, 1000), RtlNear()); xRightEdge -= priceW;
                    DrawTextBlock(g, "الكمية", fMed, black,
                        new RectangleF(xRightEdge, y, priceW, 1000), RtlNear()); xRightEdge -= qtyW;

                    DrawTextBlock(g, "الصنف", fMed, black,
                        new RectangleF(xRightEdge, y, qtyW, 1000), RtlFar()); ;

                    // The header row advances by the height of one wrapped line of the item label
                    // at full width. The four header draws themselves do not move y.
                    y += MeasureWrapped(g, "الصنف", fMed, innerWidth, RtlNear()).Height + MmToPx(g, row_h);
                    DrawSeparatorDotted(g, y, innerLeft, innerRight);
                    y += MmToPx(g, row_h);

                    // rows
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        var rw = dt2.Rows[i];

                        string prefix = "";
                        // f13 is used as a prefix unless it is blank or a single ".".
                        if (rw["f13"]?.ToString() != "." && !string.IsNullOrWhiteSpace(rw["f13"]?.ToString()))
                            prefix = rw["f13"]?.ToString() + " ";

                        string itemName = prefix + rw["f5"]?.ToString() + rw["f15"]?.ToString() ;
                        // All three numbers go through Print_pdf.format_number. A null cell
                        // becomes "0" before formatting.
                        string unitPrice = Print_pdf.format_number(rw["f6"]?.ToString() ?? "0");
                        string buyPrice = Print_pdf.format_number(rw["f14"]?.ToString() ?? "0");
                        string qty = Print_pdf.format_number(rw["f7"]?.ToString() ?? "0");

                        // measure wraps
                        float rowH = 0;

                        // This first pass only measures; _Left is stepped the same way as in the
                        // drawing pass but is not used for measuring. Each cell is measured at its
                        // own column width.
                        float _Left = innerRight - itemW;
                        // rowH ends as the tallest wrapped cell, so every cell in the row gets the
                        // same height and the next row starts below the longest one. Cells go
                        // right to left: f7, f14, f6, then the item name in the widest, leftmost
                        // column.
                        rowH = Math.Max(rowH, MeasureWrapped(g, qty, fSmall, itemW, RtlNear()).Height);
                        _Left -= totalW;
                        rowH = Math.Max(rowH, MeasureWrapped(g, buyPrice, fSmall, totalW, RtlNear()).Height);
                        _Left -= priceW;
                        rowH = Math.Max(rowH, MeasureWrapped(g, unitPrice, fSmall, priceW, RtlNear()).Height);
                        _Left -= qtyW;
                        rowH = Math.Max(rowH, MeasureWrapped(g, itemName, fSmall, qtyW, RtlFar()).Height);

                        // draw row at current Y, right-aligned in each column, wrap allowed by rect height
                        _Left = innerRight - itemW;
                        // The second pass resets _Left and draws each value in the rectangle that
                        // matches its measured column.
                        DrawTextBlock(g, qty, fSmall, black, new RectangleF(_Left, y, itemW, rowH), RtlNear());
                        _Left -= totalW;
                        DrawTextBlock(g, buyPrice, fSmall, black, new RectangleF(_Left, y, totalW, rowH), RtlNear());
                        _Left -= priceW;
                        DrawTextBlock(g, unitPrice, fSmall, black, new RectangleF(_Left, y, priceW, rowH), RtlNear());
                        _Left -= qtyW;
                        DrawTextBlock(g, itemName, fSmall, black, new RectangleF(_Left, y, qtyW, rowH), RtlFar());

                        // Each item row adds half a millimetre below its tallest cell.
                        y += rowH + MmToPx(g, 0.5f);
                    }

                    y += MmToPx(g, gap_h);
                    DrawSeparatorDotted(g, y, innerLeft, innerRight);
                    y += MmToPx(g, gap_h);

                    // ---- totals block (left values, right labels) ----
                    string tot = Print_pdf.format_number(dt?.Rows[0]["total"]?.ToString() ?? "0");
                    // Each total is formatted the same way as the item cells, so the "0"
                    // comparisons below depend on format_number's output for zero.
                    string disc = Print_pdf.format_number(dt?.Rows[0]["d_amount"]?.ToString() ?? "0");
                    string vat = Print_pdf.format_number(dt?.Rows[0]["tax_amount"]?.ToString() ?? "0");
                    // net falls back to tot only when dt is null or the cell is null. A DBNull
                    // cell becomes an empty string, which is then formatted.
                    string net = Print_pdf.format_number(dt?.Rows[0]["amount"]?.ToString() ?? tot);

                    // Values go in the left 70% and labels in the right 30%, together filling
                    // innerWidth.
                    float labelColW = innerWidth * 0.30f;
                    float valueColW = innerWidth * 0.70f;

                    // Local helper for one totals row: it draws the value at innerLeft and the
                    // label in the column to its right. The returned rectangle's height is the
                    // value's wrapped height only, so a label that wraps to more lines than the
                    // value can overlap the next row.
                    RectangleF TotRow(string label, string value,
                                      bool bold, float yTop)
                    {
                        var f = bold ? fMed : fSmall;
                        var f2 = bold ? fMed : fSmall;
                        DrawTextBlock(g, value, f2, black,
                                      new RectangleF(innerLeft, yTop, valueColW, 1000),
                                      RtlFar());
                        DrawTextBlock(g, " " + label, f, black,
                                      new RectangleF(innerLeft + valueColW, yTop,
                                      labelColW, 1000), RtlFar());
                        var h = MeasureWrapped(g, value, f2, valueColW,
                                      RtlFar()).Height;

                        return new RectangleF(innerLeft, yTop, innerWidth, h);
                    }

                    var rTot = TotRow(":الإجمالي", tot, false, y);
                    y += rTot.Height;

                    // Discount and tax rows are shown only when their formatted text is not "0".
                    // Net is shown only when it differs textually from the formatted total.
                    if (disc != "0")
                    {
                        var rDisc = TotRow(":الخصم", disc, false, y);
                        y += rDisc.Height;
                    }
                    if (vat != "0")
                    {
                        var rVat = TotRow(":الضريبة", vat, false, y);
                        y += rVat.Height;
                    }
                    if (net != tot)
                    {
                        var rNet = TotRow(":الصافي", net, true, y);
                        y += rNet.Height;
                    }

                    y += MmToPx(g, gap_h);
                    DrawSeparatorDotted(g, y, innerLeft, innerRight);
                    y += MmToPx(g, gap_h);

                    // ---- remarks ----
                    var remark = fn.get_thermal_remarks();
                    // The remark is fetched once per receipt and skipped when empty or whitespace.
                    if (!string.IsNullOrWhiteSpace(remark))
                    {
                        y += DrawTextBlock(g, remark,
                                        fTiny, black,
                                        new RectangleF(innerLeft, y, innerWidth, 2000),
                                        Center());
                        y += MmToPx(g, row_h);
                    }

                    // ---- QR code (existing file) ----
                    if (!qr_path.Equals("0"))
                    {
                        // The QR image is loaded from qr_path and disposed after drawing.
                        using (var qr = new Bitmap($"{qr_path}"))
                        {
                            // qr_h is width*3/4 in millimetres. With width 80 that is 60 mm, about
                            // 479 px at 203 dpi. The image is fitted and centred within the full
                            // inner width and that height.
                            var h1 = MmToPx(g, qr_h);
                            var box = new RectangleF(innerLeft, y, innerWidth, h1);
                            DrawScaledImage(g, qr, box);
                            y += box.Height + MmToPx(g, row_h);
                        }
                    }

                    // cleanup
                    img?.Dispose();

                    // Logs the final cursor position, which is the total drawn height in pixels.
                    Console.WriteLine($"y={y}");
                }
            }
            catch (Exception ex)
            {
                // Any failure while drawing is only logged, not rethrown to the printing code.
                Console.WriteLine($"bill_thermal_error:{ex.Message}:{ex.InnerException}");
            }
        }

        /// <summary>
        /// Column-based receipt layout built on DrawTextColumns. Each call returns the height of
        /// the row it drew, and each row's fractions add up to 1.0 of the width. Images are resized
        /// into temporary files and drawn from those files by DrawQR_code. Errors are logged and
        /// end the drawing.
        /// </summary>
        private void Print_BILL(Graphics g)
        {
            try
            {
                //------------------receipt_info
                float _LineY = 0;
                DB.fun fn = dortenor.ControlBase.define_db2();

                // The blank-line spacing is read from configuration on every call, not cached.
                float thr_empty_line = float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_empty_line")); 
                DataTable d = fn.header_info(comp_id);
                if (d != null && d.Rows.Count > 0)
                {
                    byte[] logo = d.Rows[0]["logo"] as byte[];
                    // The logo is scaled to fit a square of page_width*3/4 while keeping its
                    // aspect ratio. Example: page_width 280 gives a 210 square; a 400×200 logo
                    // gets ratio min(0.525, 1.05) = 0.525 and becomes 210×105.
                    if (logo != null)
                    {
                        Bitmap img_org = ByteArrayToImage(logo);

                        float targetWidth = PrintBase.page_width*3/4;
                        float targetHeight = PrintBase.page_width*3/4;
                        float ratio = Math.Min(targetWidth / img_org.Width, targetHeight / img_org.Height);
                        int newWidth = (int)(img_org.Width * ratio);
                        int newHeight = (int)(img_org.Height * ratio);
                        SolidBrush tr = new SolidBrush(Color.Transparent);
                        Bitmap img= new Bitmap(newWidth, newHeight);
                        System.Console.WriteLine($"logo:{img}:{newHeight}");
                        Graphics gfx = Graphics.FromImage(img);
                        gfx.FillRectangle(tr, new RectangleF(0, 0, targetWidth, targetHeight));

                        gfx.DrawImage(img_org, 0, 0, newWidth, newHeight);
                        gfx.Dispose();

                        // The resized logo is saved as logo.jpg under folder_path by plain
                        // concatenation, so folder_path must end with a path separator. The file
                        // is overwritten on each receipt.
                        img.Save(folder_path + "logo.jpg");
                        img.Dispose();
                        img_org.Dispose();

                        // The logo is drawn one eighth of the width in from the left.
                        DrawQR_code(g,(int)(width/8), _LineY, folder_path + "logo.jpg");
                        // The cursor is set, not added to, to a fixed 3/4 of the width below the
                        // top. This value is the space kept for the logo whatever its scaled
                        // height.
                        _LineY = (width*3)/4;

                    }

                    if (!qr_path.Equals("0"))
                    {
                        _LineY += DrawTextColumns(g, _LineY,
                             new[] { new TextColumn($"فاتورة ضريبية مبسطة", 1.0f, StringAlignment.Center, fnt_h) });
                        _LineY += (thr_empty_line);
                    }
                    _LineY += DrawTextColumns(g, _LineY,
                            new[] { new TextColumn($"{d.Rows[0]["name"].ToString()}", 1.0f, StringAlignment.Center, fnt_h) });


                    _LineY += DrawTextColumns(g, _LineY,
                            new[] { new TextColumn($"{d.Rows[0]["address"].ToString()}", 1.0f, StringAlignment.Center, fnt_h) });



                    _LineY += DrawTextColumns(g, _LineY,
                           new[] { new TextColumn($"{d.Rows[0]["gsm"].ToString()}", 1.0f, StringAlignment.Center, fnt_h) });


                    // The tax number line needs more than one character in tax_no and a QR path.
                    // The value uses the small font and the label the heading font.
                    if (d.Rows[0]["tax_no"] != null && d.Rows[0]["tax_no"].ToString().Length > 1 && !qr_path.Equals("0"))
                    {
                        _LineY += DrawTextColumns(g, _LineY,
                            new[] {new TextColumn($"{d.Rows[0]["tax_no"].ToString()}",0.5f, StringAlignment.Far, fnt_s),
                    new TextColumn($":الرقم الضريبي",0.5f, StringAlignment.Far, fnt_h)});

                    }
                }
                _LineY += thr_empty_line;
              


                DataTable dt = fn.get_bill_info2(tr_id);
                DataTable dt2 = fn.get_bill_info(tr_id);

                // Without bill rows nothing below the shop header is drawn.
                if ((dt2 != null && dt2.Rows.Count > 0) == false)
                {

                    Console.WriteLine($"bill_thr:Exit1");
                    return;
                }
                // When dt has rows, the bill header and the item rows are drawn. The totals
                // further down read dt.Rows[0] without this check, so an empty dt throws there and
                // the catch logs it.
                if (dt != null && dt.Rows.Count > 0)
                {
                    string id = dt2.Rows[0]["f2"].ToString(); //salesManInvNum
                    string bill_date = dt2.Rows[0]["f3"].ToString();
                    string store = dt2.Rows[0]["f4"].ToString();
                    string time = dt.Rows[0]["time_"].ToString();
                    string title = ((dt.Rows[0]["f5"].ToString() == "1") ? "مرتجع#" : "") + dt.Rows[0]["f7"].ToString() + "#" + dt2.Rows[0]["f11"].ToString(); //pay 0 & returned=1;

                    _LineY += DrawTextColumns(g, _LineY,
                        new[] { new TextColumn(title, 1.0f, StringAlignment.Center, fnt_s) });

                    // Wide paper puts the date (60%) and invoice number (40%) on one line. Narrow
                    // paper gives each its own line, split into value and label halves.
                    if (width > 49)
                    {
                        _LineY += DrawTextColumns(g, _LineY,
                                                      new[] { new TextColumn($"{bill_date}" + ": التاريخ", 0.6f, StringAlignment.Far, fnt_s),
                                                              new TextColumn($"{id} :رقم الفاتورة", 0.4f, StringAlignment.Far, fnt_s)});
                    }
                    else
                    {
                        _LineY += DrawTextColumns(g, _LineY,
                                                     new[] { new TextColumn($"{bill_date}", 0.5f, StringAlignment.Far, fnt_s),
                                                   new TextColumn($":التاريخ", 0.5f, StringAlignment.Far, fnt_h)});
                        _LineY += DrawTextColumns(g, _LineY,
                                    new[] { new TextColumn($"{id}", 0.5f, StringAlignment.Far, fnt_s),
                                                   new TextColumn($":رقم الفاتورة", 0.5f, StringAlignment.Far, fnt_h)});
                    }
                    _LineY += DrawTextColumns(g, _LineY,
                      new[] { new TextColumn($"{time}", 0.5f, StringAlignment.Far, fnt_s),
                                                   new TextColumn($":الوقت", 0.5f, StringAlignment.Far, fnt_h)});

                    _LineY += DrawTextColumns(g, _LineY,
                       new[] { new TextColumn($"{store}", 1.0f, StringAlignment.Center, fnt_s) });

                    _LineY += thr_empty_line;
                    Draw_line(g, _LineY);

                    // The column fractions .25, .25, .2 and .3 add up to 1.0. The label in the
                    // last column is placed with Far, the others with Near.
                    _LineY += DrawTextColumns(g, _LineY,
                       new[] {new TextColumn("المجموع", 0.25f, StringAlignment.Near, fnt_h),
                                                     new TextColumn("السعر", 0.25f, StringAlignment.Near, fnt_h),
                                                     new TextColumn("الكمية", 0.2f, StringAlignment.Near, fnt_h),
                                                     new TextColumn("الصنف", 0.3f, StringAlignment.Far, fnt_h) });

                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        // The prefix from f13 is added when it is non-null and not ".". DBNull is
                        // non-null, so it adds an empty string and a space.
                        string item_title = ((dt2.Rows[i]["f13"] != null && dt2.Rows[i]["f13"].ToString() != ".") ? dt2.Rows[i]["f13"].ToString() + " " : "") + dt2.Rows[i]["f5"].ToString() + dt2.Rows[i]["f15"].ToString();

                        // Per row, the cells are f7, f14, f6 and the item title, using the same
                        // fractions as the header row.
                        _LineY += DrawTextColumns(g, _LineY,
                       new[] {new TextColumn(Print_pdf.format_number(dt2.Rows[i]["f7"].ToString()), 0.25f, StringAlignment.Near, fnt_s),
                                                     new TextColumn(Print_pdf.format_number(dt2.Rows[i]["f14"].ToString()), 0.25f, StringAlignment.Near, fnt_s),
                                                     new TextColumn(Print_pdf.format_number(dt2.Rows[i]["f6"].ToString()), 0.2f, StringAlignment.Near, fnt_s),
                                                       new TextColumn(item_title, 0.3f, StringAlignment.Far, fnt_s) });

                    }
                }

                 
                _LineY += thr_empty_line;
                _LineY += thr_empty_line;
                Draw_line(g, _LineY);
                //--------------------------------

                _LineY += DrawTextColumns(g, _LineY,
                      new[] { new TextColumn($"{Print_pdf.format_number(dt.Rows[0]["total"].ToString())}", 0.7f, StringAlignment.Far, fnt_s),
                                                     new TextColumn($" :الإجمالي ", 0.3f, StringAlignment.Far, fnt_h) });

                // The formatted discount and tax are compared with "0" to decide whether their
                // rows appear. Net is shown only when its formatted text differs from the
                // formatted total.
                if (Print_pdf.format_number(dt.Rows[0]["d_amount"].ToString()) != "0")
                    _LineY += DrawTextColumns(g, _LineY,
                                                 new[] { new TextColumn($"{Print_pdf.format_number(dt.Rows[0]["d_amount"].ToString())}", 0.7f, StringAlignment.Far, fnt_s),
                                                     new TextColumn($" :الخصم ", 0.3f, StringAlignment.Far, fnt_s) });

                if (Print_pdf.format_number(dt.Rows[0]["tax_amount"].ToString()) != "0")
                    _LineY += DrawTextColumns(g, _LineY,
                                                 new[] { new TextColumn($"{Print_pdf.format_number(dt.Rows[0]["tax_amount"].ToString())}", 0.7f, StringAlignment.Far, fnt_s),
                                                     new TextColumn($" :الضريبة ", 0.3f, StringAlignment.Far, fnt_s) });
                if (Print_pdf.format_number(dt.Rows[0]["total"].ToString()) != Print_pdf.format_number(dt.Rows[0]["amount"].ToString()))
                    _LineY += DrawTextColumns(g, _LineY,
                                                 new[] { new TextColumn($"{Print_pdf.format_number(dt.Rows[0]["amount"].ToString())}", 0.7f, StringAlignment.Far, fnt_s),
                                                     new TextColumn($" :الصافي ", 0.3f, StringAlignment.Far, fnt_h) });

                _LineY += thr_empty_line;
                _LineY += thr_empty_line;

                string remark = fn.get_thermal_remarks();
                // A remark row is drawn only for a non-empty string.
                if (remark != null && remark.Length>0 )
                {
                    _LineY += DrawTextColumns(g, _LineY,
                         new[] { new TextColumn($"{remark}", 1.0f, StringAlignment.Center, fnt_s2) }); //remark
                }
                _LineY += thr_empty_line;
                _LineY += thr_empty_line;

                // The QR image is fitted into the same 3/4-page-width square as the logo. The
                // offsets passed to DrawImage are (target − new)/2, measured inside a bitmap that
                // is only newWidth×newHeight.
                if (!qr_path.Equals("0"))
                {
                    Bitmap img_org = new Bitmap($"{qr_path}");
                    float targetWidth = PrintBase.page_width * 3 / 4;
                    float targetHeight = PrintBase.page_width * 3 / 4;
                    float ratio = Math.Min(targetWidth / img_org.Width, targetHeight / img_org.Height);
                    int newWidth = (int)(img_org.Width * ratio);
                    int newHeight = (int)(img_org.Height * ratio);
                    SolidBrush tr = new SolidBrush(Color.Transparent);
                    Bitmap img = new Bitmap(newWidth, newHeight);
                    Graphics gfx = Graphics.FromImage(img);
                    gfx.FillRectangle(tr, new RectangleF(0, 0, targetWidth, targetHeight));

                    gfx.DrawImage(img_org, (int)(targetWidth - newWidth) / 2, (int)(targetHeight - newHeight) / 2, newWidth, newHeight);
                    gfx.Dispose();

                    // The resized copy is saved next to the source, with ".png" replaced by
                    // "_.png". Example: "c:/q/qr.png" becomes "c:/q/qr_.png". A path without
                    // ".png" overwrites the source itself.
                    img.Save($"{qr_path.Replace(".png", "_.png")}");
                    img.Dispose();
                    img_org.Dispose();

                    // _LineY is not advanced by the QR height after this draw.
                    DrawQR_code(g, (int)(width / 8), _LineY, $"{qr_path.Replace(".png", "_.png")}");



                }


                _LineY += thr_empty_line;
                _LineY += thr_empty_line;
                // Draws a centred line containing the escape-prefixed string after two blank
                // lines.
                if (remark != null || remark.Length > 0)
                {
                    _LineY += DrawTextColumns(g, _LineY,
                         new[] { new TextColumn($"\x1Bi", 1.0f, StringAlignment.Center, fnt_s2) });
                }
                // Logs the final cursor position.
                Console.WriteLine($"y={_LineY}"); 

            }
            catch (Exception ex)
            {  
                // Errors are logged and not rethrown.
                Console.WriteLine($"bill_thermal_error:{ex.Message}:{ex.InnerException}"); 
            }
        }
          
      
        /// <summary>
        /// Prints a sheet of QR labels. It reads the cell size, count, row length and padding from
        /// configuration, saves a resized QR image, and then prints copies row by row from a
        /// PrintPage handler. The counter i and the x position live outside the handler, so they
        /// carry over from page to page until thr_cells_cnt cells are drawn.
        /// </summary>
        private void Print_BARCODE()
        {
            float x= 0;
            float thr_cell_padding ;//sheet padding
            float thr_each_row ;
            float h_org;
            float thr_cells_cnt;
            try
            {
                DB.fun fn = dortenor.ControlBase.define_db2();

                // Every setting is parsed with float.Parse, and a missing or non-numeric value
                // throws into the outer catch before anything prints.
                thr_each_row = float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_each_row"));
                thr_cells_cnt = float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_cells_cnt"));
                float thr_cell_w= float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_cell_w"));
                float thr_cell_h = float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_cell_h"));
                // h_org keeps the cell height in its configured unit and is compared with page
                // heights in millimetres below.
                h_org = float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_cell_h"));
                 thr_cell_padding= float.Parse(PrileRex.Services.ConfigAccessor.GetConfigValue("thr_cell_padding")); 

                // Converts from millimetres to hundredths of an inch: value / 2.539993 × 10 ≈
                // value × 3.937. Example: 50 becomes about 196.85.
                thr_cell_w = thr_cell_w / 2.539993F * 10;
                thr_cell_h = thr_cell_h / 2.539993F * 10;

                Console.WriteLine($"item_thermal:T0_2:{qr_path}");
                if (!qr_path.Equals("0"))
                {
                   
                    Bitmap img_org = new Bitmap($"{qr_path}");
                    float targetWidth = thr_cell_w;
                    float targetHeight = thr_cell_h;
                    // The image is scaled to fit the cell while keeping its aspect ratio. Example:
                    // a 300×300 QR in a 196.85×118.11 cell gives ratio 0.3937 and a 118×118
                    // bitmap.
                    float ratio = Math.Min(targetWidth / img_org.Width, targetHeight / img_org.Height);
                    int newWidth = (int)(img_org.Width * ratio);
                    int newHeight = (int)(img_org.Height * ratio);
                    SolidBrush tr = new SolidBrush(Color.Transparent);
                    Console.WriteLine($"w=" + targetWidth.ToString() + ":" + newWidth.ToString() + ":" + ratio.ToString() + ":" + img_org.Width.ToString() + ":" + img_org.Height.ToString() + ",h=" + targetHeight.ToString()+":"+newHeight.ToString()+"#" + (PrintBase.page_width).ToString() + ":width=" + width.ToString());
                   
                    Bitmap img = new Bitmap(newWidth, newHeight);
                    Graphics gfx = Graphics.FromImage(img);
                    gfx.FillRectangle(tr, new RectangleF(0, 0, targetWidth, targetHeight));

                    gfx.DrawImage(img_org, (int)(targetWidth - newWidth) / 2, (int)(targetHeight - newHeight) / 2, newWidth, newHeight);
                    gfx.Dispose();

                    img.Save($"{qr_path.Replace(".png", "_.png")}");
                    img.Dispose();
                    img_org.Dispose();

                    int i=0;
                    // The handler runs once per page. It captures i and x, so printing resumes on
                    // the next page from the first cell not yet drawn. _LineY starts again at 0 on
                    // every page.
                    pd.PrintPage += (s, e) =>
                    {
                        try
                        {
                            Graphics g = e.Graphics;
                            // From here the Graphics works in millimetres, so cell positions and
                            // padding are in mm.
                            g.PageUnit = GraphicsUnit.Millimeter; 
                           
                            // PageBounds is in hundredths of an inch. Example: 315 × 25.4 / 100 =
                            // 80.01 mm.
                            float page_w = e.PageBounds.Width / 100f * 25.4f; // 100ths inch --> mm
                            float page_h = e.PageBounds.Height/100f * 25.4f;
                           
                            Console.WriteLine($"pageHmm:{page_h}");
                            float _LineY = 0;
                               
                            while (i< thr_cells_cnt)
                            {
                                 // Stops the page when another cell of height h_org would pass the
                                 // bottom edge. The remaining cells go to the next page.
                                 if(_LineY+ h_org > page_h)
                                {
                                    break;
                                }
                                // Each cell is drawn at the current x, which advances by one
                                // cell width in millimetres and returns to 0 on a new row.
                                float _Y = DrawQR_code_(g, x, (float)_LineY, $"{qr_path.Replace(".png", "_.png")}");

                                Console.WriteLine($"i={i}:x={x}:y={_LineY}:w={width}:thr_cell_padding={thr_cell_padding}:page_mm={page_w}");
                                // Converts the cell width back to millimetres and adds the
                                // padding. Example: 196.85 × 0.254 ≈ 50 mm, plus padding 2 gives a
                                // 52 mm step.
                                x += targetWidth * 2.539993F / 10 + thr_cell_padding;
                                // The row wraps after cell i when i is a multiple of thr_each_row.
                                // Because i starts at 0, the first row holds one cell. Example
                                // with thr_each_row 3: cell 0 is alone, cells 1 to 3 share the
                                // next row, and cells 4 to 6 the one after.
                                if (i%thr_each_row==0)
                                {
                                    x = 0;
                                    _LineY = _LineY + h_org + thr_cell_padding;
                                
                                }
                                i++;
                            }
                            // Another page is requested while cells remain. This is set before the
                            // trailing line is drawn.
                            e.HasMorePages = i < thr_cells_cnt;
                            // Draws the escape-prefixed line below the last row on every page.
                            _LineY += DrawTextColumns(g, _LineY,
                               new[] { new TextColumn("\x1Bi", 1.0f, StringAlignment.Center, fnt_s2) });
                        }
                        catch (Exception e2)
                        {
                            Console.WriteLine($"item_thermal_error2:{e2.Message}:{e2.InnerException}");
                        }
                    };

                        
                    // Starting the print job runs the PrintPage handler above for each page.
                    pd.Print();

                }

            }
            catch (Exception ex)
            {
                // Errors from reading settings or preparing the image are logged here. Errors
                // inside the page handler are caught and logged inside it.
                Console.WriteLine($"item_thermal_error:{ex.Message}:{ex.InnerException}");

            }
     
        }

        //----------------------
        // مساعدات
        // ===== Helpers =====

        static float MmToPx(Graphics g, float mm) => (float)(g.DpiY * (mm / 25.4f));
        /// <summary>
        /// Inverse of MmToPx above, both based on DpiY. Example at 203 dpi: MmToPx turns 3 mm into
        /// 23.98 px, and this turns 24 px back into about 3.0 mm.
        /// </summary>
        static float PxToMm(Graphics g, float px) => (float)(px * 25.4f / g.DpiY);

        /// <summary>
        /// With DirectionRightToLeft, Far is the left edge of the rectangle, so this right-to-left
        /// format lines text up on the left. A new StringFormat is made on every call.
        /// </summary>
        static StringFormat RtlFar() => new StringFormat(StringFormatFlags.DirectionRightToLeft)
        {
            Alignment = StringAlignment.Far,
            LineAlignment = StringAlignment.Near,
            FormatFlags = StringFormatFlags.DirectionRightToLeft
        };

        /// <summary>
        /// With DirectionRightToLeft, Near is the right edge, so this format right-aligns the text.
        /// </summary>
        static StringFormat RtlNear() => new StringFormat(StringFormatFlags.DirectionRightToLeft)
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Near,
            FormatFlags = StringFormatFlags.DirectionRightToLeft
        };

        /// <summary>
        /// Centres text horizontally and keeps it at the top of the box. NoClip lets glyphs draw
        /// past the rectangle edges.
        /// </summary>
        static StringFormat Center() => new StringFormat(StringFormatFlags.NoClip)
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Near
        };
        /// <summary>
        /// Turns off anti-aliasing and subpixel text, so glyphs and scaled images come out as pure
        /// black or white pixels with no grey edges.
        /// </summary>
        static void UseThermalTextRendering(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.None;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;      // treat points as pixel centers
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit; // avoid ClearType subpixel
        }


        /// <summary>
        /// The 10000 height leaves the height effectively unbounded, so the result is the full
        /// wrapped height at the given width.
        /// </summary>
        static SizeF MeasureWrapped(Graphics g, string text, Font font, float widthPx, StringFormat sf)
        {
            return g.MeasureString(text, font, new SizeF(widthPx, 10000f), sf);
        }

        // يرسم نصًا RTL داخل مستطيل معيّن ويرجّع الارتفاع الفعلي الذي استخدمه (مع التفاف)
        static float DrawTextBlock(Graphics g, string text, Font font, Brush brush, RectangleF rectPx, StringFormat sf)
        {
            // Logs every text block before drawing it.
            Console.WriteLine($"DrawTextBlock:" + text);
            g.DrawString(text ?? string.Empty, font, brush, rectPx, sf);
            // The returned height is measured at the rectangle's width, not clipped to its height.
            // A 2000-high box therefore still reports only the lines the text needs.
            return MeasureWrapped(g, text ?? string.Empty, font, rectPx.Width, sf).Height;
        }

        /// <summary>
        /// The pen is one unit wide in the Graphics' current page unit, and is disposed after the
        /// single line.
        /// </summary>
        static void DrawSeparatorDotted(Graphics g, float yPx, float leftPx, float rightPx)
        {
            using (var pen = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dot })
            {
                g.DrawLine(pen, leftPx, yPx, rightPx, yPx);
            }
        }

        /// <summary>
        /// Fits the image inside the box, keeping its aspect ratio, and centres it.
        /// </summary>
        static void DrawScaledImage(Graphics g, Image img, RectangleF boxPx)
        {
            float imgRatio = (float)img.Width / img.Height;
            float boxRatio = boxPx.Width / boxPx.Height;

            // A box wider than the image's proportions fits by height, otherwise by width.
            // Example: a 300×150 box (ratio 2) and a 100×100 image (ratio 1) give a 150×150 image
            // drawn 75 in from the box's left edge.
            float w = (boxRatio > imgRatio) ? boxPx.Height * imgRatio : boxPx.Width;
            float h = (boxRatio > imgRatio) ? boxPx.Height : boxPx.Width / imgRatio;

            // اضبط التباعد الأفقي لليسار/اليمين داخل الصندوق عند الحاجة
            float x = boxPx.X + (boxPx.Width - w) / 2f;
            float y = boxPx.Y + (boxPx.Height - h) / 2f;

            // The caller's interpolation mode is saved and restored, so the nearest-neighbour
            // setting applies only to this draw.
            var prev = g.InterpolationMode;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            g.DrawImage(img, x, y, w, h);
            g.InterpolationMode = prev;
        }
    }
}
