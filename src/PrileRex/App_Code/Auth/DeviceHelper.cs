using Microsoft.AspNetCore.Http;

namespace PrileRex.App_Code.Auth
{
    // The id of this browser as an e-invoicing device (a lasting cookie, also kept in session as
    // "device_id" for the audit log) and the e-mail of its gateway sign-in.
    public static class DeviceHelper
    {
        const string DeviceCookie = "device_id", EmailCookie = "zatca_email";

        public static string GetOrCreateDeviceId(HttpContext context)
        {
            // a cookie made earlier in this request (not yet sent back) counts too
            var id = context.Request.Cookies[DeviceCookie] ?? context.Items[DeviceCookie] as string;
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
                context.Response.Cookies.Append(DeviceCookie, id, new CookieOptions { Expires = DateTimeOffset.UtcNow.AddYears(10), HttpOnly = true, IsEssential = true });
            }
            context.Items[DeviceCookie] = id;
            context.Session.SetString("device_id", id);
            return id;
        }

        public static string GetEmail(HttpContext context) => context.Request.Cookies[EmailCookie] ?? "";

        public static void SetEmail(HttpContext context, string email) =>
            context.Response.Cookies.Append(EmailCookie, email ?? "", new CookieOptions { Expires = DateTimeOffset.UtcNow.AddYears(1), HttpOnly = true, IsEssential = true });
    }
}
