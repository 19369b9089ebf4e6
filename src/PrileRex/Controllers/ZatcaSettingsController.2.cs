/*
 * Runs the settings screens that register branch devices with ZATCA e-invoicing and then manage
 * them. Every action first calls check_priv: a null result lets the action go on, and anything
 * else is returned to the client as is. RegisterDevice, RenewOtp and StopOtp share one pattern:
 * they open a database transaction, call a ZatcaService onboarding method, and copy the returned
 * ids and certificate status into z_units rows. They commit only after a single SaveChangesAsync,
 * and any exception rolls back and becomes a 400 carrying the message. The row with is_active
 * equal to 1 for a branch and environment is the unit that GetDevice reports and that renew and
 * stop act on.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;


using Microsoft.EntityFrameworkCore;

using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;




using QRCoder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

using static PrileRex.Controllers.CustomerController;
using static PrileRex.Controllers.Report_ZController;


namespace PrileRex.Controllers
{
    /// <summary>
    /// Controller responsible for ZATCA e-invoicing settings: device registration, OTP renewal,
    /// stopping a device and the automatic sending option
    /// </summary>
    public class ZatcaSettingsController : mohaseb.ControlBase
    {

        /// <summary>
        /// One request-scoped context shared by every action, so all entity changes in an action
        /// are saved by its single SaveChangesAsync call.
        /// </summary>
        private readonly dbcontext _db;
        private readonly IPermissionService _permissionService;
        private readonly ZatcaService _zatcaService;




        public ZatcaSettingsController(dbcontext db, IPermissionService permissionService, ZatcaService zatcaService)
        {
            _db = db;
            _permissionService = permissionService;
            _zatcaService=zatcaService;
        }

        /// <summary>
        /// Checks if the current user has the required permission to access the ZATCA settings
        /// </summary>
        /// <returns>Redirect to login if session invalid or insufficient permissions</returns>
        public IActionResult check_priv()
        {
            // A true result from reset_sessions_info sends the user to login before any permission
            // lookup.
            if (reset_sessions_info())
                return redirect_login();

            ExternalService.VerifyPermission(_permissionService, 0, 24);
            // Access requires CanAdd, so the read-only actions also need add permission on this
            // screen.
            if (_permissionService.GetResult().CanAdd == false)
                return redirect_login();


            // Null means the checks passed; every caller treats any non-null value as the response
            // to return.
            return null;
        }




        /// <summary>
        /// Default action that returns the ZATCA settings view
        /// Redirects to Home/Default for non-AJAX requests to maintain layout
        /// </summary>
        /// <returns>Returns partial view Index or redirects to home page</returns>
        public IActionResult Index()
        {
            IActionResult res = check_priv();
            if (res != null)
                return res;

            // The settings page is only served as a fragment to AJAX callers; a direct browser hit
            // goes through the home shell, which loads /ZatcaSettings/load.
            bool isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";

            if (isAjax)
                return PartialView("Index"); // يرجع الصفحة نفسها لو AJAX

            return RedirectToAction("Default", "Home", new { readUrl = "/ZatcaSettings/load" });
        }


        /// <summary>
        /// Direct load action without redirection wrapper
        /// Used for direct navigation to the ZATCA settings
        /// </summary>
        /// <returns>Returns the ZATCA settings view</returns>
        public IActionResult Load()
        {

            IActionResult res = check_priv();
            if (res != null)
                return res;
            return PartialView("Index");
        }




        [HttpPost]
        public async Task<IActionResult> RegisterDevice([FromBody] ZatcaConnectionConfigVm model, CancellationToken ct = default)
        {
            IActionResult res = check_priv();
            if (res != null)
                return res;

            // The transaction starts before validation, so the early BadRequest returns leave it
            // uncommitted and disposing it through await using discards it.
            await using var tx = await _db.Database.BeginTransactionAsync(ct);

            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (model.BranchId == null)
                    throw new Exception("Branch is required.");

                // The duplicate check covers only the same branch and environment, so a branch may
                // register one active unit in each environment.
                var exists = await _db.z_units.AnyAsync(
              x => x.br_id == model.BranchId &&
                   x.env_type == model.Environment_Type &&
                   x.is_active == 1,ct);


                if (exists)
                    throw new Exception("ZATCA unit already exists for this branch/environment.");

                // 1) Call ZATCA
                var onboardingResponse = await _zatcaService.StartOnboardingAsync(model, ct);

                System.Console.WriteLine($"onboardingResponse:{onboardingResponse.Success}");
                // Onboarding failures are turned into exceptions so they reach the catch below,
                // which rolls back and reports the service's error text.
                if (!onboardingResponse.Success)
                    throw new Exception(onboardingResponse.ErrorMessage??"Onboarding failed");

                // A response is also rejected when its taxpayer or certificate id gives empty
                // text, because the company and unit rows below store these ids.
                if (string.IsNullOrEmpty(onboardingResponse.taxpayerId.ToString()) || string.IsNullOrEmpty(onboardingResponse.certificateId.ToString()))
                    throw new Exception("Invalid ZATCA response: missing certificate or taxer");

                var user_ = ExternalService.get_user_info();

                // 2) Update company deta
                var company = await _db.companies
                    .FirstAsync(x => x.id == user_.user_id, ct);

                company.org_name = model.OrganizationName;     // optional
                // This taxpayer id from the response replaces any value already stored on the
                // company.
                company.taxer_id = onboardingResponse.taxpayerId;          // IMPORTANT
                company.tax_no = model.VatNumber;    // optional
                company.cr_no = model.CrNumber;       // optional

                var branch = await _db.branches
                    .FirstAsync(x => x.id == model.BranchId, ct);

                branch.common_name = model.CommonName;
                branch.cr_no = model.CrNumber;
                branch.z_address = model.Address;
                branch.z_name = model.BrName;


                // 3) Deactivate previous active units for same branch
                var oldUnits = await _db.z_units
                    .Where(x => x.br_id == model.BranchId &&
                                x.is_active == 1)
                    .ToListAsync(ct);

                foreach (var old in oldUnits)
                {
                    old.is_active = 0;
                    // Local time is used here, while RenewOtp stamps deactivated units in UTC.
                    old.date_ = DateTime.Now;
                }

                // 4) Create new unit
                var newUnit = new z_unit
                {
                    br_id = (int)model.BranchId,

                    taxer_id = onboardingResponse.taxpayerId,
                    egs_id = onboardingResponse.egsUnitId,
                    cert_id = onboardingResponse.certificateId,

                    icv = 0,
                    env_type = model.Environment_Type,
                    serial_no = model.egsSerialNumber,
                    unit_name = model.BrName,
                    is_active = onboardingResponse.certificateStatus.GetValueOrDefault(),
                    otp = model.Otp
                };

                _db.z_units.Add(newUnit);


                // 5) Save everything
                await _db.SaveChangesAsync(ct);

                await tx.CommitAsync(ct);

                var dto = new ZatcaUnitDto
                {
                    Id = newUnit.id,
                    UnitName = model.BrName ?? "",
                    EnvironmentType = newUnit.env_type.GetValueOrDefault(),
                    Status = newUnit.is_active.GetValueOrDefault(),
                    LastIcv = newUnit.icv.GetValueOrDefault()
                };

                return Ok(new { success = true, message = "Device registered successfully", data = dto });
            }
            catch (Exception ex)
            {
                // Rollback undoes only the database changes; the onboarding call to ZATCA has
                // already been made.
                await tx.RollbackAsync(ct);
                System.Console.WriteLine($"CreateDeviceAsync failed: {ex.Message}:{ex.InnerException}");
                return BadRequest(new { success = false, message = ex.Message });
            }
        }






        [HttpPost]
        public async Task<IActionResult> RenewOtp([FromBody] RenewOtpRequest req, CancellationToken ct)
        {
            IActionResult res = check_priv();
            if (res != null)
                return res;

            await using var tx = await _db.Database.BeginTransactionAsync(ct);

            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                //Check 
                bool exists = await _db.z_units.AnyAsync(
              x => x.id == req.UnitId &&
                    x.is_active == 1, ct);

                if (!exists)
                    return BadRequest(new { success = false, message = $"ZATCA unit not exists or not active for this branch/environment:{req.UnitId}" });

                // Get unit
                z_unit unit = await _db.z_units.FirstAsync(
              x => x.id == req.UnitId &&
                    x.is_active == 1, ct);


                // 1) Call ZATCA
                var onboardingResponse = await _zatcaService.RestartOnboardingAsync(new ZatcaRenewConnectionConfigVm{BranchId=unit.br_id,TaxerId = unit.taxer_id,certificateId=unit.cert_id,egsUnitId = unit.egs_id,Otp=req.Otp },ct);
                if (!onboardingResponse.Success)
                    throw new Exception(onboardingResponse.ErrorMessage ?? "Onboarding failed");

                if (string.IsNullOrEmpty(onboardingResponse.taxpayerId.ToString()) || string.IsNullOrEmpty(onboardingResponse.certificateId.ToString()))
                    throw new Exception("Invalid ZATCA response: missing certificate or taxer");

                // 3) Deactivate previous active units for same branch + env
                var oldUnits = await _db.z_units
              .Where(x => x.br_id == unit.br_id &&
                          x.env_type == unit.env_type &&
                          x.is_active == 1).ToListAsync(ct);

                foreach (var old in oldUnits)
                {
                    old.is_active = 0;
                    old.date_ = DateTime.UtcNow;
                }

                var user_ = ExternalService.get_user_info();


                // This overwrites the 0 set by the loop. For example, a returned status of 1 keeps
                // the renewed unit active while the other active units of that branch and
                // environment stay at 0.
                unit.is_active = onboardingResponse.certificateStatus.GetValueOrDefault();
                unit.otp = req.Otp;

                await _db.SaveChangesAsync(ct);

                await tx.CommitAsync(ct);

                var dto = new ZatcaUnitDto
                {
                    Id = unit.id,
                    EnvironmentType = unit.env_type.GetValueOrDefault(),
                    Status = unit.is_active.GetValueOrDefault(),
                    LastIcv = unit.icv.GetValueOrDefault()
                };

                return Ok(new { success = true, message = "Device[Renew] registered successfully", data = dto });
            }
            catch (Exception ex)
            {
                await tx.RollbackAsync(ct);
                return BadRequest(new { success = false, message = ex.Message });
            }
        }


        [HttpPost]
        public async Task<IActionResult> StopOtp(long unitId, CancellationToken ct)
        {
            IActionResult res = check_priv();
            if (res != null)
                return res;

            await using var tx = await _db.Database.BeginTransactionAsync(ct);

            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                //Check 
                bool exists = await _db.z_units.AnyAsync(
              x => x.id == unitId &&
                    x.is_active == 1, ct);

                if (!exists)
                    return BadRequest(new { success = false, message = "ZATCA unit not exists or not active for this branch/environment." });

                // Get unit
                z_unit unit = await _db.z_units.FirstAsync(
              x => x.id == unitId &&
                    x.is_active == 1, ct);




                // 1) Call ZATCA
                ZatcaRenewConnectionConfigVm zatcaRenewConnectionConfigVm = new ZatcaRenewConnectionConfigVm { BranchId = unit.br_id, TaxerId = unit.taxer_id, certificateId = unit.cert_id, egsUnitId = unit.egs_id, Otp = unit.otp };

                var onboardingResponse = await _zatcaService.StopOnboardingAsync(zatcaRenewConnectionConfigVm,ct);
                if (!onboardingResponse.Success)
                    throw new Exception(onboardingResponse.ErrorMessage ?? "Onboarding failed");

                if (string.IsNullOrEmpty(onboardingResponse.taxpayerId.ToString()) || string.IsNullOrEmpty(onboardingResponse.certificateId.ToString()))
                    throw new Exception("Invalid ZATCA response: missing certificate or taxer");

                System.Console.WriteLine($"st={onboardingResponse.certificateStatus}:{unit.id}:{onboardingResponse.certificateId}");
                // The unit's new state is whatever certificate status the stop call returns, with
                // 0 when none is returned; no other units are touched.
                unit.is_active = onboardingResponse.certificateStatus.GetValueOrDefault();
            


                await _db.SaveChangesAsync(ct);

                await tx.CommitAsync(ct);

                var dto = new ZatcaUnitDto
                {
                    Id = unit.id,
                    EnvironmentType = unit.env_type.GetValueOrDefault(),
                    Status = unit.is_active.GetValueOrDefault(),
                    LastIcv = unit.icv.GetValueOrDefault()
                };

                return Ok(new { success = true, message = "Device[Stop] registered successfully", data = dto });
            }
            catch (Exception ex)
            {
                // A rollback that throws is swallowed, so the client still receives the original
                // error message.
                try { await tx.RollbackAsync(ct); }
                catch { }
                System.Console.WriteLine($"StopDeviceAsync failed: {ex.Message}:{ex.InnerException}");
                return BadRequest(new { success = false, message = ex.Message });
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetDevice(long branchId,int environment_type)
        {
            IActionResult res = check_priv();
            if (res != null)
                return res;




            // The query runs synchronously despite the async signature. It picks the first active
            // unit for the branch and environment and projects only display fields, so certificate
            // and taxpayer ids never reach the client.
            var unit = new
            {
                ok = _db.z_units.Where(x =>x.br_id == branchId && x.env_type == environment_type && x.is_active==1)
            .Select(x => new
            {
                x.id,
                x.unit_name,
                x.env_type,
                x.is_active,
                x.icv,
                x.date_,
                x.auto_
            })
            .FirstOrDefault()
            };

            // With no active unit, success is false and data is null.
            return Json(new { success = unit.ok != null, data = unit.ok });
        }





        public async Task<object> GetBranches(DataSourceLoadOptions loadOptions)
        {
            // The permission result is returned as the action's object, so a failed check still
            // produces the login redirect.
            IActionResult res = check_priv();
            if (res != null)
                return res;

           // The DevExtreme load options carry the grid's paging, sorting and filtering into the
           // shared data helper for the branches source.
           return ExternalService.get_data(_db, loadOptions, "branches");

        }



        [HttpPost]
        public async Task<IActionResult> UpdateAutoSendToZatca([FromBody] UpdateAutoSendToZatcaDto model)
        {
            IActionResult res = check_priv();
            if (res != null)
                return res;


            // The lookup is by id alone, so the flag can be changed on an inactive unit too; this
            // action opens no transaction.
            var unit = await _db.z_units.FirstOrDefaultAsync(x => x.id == model.UnitId);

            if (unit == null)
                return NotFound(new { message = "Device not found" });

      
            // Only an explicit false stores 0. True stores 1, and so does null if the property is
            // nullable.
            unit.auto_ = model.AutoSendToZatca != false ? 1 : 0;

            await _db.SaveChangesAsync();

            return Ok(new { success = true });
        }

    }

}
