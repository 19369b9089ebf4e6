/*
 * Handles sign-in, password change, sign-out and a few access and redirect views for an MVC app.
 * Login checks the account's active flag. ValidateUser then verifies the password, falling back to
 * a legacy MD5 hash and re-hashing on a match, fills session values and loads page privileges
 * through set_privileges, after which TokenService issues tokens. ChangePassword and Logout rely
 * on session state that ValidateUser writes, such as user_name, user_id and device_id. When the
 * sys_confs row with id 18 holds "1", a successful login, a saved password change and a logout
 * each append a row to audit_log, and audit failures are only printed to the console.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using PrileRex.App_Code.Auth;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using MohasebWA.OLD_App_Code;

namespace PrileRex.Controllers
{
    public class AccountController : mohaseb.ControlBase
    {
        private readonly dbcontext _context;
        /// <summary>
        /// Used both to verify and to write hashes, so new and upgraded passwords share the format
        /// VerifyHashedPassword reads.
        /// </summary>
        private readonly PasswordHasher<user> _hasher = new();
        /// <summary>
        /// Holds UserId and Pages alongside the SessionHelper copies; set_privileges, ValidateUser
        /// and Logout keep the two in step.
        /// </summary>
        private readonly SessionStateService _session;
        private readonly IMemoryCache _cache;
        private readonly UserAuthService _users;
        private readonly TokenService _tokens;
        public AccountController( dbcontext context,
    IMemoryCache memoryCache,
    SessionStateService session,
    UserAuthService users,
    TokenService tokens)
        {
            _context = context;
            _cache = memoryCache;
            _session = session;
            _users = users;
            _tokens = tokens;

        }

        [HttpGet]
        public IActionResult Login()
        {
            // Starts the background database update before the form is shown; see
            // update_db_thread.
            update_db_thread();
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Login(LoginViewModel model)
        {
            // Invalid input redisplays the form before any database lookup.
            if (!ModelState.IsValid)
                return View(model);

            // 1) Load user (as done inside ValidateUser) to create tokens; a deactivated one is refused before ValidateUser fills the session
            var user = await _context.users
                .Where(c => c.username == model.UserName)
                .FirstOrDefaultAsync();

            // A missing user gives null here, not 0, so it passes on and is rejected by
            // ValidateUser instead; only an existing user with is_active 0 gets a bare 401.
            if (user?.is_active == 0)
                return Unauthorized();

            // 2) Verify username/password ONCE
            var valid = await ValidateUser(model);
            // False covers unknown users, wrong passwords and inactive accounts alike, all
            // reported with one generic message.
            if (!valid)
            {
                ModelState.AddModelError(string.Empty, "Invalid username or password.");
                return View(model);
            }

            // 3) Issue tokens (access + refresh)
            var jwt = await _tokens.CreateTokensAsync(user,
                UserAgent: Request.Headers.UserAgent.ToString(),
                 IpAddress: HttpContext.Connection.RemoteIpAddress?.ToString());

            // When the sys_confs row with id 18 is "1" and the submitted password is exactly
            // "admin", the pages table in session is cleared and the user is sent to the password
            // change step instead of the SPA.
            var pass_default = await _context.sys_confs.AnyAsync(x=>x.id==18 && x.value_=="1");
            if (pass_default && model.Password == "admin")
            {
                SessionHelper.SetDataTableInSession("pages", null);
                // Calls the GET action directly, so an AJAX post gets the ChangePassword partial
                // and any other request is redirected to Home/Default with load=/account/load.
                return ChangePassword();
            }

            return View("RedirectToLastSpa");
        }

        [HttpGet]
        public IActionResult ChangePassword()
        {
            // A full page request is redirected to Home/Default with load set to /account/load,
            // the Load action below, while an AJAX call gets the partial at once.
            var isAjaxCallForLoad = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjaxCallForLoad)
                return PartialView("ChangePassword");
            return RedirectToAction("Default", "Home", new { load = "/account/load" });
        }

        // GET action used for SPA AJAX calls to return a partial (no redirect)
        [HttpGet]
        public IActionResult Load()
        {
            return PartialView("ChangePassword");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ChangePassword(ChangePasswordViewModel model)
        {
            if (!ModelState.IsValid)
                return View(model);

            // 1. Get logged-in user
            var user_name_ = SessionHelper.GetSessionValue("user_name");
            // The user is looked up by the user_name that ValidateUser wrote to session; with no
            // session value, no row matches and the request goes back to Login.
            var user_ = await _context.users
                .Where(c => c.username == user_name_)
                .FirstOrDefaultAsync();
            if (user_ == null) return RedirectToAction("Login");


            // 2. Verify current password 
            var result_ = _hasher.VerifyHashedPassword(user_,
                user_.pw, model.CurrentPassword);

            // Only the current hasher format is accepted here, with no MD5 fallback; a legacy hash
            // has already been replaced by the time ValidateUser accepts it.
            if (result_ != PasswordVerificationResult.Success)
            {
                ModelState.AddModelError("", "كلمة المرور الحالية غير صحيحة");
                return View(model);
            }

            

            // Checked before strength, so reusing the current password reports this message rather
            // than a strength error.
            if (model.CurrentPassword == model.NewPassword)
            {
                ModelState.AddModelError("", "كلمة المرور الحالية موافقة للجديدة");
                return View(model);
            }

            string message;
            // Simple password strength
            if (!IsValidSimplePassword(model.NewPassword, out message))
            {
                ModelState.AddModelError("NewPassword", message);
                return View(model);
            }


            // 3. Hash new password using SAME PasswordHasher
            user_.pw = _hasher.HashPassword(user_, model.NewPassword);

            // 4. Save
            _context.Update(user_);
            int saved_count = await _context.SaveChangesAsync();

            // Runs whether or not the save wrote a row, reloading the pages table from the user_id
            // in session.
            set_privileges();

            // SaveChangesAsync returns the number of rows written: 1 means the user row was
            // updated, and anything else redisplays the form with the entered model.
            if (saved_count == 1)
            {
                ViewBag.Success = "تم تغيير كلمة المرور بنجاح";
                try
                {
                    bool pass_log = await _context.sys_confs.AnyAsync(x => x.id == 18 && x.value_ == "1");
                    if (pass_log)
                    {
                        var db_ = define_db();
                        // The first X-Forwarded-For value is preferred, falling back to the
                        // connection's remote address; the same JSON of IP and device id is stored
                        // as both the original and the new values.
                        var ipAddress = this.Request.Headers["X-Forwarded-For"].FirstOrDefault()
                 ?? HttpContext.Connection.RemoteIpAddress?.ToString();
                        var origValues = new { IpAddress = ipAddress, DeviceId = SessionHelper.GetSessionValue("device_id") };
                        var json = JsonSerializer.Serialize(origValues);

                        var insert = $"insert into audit_log (table_name, operation_type, changed_by, original_values, new_values) values" +
                                    $" ('Login','Change-pwd',{user_.id},'{json}','{json}')";
                        db_.excute_query(insert);
                    }
                }
                catch (Exception ex) { Console.WriteLine("Failed to log audit: " + ex.Message); }
                return View();
            }

            return View(model);
        }

        /// <summary>
        /// Checks run in order and only the first failure is reported: empty or whitespace, fewer
        /// than 5 characters, no digit, then no letter. For example "abcd" fails on length, "abcde"
        /// on the digit rule and "12345" on the letter rule, while "abc12" passes. char.IsDigit and
        /// char.IsLetter accept any Unicode digit or letter, so Arabic letters count.
        /// </summary>
        private bool IsValidSimplePassword(string password, out string message)
        {
            message = "";

            if (string.IsNullOrWhiteSpace(password))
            {
                message = "كلمة المرور مطلوبة";
                return false;
            }

            if (password.Length < 5)
            {
                message = "كلمة المرور يجب أن تكون 5 أحرف على الأقل";
                return false;
            }

            if (!password.Any(char.IsDigit))
            {
                message = "كلمة المرور يجب أن تحتوي على رقم واحد على الأقل";
                return false;
            }

            if (!password.Any(char.IsLetter))
            {
                message = "كلمة المرور يجب أن تحتوي على حرف واحد على الأقل";
                return false;
            }

            return true;
        }



        /// <summary>
        /// Runs db_.update_db with the memory cache on a thread-pool task and returns at once. The
        /// task is discarded, so the caller never waits for it and never sees its exceptions.
        /// </summary>
        public void update_db_thread()
        {

            DB.fun db_ = define_db();
            _ = Task.Run(() => db_.update_db(_cache));
        }


        /// <summary>
        /// Returns true only when the password matches and the account is active. On success it
        /// also writes session values, the audit user setting, page privileges and an audit row, so
        /// callers depend on its side effects as well as its answer.
        /// </summary>
        private async Task<bool> ValidateUser(LoginViewModel model)
        {
            // Fetch user from DB
            var user_ = await _context.users
                .Include(b => b.br)
                .Where(c => c.username == model.UserName)
                .FirstOrDefaultAsync();

            if (user_ == null)
                return false;

            bool isValid = false;

            // 1️) Try new password hasher
            var result_ = _hasher.VerifyHashedPassword(user_, user_.pw, model.Password);

            if (result_ == PasswordVerificationResult.Success)
            {
                isValid = true;
            }
            else
            {
                // 2️) Try legacy MD5 password
                var hashed_old = Encrypt.HashPassword_md5(model.Password);
                // Legacy path: the MD5 of the typed password is compared with the stored string.
                // On a match the row is re-hashed and saved at once, so the next login takes the
                // first branch. The save comes before the active check below, so an inactive
                // account's hash is upgraded too.
                if (hashed_old == user_.pw)
                {
                    isValid = true;

                    // Upgrade to secure password storage
                    user_.pw = _hasher.HashPassword(user_, model.Password);
                    _context.Update(user_);
                    await _context.SaveChangesAsync();
                }
            }

            // Wrong or deactivated
            if (!isValid || user_.is_active == 0)
                return false;

            //Define database connection and user parameters
            var db_ = define_db();
            // user_id must be in session before set_privileges runs, because its query is built
            // from it. user_.br is loaded by the Include above, which lets comp_id be read here.
            SessionHelper.SetSessionValue("comp_id", user_.br.comp_id.ToString());
            SessionHelper.SetSessionValue("user_id", user_.id.ToString());
            SessionHelper.SetSessionValue("br_id", user_.br_id.ToString());
            SessionHelper.SetSessionValue("user_name", model.UserName);
            ViewData["user_name"] = model.UserName;
            SessionHelper.SetSessionValue("round_", DB.fun.get_web_conf2("round").ToString());

            // Set the user ID for audit logging
            await _context.Database.ExecuteSqlRawAsync("SELECT set_config('audit.user_id', {0}, true)", user_.id.ToString());

            await _context.SaveChangesAsync();

            // Load privileges for pages/menus for this user
            _session.UserId = user_.id.ToString();
            set_privileges();

            try
            {
                bool pass_log = await _context.sys_confs.AnyAsync(x => x.id == 18 && x.value_ == "1");
                if (pass_log)
                {
                    var ipAddress = this.Request.Headers["X-Forwarded-For"].FirstOrDefault()
             ?? HttpContext.Connection.RemoteIpAddress?.ToString();

                    var origValues = new { IpAddress = ipAddress, DeviceId = SessionHelper.GetSessionValue("device_id") };
                    var json = JsonSerializer.Serialize(origValues);

                    var insert = $"insert into audit_log (table_name, operation_type, changed_by, original_values, new_values) values" +
                                $" ('Login','LogIn',{user_.id},'{json}','{json}')";
                    db_.excute_query(insert);
                }
            }
            catch (Exception ex) { Console.WriteLine("Failed to log audit: " + ex.Message); }
            return true;
        }

        /// <summary>
        /// Joins page_group, pages, privileges, page_privilege, role_privilege and users to list
        /// the pages and privileges granted through the user's role, one row per page and privilege
        /// pair, with columns id, p_g_id and priv_id. The user id is read from SessionHelper, so it
        /// must be set first, and the result goes into both SessionHelper and _session.Pages.
        /// </summary>
        public void set_privileges()
        {
            var db_ = define_db();
            //long query to get the user Privileges
            var query_pages = string.Format(@"select b.id id,b.p_g_id p_g_id,c.id priv_id
        from page_group a, pages b, privileges c, page_privilege d, users f, role_privilege e
        where a.id = b.p_g_id and d.priv_id = c.id and d.page_id = b.id
        and e.page_priv_id = d.id and  e.role_id = f.role_id
        and f.id = {0}", SessionHelper.GetSessionValue("user_id"));
            DataTable pagesDt = new DataTable();
            pagesDt = db_.Get_Data(query_pages);
            SessionHelper.SetDataTableInSession("pages", pagesDt);
            _session.Pages = pagesDt;
        }

        [HttpGet, HttpPost]
        public async Task<IActionResult> Logout()
        {
            try
            {
                bool pass_log = await _context.sys_confs.AnyAsync(x => x.id == 18 && x.value_ == "1");
                if (pass_log)
                {
                    var db_ = define_db();
                    // The logged user id comes from ExternalService rather than the session. This
                    // block runs before Session.Clear, so device_id can still be read.
                    var e_userinfo = ExternalService.get_user_info();
                    var ipAddress = this.Request.Headers["X-Forwarded-For"].FirstOrDefault()
             ?? HttpContext.Connection.RemoteIpAddress?.ToString();

                    var origValues = new { IpAddress = ipAddress, DeviceId = SessionHelper.GetSessionValue("device_id") };
                    var json = JsonSerializer.Serialize(origValues);

                    var insert = $"insert into audit_log (table_name, operation_type, changed_by, original_values, new_values) values" +
                                $" ('Logout','LogOut',{e_userinfo.user_id},'{json}','{json}')";
                    db_.excute_query(insert);
                }
            }
            catch (Exception ex) { Console.WriteLine("Failed to log audit: " + ex.Message); }
            // Clears the server session, removes the authentication cookie, then blanks the user
            // id held in _session.
            HttpContext.Session.Clear();
            await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            _session.UserId = "";
            return RedirectToAction("Login", "Account");
        }

        [HttpGet, HttpPost]
        public async Task<IActionResult> AccessDenied()
        {
            // AJAX callers get a JSON body carrying Code 403 for client-side handling; the
            // response's HTTP status stays 200, since Json sets none.
            var isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";

            if (isAjax)
                return Json(new { IsAjaxCall = true, Message = "Access denied", Code = 403 });

            return PartialView();
        }

        [HttpGet, HttpPost]
        public async Task<IActionResult> RedirectToLastSpa()
        {
            // AJAX requests get the full view, and all others get the partial.
            var isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";

            if (isAjax)
                return View();

            return PartialView();
        }

        public IActionResult ExternalLogin(string provider)
        {
            // Asks the named provider to authenticate and then return to ExternalLoginCallback.
            var redirectUrl = Url.Action("ExternalLoginCallback", "Account");
            var properties = new AuthenticationProperties { RedirectUri = redirectUrl };
            return Challenge(properties, provider);
        }

        public async Task<IActionResult> ExternalLoginCallback()
        {
            // Goes to Home/Index only when a principal is found under the cookie scheme; otherwise
            // the user is sent back to Login.
            var result = await HttpContext.AuthenticateAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            if (result?.Principal != null)
                return RedirectToAction("Index", "Home");

            return RedirectToAction("Login");
        }

        /// <summary>
        /// Shape of an issued token pair, together with the access token's expiry time.
        /// </summary>
        public record AuthResponse(string AccessToken, string RefreshToken, DateTime ExpiresAt);

    }
}
