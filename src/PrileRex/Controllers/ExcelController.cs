/*
 * Imports a spreadsheet into the per-user staging table excel_log and runs a database check that
 * depends on the table chosen. UploadExcel checks the session and the permission, prepares
 * excel_log through create_table, and saves the upload under a random file name. It then passes
 * the file to one of three process_data_* methods, each of which clears the user's staging rows
 * and inserts one row per sheet row after the header. Next it calls the matching validate_excel*
 * function and returns its result together with the count of the user's staging rows. GetErrors
 * must run after an upload, because it reads those rows once and then deletes them.
 */
using mohaseb;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using ExcelDataReader;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using DB;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;

using Npgsql;
using NpgsqlTypes;
using System.IO;
using System.Text;

using System.Data.Common;
using Microsoft.VisualBasic;

namespace PrileRex.Controllers
{
    /// <summary>
    /// Each action checks the session first, then the View_Page permission for the page chosen by
    /// the table id, and requires CanAdd before doing any work.
    /// </summary>
    public class ExcelController : ControlBase
    {
        private readonly dbcontext _context;
        private readonly IMemoryCache _cache;//cach
        private readonly IBackgroundTaskQueue _taskQueue;

        private readonly IPermissionService _permissionService;
        private readonly IWebHostEnvironment _env;
        /// <summary>
        /// This folder sits under the content root, not under the web root, and is created on the
        /// first upload.
        /// </summary>
        private const string UploadDirectory = "UploadFiles";
        

        public ExcelController( dbcontext context, IMemoryCache memoryCache, 
            IBackgroundTaskQueue taskQueue
           ,
            IPermissionService permissionService,
      IWebHostEnvironment env
           )
        {
         
            _context = context;
           
            _cache = memoryCache;
            _taskQueue = taskQueue;
           
            _permissionService = permissionService;
            _env = env;

        }
        /// <summary>
        /// Maps the import kind to its permission page: 1 is items, 2 is accounts and 3 is the
        /// account tree; any other value, for example 5, falls back to the items page.
        /// </summary>
        public int get_page_id(int table_id)
        {
            int ret = (int)D_page.Excel_items;
            if (table_id == 1) { ret = (int)D_page.Excel_items; }
            else if (table_id == 3) { ret = (int)D_page.Excel_acc_tree; }
            else if (table_id == 2) { ret = (int)D_page.Excel_accounts; }


            return ret;
        }
        /// <summary>
        /// An AJAX request gets the partial view directly; a full page request is redirected to the
        /// home shell with new_url set to /excel/load, and t is not carried into that URL.
        /// </summary>
        public IActionResult Index(int t)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            ExternalService.VerifyPermission(_permissionService, (int)D_actions.View_Page,
                get_page_id(t));
            if (!_permissionService.GetResult().CanAdd)
            {
                return redirect_forbid();
            }

