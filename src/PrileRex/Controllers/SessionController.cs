/*
 * Reports whether a session is active and streams a database backup file to an authorized caller.
 * Both endpoints apply the same gate: a non-empty UserId on the injected SessionStateService and a
 * Pages table with a row matching id=23. Backup then has BackupController produce a file and opens
 * it for download. It also stamps a sys_conf row through a DB.fun instance, whose database name
 * and connection string come from configuration and the local port.
 */
using Microsoft.AspNetCore.Mvc;
using PrileRex.Services;
using MohasebWA.OLD_App_Code;
using System.Data;
using System.IO;

namespace PrileRex.Controllers
{
    [ApiController]
    [Route("api/session")]
    public class SessionController : ControllerBase
    {
        private readonly SessionStateService _session;

        public SessionController(SessionStateService session)
        {
            _session = session;
        }

        [HttpGet("status")]
        public IActionResult GetSessionStatus()
        {
            // A missing user or page table means there is no session, but the response is still
            // 200, with hasSession false.
            if (string.IsNullOrEmpty(_session.UserId) || _session.Pages == null)
            {
                return Ok(new { hasSession = false });
            }
            // DataTable.Select takes a filter expression and returns an empty array when no row
            // matches.
            var rows = _session.Pages.Select("id=23");
            if (rows == null || rows.Length == 0)
            {
                return Ok(new { hasSession = false });
            }
            else
            {
                return Ok(new { hasSession = true, userId = _session.UserId, page = rows[0]["id"] });
            }
        }

        [HttpGet("backup")]
        public IActionResult Backup()
        {
            // Each gate failure returns 500 with its own numbered message, so callers can tell
            // which check stopped the backup.
            if (string.IsNullOrEmpty(_session.UserId) || _session.Pages == null)
                return StatusCode(500, "Backup failed#1");

            var rows = _session.Pages.Select("id=23");
            if (rows == null || rows.Length == 0)
                return StatusCode(500, "Backup failed#2");

            // The returned name has no extension, so ".backup" is appended and the file is looked
            // up under BackupController.path.
            var file_name = BackupController.backup_db();
            var path = Path.Combine(BackupController.path, file_name + ".backup");
            if (!System.IO.File.Exists(path))
                return StatusCode(500, "Backup failed#3");

            var stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            var mimeType = "application/octet-stream";

            var db = define_db();
            // Records the backup date as yyyy-mm-dd in sys_conf row 22. This runs only after the
            // file was found, and before the response is sent.
            db.excute_query_update_del("update sys_conf set value_=to_char(now(),'yyyy-mm-dd') where id=22");
            return File(stream, mimeType, Path.GetFileName(path));
        }

        private DB.fun define_db()
        {
            return new DB.fun { db_ = get_db_name(), conn_string = get_conn_string() };
        }

        private string get_conn_string()
        {
            // db_conn is a format string: {0} takes the server address and {1} the database name.
            var conn = DB.fun.db_conn;
            var db_ip = DB.fun.get_web_conf3("db_ip");
            var db_name = get_db_name();
            return string.Format(conn, db_ip, db_name);
        }

        private string get_db_name()
        {
            var db_name = ConfigAccessor.GetConfigValue("ConnectionString");
            // The listening port picks the database. On 80 or 443 the configured name is kept; on
            // any other port the port number becomes the name, so port 5001 selects database
            // "5001".
            var port = HttpContext.Connection.LocalPort;
            switch (port)
            {
                case 80:
                case 443:
                    break;
                default:
                    db_name = port.ToString();
                    break;
            }
            return db_name;
        }
    }
}
