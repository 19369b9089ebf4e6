/*
 * Deletes the transactions of one document from the Docs screen, only for the bill ids -2 and -3.
 * It checks the session and the delete permission first. It answers with the url of a blank Docs
 * form.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using mohaseb;
using PrileRex.Models_db;
using mohaseb;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Data;
using System.Dynamic;
using Org.BouncyCastle.Utilities;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using mohaseb;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion.Internal;
using PrileRex.Models_db;
using PrileRex.Services;


namespace PrileRex.Controllers
{
    public partial class DocsController : ControlBase
    {
        /// <summary>
        /// Rows with tr_type 0 are deleted along with those of the posted type. When bill_id is -2,
        /// permissions are checked for type -2 instead of the posted one.
        /// </summary>
        [HttpPost]
        [Route("Docs/Delete")]
        public async Task<IActionResult> Delete([FromBody] dynamic request)
        {
            if (reset_sessions_info()) return redirect_login();
            int p_id = request.p_id;
            int bill_id = request.bill_id;
            int tr_type = request.tr_type;
            int comp_id = ExternalService.get_user_info().comp_id;
            var transaction = await _context.transactions.Where(c => c.p_id == p_id && c.bill_id == bill_id && c.comp_id == comp_id && (c.tr_type == tr_type || c.tr_type == 0)).ToListAsync();
            if (transaction == null)
            {
                return NotFound();
            }
            int tr_type_ = (request.bill_id == -2) ? -2 : request.tr_type;
            ExternalService.update_tr_type_permission(_permissionService, tr_type_ , true);
            if (!_permissionService.GetResult().CanDelete) return redirect_forbid();

            if (request.p_id == null || !new int[] { -2, -3 }.Contains(bill_id))
            {
                return NotFound();
            }
            if (!_permissionService.GetResult().CanDelete) return redirect_forbid();

            _context.transactions.RemoveRange(transaction);
            await _context.SaveChangesAsync();

            return Json(new
            {
                success = Url.Action("Edit", "Docs", new { id = 0, t = tr_type_ })
            });
        }
    }
}
