using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using PrileRex.Models_db;
using PrileRex.Services;
using Npgsql;
using QRCoder;
using System.IO.Compression;
using System.Text.Json;

namespace PrileRex.Controllers
{
    /// <summary>
    /// Index, Load and the upload, save and restore handlers each begin the same way. When
    /// reset_sessions_info returns true, they end with a login response. Otherwise they call
    /// VerifyPermission with 0 and 23 and only then read CanView or CanAdd from GetResult, so that
    /// order must be kept.
    /// </summary>
    public class BackupController : mohaseb.ControlBase
    {
        
        /// <summary>
        /// Read once when the class is first used and shared by all requests. backup_db writes into
        /// this folder, and both save handlers look for the finished file here.
        /// </summary>
        public static string path = DB.fun.get_web_conf3("backup_path");
        private readonly dbcontext _context;
        private readonly IMemoryCache _cache;
        private readonly IBackgroundTaskQueue _taskQueue;
        private readonly IPermissionService _permissionService;
        private readonly IWebHostEnvironment _env;
        /// <summary>
        /// Relative to ContentRootPath, which is combined with it wherever it is used.
        /// </summary>
        private const string UploadDirectory = "UploadFiles"; // Directory within the project


        public BackupController(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService, IWebHostEnvironment env)
        {
            _context = context;
            _cache = memoryCache;
            _taskQueue = taskQueue;
            _permissionService = permissionService;
            _env = env;
        }
        /// <summary>
        /// Needs CanView. AJAX requests, recognised by the X-Requested-With header, get the partial
        /// view. A plain browser request is sent to Home/Default with ajax set to "/backup/load",
        /// so that page can fetch the content through Load.
        /// </summary>
        public IActionResult Index()
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            ExternalService.VerifyPermission(_permissionService,0, 23); // Check permissions
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }
            if (Request.Headers["X-Requested-With"] == "XMLHttpRequest")
            {
                return PartialView();
            }
            else
            {
                return RedirectToAction("Default", "Home", new { ajax = "/backup/load" });
            }
            
        }

        /// <summary>
        /// Unlike Index, this needs CanAdd and always returns the Index partial, whatever the
        /// request headers are.
        /// </summary>
        public IActionResult Load()
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            ExternalService.VerifyPermission(_permissionService, 0, 23); // Check permissions
            if (!_permissionService.GetResult().CanAdd)
            {
                return redirect_forbid();
            }

            return PartialView("Index");

        }

        [HttpPost]
        public async Task<IActionResult> UploadBackup(IFormFile backupFile)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            ExternalService.VerifyPermission(_permissionService, 0, 23); // Check permissions
            if (!_permissionService.GetResult().CanAdd)
            {
                return redirect_forbid();
            }
            if (backupFile == null || backupFile.Length == 0)
            {
                return BadRequest("No file received.");
            }

            // GetFileName keeps only the last segment of the client-supplied name. "Backups" is a
            // relative path, so it resolves against the process working directory. FileMode.Create
            // overwrites any file with the same name.
            var filePath = Path.Combine("Backups", Path.GetFileName(backupFile.FileName));

            using (var stream = new FileStream(filePath, FileMode.Create))
            {
                await backupFile.CopyToAsync(stream);
            }

            return Ok();
        }

        [HttpPost]
        public async Task<IActionResult> SaveBackup()
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
           ExternalService.VerifyPermission(_permissionService, 0, 23); // Check permissions
            if (!_permissionService.GetResult().CanAdd)
            {
                return redirect_forbid();
            }

           
            if (!Directory.Exists(Path.Combine(_env.ContentRootPath, UploadDirectory)))
            {
                // Create the directory if it doesn't exist
                Directory.CreateDirectory(Path.Combine(_env.ContentRootPath, UploadDirectory));
            }

            // The return value of pgstore.Control.Backup is not checked. Success is judged below
            // by the file existing under path with a length above zero.
            string name = backup_db();


            string filename_ = Path.Combine(path, name + ".backup");
            if (System.IO.File.Exists(filename_) && new System.IO.FileInfo(filename_).Length > 0)
            {
                    DB.fun f = define_db();
                    // The sys_conf row with id 22 is stamped with today's date as yyyy-mm-dd only
                    // after a non-empty backup file has been confirmed.
                    var sql1 = "update sys_conf set value_ = to_char(now(),'yyyy-mm-dd') where id=22";
                    f.excute_query_update_del(sql1);

                // The whole backup is loaded into memory and sent as a download under its
                // generated name.
                var fileBytes = await System.IO.File.ReadAllBytesAsync(filename_);
                return File(fileBytes, "application/octet-stream", Path.GetFileName(filename_));
            }
            else
            {
                // TempData keeps this message across the redirect to Index.
                TempData["ErrorMessage"] = "*فشل في توليد النسخة الاحتياطية";

                return RedirectToAction("Index");
            }

        }

        /// <summary>
        /// Works like SaveBackup but answers in JSON. It returns 401 with "login" or Forbid instead
        /// of redirects, and on success it sends only the file name, not the file content.
        /// </summary>
        [HttpPost]
        public IActionResult SaveBackupJson()
        {
            if (reset_sessions_info())
            {
                return Unauthorized(new { success = false, message = "login" });
            }
           ExternalService.VerifyPermission(_permissionService, 0, 23); // Check permissions
            if (!_permissionService.GetResult().CanAdd)
            {
                return Forbid();
            }

            var uploadPath = Path.Combine(_env.ContentRootPath, UploadDirectory);
            if (!Directory.Exists(uploadPath))
            {
                // Create the directory if it doesn't exist
                Directory.CreateDirectory(uploadPath);
            }

            string name = backup_db();

            string filename_ = Path.Combine(path, name + ".backup");
            if (System.IO.File.Exists(filename_) && new System.IO.FileInfo(filename_).Length > 0)
            {
                DB.fun f = define_db();
                var sql1 = "update sys_conf set value_ = to_char(now(),'yyyy-mm-dd') where id=22";
                f.excute_query_update_del(sql1);
                return Ok(new { success = true, fileName = Path.GetFileName(filename_) });
            }
            else
            {
                return BadRequest(new { success = false, message = "*فشل في توليد النسخة الاحتياطية" });
            }
        }

        [HttpPost]
        public IActionResult RestoreBackup(IFormFile backupFile)
        {
            if (reset_sessions_info())
            {
                return Unauthorized(new { success = false, message = "login" });
            }
            ExternalService.VerifyPermission(_permissionService, 0, 23); // Check permissions
            if (!_permissionService.GetResult().CanAdd)
            {
                return Forbid();
            }

            if (backupFile == null || backupFile.Length == 0)
                return BadRequest("No file uploaded.");

            var fullFilePath = Path.GetFullPath(backupFile.FileName);


            var uploadPath = Path.Combine(_env.ContentRootPath, UploadDirectory);
            if (!Directory.Exists(uploadPath))
            {
                // Create the directory if it doesn't exist
                Directory.CreateDirectory(uploadPath);
            }

            var filename = backupFile.FileName;
            var extension = Path.GetExtension(backupFile.FileName);
            // Every upload gets the same base name. For example, "mydb.backup" becomes
            // "bk_db.backup", so each restore overwrites the previous upload.
            var custom_filename = Path.ChangeExtension("bk_db", extension);
            var fileUrl = UploadDirectory + custom_filename;
  
                // This is the file that restore_db reads.
                var path_ = Path.Combine(_env.ContentRootPath, UploadDirectory, custom_filename);

            DB.fun db_ = define_db();

            if (System.IO.File.Exists(path_))
            {
                System.IO.File.Delete(path_);
            }
            
            using (var stream = new FileStream(path_, FileMode.Create))
            {
                backupFile.CopyTo(stream);
            }
            // restore_db runs synchronously, so the response is sent only after the safety backup,
            // the restore and update_db have all returned.
            if (System.IO.File.Exists(path_))
            {
                restore_db(path_);
                return Ok(new
                {
                    Message = "Backup restored successfully"
                });
            }


            return Ok();
        }

        /// <summary>
        /// Points pgstore at the get_db_name2 configuration and makes sure the folder exists. It
        /// then builds the name from the database name with "Dsn=" removed, followed by year,
        /// month, day, hour, minute and second joined by underscores. The parts are not
        /// zero-padded, so a month of 3 appears as "3", and two calls within the same second
        /// produce the same name.
        /// </summary>
        public static string backup_db()
        {

            SetConf(get_db_name2());
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var name = get_db_name2().Replace("Dsn=", "");
            var name_ = name + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + "_" + DateTime.Now.Second.ToString();
            pgstore.Control.Backup(path, name_, true);

            return name_;
        }
        /// <summary>
        /// The parameter path hides the static folder field, but backup_db still uses the field.
        /// The current database is backed up before the restore runs. The configuration is then
        /// switched to get_db_name, not get_db_name2, before the uploaded file is restored.
        /// </summary>
        private void restore_db(string path)      
        {
            var m_=backup_db();
            SetConf(get_db_name());
            pgstore.Control.Restaure(path, false);
            // These keys are removed after the restore, so later reads rebuild them from the
            // restored data.
            _cache.Remove("db_date");
            _cache.Remove("update_date");
            DB.fun f = define_db();

            string sql0 = "";
            // Sets the sys_conf row with id 23 to 'purple' before update_db runs.
            sql0 = "update sys_conf set value_='purple' where id=23;";
            f.excute_query_update_del(sql0);

            f.update_db(_cache);

        }
        /// <summary>
        /// Starts update_db on the thread pool and returns at once. The task is never awaited, so
        /// the caller does not see its completion or its exceptions.
        /// </summary>
        void update_db_thread(DB.fun f)
        { var thread_ = Task.Run(() =>
            {
               f.update_db(_cache);

            });
        }


        /// <summary>
        /// CurrentConfig is a static on pgstore.Control, shared by all requests. Each Backup or
        /// Restaure call uses whichever configuration was set most recently.
        /// </summary>
        static void SetConf(string db_name_)
        {
            pgstore.Config Config_ = new pgstore.Config(db_name_);
            pgstore.Control.CurrentConfig = Config_;
        }

    }

    
}
