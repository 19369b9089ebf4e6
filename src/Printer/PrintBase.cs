/*
 * Base class for receipt-style printing through System.Drawing that lays out content in
 * millimetres. Print creates a PrintDocument for the named printer and stores the caller's drawing
 * delegate. It then starts printing, and PrintPage switches the page unit to millimetres before
 * calling that delegate. The drawing helpers place text columns, images and rules across the
 * printable width, and each returns a height or position the caller can use to move y down.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace Printer {
    public abstract class PrintBase {
        /// <summary>
        /// Drawing delegate run by the page handlers; it must be set before printing starts.
        /// </summary>
        protected Action<Graphics> print;
        /// <summary>
        /// Printable width in millimetres, matching the millimetre page unit used for drawing.
        /// </summary>
        protected float width;
        /// <summary>
        /// Static, so it is shared by every instance and holds the last raw printable width in
        /// hundredths of an inch.
        /// </summary>
        public static int page_width;
        public PrintDocument pd;
        protected void Print(string printerName, Action<Graphics> print) {
            this.print = print;
            pd = new PrintDocument();
            pd.PrinterSettings.PrinterName = printerName;
            pd.PrintPage += new PrintPageEventHandler(PrintPage);
            // PrintableArea is in hundredths of an inch, and multiplying by about 0.254 gives
            // millimetres, for example 300 becomes about 76.2.
            width = pd.DefaultPageSettings.PrintableArea.Width * 2.539993f / 10;
            PrintBase.page_width = (int)pd.DefaultPageSettings.PrintableArea.Width;
            try {
                pd.Print();
            } catch (Exception ex) {
                // Errors are only written to the console and are not rethrown to the caller.
                Console.WriteLine($"print_error:{ex.Message}:{ex.InnerException}");
            }
        }
        /// <summary>
        /// Sets up pd and the widths for the printer without starting a print job.
        /// </summary>
        public void Print_thermal(string printerName) {
            try {
                pd = new PrintDocument();
                pd.PrinterSettings.PrinterName = printerName;
                width = pd.DefaultPageSettings.PrintableArea.Width * 2.539993f / 10;
                PrintBase.page_width = (int)pd.DefaultPageSettings.PrintableArea.Width;
            } catch (Exception ex) {
                Console.WriteLine($"print_error1:{ex.Message}:{ex.InnerException}");
            }
        }
        private void PrintPage(object sender, PrintPageEventArgs e) {
            Graphics g = e.Graphics;
            g.PageUnit = GraphicsUnit.Millimeter;
            print(g);
        }
        protected void PrintPage_thermal(object sender, PrintPageEventArgs e) {
            Graphics g = e.Graphics;
            g.PageUnit = GraphicsUnit.Millimeter;
            print(g);
        }
        private static int MmToHundredthInch(float mm) {
            // Example: 80 mm gives 80 / 25.4 * 100 = 314.96, rounded to 315.
            return (int)Math.Round(mm / 25.4f * 100f);
        }
        /// <summary>
        /// Lays the columns out left to right, each taking RelativeWidth of the page width, so 0.5
        /// of 72 mm is 36 mm. Returns the tallest column height so the caller can move y down by
        /// one row.
        /// </summary>
        protected float DrawTextColumns(Graphics g, float y, params TextColumn[] textColumns) {
            float maxHeight = 0;
            float x = 0;
            foreach (var textColumn in textColumns) {
                using (var font = new Font(FontFamily.GenericSansSerif, textColumn.FontSize)) {
                    var size = g.MeasureString(textColumn.Text, font, new SizeF(width * textColumn.RelativeWidth, 0));
                    if (maxHeight < size.Height)
                        maxHeight = size.Height;
                    g.DrawString(textColumn.Text, font, Brushes.Black, new RectangleF(x, y, width * textColumn.RelativeWidth, size.Height)
                        , new StringFormat {
                            Alignment = textColumn.Alignment,
                        });
                    x += width * textColumn.RelativeWidth;
                }
            }
            return maxHeight;
        }
        protected float DrawQR_code(Graphics g, float x, float y, string bitmap_path) {
            float height = 0;
            System.Drawing.Image img = System.Drawing.Image.FromFile(bitmap_path);
            // Height is the image's size in pixels; the image is drawn unscaled, with x and y
            // truncated to whole numbers.
            height = img.Height;
            g.DrawImage(img, new System.Drawing.Point((int)x, (int)y));
            img.Dispose();
            return height;
        }
        protected float DrawQR_code_(Graphics g, float x, float y, string bitmap_path) {
            float height = 0;
            try {
                System.Drawing.Image img = System.Drawing.Image.FromFile(bitmap_path);
                height = img.Height;
                g.DrawImage(img, new System.Drawing.Point((int)x, (int)y));
                img.Dispose();
            } catch (Exception ex) {
                // On failure the height stays 0, so the caller's y does not move.
                Console.WriteLine($"DrawQR_code_:{ex.Message}:{ex.InnerException}");
            }
            return height;
        }
        protected float Draw_line(Graphics g, float y) {
            Pen pen = new Pen(Color.Black, 0.25f);
            g.DrawLine(pen, 0, y, width, y);
            // Returns y unchanged; the line is 0.25 thick and runs across the full width.
            return y;
        }
    }
}
