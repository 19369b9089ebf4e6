/*
 * Account lookups and password handling over the users table: find a user by username or email,
 * verify or set the pw hash through the injected ASP.NET Core password hasher, and list a role's
 * privilege ids as strings.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;

using Microsoft.EntityFrameworkCore;


using PrileRex.Models_db;

namespace PrileRex.App_Code.Auth
{

    public class UserAuthService
    {
        private readonly dbcontext _db;
        private readonly IPasswordHasher<user> _hasher;


        public UserAuthService(dbcontext db, IPasswordHasher<user> hasher)
        { _db = db; _hasher = hasher; }

        /// <summary>
        /// The same input is compared against both columns, and the first matching row or null is
        /// returned.
        /// </summary>
        public async Task<user> FindByUsernameOrEmailAsync(string uore) =>
            await _db.users.FirstOrDefaultAsync(u => u.username == uore || u.email == uore);

        /// <summary>
        /// SuccessRehashNeeded means the password matched but the hash should be renewed with
        /// SetPassword.
        /// </summary>
        public PasswordVerificationResult VerifyPassword(user user, string password) =>
            _hasher.VerifyHashedPassword(user, user.pw, password);

        /// <summary>
        /// Only updates the entity; the caller must save the dbcontext for the new hash to persist.
        /// </summary>
        public void SetPassword(user user, string password) =>
            user.pw = _hasher.HashPassword(user, password);

        /// نجلب صلاحيات الدور من role_privileges ونضعها قائمة أكواد
        public async Task<List<string>> GetRolePermissionsAsync(int roleId)
        {
            var codes = await _db.role_privileges
                .Where(rp => rp.role_id == roleId)
                .Select(rp => rp.page_priv_id.ToString())
                .ToListAsync();

            return codes;
        }


    }

}
