/*
 * Serves the ZATCA device settings screen and its JSON endpoints. Every action except the Google
 * sign-in pair first calls check_priv, which returns null when the session is valid and the user
 * holds add permission, and otherwise a login redirect; the POST endpoints turn that into Forbid.
 * RegisterDevice, RenewOtp and StopOtp follow one pattern: open a database transaction, validate,
 * call ZatcaService, copy the returned certificate status into a z_units row, save, then commit.
 * On a thrown exception they roll back and answer 400 with its message. Units are matched by
 * branch, environment type and a per-client device id from DeviceHelper, and older active rows are
 * deactivated before a new one is activated.
 */
using DevExtreme.AspNet.Mvc;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.Google;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using PrileRex.App_Code.Auth;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PrileRex.Controllers
{
    public class ZatcaSettingsController : dortenor.ControlBase
    {
        /// <summary>
        /// Injected per request; the database context is shared by every action, so all the reads
        /// and writes within one action go through the transaction that action opens on it.
        /// </summary>
        private readonly dbcontext _db;
        private readonly IPermissionService _permissionService;
        private readonly ZatcaService _zatcaService;

        public ZatcaSettingsController(
            dbcontext db,
            IPermissionService permissionService,
            ZatcaService zatcaService)
        {
            _db = db;
            _permissionService = permissionService;
            _zatcaService = zatcaService;
        }

        /// <summary>
        /// Returns null when access is allowed and a redirect when it is not, so callers write "if
        /// (denied != null) return denied". The redirect fires first when reset_sessions_info
        /// reports true, and otherwise when the permission result lacks CanAdd.
        /// </summary>
        public IActionResult check_priv()
        {
            if (reset_sessions_info())
                return redirect_login();

            // VerifyPermission is expected to fill the service state that GetResult reads on the
            // next line, so these two calls must stay in this order.
            ExternalService.VerifyPermission(_permissionService, 0, 24);

            if (!_permissionService.GetResult().CanAdd)
            {
                return redirect_login();
            }
            return null;
        }

        public IActionResult Index()
        {
            var denied = check_priv(); if (denied != null) return denied;

            // Only AJAX requests get the partial view. A direct browser hit is sent to
            // Home/Default with path /ZatcaSettings/load, which lets the host page request Load
            // and render this screen inside its layout.
            if (Request.Headers["X-Requested-With"] == "XMLHttpRequest")
            {
                return PartialView("Index");
            }

            return RedirectToAction("Default", "Home", new { path = "/ZatcaSettings/load" });
        }

        public IActionResult Load()
        {
            var denied = check_priv(); if (denied != null) return denied;

            return PartialView("Index");
        }

        /// <summary>
        /// Starts the external sign-in with the "Google" scheme. After the provider returns, the
        /// middleware sends the browser to GoogleResponse, which is built with Url.Action.
        /// </summary>
        public IActionResult GoogleLogin()
        {
            var properties = new AuthenticationProperties
            {
                RedirectUri = Url.Action(nameof(GoogleResponse))
            };

            return Challenge(properties, "Google");
        }

        public async Task<IActionResult> GoogleResponse()
        {
            // Reads the identity from the cookie scheme, which holds the signed-in result once the
            // Google handler has finished. If there is no valid cookie, the user gets Forbid
            // instead of a login redirect.
            var result = await HttpContext.AuthenticateAsync("Cookies");

            if (!result.Succeeded)
                return Forbid();

            // These URIs are the standard claim type names for email and name. A missing claim
            // yields null, and that null is passed on to SetEmail as it is.
            var email = result.Principal.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress")?.Value;
            var name = result.Principal.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name")?.Value;

            DeviceHelper.SetEmail(SessionHelper._httpContextAccessor.HttpContext, email);

            return RedirectToAction("Index", "ZatcaSettings");
        }

        [HttpPost]
        public async Task<IActionResult> RegisterDevice(
            [FromBody] ZatcaConnectionConfigVm model,
            CancellationToken ct = default)
        {
            // A denied call answers Forbid instead of the login redirect, because this endpoint is
            // called with JSON from script.
            var denied = check_priv(); if (denied != null) return Forbid();

            string deviceId = DeviceHelper.GetOrCreateDeviceId(SessionHelper._httpContextAccessor.HttpContext);

            // Declared with await using outside the try block, so the transaction is disposed on
            // every exit path. That includes the early BadRequest returns, which leave without a
            // commit.
            await using var tx = await _db.Database.BeginTransactionAsync(ct);

            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (model.BranchId is null)
                {
                    // Thrown instead of returned so that it goes through the shared catch block.
                    // There it rolls back and comes out as a 400 whose message is this text.
                    throw new Exception("Branch is required.");
                }

                // The duplicate check matches on branch, environment type and device. The same
                // device may therefore register once per environment of a branch, but not twice in
                // one environment.
                bool exists = await _db.z_units.AnyAsync(x =>
                    x.br_id == model.BranchId &&
                    x.env_type == model.Environment_Type &&
                    x.device_id == deviceId &&
                    x.is_active == 1, ct);

                if (exists)
                    throw new Exception("ZATCA unit already exists for this branch/environment/device.");

                var onboardingResponse = await _zatcaService.StartOnboardingAsync(model, ct);

                Console.WriteLine($"onboardingResponse:{onboardingResponse.Success}");

                if (!onboardingResponse.Success)
                    throw new Exception(onboardingResponse.ErrorMessage ?? "Onboarding failed");

                // ToString gives an empty string for a null nullable value, so this rejects a
                // response whose taxpayer or certificate id came back missing.
                if (String.IsNullOrEmpty(onboardingResponse.taxpayerId.ToString()) ||
                    String.IsNullOrEmpty(onboardingResponse.certificateId.ToString()))
                {
                    throw new Exception("Invalid ZATCA response: missing certificate or taxer");
                }

                var user_ = ExternalService.get_user_info();

                // The company is the logged-in user's company, not one taken from the request.
                // FirstAsync throws when no row matches, and that exception ends in the catch
                // block with a rollback.
                var c = await _db.companies
                    .FirstAsync(x => x.id == user_.comp_id, ct);

                // The registration form overwrites the company's tax and registration details and
                // the branch's ZATCA fields. Both updates are saved in the same SaveChangesAsync
                // as the new unit.
                c.org_name = model.OrganizationName;
                c.taxer_id = onboardingResponse.taxpayerId;
                c.tax_no = model.VatNumber;
                c.cr_no = model.CrNumber;
                c.industry_category = model.BusinessCategory;

                var br = await _db.branches
                    .FirstAsync(x => x.id == model.BranchId, ct);

                br.common_name = model.CommonName;
                br.cr_no = model.CrNumber;
                br.z_address = model.Address;
                br.z_name = model.BrName;

                // This query filters only on branch and device, without environment type, so
                // active units of this device on the branch are switched off in every environment
                // before the new unit is added.
                var prev = await _db.z_units
                    .Where(x =>
                        x.br_id == model.BranchId &&
                        x.device_id == deviceId &&
                        x.is_active == 1)
                    .ToListAsync(ct);

                foreach (var u in prev)
                {
                    u.is_active = 0;
                    u.date_ = DateTime.Now;
                }

                // The invoice counter icv starts at 0 for a new unit. is_active takes the
                // certificate status returned by ZATCA, and a null status stores 0, meaning
                // inactive.
                var unit = new z_unit
                {
                    br_id = model.BranchId.Value,
                    taxer_id = onboardingResponse.taxpayerId,
                    egs_id = onboardingResponse.egsUnitId,
                    cert_id = onboardingResponse.certificateId,
                    icv = 0,       
                    env_type = model.Environment_Type,
                    serial_no = model.egsSerialNumber,
                    unit_name = model.BrName,
                    is_active = onboardingResponse.certificateStatus ?? 0,
                    otp = model.Otp,
                    device_id = deviceId
                };

                _db.z_units.Add(unit);
                // Saving before the commit makes the database assign unit.id, which the response
                // DTO then reads.
                await _db.SaveChangesAsync(ct);

                await tx.CommitAsync(ct);

                var unit_dto = new ZatcaUnitDto
                {
                    Id = unit.id,
                    UnitName = model.BrName ?? "",
                    EnvironmentType = unit.env_type ?? 0,
                    Status = unit.is_active ?? 0,
                    LastIcv = unit.icv ?? 0
                };

                return Ok(new
                {
                    success = true,
                    message = "Device registered successfully",
                    data = unit_dto
                });
            }
            catch (Exception ex)
            {
                // The rollback is wrapped in its own try so that a rollback failure cannot replace
                // the original error message sent to the client.
                try { await tx.RollbackAsync(ct); } catch {}

                Console.WriteLine($"CreateDeviceAsync failed: {ex.Message}:{ex.InnerException}");

                return BadRequest(
                    new
                    {
                        success = false,
                        message = ex.Message
                    });
            }
        }

        [HttpPost]
        public async Task<IActionResult> RenewOtp(
            [FromBody] RenewOtpRequest req, CancellationToken ct)
        {
            var denied = check_priv(); if (denied != null) return Forbid();
            await using var tx = await _db.Database.BeginTransactionAsync(ct);

            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                _ = req.UnitId;

                // The existence test lets the endpoint answer a clear 400 for an unknown or
                // inactive unit. Without it, the FirstAsync that follows would throw and return a
                // generic error message.
                var exist = await _db.z_units.AnyAsync(x =>
                        x.id == req.UnitId &&
                        x.is_active == 1, ct);

                if (!exist)
                {
                    return BadRequest(new
                    {
                        success = false,
                        message = $"ZATCA unit not exists or not active for this branch/environment:{req.UnitId}"
                    });
                }

                var unit = await _db.z_units
                                    .FirstAsync(x =>
                                        x.id == req.UnitId &&
                                        x.is_active == 1, ct);

                // Renewal reuses the ids stored on the unit and only brings the new OTP from the
                // request.
                var _connectionConfig = new ZatcaRenewConnectionConfigVm()
                {
                    BranchId = unit.br_id,
                    TaxerId = unit.taxer_id,
                    certificateId = unit.cert_id,
                    egsUnitId = unit.egs_id,
                    Otp = req.Otp,
                };

                var onboardingResponse = await _zatcaService.RestartOnboardingAsync(_connectionConfig, ct);

                if (!onboardingResponse.Success)
                    throw new Exception(onboardingResponse.ErrorMessage ?? "Onboarding failed");

                if (String.IsNullOrEmpty(onboardingResponse.taxpayerId.ToString()) ||
                    String.IsNullOrEmpty(onboardingResponse.certificateId.ToString()))
                {
                    throw new Exception("Invalid ZATCA response: missing certificate or taxer");
                }

                // Logic (Deactivate All, Activate One)
                var prev = await _db.z_units
                    .Where(x =>
                        x.br_id == unit.br_id &&
                        x.env_type == unit.env_type &&
                        x.is_active == 1)
                    .ToListAsync(ct);

                foreach (var u in prev)
                {
                    u.is_active = 0;
                    // The deactivation time is stored in UTC here, while RegisterDevice uses local
                    // time.
                    u.date_ = DateTime.UtcNow;
                }

                var user_ = ExternalService.get_user_info();

                unit.is_active = onboardingResponse.certificateStatus ?? 0;
                unit.otp = req.Otp;

                await _db.SaveChangesAsync(ct);
                await tx.CommitAsync(ct);

                var unit_dto = new ZatcaUnitDto
                {
                    Id = unit.id,
                    EnvironmentType = unit.env_type ?? 0,
                    Status = unit.is_active ?? 0,
                    LastIcv = unit.icv ?? 0
                };

                return Ok(new
                {
                    success = true,
                    message = "Device[Renew] registered successfully",
                    data = unit_dto
                });
            }
            catch (Exception ex)
            {
                await tx.RollbackAsync(ct);
                return BadRequest(
                    new
                    {
                        success = false,
                        message = ex.Message
                    });
            }
        }

        [HttpPost]
        public async Task<IActionResult> StopOtp(long unitId, CancellationToken ct)
        {
            var denied = check_priv(); if (denied != null) return Forbid();
            await using var tx = await _db.Database.BeginTransactionAsync(ct);

            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var exist = await _db.z_units.AnyAsync(x =>
                            x.id == unitId &&
                            x.is_active == 1, ct);

                if (!exist)
                {
                    return BadRequest(new
                    {
                        success = false,
                        message = $"ZATCA unit not exists or not active for this branch/environment."
                    });
                }

                var unit = await _db.z_units
                                    .FirstAsync(x =>
                                        x.id == unitId &&
                                        x.is_active == 1, ct);

                // Stopping sends the OTP already stored on the unit, because this request carries
                // only the unit id.
                var _connectionConfig = new ZatcaRenewConnectionConfigVm()
                {
                    BranchId = unit.br_id,
                    TaxerId = unit.taxer_id,
                    certificateId = unit.cert_id,
                    egsUnitId = unit.egs_id,
                    Otp = unit.otp,
                };

                var onboardingResponse = await _zatcaService.StopOnboardingAsync(_connectionConfig, ct);

                if (!onboardingResponse.Success)
                    throw new Exception(onboardingResponse.ErrorMessage ?? "Onboarding failed");

                if (String.IsNullOrEmpty(onboardingResponse.taxpayerId.ToString()) ||
                    String.IsNullOrEmpty(onboardingResponse.certificateId.ToString()))
                {
                    throw new Exception("Invalid ZATCA response: missing certificate or taxer");
                }

                Console.WriteLine($"st={onboardingResponse.certificateStatus}:{unit.id}:{onboardingResponse.certificateId}");
                // The unit keeps whatever status ZATCA reports after the stop, with null stored as
                // 0, so a non-zero status leaves it active.
                unit.is_active = onboardingResponse.certificateStatus ?? 0;

                await _db.SaveChangesAsync(ct);
                await tx.CommitAsync(ct);

                var unit_dto = new ZatcaUnitDto
                {
                    Id = unit.id,
                    EnvironmentType = unit.env_type ?? 0,
                    Status = unit.is_active ?? 0,
                    LastIcv = unit.icv ?? 0
                };

                return Ok(new
                {
                    success = true,
                    message = "Device[Stop] registered successfully",
                    data = unit_dto
                });
            }
            catch (Exception ex)
            {
                try
                {
                    // An error message containing "Invalid login" deactivates the unit inside the
                    // same transaction. Every exception from this recovery step is swallowed, so
                    // the client always gets the original message.
                    if (ex.Message.Contains("Invalid login"))
                    {
                        var findIt = await _db.z_units
                                                .FirstAsync(x =>
                                            x.id == unitId &&
                                            x.is_active == 1, ct);

                        if(findIt is not null)
                        {
                            findIt.is_active = 0;

                            await _db.SaveChangesAsync(ct);
                            await tx.CommitAsync(ct);
                        }
                    }

                    await tx.RollbackAsync(ct); 
                }
                catch { }

                Console.WriteLine($"StopDeviceAsync failed: {ex.Message}:{ex.InnerException}");

                return BadRequest(
                    new
                    {
                        success = false,
                        message = ex.Message
                    });
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetDevice(long branchId, int environment_type)
        {
            var denied = check_priv(); if (denied != null) return denied;
            var deviceId = DeviceHelper.GetOrCreateDeviceId(SessionHelper._httpContextAccessor.HttpContext);

            // Returns the newest active unit for this branch, environment and device; with several
            // matches, the highest id is the one chosen. Branch and company fields are flattened
            // into the result through the navigation properties.
            var deviceInfo = _db.z_units
                    .Include(c=> c.br)
                    .Where(x =>
                            x.br_id == branchId &&
                            x.env_type == environment_type &&
                            x.device_id == deviceId &&
                            x.is_active == 1
                    )
                    .Select(x => new
                    {
                        x.id,
                        x.unit_name,
                        x.env_type,
                        x.br.z_address,
                        x.br.comp.tax_no,
                        x.br.comp.cr_no,
                        x.br.comp.org_name,
                        x.icv,
                        x.date_,
                        x.auto_,
                        x.device_id,
                    })
                    .OrderByDescending(x => x.id)
                .FirstOrDefault();

            // The same object is sent under both data and device, and success and exists both just
            // report whether a unit was found. A missing unit still gives 200, with nulls in those
            // fields.
            return Json(new
            {
                success = deviceInfo != null,
                data = deviceInfo,
                exists = deviceInfo != null,
                device = deviceInfo
            });
        }

        [HttpGet]
        public async Task<IActionResult> GetBranchRegistrationData(int branchId)
        {
            var denied = check_priv(); if (denied != null) return denied;

            // Every null column is mapped to an empty string, so the form always receives strings.
            // A branch id with no row gives 404.
            var data = _db.branches
                        .Where(x => x.id == branchId)
                        .Select(x => new
                        {
                            vatNumber = x.comp.tax_no ?? "",
                            crNumber = x.comp.cr_no ?? "",
                            organizationName = x.comp.org_name ?? "",
                            businessCategory = x.comp.industry_category ?? "",
                            commonName = x.common_name ?? "",
                            branchName = x.z_name ?? "",
                            z_address = x.z_address ?? "",
                        })
                        .FirstOrDefault();

            if (data == null)
                return NotFound();

            return Json(data);
        }

        public async Task<object> GetBranches(DataSourceLoadOptions loadOptions)
        {
            var denied = check_priv(); if (denied != null) return denied;

            // Paging, sorting and filtering come from the DevExtreme load options that the grid
            // sends.
            return ExternalService.get_data(_db, loadOptions, "branches");
        }

        public async Task<object> GetUsers(DataSourceLoadOptions loadOptions, int? br_id)
        {
            var denied = check_priv(); if (denied != null) return denied;

            var usersQuery = _db.users.AsQueryable();

            // Without br_id, the users of every branch are returned; with it, only that branch's
            // users are returned.
            if (br_id.HasValue)
                usersQuery = usersQuery.Where(c => c.br_id == br_id);

            // DataSourceLoader applies the grid's paging, sorting and filtering to the query
            // before it runs.
            var result = await DataSourceLoader.LoadAsync(usersQuery, loadOptions);
            return result;
        }

        [HttpPost]
        public async Task<IActionResult> UpdateAutoSendToZatca([FromBody] UpdateAutoSendToZatcaDto model)
        {
            var denied = check_priv(); if (denied != null) return denied;

            // The unit is looked up by id alone, so the auto-send flag can be changed on inactive
            // units as well.
            var unit = await _db.z_units
                .FirstOrDefaultAsync(x => x.id == model.UnitId);

            if (unit == null)
                return NotFound(new { message = "Device not found" });

            // The request's boolean is stored as 1 or 0. The change is saved directly, without
            // opening a transaction.
            unit.auto_ = model.AutoSendToZatca ? 1 : 0;

            await _db.SaveChangesAsync();

            return Ok(new { success = true });
        }
    }
}
