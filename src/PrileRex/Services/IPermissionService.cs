/*
 * Permission checks for the signed-in user: HasAccess answers for a module and action, optionally
 * narrowed by bill type, from a ClaimsPrincipal, while VerifyPermission works by page id and both
 * it and GetResult return a PagePermissionResult.
 */
#nullable disable
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models_db;
using System.Security.Claims;

namespace PrileRex.Services
{
    using System.Security.Claims;

    public interface IPermissionService
    {
        bool HasAccess(ClaimsPrincipal user, string module, string action, string billType = null);

        // يعادل Admin_responsible_Class.verify_Permission(int page_id)
        PagePermissionResult VerifyPermission(int page_id);

        // يعادل Admin_responsible_Class.result (تخزين آخر نتيجة جلسة)
        PagePermissionResult GetResult();
    }
}
