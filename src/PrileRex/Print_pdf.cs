/*
 * Turns database rows into right-to-left PDF bytes with iTextSharp. Each Generate method opens an
 * A4 document over a MemoryStream and adds one table tree. GenerateInvoice, GenerateDoc and
 * GenerateAccount stack a company block from print_header and type-specific header, line and
 * footer tables inside a single-column outer table from get_main_table. GenerateDataTable instead
 * hands the company block to print_dt_details as its first repeated header row. They then draw a
 * thin rule, and for some document types bottom text, through direct content before closing. The
 * header builders return their DataTable through an out parameter that the line and footer
 * builders read, and print_bill_details leaves a quantity total in the diff_qty field for
 * print_bill_footer, so those three calls must run in that order on one instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using QRCoder;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
namespace PrileRex
{
	using iTextSharp.text;
	using iTextSharp.text.pdf;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Linq;
	using System.Text;

	/// <summary>
	/// Builds the PDFs for bills, vouchers, journal entries, account statements and generic report
	/// tables. Every table runs right-to-left; the fonts are the files named by the settings
	/// pdf_font and pdf_font_bold.
	/// </summary>
	public class Print_pdf
	{
		/// <summary>
		/// Signature strings looked for in the text decoded from the start of an OLE-wrapped logo.
		/// The position of the earliest match is taken as the point where the image bytes begin.
		/// </summary>
		const string BITMAP_ID_BLOCK = "BM";
		const string JPG_ID_BLOCK = "ÿØÿ";
		const string PNG_ID_BLOCK = "\x89PNG\r\n\x1A\n";
		const string GIF_ID_BLOCK = "GIF8";
		const string TIFF_ID_BLOCK = "II*\0";
		/// <summary>
		/// Offset used when no signature is found in the searched text; this many leading bytes are
		/// dropped.
		/// </summary>
		const int DEFAULT_OLEHEADERSIZE = 78;

		/// <summary>
		/// Quantity difference summed by print_bill_details, from param3 for offer_flag 71 or from
		/// diff_qty when ext_params is given, and printed by print_bill_footer as its total in
		/// those cases. Because it lives on the instance, both calls must use the same Print_pdf
		/// and run in that order.
		/// </summary>
		double diff_qty;

		private string db_name = "";
		public Print_pdf(string db_name)
		{
			this.db_name = db_name;
		}

		/// <summary>
		/// Instance wrapper over format_number so the table builders can format cell text. The
		/// string goes through Double.Parse there, so empty or non-numeric text throws
		/// FormatException.
		/// </summary>
		public string num_format(string num)
		{
			return format_number(num);

		}
		/// <summary>
		/// Formats a value as currency text with the configured number of decimals, removes the
		/// currency symbol and trims trailing zeros. Example with '.' as decimal mark and round set
		/// to 2: 12.5 becomes "12.50" without the symbol, and TrimEnd returns "12.5". The value 12
		/// becomes "12.00", then "12." and finally "12".
		/// </summary>
		public static string format_number(Object Value)
		{
			// The setting is read on every call, so a change to "round" takes effect on the next
			// number formatted. A failed lookup gives 5 decimals.
			int round_ = get_web_conf("round");
			// Parses the value's text with the current culture. A null value throws
			// NullReferenceException at ToString, and empty or non-numeric text throws
			// FormatException.
			double dblValue = Double.Parse(Value.ToString());
			// The format string is built as "{0:c" plus the decimals, for example "{0:c2}". The c
			// specifier follows the current culture's currency pattern, so group separators stay
			// in the text; only the symbol itself is replaced with nothing.
			string sPercent = String.Format("{0:c" + round_.ToString() + "}", dblValue).Replace(System.Globalization.NumberFormatInfo.CurrentInfo.CurrencySymbol, "");

			return TrimEnd(sPercent);

		}
		/// <summary>
		/// Returns the integer setting named param_name_. Any exception from DB.fun.get_web_conf2
		/// is swallowed and the default of 5 is returned instead.
		/// </summary>
		public static int get_web_conf(string param_name_)
		{
			int round_ = 5;
			try
			{
				round_ = DB.fun.get_web_conf2(param_name_);

			}
			catch
			{

			}
			return round_;
		}
		/// <summary>
		/// Strips trailing zeros and then a trailing '.' from number text, but only when it holds a
		/// '.' after its first character. Text without a '.', such as "100", is only trimmed of
		/// spaces, so its zeros stay.
		/// </summary>
		public static string TrimEnd(string inp_)
		{
			string inp = inp_;
			if (inp.IndexOf(".") > 0)
			{
				// The lazy "0+?$" still has to reach the end of the text, so it matches the whole
				// run of trailing zeros and replaces it with one space. For example, "1.2500"
				// becomes "1.25 ", and the next Trim removes the space.
				inp = System.Text.RegularExpressions.Regex.Replace(inp.Trim(), "0+?$", " ");
				// Removes a '.' left at the end once every decimal was zero, so "7." becomes "7".
				inp = System.Text.RegularExpressions.Regex.Replace(inp.Trim(), "[.]$", " ");
			}

			return inp.Trim();
		}
		/// <summary>
		/// Formats with two decimals and the culture's group separators, drops ".00" and turns zero
		/// into empty text, so zero debit or credit cells in print_account_details print blank.
		/// Example with '.' as decimal mark: "1234.5" gives "1,234.50"; "12" gives "12.00" and then
		/// "12"; "0" gives "0.00", then "0", then "".
		/// </summary>
		public string num_format2(string num)
		{
			string str = string.Format("{0:N2}", double.Parse(num));
			str = str.Replace(".00", "");
			return str != "0" ? str : "";
		}

		/// <summary>
		/// Returns the database helper from mohaseb.ControlBase.define_db2. Each table builder
		/// calls it for its own queries.
		/// </summary>
		public DB.fun define_db()
		{

			DB.fun fn = mohaseb.ControlBase.define_db2();
			return fn;

		}

		/// <summary>
		/// Strips the wrapper in front of an image stored as an OLE object and returns the image
		/// bytes. Null or DBNull content returns null, and content that is not a byte[] makes the
		/// cast throw InvalidCastException.
		/// </summary>
		public static byte[] ConvertOleObjectToByteArray(object content)
		{
			//OLE image here saved as byte array with 78 bytes oleheader

			if ((content != null) && (!Convert.IsDBNull(content)))
				{
                byte[] imgOleByteArrayData = (byte[])(content);
                byte[] imgByteArrayData = null;

					// The bytes are decoded to text only so the signature strings can be searched.
					// The index found in that text is then used as the byte offset for the copy
					// below.
					System.Text.Encoding encoding = System.Text.Encoding.UTF7;
					string fullText = encoding.GetString(imgOleByteArrayData);
					// Only the first 300 characters are searched, so a signature further in is not
					// found and the default offset applies.
					string systext = fullText.Substring(0, 300);

					//if above bordered portion holds BITMAP indicator "BM"
					int startIndex = -1;
					// Among BM, JPEG and PNG the earliest offset wins, then GIF and TIFF are tried
					// in order.
					foreach (string block in new[] { BITMAP_ID_BLOCK, JPG_ID_BLOCK, PNG_ID_BLOCK })
					{
						int blockIndex = systext.IndexOf(block);
						// Example: "BM" at 78 and the PNG signature at 120 give 78. A match at
						// index 0 counts as found, because only -1 means missing.
						if (blockIndex != -1 && (startIndex == -1 || blockIndex < startIndex))
							startIndex = blockIndex;
					}
					// Because this is an else-if, TIFF is searched only when GIF is absent.
					if (startIndex == -1 && systext.IndexOf(GIF_ID_BLOCK) != -1)
						startIndex = systext.IndexOf(GIF_ID_BLOCK);
					else if (startIndex == -1 && systext.IndexOf(TIFF_ID_BLOCK) != -1)
						startIndex = systext.IndexOf(TIFF_ID_BLOCK);

					if (startIndex == -1)
						startIndex = DEFAULT_OLEHEADERSIZE;

					imgByteArrayData = new byte[imgOleByteArrayData.Length - startIndex];

					// Copies from startIndex to the end through a MemoryStream. The result length
					// is the original length minus startIndex, so 5000 bytes with the image
					// starting at 78 give 4922 bytes.
					MemoryStream stream = new MemoryStream();
					stream.Write(imgOleByteArrayData, startIndex, imgOleByteArrayData.Length - startIndex);
					imgByteArrayData = stream.ToArray();
					stream.Close();
					stream.Dispose();

					return imgByteArrayData;
				}
				return null;

		}

		/// <summary>
		/// Loads a company's logo, resizes it to fit 160 by 170 pixels and writes it as
		/// UploadFiles/{port_}-{comp_id}.png under the current directory, returning the matching
		/// web path. Returns "" when the stored logo is null or DBNull.
		/// </summary>
		public static string ConvertOleObjectToImage(object comp_id, int port_)
		{
			DB.fun fn = mohaseb.ControlBase.define_db2();
			// sql_id turns comp_id into plain integer text before it is placed in the SQL, and
			// throws for null or non-numeric ids.
			var content = fn.Get_Data("select logo from companies where id=" + sql_id(comp_id)).Rows[0][0];

			if ((content == null || Convert.IsDBNull(content)) || comp_id == null || Convert.IsDBNull(comp_id) )
				{
				return "";
				}
			else
			{

				App_Code.ImageSharpHelper imageSharpHelper = new App_Code.ImageSharpHelper();
				var img = imageSharpHelper.ConvertBytesToImage(ConvertOleObjectToByteArray(content));

				// The resize keeps the aspect ratio, so the saved PNG fits inside 160 by 170
				// rather than filling it.
				var img1 = ResizeImage(img, new System.Drawing.Size(160, 170));


				// The returned path and the file on disk are built from the same port_ and
				// comp_id. A later call for the same pair overwrites the file and returns the same
				// path.
				string file_name = "/UploadFiles/" + port_ + "-" + comp_id + ".png";

				var filePath = Path.Combine(Directory.GetCurrentDirectory(), "UploadFiles", port_ + "-" + comp_id + ".png");

				// Creates the UploadFiles folder when it is absent; CreateDirectory does nothing
				// when it already exists.
				Directory.CreateDirectory(Path.GetDirectoryName(filePath));

				img1.Save(filePath, new SixLabors.ImageSharp.Formats.Png.PngEncoder());
				return file_name;
			}

		}
		/// <summary>
		/// Runs the same logo query as ConvertOleObjectToImage but returns the stripped image bytes
		/// instead of writing a file. Returns null when the company has no logo.
		/// </summary>
		public static byte[] ConvertOleObjectToByteArray(object comp_id, int port_)
		{
			DB.fun fn = mohaseb.ControlBase.define_db2();
			var content = fn.Get_Data("select logo from companies where id=" + sql_id(comp_id)).Rows[0][0];

			if ((content == null || Convert.IsDBNull(content)) || comp_id == null || Convert.IsDBNull(comp_id))

			{
				return null;
			}

			return ConvertOleObjectToByteArray(content);


		}
		/// <summary>
		/// Scales the image in place by the smaller of the width and height ratios, so it fits the
		/// box without distortion, and returns the same instance. Example: 320 by 170 into 160 by
		/// 170 gives ratios 0.5 and 1.0; 0.5 is used and the result is 160 by 85. Smaller images
		/// are scaled up the same way, so 80 by 85 becomes 160 by 170.
		/// </summary>
		static SixLabors.ImageSharp.Image ResizeImage(SixLabors.ImageSharp.Image imgToResize, System.Drawing.Size size)
		{
			var originalWidth = imgToResize.Width;
			var originalHeight = imgToResize.Height;

			float percentWidth = 0;
			float percentHeight = 0;
			float percent = 0;
			percentWidth = (float)size.Width / (float)originalWidth;
			percentHeight = (float)size.Height / (float)originalHeight;
			percent = percentHeight < percentWidth ? percentHeight : percentWidth;
			// The cast to int truncates, so a width of 333 scaled by 0.5 gives 166, not 167.
			var destWidth = (int)(originalWidth * percent);
			var destHeight = (int)(originalHeight * percent);

			// Resize the image
			imgToResize.Mutate(x => x.Resize(destWidth, destHeight));

			return (imgToResize);
		}
		/// <summary>
		/// Uses the same fit-inside scaling as ResizeImage, but for an Rgba32 image, and encodes
		/// the result as PNG bytes. The image passed in is also resized in place.
		/// </summary>
		public static byte[] ResizeImageToBytes(SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32> imgToResize, SixLabors.ImageSharp.Size targetSize)
		{
			// Calculate scaling factors
			float originalWidth = imgToResize.Width;
			float originalHeight = imgToResize.Height;
			float percentWidth = targetSize.Width / originalWidth;
			float percentHeight = targetSize.Height / originalHeight;
			float percent = Math.Min(percentHeight, percentWidth);

			// Calculate destination dimensions
			var destWidth = (int)(originalWidth * percent);
			var destHeight = (int)(originalHeight * percent);

			// Resize the image
			imgToResize.Mutate(x => x.Resize(destWidth, destHeight));

			// Save the resized image to a byte array in PNG format
			using (var stream = new MemoryStream())
			{
				imgToResize.SaveAsPng(stream);
				return stream.ToArray();
			}
		}
		/// <summary>
		/// Converts a System.Drawing image to a SkiaSharp bitmap by round-tripping it through PNG
		/// bytes in memory. The stream is rewound because Save leaves its position at the end.
		/// </summary>
		public static SkiaSharp.SKBitmap ConvertToSKBitmap(System.Drawing.Image image)
		{
			using (var ms = new MemoryStream())
			{
				image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				ms.Seek(0, SeekOrigin.Begin);
				return SkiaSharp.SKBitmap.Decode(ms);
			}
		}
		/// <summary>
		/// Builds the company block: one three-column row, then an optional full-width row with the
		/// tax and commercial numbers. In the three-column row, one text cell holds the name, gsm
		/// and address lines, the middle cell holds the logo, and the other text cell holds the
		/// param1 and param2 lines. The extra row is added only when tax_flag is true and the
		/// company has a tax or commercial number. Returns null when the query result is null.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_header(string comp_id, bool tax_flag = true)
		{
			DB.fun fn = define_db(); ;
			// COALESCE turns absent text columns into '' so the string building below never sees
			// DBNull for them. tax_no and logo are read raw through a.*.
			string sSql = string.Format(@"select a.*,COALESCE(a.param1,'') param1_,COALESCE(a.param2,'') param2_,COALESCE(a.name,'') name_,COALESCE(a.gsm,'') gsm_,COALESCE(a.address,'') address_,COALESCE(a.cr_no,'') cr_no_ from companies a where id={0}", sql_id(comp_id));
			DataTable dt = fn.Get_Data(sSql);
			if (dt == null) return null;
			float defBorder = 0.1f;
			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));
			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			// IDENTITY_H with an embedded font lets the Arabic text use any glyph of the font file
			// named by the pdf_font setting.
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 10, el.Font.Style, el.Font.Color);
			el.Font = arabicFont;
			string comp_name = dt.Rows[0]["param1_"]?.ToString() + "\n" + dt.Rows[0]["param2_"]?.ToString();
			string comp_address = dt.Rows[0]["name_"]?.ToString() + "\n" + dt.Rows[0]["gsm_"]?.ToString() + "\n" + dt.Rows[0]["address_"]?.ToString();
			iTextSharp.text.pdf.PdfPTable headerTable = new iTextSharp.text.pdf.PdfPTable(3);
			// With a right-to-left run direction, the first cell added takes the rightmost column.
			// The address cell therefore sits on the right with a right border, and the name cell
			// on the left with a left border, so together they form the outer box.
			headerTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			headerTable.HorizontalAlignment = Element.ALIGN_LEFT;
			headerTable.WidthPercentage = 100;
			// The two outer columns take 40 percent of the width each, and the logo column takes
			// 20 percent.
			float[] widths = new float[] { 40f, 20f, 40f };
			headerTable.SetWidths(widths);
			headerTable.DefaultCell.Border = Rectangle.NO_BORDER; ;
			var leftTextCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(comp_address, el.Font)) { PaddingLeft = 10, PaddingRight = 10 };
			leftTextCell.Border = Rectangle.NO_BORDER;
			leftTextCell.BorderColor = HeaderBorderColor;
			iTextSharp.text.pdf.PdfPCell leftTextCell_ = leftTextCell;
			// Without a tax number, the three cells close the box with their own bottom borders;
			// with one, the full-width row below draws the bottom edge. Setting a side's width
			// after NO_BORDER turns on just that side.
			if (dt.Rows[0]["tax_no"].ToString().Length == 0)
				leftTextCell_.BorderWidthBottom = defBorder;
			leftTextCell_.BorderWidthTop = defBorder;
			leftTextCell_.BorderWidthRight = defBorder;



			leftTextCell_.HorizontalAlignment = iTextSharp.text.Element.ALIGN_LEFT;
			leftTextCell_.VerticalAlignment = iTextSharp.text.Element.ALIGN_MIDDLE;
			headerTable.AddCell(leftTextCell_);

			// Any exception while reading, converting or scaling the logo lands in the catch. The
			// catch puts a blank image in the same cell, so the row still has three cells.
			try
			{
				Image imgLogo = null;
				byte[] imageBytes = App_Code.OleImageExtractor.ConvertOleObjectToByteArray(dt.Rows[0]["logo"]);
				imgLogo = App_Code.PdfImageHelper.ToPdfImage(imageBytes);

				// ScaleToFit keeps the logo's aspect ratio within 150 by 75 points.
				imgLogo.ScaleToFit(150, 75); // Image size
				var middleImageCell = new iTextSharp.text.pdf.PdfPCell(imgLogo) { PaddingTop = 5 };
				middleImageCell.Border = Rectangle.NO_BORDER;
				middleImageCell.BorderColor = HeaderBorderColor;
				iTextSharp.text.pdf.PdfPCell middleImageCell_ = middleImageCell;
				if (dt.Rows[0]["tax_no"].ToString().Length == 0)
				{

					middleImageCell_.PaddingBottom = 5;
					middleImageCell_.BorderWidthBottom = defBorder;

				}


				middleImageCell_.BorderWidthTop = defBorder;
				middleImageCell_.HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER;
				headerTable.AddCell(middleImageCell_);
			}
			catch (Exception ex)
			{
				// Fall back to a blank placeholder image
				Image imgLogo = null;
				// A 1 by 1 white PNG scaled to fit 90 by 45 stands in for the logo. It gets the
				// same top border and the same conditional bottom border as the real logo cell.
				using (SkiaSharp.SKBitmap placeholderBitmap = new SkiaSharp.SKBitmap(1, 1))
				{
					// Set the background color to white
					placeholderBitmap.SetPixel(0, 0, SkiaSharp.SKColors.White);

					var middleImageCell_1 = new iTextSharp.text.pdf.PdfPCell();

					// Convert the Bitmap to a System.IO.Stream
					using (MemoryStream ms = new MemoryStream())
					{
						placeholderBitmap.Encode(ms, SkiaSharp.SKEncodedImageFormat.Png, 100);
						byte[] imageBytes = ms.ToArray();
						imgLogo = iTextSharp.text.Image.GetInstance(imageBytes);
						imgLogo.ScaleToFit(90, 45); // Image size
						imgLogo.Alignment = Element.ALIGN_CENTER;


						middleImageCell_1 = new iTextSharp.text.pdf.PdfPCell(imgLogo) { PaddingTop = 5 };
						middleImageCell_1.Border = Rectangle.NO_BORDER;
						middleImageCell_1.BorderColor = HeaderBorderColor;
					}
					iTextSharp.text.pdf.PdfPCell middleImageCell_ = middleImageCell_1;
					if (dt.Rows[0]["tax_no"].ToString().Length == 0)
					{
						middleImageCell_.PaddingBottom = 5;
						middleImageCell_.BorderWidthBottom = defBorder;

					}
					middleImageCell_.BorderWidthTop = defBorder;

					middleImageCell_.HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER;
					headerTable.AddCell(middleImageCell_);
				}

			}


			var rightTextCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(comp_name, el.Font)) { PaddingLeft = 10, PaddingRight = 10 };
			rightTextCell.Border = Rectangle.NO_BORDER;
			rightTextCell.BorderColor = HeaderBorderColor;

			iTextSharp.text.pdf.PdfPCell rightTextCell_ = rightTextCell;
			if (dt.Rows[0]["tax_no"].ToString().Length == 0)
			{

				rightTextCell_.BorderWidthBottom = defBorder;
			}
			rightTextCell_.BorderWidthTop = defBorder;
			rightTextCell_.BorderWidthLeft = defBorder;

			rightTextCell_.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
			rightTextCell_.VerticalAlignment = iTextSharp.text.Element.ALIGN_MIDDLE;
			headerTable.AddCell(rightTextCell_);

			// Both numbers are tested on the raw row values. The row is added when tax_flag is
			// true and either tax_no or cr_no_ is non-empty; an empty tax_no still gets its label
			// and an empty value cell.
			if ((dt.Rows[0]["tax_no"].ToString().Length > 0 || dt.Rows[0]["cr_no_"].ToString().Length > 0) & tax_flag)
			{
				string tax_no = dt.Rows[0]["tax_no"]?.ToString() ?? "";
				string cr_no = dt.Rows[0]["cr_no_"]?.ToString() ?? "";



				// Two equal columns hold just the tax pair. When a commercial number exists, the
				// table is replaced by a four-column one with shares 1:1:5:1, so both pairs sit on
				// one line.
				iTextSharp.text.pdf.PdfPTable innerTable = new iTextSharp.text.pdf.PdfPTable(2);
				innerTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

				innerTable.HorizontalAlignment = Element.ALIGN_CENTER;
				innerTable.WidthPercentage = 100;
				float[] widths_t = new float[] { 1f, 1f };
				innerTable.SetWidths(widths_t);
				if (!String.IsNullOrWhiteSpace(cr_no))
				{
					innerTable = new iTextSharp.text.pdf.PdfPTable(4);
					innerTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

					innerTable.HorizontalAlignment = Element.ALIGN_CENTER;
					innerTable.WidthPercentage = 100;
					float[] widths_t1 = new float[] { 1f, 1f, 5f, 1f };
					innerTable.SetWidths(widths_t1);
				}


				AddInfoRow("الرقم الضريبي :", tax_no, el, innerTable);

				if (!String.IsNullOrWhiteSpace(cr_no))
				{

					// last=true right-aligns the commercial number value, while the tax value in
					// the same four-column row stays left-aligned.
					AddInfoRow("الرقم التجاري :", cr_no, el, innerTable, true);

				}


				// Spans all three header columns and carries the bottom, left and right edges that
				// close the box.
				iTextSharp.text.pdf.PdfPCell innerTableCell = new iTextSharp.text.pdf.PdfPCell(innerTable) { Colspan = 3, PaddingLeft = 10, PaddingRight = 10, PaddingBottom = 5 };
				innerTableCell.Border = Rectangle.NO_BORDER;
				innerTableCell.BorderColor = HeaderBorderColor;
				iTextSharp.text.pdf.PdfPCell innerTableCell_ = innerTableCell;
				innerTableCell_.BorderWidthBottom = defBorder;
				innerTableCell_.BorderWidthLeft = defBorder;
				innerTableCell_.BorderWidthRight = defBorder;

				innerTableCell_.HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER;
				innerTableCell_.VerticalAlignment = iTextSharp.text.Element.ALIGN_MIDDLE;
				headerTable.AddCell(innerTableCell_);
			}


			return headerTable;
		}

		/// <summary>
		/// Adds one label and value pair to inner. In a four-column table, labels are left-aligned,
		/// and so are values except in the last pair. In a two-column table, both cells are
		/// right-aligned and the value cell runs left to right.
		/// </summary>
		private void AddInfoRow(string label_, string value, iTextSharp.text.Chunk el, iTextSharp.text.pdf.PdfPTable inner, bool last = false)
		{

			var cellLabel = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(label_, el.Font));


			cellLabel.Border = Rectangle.NO_BORDER;

			cellLabel.HorizontalAlignment = (inner.NumberOfColumns == 4) ? PdfPCell.ALIGN_LEFT : PdfPCell.ALIGN_RIGHT;
			cellLabel.PaddingBottom = 2f;

			iTextSharp.text.pdf.PdfPCell cellLabel_ = cellLabel;

			var cellValue = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(value, el.Font));
			cellValue.Border = Rectangle.NO_BORDER;
			cellValue.HorizontalAlignment = (inner.NumberOfColumns == 4 && !last) ? PdfPCell.ALIGN_LEFT : PdfPCell.ALIGN_RIGHT;
			cellValue.PaddingBottom = 2f;
			iTextSharp.text.pdf.PdfPCell cellValue_ = cellValue;

			if (inner.NumberOfColumns == 2)
			{
				cellValue_.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_LTR;
			}


			inner.AddCell(cellLabel_);
			inner.AddCell(cellValue_);
		}
		/// <summary>
		/// Builds the document header for bills and stock documents and hands back its query result
		/// through dt, which print_bill_details and print_bill_footer then read. offer_flag picks
		/// the source table and the layout: 8, 9, 71 and 7 without ext_params read bills2; 4 reads
		/// bills with adj_type; 3 reads bills with a target branch; 41 and 42 read bills3.
		/// Otherwise, ext_params switches to the table named in p_table, and with no ext_params the
		/// default bills query is used. Returns null when the query result is null.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_bill_header(string p_tr_id, string comp_id, string user_id, int offer_flag, Dictionary<string, string> ext_params, out System.Data.DataTable dt)
		{
			DB.fun fn = define_db();
			// Ids are turned into plain integers only on these paths. When ext_params is given
			// with any other flag, the raw ids go into the default query text, but that text is
			// then replaced by the ext_params query, which uses only p_table and p_br_id.
			if (ext_params == null || offer_flag == 8 || offer_flag == 9 || offer_flag == 71 || offer_flag == 4
				|| offer_flag == 3 || offer_flag == 41 || offer_flag == 42)
			{
				comp_id = sql_id(comp_id);
				user_id = sql_id(user_id);
				p_tr_id = sql_id(p_tr_id);
			}


			// Default query: bills joined to bill type, branch, currency and transaction type,
			// with amounts rounded to the "round" setting. The customer name falls back to param2
			// when no customer row matches. Rows must also pass check_user with the row's
			// r_user_id and the caller's user id.
			string sSql = string.Format(@"select a.comp_id, b.name bill_type_name,COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2)
 cus_name,
(select vat_no from customers where id = a.cus_id and comp_id = a.comp_id) vat_no,
COALESCE((select cr_no from customers where id = a.cus_id and comp_id = a.comp_id),'') cr_no,
(select address from customers where id = a.cus_id and comp_id = a.comp_id) cus_address,
d.name br_name, e.name curr_name, f.name tr_name, 
a.id,a.tr_type,a.bill_no2,a.bill_no,a.remarks,a.is_back
,a.date_::text bill_date
,(select value_ from sys_conf where id = 18)   qr_flag
,(select value_ from sys_conf where id = 8) def_remarks
,round(amount,{3}) amount_r,round(d_amount,{3}) d_amount_r,round(tax_amount,{3}) tax_amount_r
,round(cost2,{3}) cost2_r,COALESCE((select name from cc_customers where id=a.cc_cus_id and comp_id=a.comp_id),'') cc_cus_id
,a.curr_id curr_id,a.curr_price curr_price

from bills a, bill_type b,branches d, currency e,
tran_type f
where a.bill_type = b.id
and a.br_id = d.id and a.curr_id = e.id
and a.tr_type = f.id

		 and a.comp_id ={0}
		and check_user(a.r_user_id,{1}) 
and a.id ={2}
		order by a.date_ desc", comp_id, user_id, p_tr_id, get_web_conf("round"));
			// && binds tighter than ||, so this condition reads: 8, or 9, or 71, or 7 with no
			// ext_params.
			if (offer_flag == 8 || offer_flag == 9 || offer_flag == 71 || offer_flag == 7 && ext_params == null)

			{

				// bills2 variant: cost2_r is fixed at 0 and tr_type is filtered to offer_flag. For
				// tr_type 71 it also looks up the bill_no2 of the two tr_type 7 rows of bills2
				// referenced by f_inv_id and t_inv_id.
				sSql = string.Format(@"select a.comp_id,b.name bill_type_name,COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2)
 cus_name,
(select vat_no from customers where id = a.cus_id and comp_id = a.comp_id) vat_no,
COALESCE((select cr_no from customers where id = a.cus_id and comp_id = a.comp_id),'') cr_no,
(select address from customers where id = a.cus_id and comp_id = a.comp_id) cus_address,
d.name br_name, e.name curr_name, f.name tr_name, 
a.id,a.tr_type,a.bill_no2,a.bill_no,a.remarks,
a.date_::text bill_date
,(select value_ from sys_conf where id = 18) qr_flag
,(select value_ from sys_conf where id = 8) def_remarks
,round(amount,{4}) amount_r,round(d_amount,{4}) d_amount_r,round(tax_amount,{4}) tax_amount_r
,0 cost2_r
,(case when a.tr_type=71 then (select bill_no2 from bills2 where tr_type=7 and id=a.f_inv_id) else null end) f_bill_no
,(case when a.tr_type=71 then (select bill_no2 from bills2 where tr_type=7 and id=a.t_inv_id) else null end) t_bill_no
,a.curr_id curr_id,a.curr_price curr_price
from bills2 a, bill_type b,branches d, currency e,
tran_type f
where a.bill_type = b.id 
and a.br_id = d.id and a.curr_id = e.id
and a.tr_type = f.id and f.id={3}

		 and a.comp_id ={0}
		and check_user(a.r_user_id,{1}) 
and a.id ={2}
		order by a.date_ desc", comp_id, user_id, p_tr_id, offer_flag, get_web_conf("round"));



			}

			else if (offer_flag == 4)
			{
				// Here cus_name is the adj_type name, which the header prints under the
				// adjustment-type label. tr_type must equal 4.
				sSql = string.Format(@"select a.comp_id,b.name bill_type_name,c.name cus_name,
d.name br_name,e.name curr_name,f.name tr_name, 
a.id,a.tr_type,a.bill_no2,a.bill_no,a.remarks,
a.date_::text bill_date
,round(amount,{4}) amount_r,round(d_amount,{4}) d_amount_r,round(tax_amount,{4}) tax_amount_r
,round(cost2,{4}) cost2_r
,a.curr_id curr_id,a.curr_price curr_price
from bills a,bill_type b,adj_type c,branches d,currency e,
tran_type f
where a.bill_type=b.id and a.adj_id=c.id
and a.br_id=d.id and a.curr_id=e.id
and a.tr_type=f.id
and a.tr_type={3}
         and  a.comp_id={0} 
 and check_user(a.r_user_id,{1}) 
and a.id={2}
order by a.date_ desc", comp_id, user_id, p_tr_id, offer_flag, get_web_conf("round"));

			}
			else if (offer_flag == 3)
			{
				// Matches any tr_type whose text starts with 3, so 3 and 31 both match, and adds
				// the destination branch as to_br_name.
				sSql = string.Format(@"select a.comp_id,b.name bill_type_name,c.name to_br_name,
d.name br_name,e.name curr_name,f.name tr_name, 
a.id,a.tr_type,a.bill_no2,a.bill_no,a.remarks,
a.date_::text bill_date
,round(amount,{4}) amount_r,round(d_amount,{4}) d_amount_r,round(tax_amount,{4}) tax_amount_r
,round(cost2,{4}) cost2_r,COALESCE((select name from cc_customers where id=a.cc_cus_id and comp_id=a.comp_id),'') cc_cus_id
,a.curr_id curr_id,a.curr_price curr_price
from bills a,bill_type b, branches c,branches d,currency e,
tran_type f
where a.bill_type=b.id and a.to_br_id=c.id
and a.br_id=d.id and a.curr_id=e.id
and a.tr_type=f.id
and substring(a.tr_type::text,1,1)='{3}'
         and  a.comp_id={0} 
 and check_user(a.r_user_id,{1}) 
and a.id={2}
order by a.date_ desc", comp_id, user_id, p_tr_id, offer_flag, get_web_conf("round"));


			}
			else if (offer_flag == 41 || offer_flag == 42)
			{
				// bills3 supplies the product, unit, quantity, cost1 to cost3 and their total
				// cost_t. br_name1 to br_name3 name the three branch ids.
				sSql = string.Format(@"select a.comp_id,
(select name from branches where id=br_id1) br_name1
,(select name from branches where id=br_id2) br_name2
,(select name from branches where id=br_id3) br_name3
,(select name from items where id=item_id) item_name
,(select name from units where id=unit_id) unit_name
,e.name curr_name,f.name tr_name, 
a.id,a.tr_type,a.bill_no2,a.bill_no,a.remarks,
a.date_::text bill_date
,round(amount,{4}) amount_r
,round(cost1,{4}) cost1
,round(cost2,{4}) cost2
,round(cost3,{4}) cost3
,round(cost_t,{4}) cost_t
,round(qty,{4}) qty
,COALESCE((select name from cc_customers where id=a.cc_cus_id and comp_id=a.comp_id),'') cc_cus_id
,a.curr_id curr_id,a.curr_price curr_price
from bills3 a,bill_type b,currency e,
tran_type f
where a.bill_type=b.id 
 and a.curr_id=e.id
and a.tr_type=f.id
and a.tr_type={3}
         and  a.comp_id={0} 
 and check_user(a.r_user_id,{1}) 
and a.id={2}
order by a.date_ desc", comp_id, user_id, p_tr_id, offer_flag, get_web_conf("round"));


			}
			else if (ext_params != null)
			{
				// Interpolated and verbatim: {{n}} survives interpolation as {n}, which
				// string.Format below fills with the table name, branch id and rounding. Rows
				// whose diff_qty rounds to 0 at 7 decimals are left out, and r_num numbers the
				// rest by _id.
				string sStr = $@"select  a._id ,a.br_id 
,a.br_name ,a.item_id,a.item_name,a.unit_item
,round(a.inv_qty,{{2}}) inv_qty
,round(a.br_qty,{{2}}) br_qty
,round(a.diff_qty,{{2}}) diff_qty
,round(a.item_cost,{{2}}) item_cost,( ROW_NUMBER () OVER (order by a._id)) r_num
,a.e_date::text item_date from {{0}} a
where round(diff_qty::numeric,7)<>0 
and br_id={{1}}";

				// sql_name accepts only a plain or schema-qualified identifier and throws
				// ArgumentException otherwise. get_param throws when a key is absent.
				string table = sql_name(get_param(ext_params, "p_table"));
				string br_id = sql_id(get_param(ext_params, "p_br_id"));
				// Unlike get_web_conf, this reads the setting without a fallback, so a failing
				// lookup throws here.
				int round_n = DB.fun.get_web_conf2("round");

				sSql = string.Format(sStr, table, br_id, round_n.ToString());

			}

			dt = fn.Get_Data(sSql);
			if (dt == null) return null;
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
			// A second base font from pdf_font_bold, used for labels and titles through
			// arabicFont2.
			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);


			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 11, el.Font.Style, el.Font.Color);
			el.Font = arabicFont;
			iTextSharp.text.Font arabicFont1 = new iTextSharp.text.Font(baseFont, 10, el.Font.Style, el.Font.Color);
			Chunk el1 = new Chunk();
			iTextSharp.text.Font arabicFont2 = new iTextSharp.text.Font(baseFont1, 10, el1.Font.Style, el1.Font.Color);
			el1.Font = arabicFont2;

			// Three columns at 40/20/40. With RTL, the first cell (number, date and currency
			// lines) is on the right, the title is in the middle and the party block is on the
			// left; optional full-width rows follow.
			iTextSharp.text.pdf.PdfPTable headerTable = new iTextSharp.text.pdf.PdfPTable(3);
			headerTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			headerTable.HorizontalAlignment = Element.ALIGN_LEFT;
			headerTable.WidthPercentage = 100;
			headerTable.SpacingBefore = 10;
			float[] widths = new float[] { 40f, 20f, 40f };
			headerTable.SetWidths(widths);
			headerTable.DefaultCell.Border = Rectangle.NO_BORDER; ;
			string str = "";
			string str1 = "";
			var tableInner = new iTextSharp.text.pdf.PdfPTable(1);
			tableInner.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			tableInner.DefaultCell.Border = Rectangle.NO_BORDER;
			// Flags up to 4, including 3 and 4, get the invoice-number label (رقم الفاتورة). 7
			// with ext_params and 71 show the branch (الفرع) instead, and other flags get a plain
			// number label.
			if (offer_flag <= 4)
			{
				str = "رقم الفاتورة: ";
			}
			else if (offer_flag == 7 && ext_params != null || offer_flag == 71)
			{
				str = "الفرع: ";
			}
			else
			{

				str = "الرقم: ";
			}

			// The branch name comes from br_name, which the bills2 and ext_params queries select;
			// otherwise bill_no2 is printed.
			if (offer_flag == 7 && ext_params != null || offer_flag == 71)
			{
				str1 = dt.Rows[0]["br_name"].ToString();
			}
			else
			{
				str1 = dt.Rows[0]["bill_no2"].ToString();
			}
			add_phrase_table(tableInner, str, str1, arabicFont,
   arabicFont2, 0, 0, -1);
			str = "";
			str1 = "";
			// Second line: invoice date for flags up to 2, starting count number for 7 with
			// ext_params and for 71, source branch for 3, and a plain date otherwise.
			if (offer_flag <= 2)
			{
				str = "تاريخ الفاتورة: ";

			}
			else if (offer_flag == 7 && ext_params != null || offer_flag == 71)
			{
				str = "من رقم الجرد: ";
			}
			else if (offer_flag == 3)
			{
				str = "من الفرع: ";
			}
			else
			{

				str = "التاريخ: ";
			}


			// For 7 with ext_params, the starting count number comes from the caller's f_bill_no;
			// for 71, it comes from the bills2 lookup of f_inv_id.
			if (offer_flag == 7 && ext_params != null)
			{
				str1 = get_param(ext_params, "f_bill_no");
			}
			else if (offer_flag == 71)
			{
				str1 = dt.Rows[0]["f_bill_no"].ToString();
			}
			else if (offer_flag == 3)
			{
				str1 = dt.Rows[0]["br_name"].ToString();
			}
			else
			{

				str1 = dt.Rows[0]["bill_date"].ToString();
			}
			add_phrase_table(tableInner, str, str1, arabicFont,
arabicFont2, 0, 0, -1);


			str = "";
			str1 = "";
			// A third line appears except for 7, 3 and 71. It shows the adjustment type for 4, a
			// store line (br_name1) and then the currency for 42, and the currency for every other
			// flag.
			if (offer_flag != 7 && offer_flag != 3 && offer_flag != 71)
			{
				if (offer_flag == 4)
				{
					str = "نوع التسوية: ";
					str1 = dt.Rows[0]["cus_name"].ToString();

				}
				else if (offer_flag == 42)
				{
					str = "المخزن : ";
					str1 = dt.Rows[0]["br_name1"].ToString();

					add_phrase_table(tableInner, str, str1, arabicFont,
arabicFont2, 0, 0, -1);

					str = "العملة: ";
					str1 = dt.Rows[0]["curr_name"].ToString();
				}
				else
				{
					str = "العملة: ";
					str1 = dt.Rows[0]["curr_name"].ToString();

				}



				add_phrase_table(tableInner, str, str1, arabicFont,
arabicFont2, 0, 0, -1);

			}
			iTextSharp.text.pdf.PdfPCell cell1 = new iTextSharp.text.pdf.PdfPCell(tableInner);
			cell1.Border = 0;

			headerTable.AddCell(cell1);


			string str2 = "";



			// The title starts as the transaction type name. It is then overridden for a stock
			// count (7 without ext_params), for a stock reconciliation (7 with ext_params, and
			// 71), and for tr_type 1 bills.
			if (ext_params == null)
			{
				str2 = dt.Rows[0]["tr_name"].ToString();
			}


			if (offer_flag == 7 && ext_params == null)
			{
				str2 = "جرد مخزني";
			}
			else if (offer_flag == 7 && ext_params != null || offer_flag == 71)
			{
				str2 = "مطابقة مخزنية";
			}
			else if (dt.Rows[0]["tr_type"].ToString() == "1")
			{
				if (dt.Rows[0]["qr_flag"].ToString() == "1" && dt.Rows[0]["is_back"].ToString() == "0" && dt.Rows[0]["vat_no"].ToString().Length == 0)
				{
					str2 = "فاتورة ضريبية مبسطة - " + dt.Rows[0]["tr_name"]?.ToString();
				}
				else if (dt.Rows[0]["qr_flag"].ToString() == "0" && dt.Rows[0]["is_back"].ToString() == "0")
				{
					str2 = "فاتورة  " + dt.Rows[0]["tr_name"]?.ToString();
				}

				else if (dt.Rows[0]["qr_flag"].ToString() == "1" && dt.Rows[0]["is_back"].ToString() == "1" && dt.Rows[0]["vat_no"].ToString().Length == 0)
				{
					str2 = "فاتورة ضريبية مبسطة - إشعار دائن " + dt.Rows[0]["tr_name"]?.ToString();
				}
				else if (dt.Rows[0]["qr_flag"].ToString() == "0" && dt.Rows[0]["is_back"].ToString() == "1")
				{
					str2 = "فاتورة  مرتجع " + dt.Rows[0]["tr_name"]?.ToString();
				}


				else if (dt.Rows[0]["qr_flag"].ToString() == "1" && dt.Rows[0]["is_back"].ToString() == "0" && dt.Rows[0]["vat_no"].ToString().Length > 0)
				{
					str2 = "فاتورة ضريبية  - " + dt.Rows[0]["tr_name"]?.ToString();
				}
				else if (dt.Rows[0]["qr_flag"].ToString() == "1" && dt.Rows[0]["is_back"].ToString() == "1" && dt.Rows[0]["vat_no"].ToString().Length > 0)
				{
					str2 = "فاتورة ضريبية  - إشعار دائن " + dt.Rows[0]["tr_name"]?.ToString();
				}
				// bill_type_name is appended after two spaces for every tr_type 1 bill, even when
				// none of the combinations above matched and str2 still holds tr_name.
				str2 = str2 + "  " + dt.Rows[0]["bill_type_name"]?.ToString();
			}

			iTextSharp.text.pdf.PdfPCell cell2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(str2, arabicFont2));
			cell2.Border = 0;
			cell2.HorizontalAlignment = Element.ALIGN_CENTER;
			cell2.VerticalAlignment = Element.ALIGN_MIDDLE;
			;
			headerTable.AddCell(cell2);

			var sNum = new iTextSharp.text.pdf.PdfPTable(1);
			sNum.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			sNum.DefaultCell.Border = Rectangle.NO_BORDER;
			sNum.HorizontalAlignment = Element.ALIGN_LEFT;

			str = "";
			// Default path (no ext_params, not 3 or 71): a label line, then a value line. The
			// label is branch for 4 and 7, customer for tr_type 1 or flag 8, supplier for tr_type
			// 2 or flag 9, and product for 41 and 42. Any other case prints an empty label line.
			if (ext_params == null && offer_flag != 3 && offer_flag != 71)
			{
				if (offer_flag == 4 || offer_flag == 7)
				{
					str = "الفرع: ";
				}
				else if (dt.Rows[0]["tr_type"].ToString() == "1" || offer_flag == 8)
				{
					str = "العميل: ";
				}
				else if (dt.Rows[0]["tr_type"].ToString() == "2" || offer_flag == 9)
				{
					str = "المورد: ";
				}
				else if (offer_flag == 41 || offer_flag == 42)
				{
					str = "المنتج: ";
				}



				iTextSharp.text.pdf.PdfPCell cell2_test = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(str, arabicFont));
				cell2_test.Border = 0;
				cell2_test.HorizontalAlignment = Element.ALIGN_RIGHT;
				sNum.AddCell(cell2_test);

				Phrase cp = new Phrase("", arabicFont2);
				if (offer_flag == 4 || offer_flag == 7)
				{
					cp = new Phrase(dt.Rows[0]["br_name"].ToString(), arabicFont2);
				}
				else if (offer_flag == 41 || offer_flag == 42)
				{
					// Product name with its unit in parentheses; for example, item "Flour" with
					// unit "kg" prints "Flour (kg )".
					cp = new Phrase(dt.Rows[0]["item_name"].ToString() + " (" + dt.Rows[0]["unit_name"].ToString() + " )", arabicFont2);
				}
				else
				{
					cp = new Phrase(dt.Rows[0]["cus_name"].ToString(), arabicFont2);
				}
				iTextSharp.text.pdf.PdfPCell pCell2_test = new iTextSharp.text.pdf.PdfPCell(cp);
				pCell2_test.Border = 0;
				pCell2_test.HorizontalAlignment = Element.ALIGN_RIGHT;
				sNum.AddCell(pCell2_test);
				// For flags up to 2, the customer's VAT number, address and commercial number
				// follow. Each appears only when non-empty and without a label.
				if (offer_flag <= 2)
				{

					if (dt.Rows[0]["vat_no"].ToString().Length > 0)
					{

						iTextSharp.text.pdf.PdfPCell cell3_test1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(dt.Rows[0]["vat_no"].ToString(), arabicFont));
						cell3_test1.Border = 0;

						cell3_test1.HorizontalAlignment = Element.ALIGN_RIGHT;
						sNum.AddCell(cell3_test1);
					}

					if (dt.Rows[0]["cus_address"].ToString().Length > 0)
					{

						iTextSharp.text.pdf.PdfPCell cell3_test1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(dt.Rows[0]["cus_address"].ToString(), arabicFont));
						cell3_test1.Border = 0;

						cell3_test1.HorizontalAlignment = Element.ALIGN_RIGHT;
						sNum.AddCell(cell3_test1);
					}

					if (dt.Rows[0]["cr_no"].ToString().Length > 0)
					{

						iTextSharp.text.pdf.PdfPCell cell3_test1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(dt.Rows[0]["cr_no"].ToString(), arabicFont));
						cell3_test1.Border = 0;

						cell3_test1.HorizontalAlignment = Element.ALIGN_RIGHT;
						sNum.AddCell(cell3_test1);
					}
				}
				else if (offer_flag == 41 || offer_flag == 42)
				{
					cp = new Phrase();
					cp.Add(new Chunk("الكمية : ", arabicFont2));
					cp.Add(new Chunk(num_format(dt.Rows[0]["qty"].ToString()), arabicFont));

					pCell2_test = new iTextSharp.text.pdf.PdfPCell(cp);
					pCell2_test.Border = 0;
					pCell2_test.HorizontalAlignment = Element.ALIGN_RIGHT;
					sNum.AddCell(pCell2_test);
				}

			}
			else
			{
				// Path for ext_params, 3 and 71: a date line, then a "to" line. For 7 with
				// ext_params, the date and ending count number come from p_date and t_bill_no in
				// ext_params. For 71 they come from the row, and for 3 the "to" line shows the
				// destination branch.
				Phrase cp = new Phrase();
				cp.Add(new Chunk("التاريخ: ", arabicFont2));

				if (offer_flag == 7 && ext_params != null)
				{
					cp.Add(new Chunk(get_param(ext_params, "p_date"), arabicFont));
				}
				else if (offer_flag == 3 || offer_flag == 71)
				{
					cp.Add(new Chunk(dt.Rows[0]["bill_date"].ToString(), arabicFont));
				}


				var cell2_test = new iTextSharp.text.pdf.PdfPCell(cp);
				cell2_test.Border = 0;
				cell2_test.HorizontalAlignment = Element.ALIGN_RIGHT;

				sNum.AddCell(cell2_test);



				cp = new Phrase();

				if (offer_flag == 7 && ext_params != null)
				{
					cp.Add(new Chunk("إلى رقم الجرد: ", arabicFont2));
					cp.Add(new Chunk(get_param(ext_params, "t_bill_no"), arabicFont));
				}
				else if (offer_flag == 71)
				{
					cp.Add(new Chunk("إلى رقم الجرد: ", arabicFont2));
					cp.Add(new Chunk(dt.Rows[0]["t_bill_no"].ToString(), arabicFont));
				}
				else if (offer_flag == 3)
				{
					cp.Add(new Chunk("إلى الفرع: ", arabicFont2));
					cp.Add(new Chunk(dt.Rows[0]["to_br_name"].ToString(), arabicFont));
				}


				var cell3_test1 = new iTextSharp.text.pdf.PdfPCell(cp);
				cell3_test1.Border = 0;


				cell3_test1.HorizontalAlignment = Element.ALIGN_RIGHT;
				sNum.AddCell(cell3_test1);
			}

			var cell = new iTextSharp.text.pdf.PdfPCell(sNum);
			cell.Border = 0;
			cell.PaddingBottom = 10;
			cell.HorizontalAlignment = Element.ALIGN_LEFT;
			headerTable.AddCell(cell);


			// Cells added after the first three span all three columns, so each starts a new
			// full-width row of the header.
			if (offer_flag == 71)
				add_phrase_table(headerTable, "رقم : ", dt.Rows[0]["bill_no2"].ToString(), arabicFont,
	arabicFont2, 0, 3, -1);

			// The exchange-rate row appears when the query selects curr_id, the currency id is not
			// 0, and curr_price is not exactly the text "0".
			if (dt.Rows[0].Table.Columns.Contains("curr_id") && int.Parse(dt.Rows[0]["curr_id"].ToString()) != 0
				&& (!(dt.Rows[0]["curr_price"].ToString().Equals("0"))))
				add_phrase_table(headerTable, "سعر الصرف : ", num_format(dt.Rows[0]["curr_price"].ToString()), arabicFont,
	arabicFont2, 0, 3, -1);

			// The cost centre row appears only when the query selects cc_cus_id (the default, 3,
			// 41 and 42 queries) and the name is non-empty.
			if (dt.Rows[0].Table.Columns.Contains("cc_cus_id") && dt.Rows[0]["cc_cus_id"].ToString().Length > 0)
				add_phrase_table(headerTable, "مركز التكلفة : ", dt.Rows[0]["cc_cus_id"].ToString(), arabicFont,
	arabicFont2, 0, 3, -1);

			return headerTable;
		}

		/// <summary>
		/// Adds one borderless cell holding hdr_ in f3 followed by text_ in f2. Callers pass the
		/// bold font as f3, so labels print bold and values regular. align_id 0 is
		/// Element.ALIGN_LEFT, col_span 0 keeps one column, and padding -1 keeps the default
		/// padding.
		/// </summary>
		private void add_phrase_table(iTextSharp.text.pdf.PdfPTable itemTable, string hdr_, string text_,
			iTextSharp.text.Font f2,
			iTextSharp.text.Font f3, int align_id = 0, int col_span = 0, int padding = -1)
		{
			Phrase cp_ = new Phrase();
			cp_.Add(new Chunk(hdr_, f3));
			cp_.Add(new Chunk(text_, f2));

			var noBorderCell = new iTextSharp.text.pdf.PdfPCell(cp_);
			noBorderCell.Border = 0;
			noBorderCell.HorizontalAlignment = align_id;
			if (col_span > 0)
				noBorderCell.Colspan = col_span;
			if (padding != -1)
				noBorderCell.Padding = padding;
			itemTable.AddCell(noBorderCell);
		}
		/// <summary>
		/// Adds one text cell, left-aligned unless h_align is given, with an optional background
		/// and left padding. border_id 15 is the iText box value (TOP 1 + BOTTOM 2 + LEFT 4 + RIGHT
		/// 8) and is set on the table's DefaultCell.
		/// </summary>
		private void add_cell_table(iTextSharp.text.pdf.PdfPTable itemTable, string text_, iTextSharp.text.Font f3,
			iTextSharp.text.BaseColor TabelHeaderBackGroundColor, int h_align = -1, float padding_left = 0,
			int border_id = 15)
		{

			itemTable.DefaultCell.Border = border_id;
			var noBorderCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(text_, f3));
			noBorderCell.HorizontalAlignment = Element.ALIGN_LEFT;
			if (TabelHeaderBackGroundColor != null)
				noBorderCell.BackgroundColor = TabelHeaderBackGroundColor;
			if (h_align != -1) noBorderCell.HorizontalAlignment = h_align;
			if (padding_left > 0)
				noBorderCell.PaddingLeft = padding_left;
			itemTable.AddCell(noBorderCell);

		}

		/// <summary>
		/// Builds the line-item table for the document that print_bill_header read. Without
		/// ext_params, it lists rows from bill_transactions or its 2 or 3 variant, chosen by
		/// offer_flag. With ext_params, it lists dt_bill_hdr, which then already holds the
		/// reconciliation rows. It resets and fills diff_qty for print_bill_footer.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_bill_details(string p_tr_id, int offer_flag, Dictionary<string, string> ext_params, System.Data.DataTable dt_bill_hdr)
		{
			DB.fun fn = define_db();
			p_tr_id = sql_id(p_tr_id);

			// item_total is quantity times unit price times u_val, minus the line tax t_val when
			// tax_type_id is -1. Example: qty 2, cost_price 0, sls_u_price 10, u_val 1 and t_val 3
			// give 20 + (-1 x 3) = 17. ROW_NUMBER over ctid numbers lines in physical row order,
			// and param1 to param3 are cast from text to numeric, with '' becoming NULL.
			string sSql = string.Format(@"select b.name item_name,c.name unit_name
,round((a.cost_price+a.sls_u_price)*a.u_val,{1}) item_price
,round(a.qty*(a.cost_price+a.sls_u_price)*a.u_val 
+(case when a.tax_type_id=-1 then a.tax_type_id*a.t_val else 0 end)
,{1})
item_total,a.e_date::text item_date
,round(a.t_val,{1}) t_val_r,round(a.qty_pr,{1}) qty_pr_r
,( ROW_NUMBER () OVER (order by a.ctid)) r_num
,round(NULLIF(a.param1, '')::numeric,{1}) param1,round(NULLIF(a.param2, '')::numeric,{1}) param2
,round(NULLIF(a.param3, '')::numeric,{1}) param3
from bill_transactions a,items b,units c
where a.bill_id={0}
and a.item_id=b.id and a.unit_id=c.id
 ", p_tr_id, get_web_conf("round"));
			if (offer_flag == 8 || offer_flag == 9 || offer_flag == 71 || offer_flag == 7 && ext_params == null)

			{

				// bills2 lines: COALESCE treats absent prices as 0 in item_price, and item_total
				// has no tax adjustment.
				sSql = string.Format(@"select b.name item_name,c.name unit_name
,round((coalesce(a.sls_u_price,0)+coalesce(a.cost_price,0))*a.u_val,{1}) item_price
,round(a.qty*(a.sls_u_price+coalesce(a.cost_price,0))*a.u_val,{1}) item_total,a.e_date::text item_date
,round(a.t_val,{1}) t_val_r,round(a.qty_pr,{1}) qty_pr_r
,( ROW_NUMBER () OVER (order by a.ctid)) r_num
,round(NULLIF(a.param1, '')::numeric,{1}) param1,round(NULLIF(a.param2, '')::numeric,{1}) param2
,round(NULLIF(a.param3, '')::numeric,{1}) param3
from bill_transactions2 a,items b,units c
where a.bill_id={0}
and a.item_id=b.id and a.unit_id=c.id
 ", p_tr_id, get_web_conf("round"));

			}
			else if (offer_flag == 41 || offer_flag == 42)
			{
				// bills3 lines use the same price formulas as the default query, without the tax
				// adjustment.
				sSql = string.Format(@"select b.name item_name,c.name unit_name
,round((a.cost_price+a.sls_u_price)*a.u_val,{1}) item_price
,round(a.qty*(a.cost_price+a.sls_u_price)*a.u_val 
,{1})
item_total,a.e_date::text item_date
,round(a.t_val,{1}) t_val_r,round(a.qty_pr,{1}) qty_pr_r
,( ROW_NUMBER () OVER (order by a.ctid)) r_num
,round(NULLIF(a.param1, '')::numeric,{1}) param1,round(NULLIF(a.param2, '')::numeric,{1}) param2
,round(NULLIF(a.param3, '')::numeric,{1}) param3
from bill_transactions3 a,items b,units c
where a.bill_id={0}
and a.item_id=b.id and a.unit_id=c.id
 ", p_tr_id, get_web_conf("round"));
			}
			DataTable dt = fn.Get_Data(sSql);
			if (dt == null) return null;

			float defBorder = 0.1f;
			float defRightPadding = 5f;

			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", "Identity-H", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", "Identity-H", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));

			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);

			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 11, el.Font.Style, el.Font.Color);
			el.Font = arabicFont;
			Chunk el1 = new Chunk();
			iTextSharp.text.Font arabicFont2 = new iTextSharp.text.Font(baseFont1, 10, el1.Font.Style, el1.Font.Color);
			iTextSharp.text.Font arabicFont1 = new iTextSharp.text.Font(baseFont, 10, el.Font.Style, el.Font.Color);
			iTextSharp.text.Font arabicFont3 = new iTextSharp.text.Font(baseFont, 8, el.Font.Style, el.Font.Color);
			el1.Font = arabicFont2;


			// The cells added per row below must add up to this column count: 7 by default; 6 for
			// 4, 41, 42, 71 or any ext_params; 4 for 7 without ext_params and for 3.
			iTextSharp.text.pdf.PdfPTable itemTable = new iTextSharp.text.pdf.PdfPTable(7);
			if (offer_flag == 4 || offer_flag == 41 || offer_flag == 42 || ext_params != null || offer_flag == 71)
			{
				itemTable = new iTextSharp.text.pdf.PdfPTable(6);

			}
			else if (offer_flag == 7 && ext_params == null)
				itemTable = new iTextSharp.text.pdf.PdfPTable(4);
			else if (offer_flag == 3)
			{
				itemTable = new iTextSharp.text.pdf.PdfPTable(4);
			}
			itemTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			itemTable.SpacingBefore = 10;
			itemTable.HorizontalAlignment = Element.ALIGN_LEFT;
			itemTable.WidthPercentage = 100;
			itemTable.HeaderRows = 1;

			// Default headings: serial, item, unit, quantity, unit price, tax, total. The
			// four-column tables use only the first four.
			string[] hdrCells = new string[] { "م", "الصنف", "الوحدة", "الكمية", "سعر الوحدة", "الضريبة", "المجموع" };
			if (offer_flag == 4 || offer_flag == 41 || offer_flag == 42 || ext_params != null || offer_flag == 71)
			{
				itemTable.SetWidths(new float[] { 15f, 15f, 15f, 15f, 35f, 5f });
				if (offer_flag == 4 || offer_flag == 41 || offer_flag == 42)
				{
					// 4, 41 and 42 rename the price heading to unit cost. The tax heading is
					// skipped for them below, which leaves six headings.
					hdrCells = new string[] { "م", "الصنف", "الوحدة", "الكمية", "تكلفة الوحدة", "الضريبة", "المجموع" };


				}
				else
				if (ext_params != null || offer_flag == 71)
				{
					// Reconciliation headings: serial, item, unit, counted quantity, stock
					// quantity, difference.
					hdrCells = new string[] { "م", "الصنف", "الوحدة", "كمية الجرد", "كمية المخزن", "الفارق" };
				}

			}
			else
			if (offer_flag == 7 && ext_params == null)
			{
				itemTable.SetWidths(new float[] { 30f, 30f, 35f, 5f });
			}
			else if (offer_flag == 3)
			{
				itemTable.SetWidths(new float[] { 30f, 30f, 35f, 5f });
			}
			else
			{
				itemTable.SetWidths(new float[] { 12f, 12f, 12f, 12f, 12f, 35, 5f });
			}
			add_cell_table(itemTable, hdrCells[0], arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_LEFT, 0, 15);
			add_cell_table(itemTable, hdrCells[1], arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_LEFT, 0, 15);
			add_cell_table(itemTable, hdrCells[2], arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
			add_cell_table(itemTable, hdrCells[3], arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);


			// The headings added must mirror the row cells added in the loop. Heading 5 is added
			// unless the table is a four-column 7 or 3, heading 6 except for 4, 41 and 42, and
			// heading 7 except for 7 and 71. For 71 that gives 4 + 1 + 1 + 0 = 6, matching six
			// columns.
			if ((offer_flag != 7 && offer_flag != 3) || ext_params != null || offer_flag == 71)
			{
				add_cell_table(itemTable, hdrCells[4], arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);


				if (offer_flag != 4 && offer_flag != 41 && offer_flag != 42)


				{
					add_cell_table(itemTable, hdrCells[5], arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
				}
				if (offer_flag != 7 && offer_flag != 71)

					add_cell_table(itemTable, hdrCells[6], arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
			}

			// Rows holds only completed rows, so once the header row is full its cells can be
			// fetched and styled together.
			int cnt_ = itemTable.Rows.Count - 1;
			PdfPRow row_ = itemTable.Rows[cnt_];
			if (row_ != null)
				foreach (PdfPCell cell in row_.GetCells())
				{
					set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
				}
			// diff_qty is reset here because it is an instance field and keeps its value between
			// calls.
			diff_qty = 0;
			decimal sum_br = 0;
			decimal sum_all = 0;

			// With ext_params, the header DataTable already holds the reconciliation lines, so it
			// is iterated instead of dt.
			foreach (DataRow row in (ext_params == null) ? dt.Rows : dt_bill_hdr.Rows)
			{


				add_cell_table(itemTable, row["r_num"].ToString(), arabicFont2,
							null, Element.ALIGN_LEFT, 10, 15);

				Phrase cp = new Phrase();
				cp.Add(new Chunk(row["item_name"].ToString(), arabicFont));
				// A non-empty item_date adds a second, smaller line in parentheses under the item
				// name.
				if (row.Table.Columns.Contains("item_date") && row["item_date"] != null && row["item_date"].ToString().Length > 0)
					cp.Add(new Chunk("\n(" + row["item_date"]?.ToString() + ")", arabicFont3));
				var noBorderCell = new iTextSharp.text.pdf.PdfPCell(cp);
				noBorderCell.HorizontalAlignment = Element.ALIGN_LEFT;
				noBorderCell.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell);

				// The unit comes from unit_name in the transaction queries and from unit_item in
				// the reconciliation table.
				var noBorderCell1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(row[ext_params == null ? "unit_name" : "unit_item"].ToString(), arabicFont));
				noBorderCell1.HorizontalAlignment = Element.ALIGN_CENTER;

				noBorderCell1.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell1);





				// 71 prints param1, param2 and param3 as the three quantity columns and adds
				// param3 to diff_qty. Its cells do not get the per-row styling applied in the else
				// branch.
				if (offer_flag == 71)
				{

					add_cell_table(itemTable, num_format(row["param1"].ToString()), arabicFont2, null, Element.ALIGN_LEFT, 0, 15);
					add_cell_table(itemTable, num_format(row["param2"].ToString()), arabicFont2, null, Element.ALIGN_LEFT, 0, 15);
					add_cell_table(itemTable, num_format(row["param3"].ToString()), arabicFont2, null, Element.ALIGN_LEFT, 0, 15);


					diff_qty = diff_qty + double.Parse(row["param3"].ToString());
				}
				else
				{

					if (ext_params != null)
					{
						diff_qty = diff_qty + double.Parse(row["diff_qty"].ToString());
					}
					// sum_br adds the printed quantity (qty_pr_r, or inv_qty with ext_params); it
					// is later shown in the summary row for 41 and 42.
					sum_br = sum_br + Decimal.Parse(row[ext_params == null ? "qty_pr_r" : "inv_qty"].ToString());

					var noBorderCell2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(row[ext_params == null ? "qty_pr_r" : "inv_qty"].ToString()), arabicFont));
					noBorderCell2.HorizontalAlignment = Element.ALIGN_CENTER;
					noBorderCell2.PaddingLeft = 10;
					itemTable.AddCell(noBorderCell2);



					if ((offer_flag != 7 && offer_flag != 3) || ext_params != null)
					{


						// Fifth column: item_price for bills, br_qty for reconciliation.
						var noBorderCell3 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(row[ext_params == null ? "item_price" : "br_qty"].ToString()), arabicFont));
						noBorderCell3.HorizontalAlignment = Element.ALIGN_CENTER;
						noBorderCell3.PaddingLeft = 10;
						itemTable.AddCell(noBorderCell3);

						if (offer_flag != 4 && offer_flag != 41 && offer_flag != 42)
						{


							// Sixth column: the line tax t_val_r for bills, or diff_qty for
							// reconciliation. It gets its own thin grey border.
							var noBorderCell4 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(row[ext_params == null ? "t_val_r" : "diff_qty"].ToString()), arabicFont));
							noBorderCell4.HorizontalAlignment = Element.ALIGN_CENTER;
							noBorderCell4.PaddingLeft = 10;
							noBorderCell4.BorderWidth = defBorder;
							noBorderCell4.BorderColor = HeaderBorderColor;
							itemTable.AddCell(noBorderCell4);


						}

						// Except for flag 7, the total cell is added and summed into sum_all. With
						// ext_params and flag 7 it is left out, which keeps the row at six cells.
						if (offer_flag != 7)
						{

							sum_all = sum_all + Decimal.Parse(row["item_total"].ToString());
							var noBorderCell5 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(row["item_total"].ToString()), arabicFont));
							noBorderCell5.HorizontalAlignment = Element.ALIGN_CENTER;
							itemTable.AddCell(noBorderCell5);
						}

					}


					// Styles the row just completed with a thin grey border and padding 5.
					cnt_ = itemTable.Rows.Count - 1;
					row_ = itemTable.Rows[cnt_];
					if (row_ != null)
						foreach (PdfPCell cell in row_.GetCells())
						{
							set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, null);
						}
				}



			}

			// The summary row is added only for 41 and 42, and only with more than one line. It
			// spans 3 columns for the label, 1 for the quantity sum, and NumberOfColumns - 4 = 2
			// for the cost sum, filling six columns.
			if ((ext_params == null ? dt.Rows : dt_bill_hdr.Rows).Count > 1)
			{
				Font sum_font = new Font(baseFont, 9);
				iTextSharp.text.Font arabicFont_test1 = new iTextSharp.text.Font(baseFont, 9, 1);
				if (offer_flag == 41 || offer_flag == 42)
				{
					AddSummaryRow(itemTable, "الإجمالي", sum_br, arabicFont2, false, 3, 1);
					AddSummaryRow(itemTable, "", sum_all, arabicFont2, false, 1, itemTable.NumberOfColumns - 4);
				}
			}

			return itemTable;


		}
		/// <summary>
		/// Header cell with a grey (230) background, middle vertical alignment and padding 5.
		/// </summary>
		private static void AddHeaderCell(PdfPTable table, string text, iTextSharp.text.Font font, int hAlign = PdfPCell.ALIGN_LEFT)
		{
			var cell = new PdfPCell(new Phrase(text, font))
			{
				HorizontalAlignment = hAlign,
				VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
				Padding = 5
			};
			cell.BackgroundColor = new iTextSharp.text.BaseColor(230, 230, 230);
			table.AddCell(cell);
		}

		/// <summary>
		/// Plain body cell with middle vertical alignment and padding 4.
		/// </summary>
		private static void AddBodyCell(PdfPTable table, string text, iTextSharp.text.Font font, int hAlign = PdfPCell.ALIGN_LEFT)
		{
			var cell = new PdfPCell(new Phrase(text, font))
			{
				HorizontalAlignment = hAlign,
				VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
				Padding = 4
			};
			table.AddCell(cell);
		}

		/// <summary>
		/// Adds a light grey label cell spanning colspan, skipped when label is empty, then a value
		/// cell spanning colspan2. The value is parsed as decimal before num_format, so non-numeric
		/// input throws FormatException. topBorderThick sets both top edges to 1.5 points.
		/// </summary>
		private void AddSummaryRow(PdfPTable table, string label, object value, iTextSharp.text.Font font, bool topBorderThick = false, int colspan = 3, int colspan2 = 1)
		{

			if (label.Length > 0)
			{
				var cellLabel = new PdfPCell(new Phrase(label, font))
				{
					Colspan = colspan,
					HorizontalAlignment = PdfPCell.ALIGN_CENTER,
					VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
					Padding = 5
				};
				cellLabel.BackgroundColor = new iTextSharp.text.BaseColor(245, 245, 245);

				var cellLabel_ = cellLabel;

				if (topBorderThick) cellLabel_.BorderWidthTop = 1.5f;

				table.AddCell(cellLabel_);
			}

			string formattedValue = num_format(decimal.Parse(value.ToString()).ToString());


			var cellValue = new PdfPCell(new Phrase(formattedValue, font))
			{
				HorizontalAlignment = PdfPCell.ALIGN_CENTER,
				VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
				Colspan = colspan2,
				Padding = 5
			};
			cellValue.BackgroundColor = new iTextSharp.text.BaseColor(245, 245, 245);
			var cellValue_ = cellValue;

			if (topBorderThick) cellValue_.BorderWidthTop = 1.5f;


			table.AddCell(cellValue_);
		}




		/// <summary>
		/// Builds the totals area under the items from the header row in dt_bill_hdr, and from
		/// diff_qty for counts and 71. It adds remarks, the cost lines for 41 and 42, a main total,
		/// and for other bills the discount, tax, fees, a net or tax-inclusive line and an optional
		/// QR code. Each total sits in a nested two-column table placed after empty cells, so every
		/// row fills the table width.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_bill_footer(string p_tr_id, int offer_flag, Dictionary<string, string> ext_params, System.Data.DataTable dt_bill_hdr)
		{
			DB.fun fn = define_db();


			float defBorder = 0.1f;
			float defRightPadding = 5f;

			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", "Identity-H", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", "Identity-H", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(238, 238, 238);

			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);

			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 11, el.Font.Style, el.Font.Color);
			el.Font = arabicFont;
			Chunk el1 = new Chunk();
			iTextSharp.text.Font arabicFont2 = new iTextSharp.text.Font(baseFont1, 10, el1.Font.Style, el1.Font.Color);
			iTextSharp.text.Font arabicFont1 = new iTextSharp.text.Font(baseFont, 10, el.Font.Style, el.Font.Color);
			iTextSharp.text.Font arabicFont3 = new iTextSharp.text.Font(baseFont, 8, el.Font.Style, el.Font.Color);
			el1.Font = arabicFont2;

			// 6 columns by default, 5 for 4 and for any ext_params, and 3 for 7 without ext_params
			// and for 3. Each totals row below adds empty cells plus one nested table, so the
			// spans add up to this count.
			iTextSharp.text.pdf.PdfPTable itemTable = new iTextSharp.text.pdf.PdfPTable(6);
			if (offer_flag == 4 || ext_params != null)
				itemTable = new iTextSharp.text.pdf.PdfPTable(5);
			else if (offer_flag == 7 && ext_params == null)
				itemTable = new iTextSharp.text.pdf.PdfPTable(3);
			else if (offer_flag == 3)
				itemTable = new iTextSharp.text.pdf.PdfPTable(3);
			itemTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			itemTable.SpacingBefore = 10;
			itemTable.HorizontalAlignment = Element.ALIGN_LEFT;
			itemTable.WidthPercentage = 100;



			itemTable.DefaultCell.Border = 15;
			// Remarks come first, as one borderless line prefixed with "*** ".
			if (ext_params == null && dt_bill_hdr.Rows[0]["remarks"] != null && dt_bill_hdr.Rows[0]["remarks"].ToString().Length > 0)
			{

				var noBorderCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("*** " + dt_bill_hdr.Rows[0]["remarks"].ToString(), arabicFont1));
				noBorderCell.Colspan = 6;
				noBorderCell.HorizontalAlignment = Element.ALIGN_LEFT;
				set_cell_stype_1(noBorderCell, 0, HeaderBorderColor, 0, null);
				itemTable.AddCell(noBorderCell);
			}
			if (ext_params == null)
			{
				// Two blank rows of spacing, added only for bill documents, that is, without
				// ext_params.
				empty_rows(itemTable, 2);
			}

			if (offer_flag == 41 || offer_flag == 42)

			{

				// For 41 and 42, the first line shows amount_r minus cost_t, and only when that is
				// positive. For example, amount 1000 and cost_t 150 give 850 under the sum label.
				if (double.Parse(dt_bill_hdr.Rows[0]["amount_r"].ToString()) - double.Parse(dt_bill_hdr.Rows[0]["cost_t"].ToString()) > 0)
				{
					double amount_s; amount_s = double.Parse(dt_bill_hdr.Rows[0]["amount_r"].ToString()) - double.Parse(dt_bill_hdr.Rows[0]["cost_t"].ToString());

					// Three empty cells plus a nested table spanning three columns fill one
					// six-column row.
					empty_cells(itemTable, 3);
					iTextSharp.text.pdf.PdfPTable itemTable_t = new iTextSharp.text.pdf.PdfPTable(2);
					itemTable_t.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

					itemTable_t.DefaultCell.Border = 0;
					itemTable_t.HorizontalAlignment = Element.ALIGN_LEFT;




					var noBorderCell_t1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("المجموع : ", arabicFont2));
					noBorderCell_t1.Border = 12;
					noBorderCell_t1.HorizontalAlignment = Element.ALIGN_CENTER;
					noBorderCell_t1.Border = 12;
					set_cell_stype_1(noBorderCell_t1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
					itemTable_t.AddCell(noBorderCell_t1);

					var noBorderCell_t2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(amount_s.ToString()), arabicFont2));
					noBorderCell_t2.HorizontalAlignment = Element.ALIGN_CENTER;
					noBorderCell_t2.Border = 12;
					set_cell_stype_1(noBorderCell_t2, defBorder, HeaderBorderColor, defRightPadding, null);
					itemTable_t.AddCell(noBorderCell_t2);

					var noBorderCell_t = new iTextSharp.text.pdf.PdfPCell(itemTable_t);
					noBorderCell_t.Colspan = 3;
					itemTable.AddCell(noBorderCell_t);
				}

				// cost1 (direct costs), cost2 and cost3 (other costs) follow, each only when above
				// 0, each on its own row built the same way.
				if (double.Parse(dt_bill_hdr.Rows[0]["cost1"].ToString()) > 0)
				{

					empty_cells(itemTable, 3);
					iTextSharp.text.pdf.PdfPTable itemTable_t = new iTextSharp.text.pdf.PdfPTable(2);
					itemTable_t.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

					itemTable_t.DefaultCell.Border = 0;
					itemTable_t.HorizontalAlignment = Element.ALIGN_LEFT;

					var noBorderCell_t1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("تكاليف مباشرة : ", arabicFont2));
					noBorderCell_t1.Border = 12;
					noBorderCell_t1.HorizontalAlignment = Element.ALIGN_CENTER;
					noBorderCell_t1.Border = 12;
					set_cell_stype_1(noBorderCell_t1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
					itemTable_t.AddCell(noBorderCell_t1);

					var noBorderCell_t2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(dt_bill_hdr.Rows[0]["cost1"].ToString()), arabicFont2));
					noBorderCell_t2.HorizontalAlignment = Element.ALIGN_CENTER;
					noBorderCell_t2.Border = 12;
					set_cell_stype_1(noBorderCell_t2, defBorder, HeaderBorderColor, defRightPadding, null);
					itemTable_t.AddCell(noBorderCell_t2);

					var noBorderCell_t = new iTextSharp.text.pdf.PdfPCell(itemTable_t);
					noBorderCell_t.Colspan = 3;
					itemTable.AddCell(noBorderCell_t);
				}
				if (double.Parse(dt_bill_hdr.Rows[0]["cost2"].ToString()) > 0)
				{

					empty_cells(itemTable, 3);
					iTextSharp.text.pdf.PdfPTable itemTable_t = new iTextSharp.text.pdf.PdfPTable(2);
					itemTable_t.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

					itemTable_t.DefaultCell.Border = 0;
					itemTable_t.HorizontalAlignment = Element.ALIGN_LEFT;




					var noBorderCell_t1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("تكاليف صناعية غ.م : ", arabicFont2));
					noBorderCell_t1.Border = 12;
					noBorderCell_t1.HorizontalAlignment = Element.ALIGN_CENTER;
					set_cell_stype_1(noBorderCell_t1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
					itemTable_t.AddCell(noBorderCell_t1);

					var noBorderCell_t2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(dt_bill_hdr.Rows[0]["cost2"].ToString()), arabicFont2));
					noBorderCell_t2.HorizontalAlignment = Element.ALIGN_CENTER;
					noBorderCell_t2.Border = 12;
					set_cell_stype_1(noBorderCell_t2, defBorder, HeaderBorderColor, defRightPadding, null);
					itemTable_t.AddCell(noBorderCell_t2);

					var noBorderCell_t = new iTextSharp.text.pdf.PdfPCell(itemTable_t);
					noBorderCell_t.Colspan = 3;
					itemTable.AddCell(noBorderCell_t);
				}
				if (double.Parse(dt_bill_hdr.Rows[0]["cost3"].ToString()) > 0)
				{

					empty_cells(itemTable, 3);
					iTextSharp.text.pdf.PdfPTable itemTable_t = new iTextSharp.text.pdf.PdfPTable(2);
					itemTable_t.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

					itemTable_t.DefaultCell.Border = 0;
					itemTable_t.HorizontalAlignment = Element.ALIGN_LEFT;

					var noBorderCell_t1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("تكاليف أخرى : ", arabicFont2));
					noBorderCell_t1.Border = 12;
					noBorderCell_t1.HorizontalAlignment = Element.ALIGN_CENTER;
					noBorderCell_t1.Border = 12;
					set_cell_stype_1(noBorderCell_t1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
					itemTable_t.AddCell(noBorderCell_t1);

					var noBorderCell_t2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(dt_bill_hdr.Rows[0]["cost3"].ToString()), arabicFont2));
					noBorderCell_t2.HorizontalAlignment = Element.ALIGN_CENTER;
					noBorderCell_t2.Border = 12;
					set_cell_stype_1(noBorderCell_t2, defBorder, HeaderBorderColor, defRightPadding, null);
					itemTable_t.AddCell(noBorderCell_t2);

					var noBorderCell_t = new iTextSharp.text.pdf.PdfPCell(itemTable_t);
					noBorderCell_t.Colspan = 3;
					itemTable.AddCell(noBorderCell_t);
				}

				empty_cells(itemTable, 3);
				iTextSharp.text.pdf.PdfPTable itemTable_t1 = new iTextSharp.text.pdf.PdfPTable(2);
				itemTable_t1.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

				itemTable_t1.DefaultCell.Border = 0;
				itemTable_t1.HorizontalAlignment = Element.ALIGN_LEFT;
				string str = "";
				// The total operating costs line is printed when cost_t is above 0.
				if (double.Parse(dt_bill_hdr.Rows[0]["cost_t"].ToString()) > 0)
				{
					str = "إجمالي التكاليف التشغيلية: ";
				}


				if (str.Length > 0)
				{
					var noBorderCell_t1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(str, arabicFont2));
					noBorderCell_t1.Border = 12;
					noBorderCell_t1.HorizontalAlignment = Element.ALIGN_CENTER;
					set_cell_stype_1(noBorderCell_t1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
					itemTable_t1.AddCell(noBorderCell_t1);

					var noBorderCell_t2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(dt_bill_hdr.Rows[0]["cost_t"].ToString()), arabicFont2));
					noBorderCell_t2.HorizontalAlignment = Element.ALIGN_CENTER;
					noBorderCell_t2.Border = 12;
					set_cell_stype_1(noBorderCell_t2, defBorder, HeaderBorderColor, defRightPadding, null);
					itemTable_t1.AddCell(noBorderCell_t2);

					var noBorderCell_t = new iTextSharp.text.pdf.PdfPCell(itemTable_t1);
					noBorderCell_t.Colspan = 3;
					itemTable.AddCell(noBorderCell_t);
				}

			}
			// Main total row: three empty cells, or one for 7 and 3 without ext_params, then the
			// label and value table.
			if ((offer_flag != 7 && offer_flag != 3) || ext_params != null)
			{
				empty_cells(itemTable, 3);
			}
			else
			{
				empty_cells(itemTable, 1);
			}

			iTextSharp.text.pdf.PdfPTable itemTable1 = new iTextSharp.text.pdf.PdfPTable(2);
			itemTable1.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

			itemTable1.DefaultCell.Border = 0;
			itemTable1.HorizontalAlignment = Element.ALIGN_LEFT;

			// Label by flag: total cost for 4, grand total cost for 41 and 42, total quantity for
			// 3 and for 7 without ext_params, and total difference for 7 with ext_params and for
			// 71. Other flags keep the plain total label.
			string sum_t = "الإجمالي : ";
			switch (offer_flag)
			{
				case 4:
					sum_t = "إجمالي التكلفة :";
					break;

				case 41:
				case 42:
					sum_t = "إجمالي التكلفة الكلية :";
					break;

				case 3:
					sum_t = "إجمالي الكمية :";
					break;

				case 7:
					{
						if (ext_params == null)
						{
							sum_t = "إجمالي الكمية :";
						}

						else
						{
							sum_t = "إجمالي الفارق :";
						}
						break;
					}
				case 71:
					{

						sum_t = "إجمالي الفارق :";


						break;
					}
			}

			var noBorderCell_s1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(sum_t, arabicFont2));
			noBorderCell_s1.Border = 12;
			noBorderCell_s1.HorizontalAlignment = Element.ALIGN_CENTER;
			set_cell_stype_1(noBorderCell_s1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
			itemTable1.AddCell(noBorderCell_s1);

			// The value is diff_qty from print_bill_details for 71 and for 7 with ext_params, and
			// amount_r for 7 without ext_params, 41, 42 and 3. Otherwise it is amount_r +
			// d_amount_r - tax_amount_r - cost2_r; for example, amount 115, discount 0, tax 15 and
			// fees 0 give 100.
			double sum_all = 0;
			if (offer_flag == 71)
				sum_all = diff_qty;
			else

			if (offer_flag == 7)
			{
				if (ext_params == null)
				{
					sum_all = double.Parse(dt_bill_hdr.Rows[0]["amount_r"].ToString());
				}
				else
				{
					sum_all = diff_qty;
				}
			}
			else if (offer_flag == 41 || offer_flag == 42 || offer_flag == 3)
			{
				sum_all = double.Parse(dt_bill_hdr.Rows[0]["amount_r"].ToString());
			}
			else
			{
				sum_all = double.Parse(dt_bill_hdr.Rows[0]["amount_r"].ToString())
								  + double.Parse(dt_bill_hdr.Rows[0]["d_amount_r"].ToString())
						- double.Parse(dt_bill_hdr.Rows[0]["tax_amount_r"].ToString())
						- double.Parse(dt_bill_hdr.Rows[0]["cost2_r"].ToString());
			}
			var noBorderCell_s2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(sum_all.ToString()), arabicFont2));
			noBorderCell_s2.HorizontalAlignment = Element.ALIGN_CENTER;
			noBorderCell_s2.Border = 12;
			set_cell_stype_1(noBorderCell_s2, defBorder, HeaderBorderColor, defRightPadding, null);
			itemTable1.AddCell(noBorderCell_s2);


			var noBorderCell_s3 = new iTextSharp.text.pdf.PdfPCell(itemTable1);
			// Colspan is 2 in the three-column tables (one empty cell plus 2). Otherwise it is
			// NumberOfColumns - 3: 3 in a six-column table and 2 in a five-column one.
			if (offer_flag == 7 || offer_flag == 3)
			{
				noBorderCell_s3.Colspan = 2;
			}
			else if (itemTable.NumberOfColumns - 3 > 1)
			{
				noBorderCell_s3.Colspan = itemTable.NumberOfColumns - 3;
			}
			itemTable.AddCell(noBorderCell_s3);

			// Discount, tax, fees, the final line and the QR code appear only for flags not listed
			// here.
			switch (offer_flag)
			{
				case 3:
				case 4:
				case 7:
				case 41:
				case 42:
				case 71:
					break;

				default:
					{

						// Discount (d_amount_r), tax (tax_amount_r) and fees (cost2_r) each get
						// their own row, only when above 0.
						if (double.Parse(dt_bill_hdr.Rows[0]["d_amount_r"].ToString()) > 0)
						{
							empty_cells(itemTable, 3);
							iTextSharp.text.pdf.PdfPTable itemTable_tt = new iTextSharp.text.pdf.PdfPTable(2);
							itemTable_tt.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

							itemTable_tt.DefaultCell.Border = 0;
							itemTable_tt.HorizontalAlignment = Element.ALIGN_LEFT;




							var noBorderCell_t1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("الخصم : ", arabicFont2));
							noBorderCell_t1.Border = 12;
							noBorderCell_t1.HorizontalAlignment = Element.ALIGN_CENTER;
							noBorderCell_t1.Border = 12;
							set_cell_stype_1(noBorderCell_t1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
							itemTable_tt.AddCell(noBorderCell_t1);

							var noBorderCell_t2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(dt_bill_hdr.Rows[0]["d_amount_r"].ToString()), arabicFont2));
							noBorderCell_t2.HorizontalAlignment = Element.ALIGN_CENTER;
							noBorderCell_t2.Border = 12;
							set_cell_stype_1(noBorderCell_t2, defBorder, HeaderBorderColor, defRightPadding, null);
							itemTable_tt.AddCell(noBorderCell_t2);

							var noBorderCell_t = new iTextSharp.text.pdf.PdfPCell(itemTable_tt);
							noBorderCell_t.Colspan = 3;
							itemTable.AddCell(noBorderCell_t);
						}

						if (double.Parse(dt_bill_hdr.Rows[0]["tax_amount_r"].ToString()) > 0)
						{
							empty_cells(itemTable, 3);
							iTextSharp.text.pdf.PdfPTable itemTable_tt_2 = new iTextSharp.text.pdf.PdfPTable(2);
							itemTable_tt_2.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

							itemTable_tt_2.DefaultCell.Border = 0;
							itemTable_tt_2.HorizontalAlignment = Element.ALIGN_LEFT;


							var noBorderCell_t1_ = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("الضريبة : ", arabicFont2));
							noBorderCell_t1_.Border = 12;
							noBorderCell_t1_.HorizontalAlignment = Element.ALIGN_CENTER;

							set_cell_stype_1(noBorderCell_t1_, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
							itemTable_tt_2.AddCell(noBorderCell_t1_);

							var noBorderCell_t2_ = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(dt_bill_hdr.Rows[0]["tax_amount_r"].ToString()), arabicFont2));
							noBorderCell_t2_.HorizontalAlignment = Element.ALIGN_CENTER;
							noBorderCell_t2_.Border = 12;
							set_cell_stype_1(noBorderCell_t2_, defBorder, HeaderBorderColor, defRightPadding, null);
							itemTable_tt_2.AddCell(noBorderCell_t2_);

							var noBorderCell_t_ = new iTextSharp.text.pdf.PdfPCell(itemTable_tt_2);
							noBorderCell_t_.Colspan = 3;
							itemTable.AddCell(noBorderCell_t_);
						}

						if (double.Parse(dt_bill_hdr.Rows[0]["cost2_r"].ToString()) > 0)
						{
							empty_cells(itemTable, 3);
							var itemTable_tt_3 = new iTextSharp.text.pdf.PdfPTable(2);
							itemTable_tt_3.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

							itemTable_tt_3.DefaultCell.Border = 0;
							itemTable_tt_3.HorizontalAlignment = Element.ALIGN_LEFT;

							var noBorderCell_t1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("رسوم : ", arabicFont2));
							noBorderCell_t1.Border = 12;
							noBorderCell_t1.HorizontalAlignment = Element.ALIGN_CENTER;
							noBorderCell_t1.Border = 12;
							set_cell_stype_1(noBorderCell_t1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
							itemTable_tt_3.AddCell(noBorderCell_t1);

							var noBorderCell_t2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(dt_bill_hdr.Rows[0]["cost2_r"].ToString()), arabicFont2));
							noBorderCell_t2.HorizontalAlignment = Element.ALIGN_CENTER;
							noBorderCell_t2.Border = 12;
							set_cell_stype_1(noBorderCell_t2, defBorder, HeaderBorderColor, defRightPadding, null);
							itemTable_tt_3.AddCell(noBorderCell_t2);

							var noBorderCell_t = new iTextSharp.text.pdf.PdfPCell(itemTable_tt_3);
							noBorderCell_t.Colspan = 3;
							itemTable.AddCell(noBorderCell_t);
						}

						empty_cells(itemTable, 3);




						var itemTable_ttt = new iTextSharp.text.pdf.PdfPTable(2);
						itemTable_ttt.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

						itemTable_ttt.DefaultCell.Border = 0;
						itemTable_ttt.HorizontalAlignment = Element.ALIGN_LEFT;

						string sum_t1 = "";
						// sum_all12 repeats the main total. The test below adds tax, discount and
						// fees back, which gives amount_r + 2 x d_amount_r, so it holds when the
						// discount is 0; with non-zero tax, amount_r is then labelled total
						// including tax. Otherwise any non-zero discount, tax or fees labels it
						// net, and with all three zero no line is added. Example: amount 115,
						// discount 0 and tax 15 give 100 + 15 = 115, so the tax-inclusive label is
						// used.
						double sum_all12 = double.Parse(dt_bill_hdr.Rows[0]["amount_r"].ToString()) +
						double.Parse(dt_bill_hdr.Rows[0]["d_amount_r"].ToString()) -
						double.Parse(dt_bill_hdr.Rows[0]["tax_amount_r"].ToString())
						- double.Parse(dt_bill_hdr.Rows[0]["cost2_r"].ToString());
						if (double.Parse(dt_bill_hdr.Rows[0]["amount_r"].ToString()) == sum_all12 + double.Parse(dt_bill_hdr.Rows[0]["tax_amount_r"].ToString()) + double.Parse(dt_bill_hdr.Rows[0]["d_amount_r"].ToString()) + double.Parse(dt_bill_hdr.Rows[0]["cost2_r"].ToString())
							&& double.Parse(dt_bill_hdr.Rows[0]["tax_amount_r"].ToString()) != 0)
						{
							sum_t1 = "الإجمالي شامل الضريبة: ";

						}
						else if (double.Parse(dt_bill_hdr.Rows[0]["d_amount_r"].ToString()) != 0
							|| double.Parse(dt_bill_hdr.Rows[0]["tax_amount_r"].ToString()) != 0
							|| double.Parse(dt_bill_hdr.Rows[0]["cost2_r"].ToString()) != 0)
						{
							sum_t1 = "الصافي: ";
						}
						if (sum_t1.Length > 0)
						{
							var noBorderCell_t1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(sum_t1, arabicFont2));
							noBorderCell_t1.Border = 12;
							noBorderCell_t1.HorizontalAlignment = Element.ALIGN_CENTER;
							set_cell_stype_1(noBorderCell_t1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
							itemTable_ttt.AddCell(noBorderCell_t1);

							// The value under either label is amount_r itself.
							var noBorderCell_t2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(dt_bill_hdr.Rows[0]["amount_r"].ToString()), arabicFont2));
							noBorderCell_t2.HorizontalAlignment = Element.ALIGN_CENTER;
							noBorderCell_t2.Border = 12;
							set_cell_stype_1(noBorderCell_t2, defBorder, HeaderBorderColor, defRightPadding, null);
							itemTable_ttt.AddCell(noBorderCell_t2);

							var noBorderCell_t = new iTextSharp.text.pdf.PdfPCell(itemTable_ttt);
							noBorderCell_t.Colspan = 3;
							itemTable.AddCell(noBorderCell_t);
						}





						// The QR code is added only for flag 1 with qr_flag "1". The bytes from
						// fn.generate_qr are Base64-encoded, and that text is what the QR symbol
						// carries.
						if (dt_bill_hdr.Rows[0]["qr_flag"].ToString() == "1" && offer_flag == 1)
						{
							byte[] byt_t = fn.generate_qr(dt_bill_hdr.Rows[0]["comp_id"].ToString(), dt_bill_hdr.Rows[0]["id"].ToString(), dt_bill_hdr.Rows[0]["tr_type"].ToString());
							if (byt_t != null)
							{
								string base64String = Convert.ToBase64String(byt_t);
								QRCodeGenerator qgenerator = new QRCodeGenerator();
								// ECC level M, no forced UTF-8 or BOM, the default ECI mode, and
								// automatic version selection (-1).
								QRCodeData qCode_data = qgenerator.CreateQrCode(base64String, QRCodeGenerator.ECCLevel.M, false, false, QRCodeGenerator.EciMode.Default, -1);
								PngByteQRCode bitMapQrCode_ = new PngByteQRCode(qCode_data);
								// 20 pixels per module; the PNG is then scaled to fit 150 by 150
								// points.
								var qr_code_image = bitMapQrCode_.GetGraphic(20, true);

								// A blank row, then three empty cells and the QR image spanning
								// three columns.
								empty_rows(itemTable, 1);

								empty_cells(itemTable, 3);



								iTextSharp.text.Image pdflogo = iTextSharp.text.Image.GetInstance(qr_code_image);
								pdflogo.ScaleToFit(150, 150);


								var t_Cell = new iTextSharp.text.pdf.PdfPCell(pdflogo) { PaddingTop = 5 };
								t_Cell.Border = Rectangle.NO_BORDER;
								t_Cell.BorderColor = HeaderBorderColor;
								t_Cell.Colspan = 3;
								t_Cell.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
								itemTable.AddCell(t_Cell);




							}



						}
					}
					break;
			}


			return itemTable;


		}

		/// <summary>
		/// Builds the voucher or journal header. The row has three cells: the voucher number,
		/// account, description and cost centre; the title; and the date and amount. The query
		/// result is returned through dt. With bill_id "0", the two side cells are empty cells and
		/// only the title is printed.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_doc_header(string p_tr_id, string comp_id, string user_id, string bill_id,
			out System.Data.DataTable dt, string title_ = "", bool print_title = true)
		{
			DB.fun fn = define_db();
			// p_amount sums in times out, converted by curr_price over p_curr_price, with a zero
			// price counted as 1; for example, out 100, curr_price 3.75 and p_curr_price 1 give
			// 375. Only rows with in = 1 and the given bill_id are read. d_title selects the
			// "posted to accounts" wording for tr_type 5 and the "posted from accounts" wording
			// otherwise.
			string sSql = string.Format(@"SELECT distinct a.p_id as _id ,a.p_date::text p_date  ,
            (case when a.in=1 then sum((a.in*out 
            *(case when curr_price=0 then 1 else curr_price end ) 
            /(case when p_curr_price=0 then 1 else p_curr_price end ) 
            )) 
             else 0 end ) 
             p_amount 
            , a.p_remarks p_remarks , 
            (select h.code_name from currency h where h.id=a.p_curr_id)
curr_name, 
(select h.name from customers h where h.id=a.cash_id and h.comp_id=a.comp_id ) cash_name, 
(select h.name from tran_type h where h.id=a.tr_type) doc_type, 
            a.p_ref_no p_ref_no ,
(case when a.tr_type=5 then 'ويقيد إلى حسابات:-' else 'ويقيد من حسابات:-' end) d_title,a.tr_type
,COALESCE((select h.name from cc_customers h where h.id=(select bb.p_cc_cus_id from transactions_v bb
        where bb.p_id=a.p_id and bb.comp_id=a.comp_id and bb.p_cc_cus_id is not null) and h.comp_id=a.comp_id) ,'') cc_cus_id
             from transactions_v a   
             where  a.bill_id={3} and a.in=1 
	 and a.comp_id={0}
	 and check_user(a.r_user_id,{1})
	 and a.p_id={2}
          
     group by
a.p_id,a.comp_id,a.p_date,a.p_remarks,a.p_curr_id,a.p_ref_no,a.in ,a.cash_id,a.tr_type,a.p_cc_cus_id 
            order by p_date
desc,a.p_id desc ", sql_id(comp_id), sql_id(user_id), sql_id(p_tr_id), sql_id(bill_id));
			dt = fn.Get_Data(sSql);
			if (dt == null) return null;

			float defBorder = 0.1f;


			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", "Identity-H", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", "Identity-H", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));

			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 11, el.Font.Style, el.Font.Color);
			el.Font = arabicFont;
			iTextSharp.text.Font arabicFont1 = new iTextSharp.text.Font(baseFont, 8, el.Font.Style, el.Font.Color);

			Chunk el1 = new Chunk();
			iTextSharp.text.Font arabicFont2 = new iTextSharp.text.Font(baseFont1, 10, el1.Font.Style, el1.Font.Color);
			el1.Font = arabicFont2;

			iTextSharp.text.pdf.PdfPTable itemTable = new iTextSharp.text.pdf.PdfPTable(3);
			itemTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			itemTable.HorizontalAlignment = Element.ALIGN_LEFT;
			itemTable.WidthPercentage = 100;
			itemTable.SetWidths(new float[] { 35f, 30f, 35f });
			itemTable.DefaultCell.Border = 0;
			itemTable.SpacingBefore = 5;
			// For a real voucher (bill_id not "0"), the first cell lists the number and account,
			// then the description and cost centre when present.
			if (bill_id != "0")
			{



				var itemTable_t = new iTextSharp.text.pdf.PdfPTable(1);
				itemTable_t.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;

				itemTable_t.DefaultCell.Border = 0;




				add_phrase_table(itemTable_t, "رقم السند: ", dt.Rows[0]["p_ref_no"].ToString(), arabicFont,
	arabicFont2, 0, 0, -1);
				add_phrase_table(itemTable_t, "الحساب: ", dt.Rows[0]["cash_name"].ToString(), arabicFont,
	arabicFont2, 0, 0, -1);

				if (dt.Rows[0]["p_remarks"].ToString().Length > 0)
					add_phrase_table(itemTable_t, "البيان: ", dt.Rows[0]["p_remarks"].ToString(), arabicFont,
		arabicFont2, 0, 0, -1);
				if (dt.Rows[0].Table.Columns.Contains("cc_cus_id") && dt.Rows[0]["cc_cus_id"].ToString().Length > 0)
					add_phrase_table(itemTable_t, "مركز التكلفة : ", dt.Rows[0]["cc_cus_id"].ToString(), arabicFont,
		arabicFont2, 0, 0, -1);
				var noBorderCell_t = new iTextSharp.text.pdf.PdfPCell(itemTable_t);
				noBorderCell_t.Border = 0;
				noBorderCell_t.PaddingBottom = 10;
				itemTable.AddCell(noBorderCell_t);
			}
			else
			{


				empty_cells(itemTable, 1);


			}


			// Title: journal entry by default, receipt voucher for tr_type 5 and payment voucher
			// for 6. A caller's title replaces it only when bill_id is "0".
			string str2 = "قيد يومي";
			if (bill_id != "0")
			{
				if (dt.Rows[0]["tr_type"].ToString() == "5")
				{
					str2 = "سند قبض";
				}
				else if (dt.Rows[0]["tr_type"].ToString() == "6")
				{
					str2 = "سند صرف";
				}
			}
			if (title_.Length > 0 && bill_id== "0")
			{
				str2 = title_;
			}

			// With print_title false the middle cell is left out; GenerateAccount does this and
			// prints its title through header_cell instead.
			if (print_title)
			{
				iTextSharp.text.pdf.PdfPCell cell2 = new iTextSharp.text.pdf.PdfPCell(new Phrase(str2, arabicFont2));
				cell2.Border = 0;
				cell2.HorizontalAlignment = Element.ALIGN_CENTER;
				cell2.VerticalAlignment = Element.ALIGN_MIDDLE;
				;
				itemTable.AddCell(cell2);
			}




			if (bill_id != "0")
			{
				var sNum = new iTextSharp.text.pdf.PdfPTable(1);
				sNum.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
				sNum.DefaultCell.Border = Rectangle.NO_BORDER;
				sNum.HorizontalAlignment = Element.ALIGN_LEFT;

				Phrase cp = new Phrase();
				cp.Add(new Chunk("التاريخ: ", arabicFont2));
				cp.Add(new Chunk(dt.Rows[0]["p_date"].ToString(), arabicFont));

				iTextSharp.text.pdf.PdfPCell cell2_test = new iTextSharp.text.pdf.PdfPCell(cp);
				cell2_test.Border = 0;
				cell2_test.HorizontalAlignment = Element.ALIGN_CENTER;

				sNum.AddCell(cell2_test);

				cp = new Phrase();
				cp.Add(new Chunk("المبلغ: ", arabicFont2));
				// The amount is printed bold with padding spaces, followed by the currency code in
				// the smaller font.
				cp.Add(new Chunk("  " + num_format(dt.Rows[0]["p_amount"].ToString()) + "    ", arabicFont2));
				cp.Add(new Chunk(dt.Rows[0]["curr_name"].ToString(), arabicFont1));


				var cell3_test1 = new iTextSharp.text.pdf.PdfPCell(cp);
				cell3_test1.Border = 0;


				cell3_test1.HorizontalAlignment = Element.ALIGN_CENTER;
				sNum.AddCell(cell3_test1);

				var cell = new iTextSharp.text.pdf.PdfPCell(sNum);
				cell.Border = 0;
				cell.PaddingBottom = 10;
				cell.HorizontalAlignment = Element.ALIGN_LEFT;
				cell.VerticalAlignment = Element.ALIGN_MIDDLE; ;
				itemTable.AddCell(cell);
			}
			else
			{


				empty_cells(itemTable, 1);


			}

			return itemTable;


		}




		/// <summary>
		/// Builds the lines of a voucher from transactions_v rows with bill_id -3, leaving out rows
		/// whose cus_id equals cash_id. The cost centre column appears only when some row has one.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_doc_details(string p_tr_id, string comp_id, string user_id, System.Data.DataTable dt_bill_hdr)
		{
			DB.fun fn = define_db();
			comp_id = sql_id(comp_id);
			user_id = sql_id(user_id);
			p_tr_id = sql_id(p_tr_id);


			// Cheque details are appended to the remarks only when pay_id is not 0. In PostgreSQL,
			// concatenating text with a NULL cheque_no or cheque_date gives NULL, so COALESCE
			// drops that piece. Example: pay_id 2, remarks 'rent', cheque_no '55' and no date give
			// 'rent رقم الشيك:55'.
			string sSql = string.Format(@"select a.id id,a.p_id, b.id b_id,b.name::text cus_name,a.date_,a.out amount
,(case when a.pay_id=0 then a.remarks else a.remarks|| COALESCE(nullif(' رقم الشيك:'||a.cheque_no,null),'')
  ||COALESCE(nullif(' تاريخ الشيك:'||a.cheque_date,null),'')
  end) remarks ,c.code_name curr_name,a.p_ref_no,a.tr_type
,( ROW_NUMBER () OVER (order by a.id)) r_num
,COALESCE((select name from cc_customers where id=a.cc_cus_id and comp_id=a.comp_id),'') cc_cus_id
from transactions_v a,customers b,currency c,companies d 
where (a.cus_id=b.id or a.t_cus_id=b.id)
and b.comp_id=d.id and a.comp_id=d.id
and a.bill_id=-3 and a.cus_id!=a.cash_id
and a.curr_id=c.id
and a.comp_id={0}
and check_user(a.r_user_id,{1})
and a.p_id={2}
 order by a.id", comp_id, user_id, p_tr_id);
			DataTable dt = fn.Get_Data(sSql);
			if (dt == null) return null;

			float defBorder = 0.1f;
			float defRightPadding = 5f;

			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", "Identity-H", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", "Identity-H", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));

			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);

			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 11, el.Font.Style, el.Font.Color);
			el.Font = arabicFont;
			Chunk el1 = new Chunk();
			iTextSharp.text.Font arabicFont2 = new iTextSharp.text.Font(baseFont1, 10, el1.Font.Style, el1.Font.Color);
			el1.Font = arabicFont2;


			iTextSharp.text.pdf.PdfPTable itemTable = new iTextSharp.text.pdf.PdfPTable(5);

			// Counts rows with a non-empty cost centre; any such row adds a sixth column.
			string cc_index = dt.Select("cc_cus_id <> ''").Length.ToString();
			if (cc_index != "0")
			{
				itemTable = new iTextSharp.text.pdf.PdfPTable(6);
				itemTable.SetWidths(new float[] { 10f, 10f, 20f, 30f, 25f, 5f });


			}
			else
				itemTable.SetWidths(new float[] { 10f, 20f, 35f, 30f, 5f });
			itemTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			itemTable.HorizontalAlignment = Element.ALIGN_LEFT;
			itemTable.WidthPercentage = 100;
			itemTable.HeaderRows = 1;

			add_cell_table(itemTable, "م", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_LEFT, 0, 15);
			add_cell_table(itemTable, "إسم الحساب", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_LEFT, 0, 15);

			add_cell_table(itemTable, "البيان", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_LEFT, 0, 15);

			add_cell_table(itemTable, "المبلغ", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
			add_cell_table(itemTable, "العملة", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);

			if (cc_index != "0")
			{
				add_cell_table(itemTable, "مركز التكلفة", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
			}
			int cnt_ = itemTable.Rows.Count - 1;
			PdfPRow row_ = itemTable.Rows[cnt_];
			if (row_ != null)
				foreach (PdfPCell cell in row_.GetCells())
				{
					set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
				}
			// Each row holds the serial, account name, remarks, amount, currency and, when the
			// column exists, cost centre, and is then styled.
			foreach (DataRow row in dt.Rows)
			{


				add_cell_table(itemTable, row["r_num"].ToString(), arabicFont,
							null, Element.ALIGN_LEFT, 10, 15);

				Phrase cp = new Phrase();
				cp.Add(new Chunk(row["cus_name"].ToString(), arabicFont));

				var noBorderCell = new iTextSharp.text.pdf.PdfPCell(cp);
				noBorderCell.HorizontalAlignment = Element.ALIGN_LEFT;
				noBorderCell.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell);

				var noBorderCell11 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(row["remarks"].ToString(), arabicFont));
				noBorderCell11.HorizontalAlignment = Element.ALIGN_CENTER;
				noBorderCell11.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell11);


				var noBorderCell1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(row["amount"].ToString()), arabicFont));
				noBorderCell1.HorizontalAlignment = Element.ALIGN_CENTER;

				noBorderCell1.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell1);
				var noBorderCell12 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(row["curr_name"].ToString(), arabicFont));
				noBorderCell12.HorizontalAlignment = Element.ALIGN_CENTER;

				noBorderCell12.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell12);

				if (cc_index != "0")
				{
					add_cell_table(itemTable, row["cc_cus_id"].ToString(), arabicFont,
							null, Element.ALIGN_CENTER, 10, 15);
				}

				cnt_ = itemTable.Rows.Count - 1;
				row_ = itemTable.Rows[cnt_];
				if (row_ != null)
					foreach (PdfPCell cell in row_.GetCells())
					{
						set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, null);
					}



			}
			empty_rows(itemTable, 2);
			return itemTable;


		}


		/// <summary>
		/// Renders any DataTable as a table whose header rows repeat on each page: the optional
		/// headertable (company block), a title row and a heading row. report_id changes the rules.
		/// "1" hides f3 and f3_ and uses them to bold rows. "3" takes headings from the first data
		/// row and hides columns whose Visible extended property is false. "0" and "3" bold rows
		/// that pass the account-type tests below.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_dt_details(DataTable dt, string title_,
			string report_id, string footer, string comp_id, iTextSharp.text.pdf.PdfPTable headertable = null, List<string> footer_row = null)
		{

			if (dt == null) return null;

			float defBorder = 0.1f;
			float defRightPadding = 5f;

			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", "Identity-H", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", "Identity-H", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));

			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);

			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 11, el.Font.Style, el.Font.Color);
			el.Font = arabicFont;
			Chunk el1 = new Chunk();
			iTextSharp.text.Font arabicFont2 = new iTextSharp.text.Font(baseFont1, 10, el1.Font.Style, el1.Font.Color);
			el1.Font = arabicFont2;


			iTextSharp.text.pdf.PdfPTable itemTable = new iTextSharp.text.pdf.PdfPTable(dt.Columns.Count);
			int cols_ = dt.Columns.Count;
			// Report 1 drops two columns, f3 and f3_, which are read but get no cell.
			if (report_id == "1")
			{
				itemTable = new iTextSharp.text.pdf.PdfPTable(dt.Columns.Count - 2);
				cols_ = dt.Columns.Count - 2;
			}
			else if (report_id == "3")
			{

				// Report 3 counts columns with no Visible property or with Visible true; 6 columns
				// with 2 marked false give 4.
				cols_ = 0; foreach (DataColumn column_ in dt.Columns)
				{
					if (!column_.ExtendedProperties.ContainsKey("Visible") ||
							(bool)column_.ExtendedProperties["Visible"] == true)
						cols_ = cols_ + 1;
				}
				itemTable = new iTextSharp.text.pdf.PdfPTable(cols_);
			}
			itemTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			itemTable.HorizontalAlignment = Element.ALIGN_LEFT;
			itemTable.WidthPercentage = 100;

			// All columns get equal widths; with 5 columns, each gets 20 percent.
			var widths = Enumerable.Repeat(100f / cols_, cols_).ToArray();
			itemTable.SetWidths(widths);
			itemTable.DefaultCell.Border = 15;



			// The company block, title and heading rows repeat on every page; without headertable,
			// only the last two repeat.
			itemTable.HeaderRows = headertable == null ? 2 : 3;
			if (headertable != null)
			{
				var noBorderCell_ = new iTextSharp.text.pdf.PdfPCell(headertable);
				noBorderCell_.Colspan = dt.Columns.Count;
				noBorderCell_.HorizontalAlignment = Element.ALIGN_CENTER;
				itemTable.AddCell(noBorderCell_);
			}



			Phrase cp = new Phrase();
			cp.Add(new Chunk(title_, arabicFont2));
			var noBorderCell = new iTextSharp.text.pdf.PdfPCell(cp);
			noBorderCell.Colspan = dt.Columns.Count;
			noBorderCell.HorizontalAlignment = Element.ALIGN_CENTER;
			noBorderCell.BackgroundColor = TableHeaderBackGroundColor;
			itemTable.AddCell(noBorderCell);

			// For report 3, the first data row supplies the headings and is skipped in the row
			// loop.
			if (report_id != "3")
			{
				foreach (DataColumn header in dt.Columns)
				{
					if (report_id == "1")
					{
						if (header.ColumnName == "f3" || header.ColumnName == "f3_") continue;


					}

					cp = new Phrase();
					cp.Add(new Chunk(header.Caption, arabicFont2));
					var cell_hdr = new iTextSharp.text.pdf.PdfPCell(cp);

					cell_hdr.BackgroundColor = TableHeaderBackGroundColor;
					itemTable.AddCell(cell_hdr);


				}
			}
			else
			{
				foreach (DataColumn column in dt.Columns)
				{
					if (!column.ExtendedProperties.ContainsKey("Visible") || (bool)column.ExtendedProperties["Visible"] == true)
					{
						cp = new Phrase();
						cp.Add(new Chunk(dt.Rows[0][column].ToString(), arabicFont2));
						var cell_hdr = new iTextSharp.text.pdf.PdfPCell(cp);
						cell_hdr.BackgroundColor = TableHeaderBackGroundColor;
						itemTable.AddCell(cell_hdr);
					}

				}

			}


			bool chk_ = false;

			int rowIndex = 0;
			foreach (DataRow row in dt.Rows)
			{
				rowIndex++;
				if (report_id == "3" && rowIndex == 1)
					continue;
				chk_ = false;

				// A row is bold when any of these holds: the Arabic account-type column or
				// acc_type equals رئيسي; the table has cr_l and f7 is empty; or the table has cr_l
				// and f5 is "1".
				if (report_id == "0" || report_id == "3")
				{
					if (dt.Columns.Contains("نوع الحساب") && row["نوع الحساب"].ToString() == "رئيسي" ||
						(dt.Columns.Contains("acc_type") && row["acc_type"].ToString() == "رئيسي") ||
						(dt.Columns.Contains("cr_l") && dt.Columns.Contains("f7") && row["f7"].ToString() == "" || (dt.Columns.Contains("cr_l") && dt.Columns.Contains("f5") && row["f5"].ToString() == "1")))
					{
						chk_ = true;
					}
					else
					{
						chk_ = false;
					}
				}


				foreach (DataColumn dc in dt.Columns)
				{
					// For report 1, f3 or f3_ equal to "1" turns bold on, and any other value
					// turns it off. The change affects only the columns after it in column order,
					// and the f3 column itself gets no cell.
					if (report_id == "1")
					{
						if (dc.ColumnName == "f3" || dc.ColumnName == "f3_")
						{
							if (row[dc].ToString() == "1")
								chk_ = true;
							else
								chk_ = false;
							continue;
						}
					}
					// Hidden report 3 columns get no cell. A hidden f5 equal to "1" turns bold on
					// for the columns after it.
					if (report_id == "3" && dc.ExtendedProperties.ContainsKey("Visible") && (bool)dc.ExtendedProperties["Visible"] == false)

					{
						if (dc.ColumnName == "f5" && row[dc].ToString() == "1")
							chk_ = true;

					}
					else
					{
						Phrase cp_ = new Phrase();
						// Numeric values go through num_format, except the id-like columns listed
						// below. Those print raw, so an id or phone number gets no group
						// separators and no trimmed zeros.
						if (row[dc].GetType() == typeof(decimal) || row[dc].GetType() == typeof(int)

							|| PrileRex.Services.ExternalService.IsNumeric(row[dc])


							)

						{
							if (new string[] { "acc_no_ref", "gsm", "phone", "id", "acc_no" }.Contains(dc.ColumnName))
							{
								cp_.Add(new Chunk(row[dc].ToString(), chk_ ? arabicFont2 : arabicFont));
							}
							else
							{
								cp_.Add(new Chunk(num_format(row[dc].ToString()), chk_ ? arabicFont2 : arabicFont));
							}
						}
						else
						{
							cp_.Add(new Chunk(row[dc].ToString(), chk_ ? arabicFont2 : arabicFont));
						}

						var noBorderCell_ = new iTextSharp.text.pdf.PdfPCell(cp_);
						noBorderCell_.HorizontalAlignment = Element.ALIGN_LEFT;

						noBorderCell_.PaddingLeft = 10;
						itemTable.AddCell(noBorderCell_);


					}

				}

				int cnt_ = itemTable.Rows.Count - 1;
				PdfPRow row_ = itemTable.Rows[cnt_];
				if (row_ != null)
					foreach (PdfPCell cell in row_.GetCells())
					{
						set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, null);
					}


			}
			// footer_row values become borderless bold cells, placed one after another, with
			// numeric values formatted. They fill columns in order, so a list as long as the
			// column count makes one row.
			if (footer_row != null)
			{
				foreach (string footer_ in footer_row)
				{
					string footer_t = footer_;
					if (PrileRex.Services.ExternalService.IsNumeric(footer_t))
					{
						footer_t = num_format(footer_t);
					}
					cp = new Phrase();
					cp.Add(new Chunk(footer_t, arabicFont2));
					var noBorderCell_ = new iTextSharp.text.pdf.PdfPCell(cp);

					noBorderCell_.HorizontalAlignment = Element.ALIGN_LEFT;

					noBorderCell_.Border = Rectangle.NO_BORDER;
					noBorderCell_.PaddingLeft = 10;

					itemTable.AddCell(noBorderCell_);

				}

			}
			// A non-empty footer text becomes one full-width borderless row.
			if (footer.Length > 0)
			{
				var noBorderCell_footer = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(footer, arabicFont));
				noBorderCell_footer.Colspan = cols_;

				noBorderCell_footer.HorizontalAlignment = Element.ALIGN_LEFT;
				set_cell_stype_1(noBorderCell_footer, 0, HeaderBorderColor, 0, null);
				itemTable.AddCell(noBorderCell_footer);

			}

			empty_rows(itemTable, 2);
			return itemTable;


		}

		/// <summary>
		/// Returns each distinct curr_name value once. Field&lt;string&gt; needs a string column
		/// and yields null for DBNull.
		/// </summary>
		public List<string> get_curr_list(System.Data.DataTable dt)
		{
			List<string> lst_t = new List<string>();
			IEnumerable<string> distinctValues = dt.AsEnumerable()
				.Select(row => row.Field<string>("curr_name")).Distinct();

			foreach (string value in distinctValues)
			{
				lst_t.Add(value);
			}
			return lst_t;
		}

		/// <summary>
		/// Builds an account statement, or a cost centre statement when cc is true, from a database
		/// function's rows. One table is built per currency, each with its own currency caption,
		/// headings, rows, totals and closing balance. The tables are stacked in a single-column
		/// outer table.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_account_details(string p_cus_id, string comp_id, string f_date, string t_date,
			string curr_id, System.Data.DataTable dt_bill_hdr, bool cc = false)
		{
			DB.fun fn = define_db();
			p_cus_id = sql_id(p_cus_id);
			comp_id = sql_id(comp_id);
			if (curr_id != null && curr_id.Length > 0)
				curr_id = sql_id(curr_id);

			int round_ = get_web_conf("round");
			// Dates go into the SQL as quoted literals, so single quotes are doubled. A null date
			// becomes an empty literal.
			string f_date_sql = f_date?.Replace("'", "''");
			string t_date_sql = t_date?.Replace("'", "''");
			// Amounts come back rounded to the "round" setting through trim_zero. When curr_id is
			// given, only that currency's rows are kept.
			string sSql = string.Format(@"select  a.id as _id,(select distinct bb.name from cc_transactions aa, cc_customers bb 
                where (bb.id=aa.cc_cus_id or bb.id=aa.p_cc_cus_id) and aa.tr_id=a.id) cc_name
                ,trim_zero(round(a.cr,{4})) cr,trim_zero(round(a.db,{4})) db,trim_zero(round(a.bal,{4})) bal
                ,a.date_,a.p_id,a.other_account,a.bill_tr_type,a.doc_type,a.org_remarks,a.curr_name from 
get_account_det({0}, {1}, '{2}', '{3}') a " + ((curr_id != null && curr_id.Length > 0) ? " where a.curr_id=" + curr_id : " "), p_cus_id, comp_id, f_date_sql, t_date_sql, round_);
if(cc)
			{
				// Cost centre variant: reads get_cc_account_det and adds f_name, which is shown in
				// an extra account column.
				sSql = string.Format(@"  select  a.id as _id,(select bb.name from cc_transactions aa, cc_customers bb 
                where (bb.id=aa.cc_cus_id or bb.id=aa.p_cc_cus_id) and aa.tr_id=a.id) cc_name
                ,trim_zero(round(a.cr,{4})) cr,trim_zero(round(a.db,{4})) db,trim_zero(round(a.bal,{4})) bal
                ,a.date_,a.p_id,a.other_account,a.bill_tr_type,a.doc_type,a.org_remarks,a.curr_name,a.f_name from 
get_cc_account_det({0}, {1}, '{2}', '{3}') a " + ((curr_id != null && curr_id.Length > 0) ? " where a.curr_id=" + curr_id : " "), p_cus_id, comp_id, f_date_sql, t_date_sql, round_);

			}
			DataTable dt = fn.Get_Data(sSql);
			if (dt == null) return null;

			float defBorder = 0.1f;
			float defRightPadding = 0f;
			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", "Identity-H", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", "Identity-H", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));

			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);

			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 10, el.Font.Style, el.Font.Color);
			el.Font = arabicFont;
			Chunk el1 = new Chunk();
			iTextSharp.text.Font arabicFont2 = new iTextSharp.text.Font(baseFont1, 10, el1.Font.Style, el1.Font.Color);
			el1.Font = arabicFont2;

			// Outer one-column table from get_main_table with its defaults: no repeated header
			// rows, and SplitLate true.
			iTextSharp.text.pdf.PdfPTable headerTable = get_main_table();
			string des = "";
			double c_r = 0;
			double d_b = 0;
			iTextSharp.text.pdf.PdfPTable itemTable = new iTextSharp.text.pdf.PdfPTable(7);


			itemTable.SetWidths(new float[7] { 15f, 10f, 10f, 20f, 15f, 10f, 15f });
			if (cc) {
				itemTable = new iTextSharp.text.pdf.PdfPTable(8);
				itemTable.SetWidths(new float[8] { 15f, 10f, 10f, 20f, 10f,10f,13f,12f});

			}




			itemTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			itemTable.HorizontalAlignment = Element.ALIGN_LEFT;
			itemTable.WidthPercentage = 100;
			itemTable.SplitLate = false;



			List<string> lst = get_curr_list(dt);


			// One table per currency. c_r and d_b are reset at the end of each pass, so totals do
			// not carry over between currencies.
			for (int i = 0; i < lst.Count; i++)
			{
				des = lst[i].ToString();

				itemTable = new iTextSharp.text.pdf.PdfPTable(7);
				itemTable.SetWidths(new float[7] { 15f, 10f, 10f, 20f, 15f, 10f, 15f });

				if (cc)
				{
					itemTable = new iTextSharp.text.pdf.PdfPTable(8);
					itemTable.SetWidths(new float[8] { 15f, 10f, 10f, 20f, 10f, 10f, 13f, 12f });

				}
				itemTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
				itemTable.HorizontalAlignment = Element.ALIGN_LEFT;
				itemTable.WidthPercentage = 100;
				// The currency caption row and the heading row repeat when a currency's table
				// spans pages.
				itemTable.HeaderRows = 2;
				itemTable.SplitLate = false;


				Phrase cp = new Phrase();
				cp.Add(new Chunk("العملة: ", arabicFont2));
				cp.Add(new Chunk(des, arabicFont));

				// Caption row: empty cells spanning 6 columns, or 7 with cc, then the caption in
				// the last column.
				empty_cells(itemTable, cc ? 7 : 6);
				var noBorderCell_ = new iTextSharp.text.pdf.PdfPCell(cp);
				noBorderCell_.Border = Rectangle.NO_BORDER;
				noBorderCell_.HorizontalAlignment = Element.ALIGN_CENTER;
				itemTable.AddCell(noBorderCell_);









				itemTable.DefaultCell.Border = 15;
				var cp1 = new PdfPCell(new Phrase("التاريخ", arabicFont2));
				cp1.HorizontalAlignment = Element.ALIGN_LEFT;
				cp1.BackgroundColor = TableHeaderBackGroundColor;
				itemTable.AddCell(cp1);
				if (cc) {
					cp1 = new PdfPCell(new Phrase("الحساب", arabicFont2));
					cp1.BackgroundColor = TableHeaderBackGroundColor;
					cp1.HorizontalAlignment = Element.ALIGN_CENTER;
					itemTable.AddCell(cp1);
				}



				var cp11 = new PdfPCell(new Phrase("رقم المستند", arabicFont2));
				cp11.BackgroundColor = TableHeaderBackGroundColor;
				cp11.HorizontalAlignment = Element.ALIGN_CENTER;
				itemTable.AddCell(cp11);
				cp11 = new PdfPCell(new Phrase("نوع المستند", arabicFont2));
				cp11.BackgroundColor = TableHeaderBackGroundColor;
				cp11.HorizontalAlignment = Element.ALIGN_CENTER;
				itemTable.AddCell(cp11);


				cp11 = new PdfPCell(new Phrase("التفاصيل", arabicFont2));
				cp11.BackgroundColor = TableHeaderBackGroundColor;
				cp11.HorizontalAlignment = Element.ALIGN_CENTER;
				itemTable.AddCell(cp11);
				cp11 = new PdfPCell(new Phrase("مدين", arabicFont2));
				cp11.BackgroundColor = TableHeaderBackGroundColor;
				cp11.HorizontalAlignment = Element.ALIGN_CENTER;
				itemTable.AddCell(cp11);
				cp11 = new PdfPCell(new Phrase("دائن", arabicFont2));
				cp11.BackgroundColor = TableHeaderBackGroundColor;
				cp11.HorizontalAlignment = Element.ALIGN_CENTER;
				itemTable.AddCell(cp11);
				cp11 = new PdfPCell(new Phrase("الرصيد", arabicFont2));
				cp11.BackgroundColor = TableHeaderBackGroundColor;
				cp11.HorizontalAlignment = Element.ALIGN_CENTER;
				itemTable.AddCell(cp11);
				int cnt_ = itemTable.Rows.Count - 1;
				PdfPRow row_ = itemTable.Rows[cnt_];
				if (row_ != null)
					foreach (PdfPCell cell in row_.GetCells())
					{
						set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
					}


				// The full result is scanned once per currency, and only rows of this currency are
				// printed.
				foreach (DataRow row in dt.Rows)

				{
					if (des == row["curr_name"].ToString())
					{
						Phrase cp2 = new Phrase();

						// date_ is printed as yyyy-MM-dd; Convert.ToDateTime throws on DBNull.
						DateTime dd = System.Convert.ToDateTime(row["date_"]);
						cp2.Add(new Chunk(dd.ToString("yyyy-MM-dd"), arabicFont));
						var cp1_row = new PdfPCell(cp2);


						cp1_row.HorizontalAlignment = Element.ALIGN_LEFT;
						cp1_row.VerticalAlignment = Element.ALIGN_MIDDLE;
						itemTable.AddCell(cp1_row);



						if (cc)
						{
							var cp_ = new PdfPCell(new Phrase(row["f_name"].ToString(), arabicFont));
							cp_.HorizontalAlignment = Element.ALIGN_CENTER;

							itemTable.AddCell(cp_);
						}


						var cp11_row = new PdfPCell(new Phrase(row["p_id"].ToString(), arabicFont));
						cp11_row.HorizontalAlignment = Element.ALIGN_CENTER;
						cp11_row.VerticalAlignment = Element.ALIGN_MIDDLE;
						itemTable.AddCell(cp11_row);

						cp11_row = new PdfPCell(new Phrase(row["doc_type"].ToString(), arabicFont));
						cp11_row.HorizontalAlignment = Element.ALIGN_CENTER;
						cp11_row.VerticalAlignment = Element.ALIGN_MIDDLE;
						itemTable.AddCell(cp11_row);


						cp11_row = new PdfPCell(new Phrase(row["org_remarks"].ToString(), arabicFont));
						cp11_row.HorizontalAlignment = Element.ALIGN_CENTER;
						cp11_row.VerticalAlignment = Element.ALIGN_MIDDLE;
						itemTable.AddCell(cp11_row);







						// cr is added to c_r and printed in the column headed مدين; db is added to
						// d_b and printed under دائن. Both use num_format2, so zero shows blank,
						// while bal uses num_format.
						c_r = c_r + double.Parse(row["cr"].ToString());
						d_b = d_b + double.Parse(row["db"].ToString());
						cp11_row = new PdfPCell(new Phrase(num_format2(row["cr"].ToString()), arabicFont));
						cp11_row.HorizontalAlignment = Element.ALIGN_CENTER;
						cp11_row.VerticalAlignment = Element.ALIGN_MIDDLE;
						itemTable.AddCell(cp11_row);

						cp11_row = new PdfPCell(new Phrase(num_format2(row["db"].ToString()), arabicFont));
						cp11_row.HorizontalAlignment = Element.ALIGN_CENTER;
						cp11_row.VerticalAlignment = Element.ALIGN_MIDDLE;
						itemTable.AddCell(cp11_row);
						cp11_row = new PdfPCell(new Phrase(num_format(row["bal"].ToString()), arabicFont));
						cp11_row.HorizontalAlignment = Element.ALIGN_CENTER;
						cp11_row.VerticalAlignment = Element.ALIGN_MIDDLE;
						itemTable.AddCell(cp11_row);
						cnt_ = itemTable.Rows.Count - 1;
						row_ = itemTable.Rows[cnt_];
						if (row_ != null)
							foreach (PdfPCell cell in row_.GetCells())
							{
								set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, null);
							}




					}
				}




				// Totals row: empty cells (3, or 4 with cc) under the leading columns, then the
				// label under details, the two sums, and one empty cell under balance.
				empty_cells(itemTable, cc ? 4 : 3);
				string sum_t = "إجمالي العمليات :";
				var noBorderCell_t1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(sum_t, arabicFont2));
				noBorderCell_t1.Border = 12;
				noBorderCell_t1.HorizontalAlignment = Element.ALIGN_CENTER;
				set_cell_stype_1(noBorderCell_t1, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
				itemTable.AddCell(noBorderCell_t1);





				var noBorderCell_s2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(c_r.ToString()), arabicFont2));
				noBorderCell_s2.HorizontalAlignment = Element.ALIGN_CENTER;
				noBorderCell_s2.Border = 12;
				set_cell_stype_1(noBorderCell_s2, defBorder, HeaderBorderColor, defRightPadding, null);
				itemTable.AddCell(noBorderCell_s2);



				noBorderCell_s2 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(d_b.ToString()), arabicFont2));
				noBorderCell_s2.HorizontalAlignment = Element.ALIGN_CENTER;
				noBorderCell_s2.Border = 12;
				set_cell_stype_1(noBorderCell_s2, defBorder, HeaderBorderColor, defRightPadding, null);
				itemTable.AddCell(noBorderCell_s2);



				empty_cells(itemTable, 1);

				string t_ = "";

				// b_ is c_r minus d_b. A positive value gets the مدين label, and zero or negative
				// gets دائن. Example: 500 and 200 give مدين with 300 and the currency; 100 and 250
				// give -150 with دائن.
				double b_ = c_r - d_b;
				if (b_ > 0)
				{
					t_ = "مدين";
				}
				else
				{
					t_ = "دائن";
				}
				empty_cells(itemTable, cc ? 4 : 3);

				var noBorderCell_s22 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(t_ + " " + num_format(b_.ToString()) + " " + des, arabicFont2));
				set_cell_stype_1(noBorderCell_s22, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);

				noBorderCell_s22.HorizontalAlignment = Element.ALIGN_CENTER;
				// After the same leading empty cells, the closing balance cell spans the details,
				// debit and credit columns; one empty cell under balance completes the row.
				noBorderCell_s22.Colspan = 3;
				itemTable.AddCell(noBorderCell_s22);

				empty_cells(itemTable, 1);
				c_r = 0;
				d_b = 0;
				iTextSharp.text.pdf.draw.LineSeparator line = new iTextSharp.text.pdf.draw.LineSeparator(defBorder, 100, HeaderBorderColor, Element.ALIGN_LEFT, 1);




				// Each currency table becomes one cell of the outer single-column table.
				headerTable.AddCell(itemTable);



				empty_rows(itemTable, 1);
			}






			return headerTable;


		}





		/// <summary>
		/// Builds journal-entry lines from transactions_v rows with bill_id -2, with a cost centre
		/// column when some row has one.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_daily_details(string p_tr_id, string comp_id, string user_id, System.Data.DataTable dt_bill_hdr)
		{
			DB.fun fn = define_db();
			comp_id = sql_id(comp_id);
			user_id = sql_id(user_id);
			p_tr_id = sql_id(p_tr_id);


			// cr_amount takes out when in is 1, and db_amount takes out when in is -1. The other
			// side of each row is 0.
			string sSql = string.Format(@"select a.id id,a.p_id, b.id b_id,b.name::text cus_name,a.date_,a.out amount,
(case when a.in=1 then a.out else 0 end) cr_amount,
(case when a.in=-1 then a.out else 0 end) db_amount
,a.remarks ,c.code_name curr_name,a.p_ref_no,a.tr_type
,( ROW_NUMBER () OVER (order by a.id)) r_num
,COALESCE((select name from cc_customers where id=a.cc_cus_id and comp_id=a.comp_id),'') cc_cus_id
from transactions_v a,customers b,currency c,companies d 
where (a.cus_id=b.id or a.t_cus_id=b.id)
and b.comp_id=d.id
and a.comp_id=d.id
and a.bill_id=-2 
and a.curr_id=c.id
and a.comp_id={0}
and check_user(a.r_user_id,{1})
and a.p_id={2}
 order by a.id", comp_id, user_id, p_tr_id);
			DataTable dt = fn.Get_Data(sSql);
			if (dt == null) return null;

			float defBorder = 0.1f;
			float defRightPadding = 5f;

			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", "Identity-H", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", "Identity-H", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));

			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);

			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 11, el.Font.Style, el.Font.Color);
			el.Font = arabicFont;
			Chunk el1 = new Chunk();
			iTextSharp.text.Font arabicFont2 = new iTextSharp.text.Font(baseFont1, 10, el1.Font.Style, el1.Font.Color);
			el1.Font = arabicFont2;


			iTextSharp.text.pdf.PdfPTable itemTable = new iTextSharp.text.pdf.PdfPTable(6);
			// Same cost centre test as print_doc_details: any non-empty name adds a seventh
			// column.
			string cc_index = dt.Select("cc_cus_id <> ''").Length.ToString();
			if (cc_index != "0")
			{
				itemTable = new iTextSharp.text.pdf.PdfPTable(7);
				itemTable.SetWidths(new float[] { 10f, 20f, 15f, 15f, 15f, 20f, 5f });


			}
			else
				itemTable.SetWidths(new float[] { 25f, 15f, 15f, 15f, 25f, 5f });
			itemTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			itemTable.HorizontalAlignment = Element.ALIGN_LEFT;
			itemTable.WidthPercentage = 100;
			itemTable.HeaderRows = 1;

			add_cell_table(itemTable, "م", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_LEFT, 0, 15);
			add_cell_table(itemTable, "إسم الحساب", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_LEFT, 0, 15);

			add_cell_table(itemTable, "مدين", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
			add_cell_table(itemTable, "دائن", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
			add_cell_table(itemTable, "العملة", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
			add_cell_table(itemTable, "التفاصيل", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
			if (cc_index != "0")
			{
				add_cell_table(itemTable, "مركز التكلفة", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_CENTER, 0, 15);
			}
			int cnt_ = itemTable.Rows.Count - 1;
			PdfPRow row_ = itemTable.Rows[cnt_];
			if (row_ != null)
				foreach (PdfPCell cell in row_.GetCells())
				{
					set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
				}
			foreach (DataRow row in dt.Rows)
			{


				add_cell_table(itemTable, row["r_num"].ToString(), arabicFont,
							null, Element.ALIGN_LEFT, 10, 15);

				Phrase cp = new Phrase();
				cp.Add(new Chunk(row["cus_name"].ToString(), arabicFont));

				var noBorderCell = new iTextSharp.text.pdf.PdfPCell(cp);
				noBorderCell.HorizontalAlignment = Element.ALIGN_LEFT;
				noBorderCell.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell);

				// cr_amount fills the column headed مدين and db_amount the one headed دائن.
				// num_format prints 0 for the side that is unused.
				var noBorderCell1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(row["cr_amount"].ToString()), arabicFont));
				noBorderCell1.HorizontalAlignment = Element.ALIGN_CENTER;

				noBorderCell1.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell1);


				noBorderCell1 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(num_format(row["db_amount"].ToString()), arabicFont));
				noBorderCell1.HorizontalAlignment = Element.ALIGN_CENTER;

				noBorderCell1.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell1);


				var noBorderCell12 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(row["curr_name"].ToString(), arabicFont));
				noBorderCell12.HorizontalAlignment = Element.ALIGN_CENTER;

				noBorderCell12.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell12);



				var noBorderCell11 = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(row["remarks"].ToString(), arabicFont));
				noBorderCell11.HorizontalAlignment = Element.ALIGN_CENTER;
				noBorderCell11.PaddingLeft = 10;
				itemTable.AddCell(noBorderCell11);

				if (cc_index != "0")
				{
					add_cell_table(itemTable, row["cc_cus_id"].ToString(), arabicFont,
							null, Element.ALIGN_CENTER, 10, 15);
				}

				cnt_ = itemTable.Rows.Count - 1;
				row_ = itemTable.Rows[cnt_];
				if (row_ != null)
					foreach (PdfPCell cell in row_.GetCells())
					{
						set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, null);
					}



			}
			empty_rows(itemTable, 2);
			return itemTable;


		}



		/// <summary>
		/// Lists the exchange rates tied to a voucher, using the query text from
		/// ExternalService.GetCurrPrice_query. The ids are parsed with int.Parse, so non-numeric
		/// text throws FormatException. Returns null when there are no rows, and GenerateDoc then
		/// leaves the table out.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable print_curr_price(string p_tr_id, string comp_id, string user_id, string bill_id)
		{
			DB.fun fn = define_db();
			string sSql = PrileRex.Services.ExternalService.GetCurrPrice_query(5, int.Parse(bill_id), int.Parse(user_id), int.Parse(p_tr_id), true);
			DataTable dt = fn.Get_Data(sSql);
			if (dt == null || dt.Rows.Count == 0) return null;

			float defBorder = 0.1f;
			float defRightPadding = 5f;

			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", "Identity-H", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", "Identity-H", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));

			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);

			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 10, el.Font.Style, el.Font.Color);

			Chunk el1 = new Chunk();
			iTextSharp.text.Font arabicFont1 = new iTextSharp.text.Font(baseFont, 11, el1.Font.Style, el1.Font.Color);

			el1.Font = arabicFont1;

			Chunk el2 = new Chunk();
			iTextSharp.text.Font arabicFont2 = new iTextSharp.text.Font(baseFont1, 10, el2.Font.Style, el2.Font.Color);

			el2.Font = arabicFont2;

			iTextSharp.text.pdf.PdfPTable itemTable = new iTextSharp.text.pdf.PdfPTable(3);
			itemTable.SetWidths(new float[] { 50f, 20f, 30f });
			itemTable.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			itemTable.HorizontalAlignment = Element.ALIGN_LEFT;
			itemTable.WidthPercentage = 100;


			var noBorderCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("* سعر الصرف", arabicFont));
			noBorderCell.Colspan = 3;
			noBorderCell.HorizontalAlignment = Element.ALIGN_LEFT;
			set_cell_stype_1(noBorderCell, 0, HeaderBorderColor, 0, null);
			itemTable.AddCell(noBorderCell);
			add_cell_table(itemTable, "العملة", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_LEFT, 0, 15);
			add_cell_table(itemTable, "سعر الصرف", arabicFont2, TableHeaderBackGroundColor, Element.ALIGN_LEFT, 0, 15);
			// The third column stays blank; one empty cell per row completes each three-cell row.
			empty_cells(itemTable, 1);
			int cnt_ = itemTable.Rows.Count - 1;
			PdfPRow row_ = itemTable.Rows[cnt_];
			if (row_ != null)
				foreach (PdfPCell cell in row_.GetCells())
				{
					// Only cells with content are styled, so the blank third header cell gets no
					// background.
					if (cell.Phrase.Count > 0)
						set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, TableHeaderBackGroundColor);
				}
			foreach (DataRow row in dt.Rows)
			{


				add_cell_table(itemTable, row["name"].ToString(), arabicFont1,
							null, Element.ALIGN_LEFT, 10, 15);
				add_cell_table(itemTable, num_format(row["price"].ToString()), arabicFont1, null, Element.ALIGN_LEFT, 10, 15);

				empty_cells(itemTable, 1);

				cnt_ = itemTable.Rows.Count - 1;
				row_ = itemTable.Rows[cnt_];
				if (row_ != null)
					foreach (PdfPCell cell in row_.GetCells())
					{
						set_cell_stype_1(cell, defBorder, HeaderBorderColor, defRightPadding, null);
					}



			}
			empty_rows(itemTable, 2);
			return itemTable;


		}







		/// <summary>
		/// Adds one borderless empty cell spanning colspan columns, used to push the next cell into
		/// place within a row.
		/// </summary>
		public void empty_cells(iTextSharp.text.pdf.PdfPTable itemTable, int colspan)
		{
			var noBorderCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(""));
			noBorderCell.Border = Rectangle.NO_BORDER;
			noBorderCell.Colspan = colspan;
			itemTable.AddCell(noBorderCell);
		}

		/// <summary>
		/// Adds rowspan full-width borderless rows, each holding a single space, as vertical
		/// spacing; 0 adds nothing.
		/// </summary>
		public void empty_rows(iTextSharp.text.pdf.PdfPTable itemTable, int rowspan)
		{
			for (int i = 0; i < rowspan; i++)
			{
				var emptyCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(" "));
				emptyCell.Border = Rectangle.NO_BORDER;
				emptyCell.Colspan = itemTable.NumberOfColumns;
				itemTable.AddCell(emptyCell);
			}
		}

		/// <summary>
		/// Always sets border width and colour. Padding is set only when padd_ is above 0, and
		/// background only when bk_color is not null; border_w 0 leaves no visible border.
		/// </summary>
		public void set_cell_stype_1(iTextSharp.text.pdf.PdfPCell cell, float border_w,
			iTextSharp.text.BaseColor border_color, float padd_, iTextSharp.text.BaseColor bk_color)
		{
			// Row cell arrays can hold null where a spanning cell covers a column, so null is
			// ignored.
			if (cell == null) return;
			cell.BorderWidth = border_w;
			cell.BorderColor = border_color;
			if (padd_ > 0)
				cell.Padding = padd_;
			if (bk_color != null)
				cell.BackgroundColor = bk_color;
		}
		/// <summary>
		/// Returns the value stored under key_name. First throws InvalidOperationException when the
		/// key is absent, and a null value makes ToString throw.
		/// </summary>
		public string get_param(Dictionary<string, string> dictionary, string key_name)
		{

			string str_t = dictionary.Where(w => (w.Key.Equals(key_name))).
				ToDictionary(k => k.Key, v => v.Value).First().Value.ToString();

			return str_t;

		}

		/// <summary>
		/// Turns an id into canonical integer text for SQL. Null or DBNull throws
		/// ArgumentNullException, non-numeric text throws FormatException, and "007" becomes "7".
		/// </summary>
		private static string sql_id(object value)
		{
			if (value == null || Convert.IsDBNull(value))
				throw new ArgumentNullException(nameof(value));
			return Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture)
				.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Accepts a table name made of a letter or underscore followed by letters, digits,
		/// underscores or $, optionally qualified by one schema part, for example "inv_tmp" or
		/// "public.inv_tmp". Anything else, including spaces, quotes or a second dot, throws
		/// ArgumentException.
		/// </summary>
		private static string sql_name(string value)
		{
			if (string.IsNullOrEmpty(value) ||
				!System.Text.RegularExpressions.Regex.IsMatch(value, @"^[A-Za-z_][A-Za-z0-9_$]*(\.[A-Za-z_][A-Za-z0-9_$]*)?$"))
				throw new ArgumentException("Invalid table name.", nameof(value));
			return value;
		}

		/// <summary>
		/// Builds a bill or stock-document PDF. Order matters: print_bill_header fills dt_, which
		/// both later builders read, and print_bill_details sets diff_qty before print_bill_footer
		/// reads it.
		/// </summary>
		public byte[] GenerateInvoice(string tr_id, string comp_id, string user_id, int offer_flag = 0,
			Dictionary<string, string> ext_params = null)

		{
			// Create a new Document

			iTextSharp.text.Document doc = new iTextSharp.text.Document(PageSize.A4, 20, 20, 20, 20);
			// Create a MemoryStream to store the PDF
			MemoryStream stream = new MemoryStream();

			// Create a PdfWriter
			iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, stream);
			writer.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			PageEventHelper pageEventHelper = new PageEventHelper();
			// The page event handler is attached before Open, so it is in place from the first
			// page.
			writer.PageEvent = pageEventHelper;

			// Create the fonts
			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			// Define colors for table headers and borders
			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));
			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			iTextSharp.text.Rectangle pageSize = writer.PageSize;

			// Open the document

			doc.Open();




			// Two header rows, the company block and the document header, repeat on each page.
			// SplitLate false lets the tall item and footer cells split on the current page
			// instead of moving whole to the next.
			iTextSharp.text.pdf.PdfPTable headerTable = get_main_table(2, false);

			// Company header
			iTextSharp.text.pdf.PdfPTable comp_header = print_header(comp_id);
			System.Data.DataTable dt_;
			// dt_ receives the header query result that the item and footer builders use.
			iTextSharp.text.pdf.PdfPTable tr_header = print_bill_header(tr_id,
			comp_id, user_id, offer_flag, ext_params, out dt_);

			headerTable.AddCell(comp_header);
			headerTable.AddCell(tr_header);

			// Items
			iTextSharp.text.pdf.PdfPTable itemDataTable = print_bill_details(tr_id, offer_flag, ext_params, dt_);

			headerTable.AddCell(itemDataTable);


			iTextSharp.text.pdf.PdfPTable footerTable = print_bill_footer(tr_id, offer_flag, ext_params, dt_);
			headerTable.AddCell(footerTable);
			doc.Add(headerTable);


			iTextSharp.text.pdf.PdfContentByte cb = new iTextSharp.text.pdf.PdfContentByte(writer);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 8, el.Font.Style, el.Font.Color);


			cb = new iTextSharp.text.pdf.PdfContentByte(writer);
			cb = writer.DirectContent;
			switch (offer_flag)
			{

				case 4:
				case 7:
				case 41:
				case 42:
				case 3:
					break;
				default:
					{
						// Default remarks from the header query print at the bottom right. The
						// flags listed above skip this, which also keeps it away from the 4, 3, 41
						// and 42 queries that select no def_remarks column.
						if (dt_.Rows[0]["def_remarks"].ToString().Length > 0)
						{
							// Direct content is drawn on the page that is current after the table
							// was added, so this text and the rule below land on the last page.
							// The text sits 20 points up and 40 points in from the right edge.
							ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT,
								new Phrase(dt_.Rows[0]["def_remarks"].ToString(), arabicFont),
								doc.PageSize.Width - 40,
								20,
								0,
								PdfWriter.RUN_DIRECTION_RTL, 0);
						}

					}
					break;





			}

			// GetBottom(30) is the page bottom plus 30 points, so the rule runs at y = 30 from 40
			// points to the page width minus 40.
			cb.MoveTo(40, doc.PageSize.GetBottom(30));
			cb.LineTo(doc.PageSize.Width - 40, doc.PageSize.GetBottom(30));
			cb.SetLineWidth(0.1f);
			cb.SetColorStroke(HeaderBorderColor);
			cb.Stroke();






			// Close the document
			doc.Close();

			// Return the PDF as a byte array
			return stream.ToArray();
		}





		/// <summary>
		/// Builds a voucher PDF (bill_id "-3") or a journal-entry PDF (bill_id "-2"). It stacks the
		/// company block, print_doc_header, the matching line table, and the exchange-rate table
		/// when print_curr_price returns one.
		/// </summary>
		public byte[] GenerateDoc(string tr_id, string comp_id, string user_id, string bill_id

				)
		{
			// Create a new Document

			iTextSharp.text.Document doc = new iTextSharp.text.Document(PageSize.A4, 20, 20, 20, 20);
			// Create a MemoryStream to store the PDF
			MemoryStream stream = new MemoryStream();

			// Create a PdfWriter
			iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, stream);
			writer.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			PageEventHelper pageEventHelper = new PageEventHelper();
			writer.PageEvent = pageEventHelper;

			// Create the fonts
			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			// Define colors for table headers and borders
			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));
			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			iTextSharp.text.Rectangle pageSize = writer.PageSize;

			// Open the document

			doc.Open();




			iTextSharp.text.pdf.PdfPTable headerTable = get_main_table(2, false);

			// Company header
			iTextSharp.text.pdf.PdfPTable comp_header = print_header(comp_id);
			System.Data.DataTable dt_;
			iTextSharp.text.pdf.PdfPTable tr_header = print_doc_header(tr_id,
			comp_id, user_id, bill_id, out dt_);

			headerTable.AddCell(comp_header);
			headerTable.AddCell(tr_header);

			// Items

			iTextSharp.text.pdf.PdfPTable itemDataTable = null;
			if (bill_id == "-3")
			{
				itemDataTable = print_doc_details(tr_id, comp_id, user_id, dt_); ;
			}
			else if (bill_id == "-2")
			{
				itemDataTable = print_daily_details(tr_id, comp_id, user_id, dt_); ;
			}
			headerTable.AddCell(itemDataTable);
			// The exchange-rate table is added only when print_curr_price found rows.
			iTextSharp.text.pdf.PdfPTable curr_price_Table = print_curr_price(tr_id, comp_id, user_id, bill_id); ;
			if (curr_price_Table != null)
			{
				headerTable.AddCell(curr_price_Table);
			}



			doc.Add(headerTable);


			iTextSharp.text.pdf.PdfContentByte cb = new iTextSharp.text.pdf.PdfContentByte(writer);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 10, el.Font.Style, el.Font.Color);


			cb = new iTextSharp.text.pdf.PdfContentByte(writer);
			cb = writer.DirectContent;
			// Signature lines are added for vouchers only. tr_type 6 gets a cashier line on the
			// right. tr_type 5 gets the cashier centred and a recipient line on the right, with
			// labels at y 50 and dotted lines at y 20.
			if (bill_id == "-3")
			{
				if (dt_.Rows[0]["tr_type"].ToString() == "6")
				{
					var label = new Phrase();
					label.Add(new Chunk("أمين الصندوق: ", arabicFont));

					var signature_line = new Phrase();
					signature_line.Add(new Chunk("..........................", arabicFont));
					ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, label, doc.PageSize.Width - 40, 50, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
					ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, signature_line, doc.PageSize.Width - 40, 20, 0, PdfWriter.RUN_DIRECTION_RTL, 0);

				}
				else if (dt_.Rows[0]["tr_type"].ToString() == "5")
				{
					var label = new Phrase();
					label.Add(new Chunk("أمين الصندوق: ", arabicFont));

					var signature_line = new Phrase();
					signature_line.Add(new Chunk("..........................", arabicFont));
					ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER, label, doc.PageSize.Width / 2, 50, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
					ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER, signature_line, doc.PageSize.Width / 2, 20, 0, PdfWriter.RUN_DIRECTION_RTL, 0);

					label = new Phrase();
					label.Add(new Chunk("المستلم : ", arabicFont));
					ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, label, doc.PageSize.Width - 40, 50, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
					ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, signature_line, doc.PageSize.Width - 40, 20, 0, PdfWriter.RUN_DIRECTION_RTL, 0);

				}
			}


			// The rule sits at y = 70, above the signature labels at 50.
			cb.MoveTo(40, doc.PageSize.GetBottom(70));
			cb.LineTo(doc.PageSize.Width - 40, doc.PageSize.GetBottom(70));
			cb.SetLineWidth(0.1f);
			cb.SetColorStroke(HeaderBorderColor);
			cb.Stroke();




			// Close the document
			doc.Close();

			// Return the PDF as a byte array
			return stream.ToArray();
		}
		/// <summary>
		/// Returns a borderless, centred, bold title cell; it reads pdf_font_bold each time it is
		/// called.
		/// </summary>
		public iTextSharp.text.pdf.PdfPCell header_cell(string title_)
		{
			string fontpath1 = DB.fun.get_web_conf3("pdf_font_bold");
			BaseFont baseFont1 = BaseFont.CreateFont(fontpath1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont1, 10, el.Font.Style, el.Font.Color);
			var headerCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(title_, arabicFont));
			headerCell.Border = 0;
			headerCell.HorizontalAlignment = Element.ALIGN_CENTER;
			headerCell.VerticalAlignment = Element.ALIGN_MIDDLE;
			return headerCell;

		}

		/// <summary>
		/// Single full-width column used as the outer container. header_rows 0 leaves HeaderRows at
		/// its default, and splite_late sets SplitLate.
		/// </summary>
		public iTextSharp.text.pdf.PdfPTable get_main_table(int header_rows = 0, bool splite_late = true)
		{
			iTextSharp.text.pdf.PdfPTable headerTable_t = new iTextSharp.text.pdf.PdfPTable(1);
			headerTable_t.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			headerTable_t.HorizontalAlignment = Element.ALIGN_LEFT;
			headerTable_t.WidthPercentage = 100;
			float[] widths = new float[] { 100f };
			headerTable_t.SetWidths(widths);
			headerTable_t.DefaultCell.Border = 0;
			if (header_rows != 0)
				headerTable_t.HeaderRows = header_rows;
			headerTable_t.SplitLate = splite_late;
			return headerTable_t;
		}
		/// <summary>
		/// Builds an account or cost centre statement PDF. The title names the account and the date
		/// range, where "%" means no bound. The tables are built before the document is opened and
		/// only written to it at the Add call.
		/// </summary>
		public byte[] GenerateAccount(string cus_id, string comp_id, string cus_name, string f_date, string t_date, string curr_id, bool cc = false)
		{
			// Create a new Document

			iTextSharp.text.Document doc = new iTextSharp.text.Document(PageSize.A4, 20, 20, 20, 20);
			// Create a MemoryStream to store the PDF
			MemoryStream stream = new MemoryStream();

			// Create a PdfWriter
			iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, stream);
			writer.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			PageEventHelper pageEventHelper = new PageEventHelper();
			writer.PageEvent = pageEventHelper;

			// Create the fonts
			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			// Define colors for table headers and borders
			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));
			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			iTextSharp.text.Rectangle pageSize = writer.PageSize;





			iTextSharp.text.pdf.PdfPTable headerTable = get_main_table(2, false);

			// Company header
			iTextSharp.text.pdf.PdfPTable comp_header = print_header(comp_id);
			System.Data.DataTable dt_;

			DB.fun fn = define_db();
			string txt = "";
			// Example: f_date "%" with a real t_date gives the statement title, the name, then إلى
			// تاريخ (to date) and t_date.
			if (f_date == "%" && t_date == "%")
			{
				txt = (cc ? "كشف مركز تكلفة ": "كشف حساب " )+ " " + cus_name;

			}
			else if (f_date != "%" && t_date == "%")
			{
				txt = (cc ? "كشف مركز تكلفة " : "كشف حساب ") + " " + cus_name + " من تاريخ " + f_date;
			}
			else if (f_date == "%" && t_date != "%")
			{
				txt = (cc ? "كشف مركز تكلفة " : "كشف حساب ") + " " + cus_name + " إلى تاريخ " + t_date;
			}
			else if (f_date != "%" && t_date != "%")
			{
				txt = (cc ? "كشف مركز تكلفة " : "كشف حساب ") + " " + cus_name + " من تاريخ " + f_date + " إلى تاريخ " + t_date;
			}
			else
			{
				txt = (cc ? "كشف مركز تكلفة " : "كشف حساب ") + " " + cus_name;
			}
			// With a currency filter, the currency name read from the database is appended in
			// parentheses.
			if (curr_id != null && curr_id.Length > 0)
			{
				txt = txt + " (" + fn.excute_query("select name from currency where id=" + sql_id(curr_id)) + " )";
			}
			headerTable.AddCell(comp_header);
			headerTable.AddCell(header_cell(txt));
			// Called with bill_id "0" and print_title false, so it contributes only empty cells,
			// while its dt_ is passed on.
			iTextSharp.text.pdf.PdfPTable tr_header = print_doc_header(cus_id, comp_id,
			cus_id, "0", out dt_, txt,false);
			headerTable.AddCell(tr_header);


			iTextSharp.text.pdf.PdfPTable itemDataTable = null;
			// The statement tables, one per currency, become the last cell of the outer table.
			itemDataTable = print_account_details(cus_id, comp_id, f_date, t_date, curr_id, dt_, cc); ;

			headerTable.AddCell(itemDataTable);


			// Open the document
			doc.Open();
			doc.Add(headerTable);


			iTextSharp.text.pdf.PdfContentByte cb = new iTextSharp.text.pdf.PdfContentByte(writer);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 10, el.Font.Style, el.Font.Color);


			cb = new iTextSharp.text.pdf.PdfContentByte(writer);
			cb = writer.DirectContent;
			// The text of sys_conf row 12, when non-empty, prints at the bottom right of the last
			// page.
			string def_s = fn.excute_query("select value_ from sys_conf where id=12");
			if (def_s.Length > 0)
			{
				ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT,
								new Phrase(def_s, arabicFont),
								doc.PageSize.Width - 40,
								20,
								0,
								PdfWriter.RUN_DIRECTION_RTL, 0);
			}

			cb.MoveTo(40, doc.PageSize.GetBottom(30));
			cb.LineTo(doc.PageSize.Width - 40, doc.PageSize.GetBottom(30));
			cb.SetLineWidth(0.1f);
			cb.SetColorStroke(HeaderBorderColor);
			cb.Stroke();



			// Close the document
			doc.Close();

			// Return the PDF as a byte array
			return stream.ToArray();
		}
		/// <summary>
		/// Renders an arbitrary DataTable as a PDF, with the company block repeated above the table
		/// on each page.
		/// </summary>
		public byte[] GenerateDataTable(DataTable dt, string title_,string comp_id,string report_id,string footer,List<string> footer_row=null)
		{
			// Create a new Document

			iTextSharp.text.Document doc = new iTextSharp.text.Document(PageSize.A4, 20, 20, 20, 20);
			// Create a MemoryStream to store the PDF
			MemoryStream stream = new MemoryStream();

			// Create a PdfWriter
			iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, stream);
			writer.RunDirection = iTextSharp.text.pdf.PdfWriter.RUN_DIRECTION_RTL;
			PageEventHelper pageEventHelper = new PageEventHelper();
			writer.PageEvent = pageEventHelper;

			// Create the fonts
			iTextSharp.text.Font arialfont = FontFactory.GetFont("Arial", 12, 1);
			iTextSharp.text.Font arialfont1 = FontFactory.GetFont("Arial", 8, 1);
			iTextSharp.text.Font defFont = FontFactory.GetFont("Arial", 8f, 0);

			// Define colors for table headers and borders
			iTextSharp.text.BaseColor TableHeaderBackGroundColor = new iTextSharp.text.BaseColor(System.Drawing.ColorTranslator.FromHtml("#EEEEEE"));
			iTextSharp.text.BaseColor HeaderBorderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Gray);
			iTextSharp.text.Rectangle pageSize = writer.PageSize;

			// Open the document

			doc.Open();




			// tax_flag false leaves the tax and commercial number row out of the company block.
			iTextSharp.text.pdf.PdfPTable comp_header = print_header(comp_id,false);

			// The company block becomes the first of the three repeated header rows inside
			// print_dt_details.
			iTextSharp.text.pdf.PdfPTable itemDataTable_ = print_dt_details(dt,title_,report_id,footer,comp_id,comp_header,footer_row);



			doc.Add(itemDataTable_);


			iTextSharp.text.pdf.PdfContentByte cb = new iTextSharp.text.pdf.PdfContentByte(writer);
			string fontpath = DB.fun.get_web_conf3("pdf_font");
			BaseFont baseFont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
			Chunk el = new Chunk();
			iTextSharp.text.Font arabicFont = new iTextSharp.text.Font(baseFont, 8, el.Font.Style, el.Font.Color);


			cb = new iTextSharp.text.pdf.PdfContentByte(writer);
			cb = writer.DirectContent;


			cb.MoveTo(40, doc.PageSize.GetBottom(30));
			cb.LineTo(doc.PageSize.Width - 40, doc.PageSize.GetBottom(30));
			cb.SetLineWidth(0.1f);
			cb.SetColorStroke(HeaderBorderColor);
			cb.Stroke();



			// Close the document
			doc.Close();

			// Return the PDF as a byte array
			return stream.ToArray();
		}

		/// <summary>
		/// Writes the PDF into the response body as an inline file named
		/// {file_name}-{tr_id}.pdf. The ContentDisposition object is built but never added.
		/// GetBuffer can contain unused bytes beyond Length, and those get written too.
		/// </summary>
		protected void DownloadPDF(MemoryStream PDFData, string tr_id,
			string file_name, Microsoft.AspNetCore.Http.HttpResponse response = null)
		{
			//Clear response content & Add header
			response.Headers.Clear();
			response.ContentType = "application/pdf";
			// private lets only the client cache the response, and for 60 seconds.
			response.Headers["Cache-Control"] = "private, max-age=60";
			System.Net.Mime.ContentDisposition contentDisposition = new System.Net.Mime.ContentDisposition();

			contentDisposition.FileName = "Invoice.pdf";
			contentDisposition.DispositionType = System.Net.Mime.DispositionTypeNames.Attachment.ToString();


			// inline asks the browser to show the PDF rather than save it.
			response.Headers.Append("Content-Disposition", string.Format("inline;filename={0}-{1}.pdf", file_name, tr_id));                //Write the file into response
			// The asynchronous write is waited on synchronously before the method returns.
			response.Body.WriteAsync(PDFData.GetBuffer(), 0, PDFData.GetBuffer().Length).GetAwaiter().GetResult();
		}
	}
}
