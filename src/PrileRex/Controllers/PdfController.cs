/*
 * Produces PDF documents, receipt print jobs and barcode labels for invoices, documents, customer
 * account statements, an assets-versus-liabilities report and client-side grid exports. Most
 * actions first call reset_sessions_info and then check view rights through _permissionService.
 * They then read data through define_db or dbcontext and pass it to Print_pdf, whose PDF bytes are
 * returned to be shown inline. System setting "10" decides whether an invoice is rendered as a
 * PDF, stored as JSON in thr_bills, or sent straight to a receipt printer. Barcode labels are
 * drawn either as an iTextSharp A4 sheet or as a SkiaSharp PNG that is saved under UploadFiles and
 * printed. The two static converters turn posted grid headers and rows into a DataTable whose
 * first row holds the captions.
 */
using DB;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using mohaseb;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Models_db.Enums;
using PrileRex.Services;
using Newtonsoft.Json;
using SkiaSharp;
using SkiaSharp.HarfBuzz;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZXing.SkiaSharp;
using static mohaseb.ControlBase;
using Barcode = iTextSharp.text.pdf.Barcode;
using PageSize = iTextSharp.text.PageSize;
using Printer;
using HarfBuzzSharp;


namespace PrileRex.Controllers
{
    public class PdfController : ControlBase
    {
        private readonly dbcontext _context;
        private readonly IMemoryCache _cache;
        private readonly IBackgroundTaskQueue _taskQueue;
        private readonly IPermissionService _permissionService;
        private readonly IWebHostEnvironment _env;

        /// <summary>
        /// The container injects these services. _context is used for the bill update in
        /// GenerateInvoice, _permissionService for the view checks, and _env for building paths
        /// under UploadFiles.
        /// </summary>
        public PdfController(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService, IWebHostEnvironment env)
        {
            _context = context;
            _cache = memoryCache;
            _taskQueue = taskQueue;
            _permissionService = permissionService;
            _env = env;
        }
        public IActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Returns an invoice as an inline PDF, a PrintRowId holding a thr_bills file number, or a
        /// PrintRowId of 0 after printing directly. The company and user ids handed on come from
        /// get_user_info, not from the query parameters.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GenerateInvoice(string p_tr_id, string comp_id, string user_id, int tr_type, string bill_no2)
        {
            // When this returns true the session is not usable, so the request is sent to the
            // login redirect before any data is read.
            if (reset_sessions_info())
            {
                return redirect_login();
            }

            // The permission check depends on tr_type, so each transaction type has its own view
            // right; the third argument is passed as true.
            ExternalService.update_tr_type_permission(_permissionService, tr_type, true);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }

            UserInfoDto user_ = ExternalService.get_user_info();
            // For tr_type 1 the bill row is loaded first. FirstAsync throws when no bill has that
            // id, and int.Parse throws when p_tr_id is not numeric.
            if (tr_type == 1)
            {
                bill b = await Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions.FirstAsync(_context.bills, x => x.id == int.Parse(p_tr_id));

                // A result of -1 from get_z_unit_id for the bill's branch skips the status update
                // entirely.
                int z_unit_id = ExternalService.get_z_unit_id(_context, b.br_id);
                if (z_unit_id != -1)
                {
                    if (b.z_unit_id != null)
                    {
                        // The status is set to 0 only once: when a bill already has a z_status or
                        // a qr, it is left untouched. The change is saved before any printing
                        // starts.
                        if (b.z_status == null && b.qr == null)
                        {
                            b.z_status = 0;
                            await _context.SaveChangesAsync();
                        }
                    }
                }
            }


