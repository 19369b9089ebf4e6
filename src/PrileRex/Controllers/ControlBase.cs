/*
 * Resolves the database per request: on port 80 or 443 its name is the ConnectionString setting,
 * and on any other port it is the port number. The connection string fills DB.fun.db_conn with the
 * db_ip setting and that name. Instance members read the local port of the current connection,
 * while static ones use the port SessionHelper reports, or 80 when unknown.
 */
using Microsoft.AspNetCore.Mvc;
using PrileRex.Services;

namespace mohaseb
{
    // The base of the program's controllers: the session check, the redirects and the database handle,
    // each handed on to the logic in SessionController, DB.fun and ExternalService.
    public class ControlBase : Controller
    {
        /// <summary>
        /// True means no user_id in the session, so callers send the user to login.
        /// </summary>
        protected bool reset_sessions_info() => string.IsNullOrEmpty(SessionHelper.GetSessionValue("user_id"));

        protected IActionResult redirect_login() => RedirectToAction("Login", "Account");

        protected IActionResult redirect_forbid() => RedirectToAction("AccessDenied", "Account");

        protected IActionResult redirect_activate() => RedirectToAction("activation", "Users");

        /// <summary>
        /// A new DB.fun is built on every call.
        /// </summary>
        protected DB.fun define_db() => new DB.fun { db_ = get_db_name(), conn_string = get_conn_string() };

        public static DB.fun define_db2()
        {
            var db_name = get_db_name2();
            return new DB.fun { db_ = db_name, conn_string = conn_string_for(db_name) };
        }

        protected DB.fun define_db3() => define_db2();

        protected string get_conn_string() => conn_string_for(get_db_name());

        private static string conn_string_for(string db_name) => string.Format(DB.fun.db_conn, DB.fun.get_web_conf3("db_ip"), db_name);

        protected string get_db_name() => db_name_for_port(HttpContext.Connection.LocalPort);

        /// <summary>
        /// Port 5001 gives database "5001"; with no port known it falls back to the configured
        /// name.
        /// </summary>
        public static string get_db_name2() => db_name_for_port(SessionHelper.GetRequestPort() ?? 80);

        // SessionController.get_db_name's rule: the configured name, or the port when it is not 80/443.
        private static string db_name_for_port(int port) =>
            port == 80 || port == 443 ? ConfigAccessor.GetConfigValue("ConnectionString") : port.ToString();

        protected string get_sys_conf(string id) => define_db().get_sys_conf(id);

        protected int get_web_conf(string key) => DB.fun.get_web_conf2(key);

        protected string format_number(object value) => ExternalService.format_number(value);

        protected IFormatProvider provider_En() => ExternalService.provider_En();

        protected string get_header(string name_, string f_date_, string t_date_) => ExternalService.get_header(name_, f_date_, t_date_);
    }
}

namespace dortenor
{
    /// <summary>
    /// Adds nothing: it is the same base under the dortenor namespace.
    /// </summary>
    public class ControlBase : mohaseb.ControlBase
    {
    }
}