            var isAjaxRequest = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjaxRequest)
            {
                return PartialView("Index");
            }
            return RedirectToAction("Default", "Home", new { new_url = "/excel/load" });


        }

        /// <summary>
        /// Returns the same partial as Index after the same checks, with no redirect; this is the
        /// target that the shell loads through new_url.
        /// </summary>
        public IActionResult Load(int t)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            ExternalService.VerifyPermission(_permissionService, (int)D_actions.View_Page,
                get_page_id(t));
            if (!_permissionService.GetResult().CanAdd)
            {
                return redirect_forbid();
            }

           
            return PartialView("Index");


        }


        [HttpPost]
        public async Task<IActionResult> UploadExcel(IFormFile excelFile,int table_id,int comp_id)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // The folder must exist before the FileStream below can create the file inside it.
            if (!Directory.Exists(Path.Combine(_env.ContentRootPath, UploadDirectory)))
            {
                Directory.CreateDirectory(Path.Combine(_env.ContentRootPath, UploadDirectory));
            }
            ExternalService.VerifyPermission(_permissionService, (int)D_actions.View_Page,
                get_page_id(table_id));

            if (!_permissionService.GetResult().CanAdd)
            {
               
                return redirect_forbid();
            }
            // An empty upload is rejected before create_table runs, so the user's staging rows are
            // not touched.
            if (excelFile == null || excelFile.Length == 0)
                return BadRequest("No file received.");

           
            // Besides making sure the table exists, this deletes the current user's staging rows
            // from any earlier import.
            create_table();
            if (excelFile == null || excelFile.Length == 0)
                return BadRequest("No file uploaded.");

            var filePath_ = Path.GetFullPath(excelFile.FileName);

            var fileName = Path.GetFileName(excelFile.FileName);
            var fileExtension = Path.GetExtension(excelFile.FileName);
            var fileNamePath = UploadDirectory + fileName;
            // The file is stored under a unique name for each upload, so uploads with the same
            // client file name do not replace each other.
            var filePath = Path.Combine(_env.ContentRootPath, UploadDirectory, Guid.NewGuid().ToString("N") + fileExtension);

            DB.fun f = define_db();

            // Delete existing file if exists
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            // Save the file
            using (var fileStream = new FileStream(filePath, FileMode.Create))
            {
                // The whole upload is written to disk before reading, because ExcelDataReader
                // opens it from the saved path.
                excelFile.CopyTo(fileStream);
            }
            var user_ =  ExternalService.get_user_info();





            if (System.IO.File.Exists(filePath))
            {
                // ret stays -1 when table_id is not 1, 2 or 3; no rows are imported, but the log
                // count is still queried and returned.
                int ret = -1;
                if (table_id == 1)
                {
                    process_data_items(filePath, user_);
                    // excute_query returns text that int.Parse turns into the validation result;
                    // text that is not numeric throws here.
                    ret = int.Parse(f.excute_query("select validate_excel(" + comp_id.ToString() + "," + user_.user_id.ToString() + ")"));

                }
                else if (table_id == 2)
                {
                    process_data_accounts(filePath, user_);
                    ret = int.Parse(f.excute_query("select validate_excel_account(" + comp_id.ToString() + "," + user_.user_id.ToString() + ")"));


                }
                else if (table_id == 3)
                {
                    process_data_accountsTree(filePath, user_);
                    ret = int.Parse(f.excute_query("select validate_excel_account_tree(" + comp_id.ToString() + "," + user_.user_id.ToString() + ")"));


                }


                // Counts the staging rows left for this user after validation; the client receives
                // this count as cnt alongside ret.
                int log_count = int.Parse(f.excute_query("select count(*) from excel_log where user_id=" + user_.user_id.ToString()));
                return Ok(new { master = "Import Excel is done", ret = ret, cnt = log_count,table_id = table_id, comp_id = comp_id });
            }
            else
            {
                return Ok();
            }
        }
        /// <summary>
        /// Item layout: cells from columns A to J go to f1 to f10, and user_id is stored as an
        /// integer. Slots 2 and 3 start as "0" but are overwritten whenever the sheet has at least
        /// 3 or 4 columns. For example, with a 2-column sheet f3 and f4 get "0" and f5 to f10 get
        /// NULL.
        /// </summary>
        private void process_data_items(string filePath, UserInfoDto user_)
        {
            if (reset_sessions_info())
            {
              redirect_login();
            }

            DB.fun f = define_db();
            // Clearing first makes validation see only the rows of this file.
            string q = "delete from excel_log where user_id=" + user_.user_id.ToString();
            f.excute_query_update_del(q);


            // ExcelDataReader needs the code page encodings for legacy .xls files, and .NET Core
            // does not register them by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            using (var stream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                using (var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream))
                {
                    // AsDataSet is called without header options, so the first sheet row comes
                    // back as data; the loop below therefore starts at row 1 to skip it.
                    var dataSet = reader.AsDataSet(); // الحصول على الجدول من ملف Excel

                    // الحصول على الجدول الأول
                    var dataTable = dataSet.Tables[0];


                    for (int row = 1; row < dataTable.Rows.Count; row++) // بدء من 1 لتجاوز العناوين
                    {
                        var dataRow = dataTable.Rows[row];

                        var scriptData = new string[11];
                        scriptData[2] = "0";
                        scriptData[3] = "0";
                        scriptData[10] = (user_.user_id.ToString());
                        // Columns after the tenth are ignored; a narrower sheet leaves the later
                        // slots unset.
                        int colCount = Math.Min(dataTable.Columns.Count, 10);
                        for (int col = 0; col < colCount; col++)
                        {
                            // An empty cell becomes an empty string, not NULL; only slots beyond
                            // the sheet width stay null.
                            scriptData[col] = dataRow[col]?.ToString()?.Trim() ?? "";
                        }

                        string q_ = @"INSERT INTO excel_log(f1, f2, f3, f4, f5, f6, f7, f8, f9, f10, user_id) 
                VALUES(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)";


                        // P0 to p9
                        var parameters = new NpgsqlParameter[11];
                        for (int i = 0; i < 10; i++)
                            parameters[i] = new NpgsqlParameter($"@p{i}", scriptData[i] ?? (object)DBNull.Value);

                        // P10 = user_id integer
                        int user_id_val = 0;         int.TryParse(user_.user_id.ToString(), out user_id_val);
                        parameters[10] = new NpgsqlParameter("@p10", NpgsqlDbType.Integer) { Value = user_id_val };

                        // Each sheet row is inserted with its own statement, so the number of
                        // inserts equals the number of data rows.
                        f.excute_query_with_params(q_, parameters);







                    }


                }
            }
        }
        /// <summary>
        /// Account layout: seven cells go to f1 to f7. f4 and f5 default to "0" when the sheet has
        /// fewer than 4 or 5 columns; otherwise it works like the item import.
        /// </summary>
        private void process_data_accounts(string filePath, UserInfoDto user_)
        {
            if (reset_sessions_info())
            {
                redirect_login();
            }

            DB.fun f = define_db();
            string q = "delete from excel_log where user_id=" + user_.user_id.ToString();
            f.excute_query_update_del(q);


            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            using (var stream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                using (var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream))
                {
                    var dataSet = reader.AsDataSet(); // الحصول على الجدول من ملف Excel

                    // الحصول على الجدول الأول
                    var dataTable = dataSet.Tables[0];


                    for (int row = 1; row < dataTable.Rows.Count; row++) // بدء من 1 لتجاوز العناوين
                    {
                        var dataRow = dataTable.Rows[row];

                        var scriptData = new string[8];
                        scriptData[3] = "0";
                        scriptData[4] = "0";

                        scriptData[7] = (user_.user_id.ToString());
                        int colCount = Math.Min(dataTable.Columns.Count, 7);
                        for (int col = 0; col < colCount; col++)
                        {
                            scriptData[col] = dataRow[col]?.ToString()?.Trim() ?? "";
                        }


                        string q_ = @"INSERT INTO excel_log(f1, f2, f3, f4, f5, f6, f7, user_id) 
                VALUES(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)";


                        // P0 to p6
                        var parameters = new NpgsqlParameter[8];
                        for (int i = 0; i < 7; i++)
                            parameters[i] = new NpgsqlParameter($"@p{i}", scriptData[i] ?? (object)DBNull.Value);

                        // P7 = user_id integer
                        int user_id_val = 0; int.TryParse(user_.user_id.ToString(), out user_id_val);
                        parameters[7] = new NpgsqlParameter("@p7", NpgsqlDbType.Integer) { Value = user_id_val };

                        f.excute_query_with_params(q_, parameters);






                    }


                }
            }
        }
        /// <summary>
        /// Same layout as the account import, but with no defaults, so columns missing from the
        /// sheet are stored as NULL.
        /// </summary>
        private void process_data_accountsTree(string filePath, UserInfoDto user_)
        {
            if (reset_sessions_info())
            {
                redirect_login();
            }
            DB.fun f = define_db();
            string q = "delete from excel_log where user_id=" + user_.user_id.ToString();
            f.excute_query_update_del(q);


            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            using (var stream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                using (var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream))
                {
                    var dataSet = reader.AsDataSet(); // الحصول على الجدول من ملف Excel

                    // الحصول على الجدول الأول
                    var dataTable = dataSet.Tables[0];


                    for (int row = 1; row < dataTable.Rows.Count; row++) // بدء من 1 لتجاوز العناوين
                    {
                        var dataRow = dataTable.Rows[row];

                        var scriptData = new string[8];


                        scriptData[7] = (user_.user_id.ToString());
                        int colCount = Math.Min(dataTable.Columns.Count, 7);
                        for (int col = 0; col < colCount; col++)
                        {
                            scriptData[col] = dataRow[col]?.ToString()?.Trim() ?? "";
                        }


                        string q_ = @"INSERT INTO excel_log(f1, f2, f3, f4, f5, f6, f7, user_id) 
                VALUES(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)";


                        // P0 to p6
                        var parameters = new NpgsqlParameter[8];
                        for (int i = 0; i < 7; i++)
                            parameters[i] = new NpgsqlParameter($"@p{i}", scriptData[i] ?? (object)DBNull.Value);

                        // P7 = user_id integer
                        int user_id_val = 0; int.TryParse(user_.user_id.ToString(), out user_id_val);
                        parameters[7] = new NpgsqlParameter("@p7", NpgsqlDbType.Integer) { Value = user_id_val };

                        f.excute_query_with_params(q_, parameters);






                    }


                }
            }
        }

        /// <summary>
        /// Returns the user's staging rows for a DevExtreme grid and then deletes them, so a second
        /// call without a new upload returns nothing.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetErrors(DataSourceLoadOptions loadOptions, int table_id)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            ExternalService.VerifyPermission(_permissionService, (int)D_actions.View_Page,
                get_page_id(table_id));

            if (!_permissionService.GetResult().CanAdd)
            {
                
                return redirect_forbid();
            }
            var user_ = ExternalService.get_user_info();
            DB.fun f = define_db();
            // Rows are ordered by the error column that the validation function is expected to
            // fill.
            string q = "select * from excel_log where  user_id=" + user_.user_id.ToString() + " order by error  ";
            var data = await f.ExecuteDynamicQuery(q);
            // The delete runs after the rows have already been loaded into data, so this response
            // still contains them.
            q = "delete from excel_log where user_id=" + user_.user_id.ToString();
            f.excute_query_update_del(q);

            // DataSourceLoader applies the grid's paging, sorting and filtering to the rows
            // already loaded in memory.
            return Json(DataSourceLoader.Load(data, loadOptions));


        }
        private void create_table()
        {
            var user_ = ExternalService.get_user_info();
            DB.fun f = define_db();
            // The table is created with f1 to f8 only; f9 and f10, which the item import writes,
            // are added by the alter statement below.
            string q = "create table if not exists excel_log(id serial,f1 text,f2 text,f3 text,f4 text,f5 text,f6 text,f7 text,f8 text,user_id integer,error text)";
            string d = "delete from excel_log where user_id=" + user_.user_id.ToString();
            // The create and the delete of this user's rows run together in one transaction.
            f.ExecuteTransaction(new[]
                                       {
                               q,d
                                    });
            // This runs on every call, not only when the table is first created.
            string q1 = "alter table excel_log add f9 text,add f10 text";
            f.excute_query(q1);

        }


    }


}