            // The PDF path is taken when setting "10" is "0", or for any tr_type other than 1 and
            // 2. For example, tr_type 3 always returns a PDF whatever the setting is.
            if (get_sys_conf("10") == "0" || !new int[] { 1, 2 }.Contains(tr_type))
            {
                byte[] pdfData = new Print_pdf(get_conn_string()).GenerateInvoice(p_tr_id, user_.comp_id.ToString(), user_.user_id.ToString(), tr_type);
                if (pdfData == null || pdfData.Length == 0)
                {
                    // An empty render is treated as an error rather than sent to the browser as a
                    // blank file.
                    throw new ArgumentException("PDF data is empty.");
                }

                return new FileContentResult(pdfData, "application/pdf")
                {
                    FileDownloadName = null // This will allow the browser to display the PDF inline
                };
            }
            else
            {
                // Setting "10" is read again for each branch. With "2" the invoice is stored as
                // JSON and the client receives the new row number, or 0 if storing failed.
                if (get_sys_conf("10") == "2")
                {
                    int id = fill_bill_json(p_tr_id, tr_type, user_.comp_id.ToString(), user_.user_id.ToString());
                    return Json(new PrintRowId<int>(id));
                }
                else if (get_sys_conf("10") == "1")
                {
                    // Setting "9" holds the printer name. An empty name skips printing, but the
                    // action still answers with row id 0.
                    string printerName = get_sys_conf("9");
                    if (printerName.Length > 0)
                    {
                        // The session key "qr_code" is forced to "0" when setting "18" is "0" or
                        // the key is not set yet, so the printer always receives a value.
                        if (get_sys_conf("18") == "0" || SessionHelper.GetSessionValue("qr_code") == null)
                        {
                            SessionHelper.SetSessionValue("qr_code", "0");
                        }
                        Printer.ReceiptPrint printer = new Printer.ReceiptPrint();
                        // The trailing backslash in the UploadFiles path is passed to the printer
                        // as it stands.
                        printer.Print(printerName, p_tr_id, tr_type, user_.comp_id.ToString(), SessionHelper.GetSessionValue("qr_code"), Path.Combine(_env.ContentRootPath, @"UploadFiles\"));
                    }
                    return Json(new PrintRowId<int>(0));
                }

                // Any value of setting "10" other than "0", "1" or "2" ends here without printing.
                return Json(new PrintRowId<int>(0));
            }
        }
        
        
        /// <summary>
        /// Builds a json_bill from the bill queries and the company header, then replaces this
        /// user's and session's row in thr_bills with it. It returns the random number stored as
        /// file_name, or 0 when the bill has no rows or any step throws.
        /// </summary>
        int fill_bill_json( string p_tr_id, int tr_type, string comp_id, string user_id)
        {
            // This is the same "qr_code" normalisation as in GenerateInvoice, so the later read of
            // the key always finds a value.
            if (get_sys_conf("18") == "0" || SessionHelper.GetSessionValue("qr_code") == null)
            {
                SessionHelper.SetSessionValue("qr_code", "0");
            }
            fun db = define_db();
            json_bill bill_ = new json_bill();

            try
            {
                System.Data.DataTable dt_ = db.get_bill_info2(p_tr_id);
                System.Data.DataTable dt2_ = db.get_bill_info(p_tr_id);
                // Only dt_ is checked for rows, but dt2_.Rows[0] is read right after. An empty
                // dt2_ therefore throws, and the catch block turns that into a return of 0.
                if (dt_.Rows.Count > 0)
                {
                    bill_.bill_no = dt2_.Rows[0]["f2"].ToString();
                    bill_.bill_date = dt2_.Rows[0]["f3"].ToString();
                    bill_.cus_name = dt2_.Rows[0]["f4"].ToString();
                    bill_.bill_time = dt_.Rows[0]["time_"].ToString();
                    // A fixed Arabic prefix is added when f5 is "1". For example, f5 "1", f7 "A"
                    // and f11 "B" give the prefix followed by "A#B", while f5 "0" gives just
                    // "A#B".
                    bill_.bill_pro = (dt_.Rows[0]["f5"].ToString() == "1" ? "مرتجع#" : "") + dt_.Rows[0]["f7"].ToString() + "#" + dt2_.Rows[0]["f11"].ToString();

                    System.Data.DataTable dt3_ = db.header_info(comp_id);
                    if (dt3_.Rows.Count > 0)
                    {
                        var logoBytes = dt3_.Rows[0]["logo"] as byte[];
                        // The logo column may be DBNull or missing bytes; in that case bill_.logo
                        // keeps its default.
                        if (logoBytes != null)
                        {
                            bill_.logo = Convert.ToBase64String(dt3_.Rows[0]["logo"] as byte[]);
                        }
                        bill_.name = dt3_.Rows[0]["name"].ToString();
                        bill_.address = dt3_.Rows[0]["address"].ToString();
                        bill_.gsm = dt3_.Rows[0]["gsm"].ToString();
                        bill_.tax_no = dt3_.Rows[0]["tax_no"].ToString();
                    }
                    if (SessionHelper.GetSessionValue("qr_code") != null)
                    {
                        bill_.qr = SessionHelper.GetSessionValue("qr_code").ToString();
                        // A value other than "0" is treated as a file path. The bill gets a fixed
                        // Arabic title, and qr keeps only the file name, so "dir/q.png" becomes
                        // "q.png".
                        if (SessionHelper.GetSessionValue("qr_code").ToString() != "0")
                        {
                            bill_.title = "فاتورة ضريبية مبسطة";
                            bill_.qr = Path.GetFileName(bill_.qr);
                        }
                        bill_.tr_type = tr_type.ToString();
                    }

                    for (int i = 0; i < dt2_.Rows.Count; i++)
                    {
                        // The f13 prefix is left out when it is "."; otherwise it is followed by a
                        // space. For example, f13 "X", f5 "Pen" and f15 " L" give "X Pen L".
                        string item_name = (dt2_.Rows[i]["f13"] == null || dt2_.Rows[i]["f13"].ToString() == "." ? "" : dt2_.Rows[i]["f13"].ToString() + " ") + dt2_.Rows[i]["f5"].ToString() + dt2_.Rows[i]["f15"].ToString();
                        // Convert.ToDecimal throws on an empty or non-numeric cell, and the catch
                        // block then turns that into a return of 0.
                        decimal f7 = Convert.ToDecimal(dt2_.Rows[i]["f7"].ToString());
                        decimal f14 = Convert.ToDecimal(dt2_.Rows[i]["f14"].ToString());
                        decimal f6 = Convert.ToDecimal(dt2_.Rows[i]["f6"].ToString());
                        bill_.items.Add(new invoice_item("", item_name, "", f7, f14, f6, 0, 0, 0));
                    }
                    if (dt_.Rows.Count > 0)
                    {
                        bill_.amount = dt_.Rows[0]["amount"].ToString();
                        bill_.d_amount = dt_.Rows[0]["d_amount"].ToString();
                        bill_.tax_amount = dt_.Rows[0]["tax_amount"].ToString();
                        bill_.total = dt_.Rows[0]["total"].ToString();
                        bill_.remarks = db.get_thermal_remarks();
                    }
                    string json_data = JsonConvert.SerializeObject(bill_);
                    // Random.Next returns a non-negative int, which is stored as file_name and
                    // returned so the client can find the row.
                    Random r1 = new Random();
                    int rv = r1.Next();
                    // Single quotes are doubled because the values are placed inside SQL string
                    // literals.
                    string safe_user_id = (user_id ?? "").Replace("'", "''");
                    string safe_session_id = (SessionHelper.GetSessionId() ?? "").Replace("'", "''");
                    string safe_json = json_data.Replace("'", "''");
                    // The old row is deleted first, so each user and session pair keeps at most
                    // one pending thermal bill.
                    db.excute_query_update_del($@"delete from thr_bills 
where user_id='{safe_user_id}' and session_id='{safe_session_id}'");
                    db.excute_query_update_del($@"insert into thr_bills(user_id,session_id,json_,file_name) 
values('{safe_user_id}','{safe_session_id}','{safe_json}',{rv}) ");
                    return rv;
                }
            }
            catch (Exception)
            {


            }


            // Every failure, whether missing rows or an exception, reaches this 0 result.
            return 0;
        }

        /// <summary>
        /// Renders a stored document as an inline PDF. A bill_id of -2 switches the permission
        /// check to transaction type -2, and bill_id is also passed to Print_pdf as text.
        /// </summary>
        [HttpGet]
        public IActionResult GenerateDoc(string p_tr_id, string comp_id, string user_id, int tr_type, int bill_id, string bill_no2)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }

            int tr_type_ = (bill_id == -2 ? -2 : tr_type);

            ExternalService.update_tr_type_permission(_permissionService, tr_type_, true);
            if (!_permissionService.GetResult().CanView)
            {
                // A missing view right sends the user to the login redirect here, not to the
                // forbid result used by GenerateInvoice.
                return redirect_login();
            }

            UserInfoDto user_ = ExternalService.get_user_info();

            byte[] pdfData = new Print_pdf(get_conn_string()).GenerateDoc(p_tr_id, user_.comp_id.ToString(), user_.user_id.ToString(), bill_id.ToString());
            if (pdfData == null || pdfData.Length == 0)
            {
                throw new ArgumentException("PDF data is empty.");
            }
            return new FileContentResult(pdfData, "application/pdf")
            {
                FileDownloadName = null // This will allow the browser to display the PDF inline
            };
        }


        /// <summary>
        /// Renders a customer account statement. report_id 1 checks permission code 31 and reads
        /// the customers table; report_id 2 checks code 32 and reads cc_customers; any other value
        /// checks 32 and reads customers.
        /// </summary>
        public IActionResult GenerateAccount(int report_id,string cus_details_id, string cus_name,string f_date, string t_date,string curr_id)
        {

            if (reset_sessions_info())
            {
                return redirect_login();
            }


            ExternalService.VerifyPermission(_permissionService, 0, report_id == 1 ? 31 : (32));
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_login();
            }

            UserInfoDto user_ = ExternalService.get_user_info();

            fun f = define_db();
            string cus_table_name= report_id == 2 ?  "cc_customers":"customers";
            // The customer id is quoted as a string literal with single quotes doubled. The name
            // query also filters by the user's company.
            string safe_cus_id = (cus_details_id ?? "").Replace("'", "''");
            string cust_name = f.excute_query($"select name from {cus_table_name} where comp_id={user_.comp_id} and id='{safe_cus_id}'");
            // A curr_id of "-1" or "NaN" becomes an empty string, and the flag report_id == 2
            // tells Print_pdf which customer set is meant.
            byte[] pdfData = new Print_pdf(get_conn_string()).GenerateAccount(cus_details_id, user_.comp_id.ToString(), cust_name,  f_date,  t_date, (curr_id == "-1" || curr_id == "NaN" ? "" : curr_id), report_id == 2);
            if (pdfData == null || pdfData.Length == 0)
            {
                throw new ArgumentException("PDF data is empty.");
            }
            return new FileContentResult(pdfData, "application/pdf")
            {
                FileDownloadName = null // This will allow the browser to display the PDF inline
            };
        }

        /// <summary>
        /// Builds a two-sided report from two queries returned by ReportsController.get_sql_select
        /// ("1" and "2") and renders it as a PDF. The footer shows the absolute difference between
        /// the two totals.
        /// </summary>
        public IActionResult GenerateDataTable(int report_id,string f_date, string t_date)
        {

            if (reset_sessions_info())
            {
                return redirect_login();
            }


            ExternalService.VerifyPermission(_permissionService, 0,21);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_login();
            }

            UserInfoDto user_ = ExternalService.get_user_info();

            fun f = define_db();

           string sql_select = ReportsController.get_sql_select("1", f_date, t_date);
            string sql_select2= ReportsController.get_sql_select("2",f_date,t_date);

            // Each side gets a ROW_NUMBER, and a full outer join on that number puts the two lists
            // side by side, leaving nulls where one list is shorter. The union all adds a final
            // row with the sums of f2 over rows whose f3 is 1, one sum per side.
            string s1 = $@"WITH first_query AS (
   select *,ROW_NUMBER() OVER () AS rn from(
	{sql_select}
	   ) a 
),
second_query AS (
     select *,ROW_NUMBER() OVER () AS rn from(
	{sql_select2}
	   ) a 
)
SELECT 
    fq.f3,(case when fq.f3=1 then fq.f1 else ''||fq.f1 end) as ""حساب الأصول"",fq.f2 as ""الرصيد"",
   sq.f3 f3_, (case when sq.f3=1 then sq.f1 else ''||sq.f1 end) as ""حساب الإلتزامات"",sq.f2 as "" الرصيد""
FROM 
    first_query fq
full outer JOIN 
    second_query sq ON fq.rn = sq.rn

union all select * from (
WITH first_query AS (
   select *,ROW_NUMBER() OVER () AS rn from(
	{sql_select}
	   ) a where f3=1
),
second_query AS (
     select *,ROW_NUMBER() OVER () AS rn from(
	{sql_select2}
	   ) a where f3=1
)
SELECT 
   1 f3,  'مجموع الأصول',sum(fq.f2) tot, 
   1 f3_,  'مجموع الإلتزامات والملكية',sum(sq.f2) as tot
FROM 
    first_query fq
full outer JOIN 
    second_query sq ON fq.rn = sq.rn
) as a
";


            System.Data.DataTable dt  =  f.Get_Data(s1);
            string header_ = "";
            string footer_ = "";

            // Only report_id 1 gets a header; other ids render with an empty header.
            if (report_id == 1)
            {
                header_ = get_header("تقرير المركز المالي  : ", f_date, t_date);
            }
         
            // The last row is the totals row added by the union, so more than one row is needed to
            // compute a difference. For example, totals 1000 and 940 give a footer of 60 formatted
            // by num_format.
            if (dt!=null && dt.Rows.Count>1)
            {
                double tot = Math.Abs(Convert.ToDouble(dt.Rows[dt.Rows.Count-1][2]) - Convert.ToDouble(dt.Rows[dt.Rows.Count - 1][5]));
                footer_ = $"الفارق : {new Print_pdf(get_conn_string()).num_format(tot.ToString())}";
            }
            byte[] pdfData = new Print_pdf(get_conn_string()).GenerateDataTable(dt, header_, user_.comp_id.ToString(), report_id.ToString(),
                footer_);
            if (pdfData == null || pdfData.Length == 0)
            {
                throw new ArgumentException("PDF data is empty.");
            }


            return new FileContentResult(pdfData, "application/pdf")
            {
                FileDownloadName = null // This will allow the browser to display the PDF inline
            };
        }



        /// <summary>
        /// Draws one item's Code 128 barcode with its name, price and currency code, repeated in a
        /// four-column A4 table, and returns the PDF inline. It answers 404 when the item id has no
        /// row.
        /// </summary>
        public IActionResult GenerateBarcodeA4(int item_id)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }


            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_login();
            }

            UserInfoDto user_ = ExternalService.get_user_info();

            fun f = define_db();


            MemoryStream ms1 = new MemoryStream();
            // The item id is an int, so it is concatenated directly. barcode2 is the current
            // database time as a 14-digit yyyymmddhh24miss string.
            System.Data.DataTable dt = f.Get_Data("select a.*,(select name from units b where b.id=a.unit_id ) unit_name,(select code_name from currency b where b.id=a.curr_id ) curr_code,"+
                "to_char(now(),'yyyymmddhh24miss') barcode2  from items a where a.id=" + item_id);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new NotFoundResult();
            }
            // An item without a barcode gets barcode2, both in the loaded row and in the items
            // table, so later labels reuse the same code.
            if (dt.Rows[0]["barcode"].ToString().Length == 0)
            {
                dt.Rows[0]["barcode"]=dt.Rows[0]["barcode2"];
                f.excute_query_update_del($"update items set barcode='{dt.Rows[0]["barcode2"]}' where id={dt.Rows[0]["id"]}");
            }
            decimal price = f.get_item_price(item_id.ToString(), "0", 1, false, "0", 1, dt.Rows[0]["unit_name"].ToString());
            // The layout values come from web config and are parsed with float.Parse, which throws
            // on a missing or non-numeric value.
            float item_cnt = float.Parse(fun.get_web_conf3("a4_each_row"));
            float cells_cnt = float.Parse(fun.get_web_conf3("a4_cells_cnt"));
            float topMargin = float.Parse(fun.get_web_conf3("a4_margin_top"));
            float bottomMargin = float.Parse(fun.get_web_conf3("a4_margin_bottom"));
            float leftMargin = float.Parse(fun.get_web_conf3("a4_margin_left"));

            float rightMargin = float.Parse(fun.get_web_conf3("a4_margin_right"));

            // Create a Document
            iTextSharp.text.Document document = new iTextSharp.text.Document(PageSize.A4, leftMargin, rightMargin, topMargin, bottomMargin);

            // Create a PdfWriter instance
            PdfWriter writer = PdfWriter.GetInstance(document, ms1);

            // Open the Document for writing
            document.Open();

            // Add content to the PDF
            PdfContentByte cb = writer.DirectContent;
            BaseFont bf = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);
            // A very small Helvetica size is set on the direct content; the visible label text
            // uses the separate embedded font below.
            cb.SetFontAndSize(bf, 1.3f);

            // Generate the barcode image
            iTextSharp.text.pdf.Barcode128 barcode = new Barcode128();
            barcode.TextAlignment = Element.ALIGN_CENTER;

            barcode.Code= dt.Rows[0]["barcode"].ToString();
            barcode.StartStopText = false;
            barcode.CodeType = Barcode.CODE128;
            barcode.Extended = true;
            barcode.Font = null;

            float padding = float.Parse(fun.get_web_conf3("a4_cell_padding"));
            // Passing the content byte lets iTextSharp draw the bars into an image template, with
            // black used for both the bars and the text colour arguments.
            Image barcodeImage = barcode.CreateImageWithBarcode(cb, BaseColor.Black, BaseColor.Black);

            // Each barcode is fitted into one cell's share of the page. With A4 at 595x842 points,
            // a4_each_row 4, a4_cells_cnt 40 and padding 2, the box is 595/4-2 = 146.75 wide and
            // 842/(2*(40/4))-4 = 38.1 high.
            barcodeImage.ScaleToFit(PageSize.A4.Width / (item_cnt) - padding, PageSize.A4.Height / (2 * (cells_cnt / item_cnt)) - padding * 2);

            string label_text = dt.Rows[0]["barcode"].ToString() + "\n" + dt.Rows[0]["name"].ToString()
                 + "\n" + price.ToString() + " " +
                 dt.Rows[0]["curr_code"].ToString();
            string t_ = dt.Rows[0]["name"].ToString();

            // Load the font with Arabic support

            string fontPath_ = fun.get_web_conf3("pdf_font");
            // IDENTITY_H with an embedded font file lets the label show characters outside CP1252,
            // such as Arabic item names.
            var baseFont = BaseFont.CreateFont(fontPath_, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            iTextSharp.text.Font font = new iTextSharp.text.Font(baseFont, float.Parse(fun.get_web_conf3("a4_font_size")), iTextSharp.text.Font.NORMAL, BaseColor.Black);



            // Create a Paragraph with the text using the font
            PdfPTable table = new PdfPTable(4);
            // The table is right-to-left, so cells fill from the right edge.
            table.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
            table.WidthPercentage = 100;
            PdfPCell cell1 = new PdfPCell();
            cell1.Padding = padding;
            barcodeImage.Alignment = Element.ALIGN_CENTER;
            cell1.AddElement(barcodeImage);

            Phrase label_phrase = new Phrase(label_text, font);
            Chunk crunck_space = new Chunk();
            Paragraph paragraph = new Paragraph(label_phrase);
            paragraph.Alignment = Element.ALIGN_CENTER;
            cell1.AddElement(paragraph);

            // The same cell object is added a4_cells_cnt times. Because the counter is compared
            // with a float, a value such as 10.5 still yields 11 cells.
            for (int i = 0; i < cells_cnt; i++)
            {
                table.AddCell(cell1);
            }
            document.Add(table);

            // Close the Document
            document.Close();
            writer.Close();

            return new FileContentResult(ms1.ToArray(), "application/pdf")
            {
                FileDownloadName = null // This will allow the browser to display the PDF inline
            };
        }


        /// <summary>
        /// Renders one item's barcode label as a PNG sized by thr_cell_w and thr_cell_h, saves it
        /// as UploadFiles/{id}_item.png, records its path in the "barcode" session key and sends it
        /// to the printer named by setting "9". It answers 200 whether or not a printer is set.
        /// </summary>
        [HttpGet]
        public IActionResult GenerateBarcodeThermal(int item_id)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }


            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_login();
            }

            UserInfoDto user_ = ExternalService.get_user_info();

            fun f = define_db();


            MemoryStream ms1 = new MemoryStream();

            float item_cnt = float.Parse(fun.get_web_conf3("thr_each_row"));
            float cells_cnt = float.Parse(fun.get_web_conf3("thr_cells_cnt"));
            System.Data.DataTable dt = f.Get_Data("select a.*,(select name from units b where b.id=a.unit_id ) unit_name,"+
                "(select code_name from currency b where b.id=a.curr_id ) curr_code,to_char(now(),'yyyymmddhh24miss') barcode2  from items a where a.id=" + item_id);
            if (dt == null || dt.Rows.Count == 0)
            {
                Console.WriteLine("item_thermal:Exit1");
                return new NotFoundResult();
            }
            // As in the A4 label, a missing barcode is replaced by barcode2 and written back to
            // the items table.
            if (dt.Rows[0]["barcode"].ToString().Length == 0)
            {
                dt.Rows[0]["barcode"] = dt.Rows[0]["barcode2"];
                f.excute_query_update_del($"update items set barcode='{dt.Rows[0]["barcode2"]}' where id={dt.Rows[0]["id"]}");
            }
            decimal price = f.get_item_price(item_id.ToString(), "0", 1, false, "0", 1, dt.Rows[0]["unit_name"].ToString());
            string label_text = dt.Rows[0]["barcode"].ToString() + "\n" + dt.Rows[0]["name"].ToString() + "\n" + price.ToString() + " " + dt.Rows[0]["curr_code"].ToString();
            string t_ = dt.Rows[0]["name"].ToString();



            // Define cell size in millimeters
            float cellWidthMm = float.Parse(fun.get_web_conf3("thr_cell_w"));
            float cellHeightMm = float.Parse(fun.get_web_conf3("thr_cell_h"));

            // Convert millimeters to pixels
            cellWidthMm = cellWidthMm / 2.539993f * 10;
            cellHeightMm = cellHeightMm / 2.539993f * 10;

            // Convert to integer values
            int cellWidth = (int)cellWidthMm;
            int cellHeight = (int)cellHeightMm;
            using (var surface = SkiaSharp.SKSurface.Create(new SKImageInfo(cellWidth, cellHeight)))
            {
                var canvas = surface.Canvas;
                canvas.Clear(SKColors.White);

                // Calculate barcode height as 40% of cell height (and keep it integer)
                int barcodeHeight = (int)(cellHeight * 0.4);

                // Draw barcode
                var barcodeWriter = new BarcodeWriter
                {
                    Format = ZXing.BarcodeFormat.CODE_128,
                    Options = new ZXing.Common.EncodingOptions
                    {
                        Width = cellWidth,
                        Height = barcodeHeight, // Barcode height as 40% of cell height
                        Margin = 0, // No margin; we'll use canvas for spacing
                        PureBarcode = true // No text below barcode
                    }
                };

                // ZXing's SkiaSharp writer returns a bitmap, which is then stretched to exactly
                // the cell width and barcode height.
                using (var barcodeBitmap = barcodeWriter.Write(dt.Rows[0]["barcode"].ToString()))
                {
                    // Ensure integer coordinates
                    canvas.DrawBitmap(barcodeBitmap, new SKRect(0, 0, cellWidth, barcodeHeight));

                    // Load custom font for item name (keep typeface for manual shaping)
                    using (var typeface = SKTypeface.FromFile(fun.get_web_conf3("pdf_font")))
                    {
                        // --- Get printer DPI from settings and compute dot size ---
                        float dpi = float.Parse(fun.get_web_conf3("thr_dpi"));
                        float dotDiameterMm = 1f;

                        // Calculate dot diameter in pixels (e.g., 1 mm ≈ 8 px at 203 DPI)
                        int dotSizePx = (int)Math.Round(dotDiameterMm / 25.4f * dpi);

                        if (dotSizePx < 1)
                        {
                            dotSizePx = 1;
                        }

                        // Create paint using a fixed default size and typeface
                        var paint = new SKPaint
                        {
                            Color = SKColors.Black,
                            IsAntialias = false,      // Disable antialiasing for sharper thermal print
                            IsStroke = false,
                        };
                        // Antialiasing and subpixel positioning are off, so glyph edges stay pure
                        // black and white.
                        var font = new SKFont(typeface, 8f) { Subpixel = false, Edging = SKFontEdging.Alias }; // Default: equivalent to 8pt

                        // Split into 3 lines
                        string[] lines = label_text.Split('\n');

                        // Compute vertical layout
                        float lineHeight = font.Size + 4;
                        // Each line takes font size plus 4 pixels, so the three label lines take
                        // 36 pixels in total.
                        float totalTextHeight = lines.Length * lineHeight;

                        // Center text vertically in the remaining canvas space
                        float remainingHeight = cellHeight - barcodeHeight;
                        // This centres the text block under the barcode. For a cell height of 196
                        // and a barcode height of 78, the start is 78 + (118-36)/2 = 119.
                        float textStartY = barcodeHeight + (remainingHeight - totalTextHeight) / 2f;
      


                        // Draw each line with shaped Arabic
                        // HarfBuzz-based shaping for all lines
                        for (int i = 0; i < lines.Length; i++)
                        {
                            // SKShaper runs HarfBuzz over each line, so connected Arabic forms and
                            // right-to-left order come out correct without reversing the string.
                            using (var shaper = new SKShaper(typeface))
                            {
                                canvas.DrawShapedText(
                                    shaper,
                                    lines[i],                    // Original Arabic text (no manual ReverseString)
                                    cellWidth / 2,               // Center horizontally
                                    textStartY + (i * lineHeight),// Vertical spacing for each line
                                    SKTextAlign.Center, font, paint
                                );
                            }
                        }

                        // Save and return
                        using (var snapshot = surface.Snapshot())
                        using (var data = snapshot.Encode(SKEncodedImageFormat.Png, 100))
                        {
                                // The file name depends only on the item id, so a new label for
                                // the same item writes to the same file.
                                string fileName = Path.Combine(
                                        _env.ContentRootPath,
                                            @"UploadFiles",
                                        $"{dt.Rows[0]["id"]}_item.png"
                                    );

                                // Creating the directory first avoids a failure on the first save
                                // when UploadFiles does not exist yet.
                                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                                using (var outputFile = System.IO.File.OpenWrite(fileName))
                                {
                                    data.SaveTo(outputFile);
                                    outputFile.Dispose();
                                    // The session key is set before printing, so the printer call
                                    // receives this PNG's full path.
                                    SessionHelper.SetSessionValue("barcode", fileName);
                            string printerName = get_sys_conf("9");
                            if (printerName.Length > 0)
                            {
                                if (SessionHelper.GetSessionValue("barcode") == null)
                                {
                                    SessionHelper.SetSessionValue("barcode", "0");
                                }
                                Printer.ReceiptPrint printer = new Printer.ReceiptPrint();

                                printer.Print_barcode(printerName, SessionHelper.GetSessionValue("barcode").ToString(), Path.Combine(_env.ContentRootPath, @"UploadFiles\"));
                            }
                            return Ok();

                        }

                            
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Shapes text with HarfBuzz using the typeface's own font data and returns the resulting
        /// glyph ids, each cast to a char. The result is therefore not readable text: every char is
        /// a glyph index from that font.
        /// </summary>
        public static string ShapeArabic(string text, SKTypeface typeface)
        {
            using (var fontStream = typeface.OpenStream())
            {
                // Read the font data into memory
                int length = fontStream.Length;
                byte[] fontData = new byte[length];
                // The whole font stream is copied into a byte array, so HarfBuzz gets a complete
                // in-memory copy of the font.
                fontStream.Read(fontData, length);

                using (var ms = new MemoryStream(fontData))
                using (var blob = HarfBuzzSharp.Blob.FromStream(ms))
                using (var face = new HarfBuzzSharp.Face(blob, 0))
                using (var hbFont = new HarfBuzzSharp.Font(face))
                using (var buffer = new HarfBuzzSharp.Buffer())
                {
                    buffer.AddUtf8(text);
                    // GuessSegmentProperties works out the script, direction and language from the
                    // text, so Arabic input is shaped right-to-left.
                    buffer.GuessSegmentProperties();
                    hbFont.Shape(buffer);

                    // Collect the shaped glyph codes
                    List<char> glyphs = new List<char>();
                    foreach (var info in buffer.GlyphInfos)
                    {
                        glyphs.Add((char)info.Codepoint);
                    }
                    return new string(glyphs.ToArray());
                }
            }
        }



        /// <summary>
        /// Returns the PDF as a download rather than inline. The name joins the parts with dashes,
        /// so "inv", 1 and "55" give "inv-1-55.pdf".
        /// </summary>
        protected FileResult DownloadPDF2(MemoryStream pdfData, int tr_type, string bill_no2, string file_name)
        {
            // Dynamically create the file name
            string fileName = $"{file_name}-{tr_type}-{bill_no2}.pdf";

            // Return the file with the dynamic file name
            return File(pdfData.ToArray(), "application/pdf", fileName);
        }
        /// <summary>
        /// Builds a DataTable from the posted grid headers and rows and renders it through
        /// Print_pdf as report "3". The grid table value is used as the header text and
        /// request.Footer as footer lines.
        /// </summary>
        [HttpPost]
        public IActionResult ExportRawDataPdf([FromBody] ClientDataExportRequest request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            UserInfoDto user_ = ExternalService.get_user_info();
            System.Data.DataTable dt = ConvertHeadersAndDataToDataTable(request.Headers, request.Data);
            List<string> footer_ = new List<string>();
            footer_ = request.Footer;
            byte[] pdfData = new Print_pdf(get_conn_string()).GenerateDataTable(dt, request.GridTable, user_.comp_id.ToString(), "3",
                "", footer_);
            if (pdfData == null || pdfData.Length == 0)
            {
                throw new ArgumentException("PDF data is empty.");
            }


            return new FileContentResult(pdfData, "application/pdf")
            {
                FileDownloadName = null // This will allow the browser to display the PDF inline
            };


        }

        /// <summary>
        /// Builds a string-typed DataTable from client grid columns. Row 0 holds the captions and
        /// each later row holds one data dictionary. A header whose name duplicates an earlier one
        /// makes Columns.Add throw.
        /// </summary>
        public static System.Data.DataTable ConvertHeadersAndDataToDataTable(List<ColumnInfo_> headers, List<Dictionary<string, object>> data)
        {
            var dataTable = new System.Data.DataTable();

            // Add columns based on headers
            foreach (var header in headers)
            {
                // A null DataField falls back to Caption, but a whitespace-only DataField is kept
                // and then rejected below, so that header gets no column.
                var columnName = header.DataField ?? header.Caption; // Use DataField or Caption as fallback

                if (!string.IsNullOrWhiteSpace(columnName))
                {
                    var column = new System.Data.DataColumn(columnName, typeof(string));
                    column.ExtendedProperties["Visible"] = header.Visible; // Store the Visible value

                    // Columns named only by their caption are always marked not visible, whatever
                    // header.Visible says.
                    if (header.DataField == null)
                    {
                        column.ExtendedProperties["Visible"] = false;
                    }



                    dataTable.Columns.Add(column);
                }
            }

            // Add the caption row as the first row
            var newRow = dataTable.NewRow();
            foreach (var header in headers)
            {
                // Only headers with a real DataField are filled, so caption-only columns stay
                // DBNull in the caption row and in every data row.
                if (!string.IsNullOrWhiteSpace(header.DataField))
                {
                    var columnName = header.DataField ?? header.Caption; // Use the same fallback
                    newRow[columnName] = header.Caption; // Populate the first row with Captions
                }
            }

            dataTable.Rows.Add(newRow);

            // Add rows of data
            foreach (var rowData in data)
            {
                var row = dataTable.NewRow();
                foreach (var header in headers)
                {
                    if (!string.IsNullOrWhiteSpace(header.DataField))
                    {
                        var columnName = header.DataField ?? header.Caption; // Use the same fallback
                        
                        // A missing key or a null value becomes an empty string, so every filled
                        // cell is a non-null string.
                        row[columnName] = rowData.TryGetValue(header.DataField, out var v) ? (v?.ToString() ?? string.Empty) : string.Empty;
                    }
                }
                dataTable.Rows.Add(row);
            }

            return dataTable;
        }

        /// <summary>
        /// Renders grouped grid rows through Print_pdf as report "3", in the same way as
        /// ExportRawDataPdf. ConvertGroupedRowsToDataTable flattens the group structure first.
        /// </summary>
        [HttpPost]
        public IActionResult ExportGroupedPdf([FromBody] ClientDataExportRequest request)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            var user_ = ExternalService.get_user_info();

            System.Data.DataTable dt = ConvertGroupedRowsToDataTable(request.Headers, request.Rows);



            List <string> footer_ = new List<string>();
            footer_ = request.Footer;
            byte[] pdfData = new Print_pdf(get_conn_string()).GenerateDataTable(dt, request.GridTable, user_.comp_id.ToString(), "3", "",
                footer_);
            if (pdfData == null || pdfData.Length == 0)
            {
                throw new ArgumentException("PDF data is empty.");
            }


            return new FileContentResult(pdfData, "application/pdf")
            {
                FileDownloadName = null // This will allow the browser to display the PDF inline
            };
        }

        /// <summary>
        /// Flattens grouped grid rows into a string DataTable. The first row holds captions, group
        /// headings are indented in the first column, and data rows are filled per column. When no
        /// header has a DataField, a single "text" column is used instead.
        /// </summary>
        public static System.Data.DataTable ConvertGroupedRowsToDataTable(List<ColumnInfo_> headers, List<Dictionary<string, object>> rows)
        {
            // Null headers or rows are replaced with empty lists, so a null request still returns
            // a table.
            headers ??= new List<ColumnInfo_>();
            rows ??= new List<Dictionary<string, object>>();

            var dt = new System.Data.DataTable();

            // visible columns with a DataField
            var cols = headers.Where(h => h != null && h.Visible && !string.IsNullOrWhiteSpace(h.DataField)).ToList();
            // When no header is marked visible, every header with a DataField is used instead of
            // returning an empty grid.
            if (cols.Count == 0)
            {
                // نفس فكرة جدول الشجرة: لو الهيدر مشكله Visible=false على كل الأعمدة
                cols = headers.Where(h => h != null && !string.IsNullOrWhiteSpace(h.DataField)).ToList();
            }

            if (cols.Count == 0)
            {
                // Fallback: single text column
                dt.Columns.Add(new System.Data.DataColumn("text", typeof(string)));

                // header row
                var header = dt.NewRow();
                header["text"] = "البيانات";
                dt.Rows.Add(header);

                foreach (var r in rows.Where(x => x != null))
                {
                    // A row without "__rowType" counts as a data row; a present but null value is
                    // not treated as "group".
                    var rowType = r.TryGetValue("__rowType", out var rt) ? rt?.ToString() : "data";
                    var dr = dt.NewRow();

                    if (rowType == "group")
                    {
                        dr["text"] = r.TryGetValue("__text", out var gt) ? gt?.ToString() : "";
                    }
                    else
                    {
                        // In this single-column mode the whole dictionary is written as
                        // "key:value" pairs joined by " | ", marker keys included. For example,
                        // {a:1, b:2} becomes "a:1 | b:2".
                        dr["text"] = string.Join(" | ", r.Select(kv => $"{kv.Key}:{kv.Value}"));
                    }

                    dt.Rows.Add(dr);
                }

                return dt;
            }

            // create columns
            foreach (var c in cols)
            {
                dt.Columns.Add(new System.Data.DataColumn(c.DataField, typeof(string)));
            }

            // caption row
            var headerRow = dt.NewRow();
            foreach (var c in cols)
            {
                // A null caption shows the DataField name instead.
                headerRow[c.DataField] = c.Caption ?? c.DataField;
            }
            dt.Rows.Add(headerRow);

            // first visible column to display group + data signals
            string firstVisibleField = cols[0].DataField;

            foreach (var r in rows.Where(x => x != null))
            {
                var rowType = r.TryGetValue("__rowType", out var rt) ? rt?.ToString() : "data";
                var dr = dt.NewRow();

                if (rowType == "group")
                {
                    var txt = r.TryGetValue("__text", out var tx) ? tx?.ToString() : "";
                    // "__level" sets the indent to six spaces per level. For example, level 2
                    // gives 12 spaces, and a missing or non-numeric level gives none.
                    var level = r.TryGetValue("__level", out var lv) && int.TryParse(lv?.ToString(), out var L) ? L : 0;
                    var indent = new string(' ', level * 6);
                    dr[firstVisibleField] = indent + txt;
                    dt.Rows.Add(dr);
                    continue;
                }

                if (rowType == "data")
                {
                    foreach (var c in cols)
                    {
                        // Cells are filled only for the chosen columns; other keys in the
                        // dictionary, including marker keys, are dropped.
                        dr[c.DataField] = r.TryGetValue(c.DataField, out var v) ? (v?.ToString() ?? "") : "";
                    }
                    dt.Rows.Add(dr);
                    continue;
                }

                // special rows (totalRow / header / filter)
                var special = r.TryGetValue("__text", out var st) ? st?.ToString() : rowType;
                dr[firstVisibleField] = special ?? "";
                dt.Rows.Add(dr);
            }

            return dt;
        }
    }
}
