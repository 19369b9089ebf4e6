/*
 * Serves the admin screens for roles, page privileges, users, companies, branches, taxes and
 * system settings, plus the licence activation panel, as MVC actions that return partial views or
 * JSON for DevExtreme grids. Most actions first call reset_sessions_info and leave through
 * redirect_login when it returns true. They then call ExternalService.VerifyPermission on the
 * shared permission service and read GetResult to decide whether to go on or leave through
 * redirect_forbid. Grid reads pass an EF query or list through DataSourceLoader.Load, which
 * applies the grid's sort, filter and paging options. Grid writes arrive as a JSON string in
 * values, are parsed with JObject.Parse and copied onto entities before saving, while privilege
 * edits and activation records go through DB.fun raw SQL.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using PrileRex.Controllers;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Models_db.Enums;
using PrileRex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using mohaseb;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Threading.Tasks;

 
 

namespace PrileRex.Controllers
{
    /// <summary>
    /// reset_sessions_info, redirect_login, redirect_forbid and define_db are not declared in this
    /// class and come from ControlBase. Every guarded action below depends on them.
    /// </summary>
    public class UsersController : ControlBase
    {

        /// <summary>
        /// The EF context for the request. Entities returned by FindAsync or FirstOrDefault stay
        /// tracked, so the Update actions only set properties and SaveChangesAsync writes the
        /// changed columns.
        /// </summary>
        private readonly dbcontext _context;
        private readonly IMemoryCache _cache;
        private readonly IBackgroundTaskQueue _taskQueue;
        /// <summary>
        /// VerifyPermission fills this service with the result for a module and code pair, and
        /// GetResult reads it back. Within an action the verify call must come before the read, or
        /// the read would see whatever an earlier check left.
        /// </summary>
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// All four dependencies are supplied by the ASP.NET Core container each time the
        /// controller is created.
        /// </summary>
        public UsersController(dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService)
        {
            this._context = context;
            _cache = memoryCache;
            this._taskQueue = taskQueue;
            this._permissionService = permissionService;
        }

        /// <summary>
        /// Serves the users and roles screen only to ajax calls. A direct browser hit is sent to
        /// Home/Default with page=/users/load, so the shell page loads and then fetches the Load
        /// action below.
        /// </summary>
        public IActionResult Index()

        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            // A request counts as ajax only when the X-Requested-With header is exactly
            // XMLHttpRequest, the value jQuery-style ajax calls send. Any other value, or no
            // header, takes the redirect path.
            bool isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjax)
            { return PartialView("Index"); }
            else
            {

                return RedirectToAction("Default", "Home", new { page = @"/users/load" });
            }
        }

        /// <summary>
        /// Target of the redirect in Index. It returns the same partial without testing the header,
        /// so the shell can request it directly.
        /// </summary>
        public IActionResult Load()
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            return PartialView("Index");
        }
        /// <summary>
        /// Returns one grid row per page with flags p1..p4 for the given role's four privileges.
        /// UpdatePermission writes these rows back.
        /// </summary>
        [HttpGet]
        public IActionResult LoadPermissions(DataSourceLoadOptions loadOptions, int role_id)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            // Joins every page to its group and calls get_page_priv once per privilege number
            // 1..4. The row id is the page id, and role_id is echoed back as a column so an edited
            // row carries both keys. For group 3 named Sales, page_group reads "3-Sales". The
            // order by group id, then page id, keeps pages grouped.
            string queryString = $"select b.id as id, a.id p_g_id,b.id page_id,a.id||'-'||a.name page_group ,b.name page_name,"
     + $"get_page_priv(b.id,1, {role_id}) p1,get_page_priv(b.id,2, {role_id}) p2,"
     +$"get_page_priv(b.id,3, {role_id}) p3,get_page_priv(b.id,4, {role_id}) p4,{role_id} role_id\r\n"
     + $"from page_group a,pages b\r\n"
     + $"where a.id=b.p_g_id \r\n"
     + $"order by a.id,b.id";

            // FromSqlRaw maps result columns onto PageRoleViewModel by name, so the aliases in the
            // query must match its properties. ToList runs the query once, and DataSourceLoader
            // then sorts, filters and pages the list in memory.
            var results = _context.Set<PageRoleViewModel>()
                .FromSqlRaw(queryString)
                .ToList();



            return Json(DataSourceLoader.Load(results, loadOptions));
        }


        /// <summary>
        /// Creates a role from the grid's JSON. The id is set to 0 so the database supplies the
        /// key. If values has no name key, the indexer returns null and the ToString call throws.
        /// </summary>
        [HttpPost]
        [HttpPost]
        public IActionResult InsertRole(string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            // JObject.Parse throws a JsonReaderException when values is not well-formed JSON or
            // its root is not an object. The request then fails before any of the checks below
            // run.
            JObject? dict = JObject.Parse(values);
            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var dbRecord = new role
            {
                id = 0,
                name = dict["name"].ToString()
            };
            _context.roles.Add(dbRecord);
            _context.SaveChanges();
            return Ok();
        }
        /// <summary>
        /// Renames a role. The row is found through the id field inside values, and any save
        /// exception is written to the console and returned as a 500 with the exception message.
        /// </summary>
        [HttpPut]
        [HttpPost]
        public async Task<IActionResult> UpdateRole(int key, string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            JObject? dict = JObject.Parse(values);
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // FindAsync returns an entity already tracked by this context before it queries the
            // database. The (int) cast throws if values has no id.
            var dbRecord = await this._context.roles.FindAsync((int)dict["id"]);
            if (dbRecord is null)
            {
                return NotFound("Item not found.");
            }
            dbRecord.name = dict["name"].ToString();

            try
            {
                await this._context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception x)
            {

                Console.WriteLine($"exception:{x.Message}:{x.InnerException}");
                return StatusCode(500, new { success = false, message = x.Message });
            }
        }
        /// <summary>
        /// Removes a role by key. A role whose id is 0 is reported as not found, the same as a
        /// missing one, so that row can never be deleted here.
        /// </summary>
        [HttpDelete]
        [HttpPost]
        public async Task<IActionResult> DeleteRole(int key)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            var dbRecord = await _context.roles.FindAsync(key);
            if (dbRecord == null || dbRecord.id==0)
            {
                return NotFound(new { error = $"Item not found:{key}" });
            }
            _context.roles.Remove(dbRecord);
            await _context.SaveChangesAsync();
            return Ok();
        }

        /// <summary>
        /// Saves one permission grid row. values holds the page id as id, plus role_id and the four
        /// 0/1 flags p1..p4 that LoadPermissions produced.
        /// </summary>
        [HttpPut]
        [HttpPost]
        public async Task<IActionResult> UpdatePermission(int key, string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            JObject? dict = JObject.Parse(values);
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return
                redirect_forbid();
            
             
            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }   
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // Index layout: 0 is the page id, 1 is the role id, and 2..5 hold flags p1..p4, so
            // privilege i reads its flag at xdata[i+1]. A missing p flag throws on the int cast
            // before any SQL runs.
            object[] xdata = { (int?)dict["id"], (int?)dict["role_id"],(int)dict["p1"],(int)dict["p2"], (int)dict["p3"], (int)dict["p4"] }; 
            // Two statements are run per privilege. The first always deletes the existing grant,
            // and the second either re-inserts it or repeats the delete.
            string[] queries= { "", "" };
            int mod = 0;

            // Each privilege is handled in turn. With p1=1 and p2=0, pass 1 deletes and re-inserts
            // the grant for privilege 1, and pass 2 runs the delete twice, so privilege 2 ends up
            // without a grant.
            for(int i = 1; i <= 4; i++)
            {
                // page_privilege links a page to a privilege number, and the subquery resolves
                // that link's id. The role_id<>0 condition means this delete never removes rows
                // that belong to role 0.
                queries[0] = string.Format($"delete from role_privilege where role_id={xdata[1]} " +
                    $"and page_priv_id=(select id from page_privilege where page_id={xdata[0]} and priv_id={i}) " +
                    $"and role_id<>0");
                // Only a flag of exactly 1 grants the privilege. Any other integer leaves it
                // removed.
                if ((int)xdata[i+1] == 1)
                {
                    queries[1] = string.Format($"insert into role_privilege(role_id,page_priv_id)"+
                        $"values({xdata[1]} ,(select id from page_privilege where page_id={xdata[0]} and priv_id={i}))");
                }
                else
                    queries[1] = queries[0];
                // A new DB.fun helper is made for each pass.
                DB.fun f = define_db();
                // ExecuteTransaction runs the pair of statements and returns a number, and a
                // result of 0 is treated as failure. On failure the action returns at once with
                // the static DB.fun.error text, so the privileges after the failing one are not
                // processed.
                mod = f.ExecuteTransaction(queries);
                if (mod == 0)
                    return StatusCode(500, "ERROR: " + DB.fun.error);
            }

            return Ok();
        }
        /// <summary>
        /// Sends only id and name. The projection stays an IQueryable, so DataSourceLoader's sort,
        /// filter and paging are applied in the database query.
        /// </summary>
        [HttpGet]              
        public IActionResult GetRoles(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return redirect_forbid();

            var result =_context.roles.Select(r => new {id = r.id, name = r.name });
            return Json(DataSourceLoader.Load(result, loadOptions));
        }
        
        /// <summary>
        /// Lists users for the grid, limited to the caller's company.
        /// </summary>
        [HttpGet]
        public IActionResult GetUsers(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            // get_user_info supplies the signed-in user's comp_id and user_id. A user_id of 0
            // switches off the company filter in the query below.
            UserInfoDto user_ = ExternalService.get_user_info();

            // A user is visible when their branch belongs to the caller's company, or when the
            // caller's user_id is 0. The projection leaves out pw, so password hashes are never
            // sent to the grid. comp_id is read again from companies and is null when no company
            // row matches.
            var result = _context.users.Include(b => b.br)
                        .Where(c => c.br.comp_id == user_.comp_id || user_.user_id == 0)
                        .Select(c => new userViewModel
                        {
                            id = c.id,
                            name = c.name,
                            email = c.email,
                            address = c.address,
                            username = c.username,
                            admin_br = c.admin_br,br_id= c.br_id,
                            all_br = c.all_br,is_active=c.is_active,
                            date_ = c.date_,desc_=c.desc_,gsm=c.gsm,
                            phone = c.phone, role_id = c.role_id,
                            comp_id = _context.companies
                                .Where(d => d.id == c.br.comp_id)
                                .Select(d => (int?)d.id)
                                .FirstOrDefault()
                        });

            return Json(DataSourceLoader.Load(result, loadOptions));
        }
        /// <summary>
        /// Creates a user from the grid's JSON. The password is stored only as the value returned
        /// by ExternalService.HashPassword.
        /// </summary>
        [HttpPost]
        public IActionResult InsertUser(string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            JObject? dict = JObject.Parse(values);
            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // name, username, pw, br_id and role_id must be present, or the ToString call or int
            // cast throws. If phone, address or email is missing it is stored as an empty string,
            // is_active defaults to 1, and all_br and admin_br default to 0.
            var dbRecord = new user
            {
                id = 0,
                name = dict["name"].ToString(),
                username = dict["username"].ToString(),
                pw = ExternalService.HashPassword((dict["pw"].ToString())),
                br_id = (int)dict["br_id"],
                role_id = (int)dict["role_id"],
                phone = (dict["phone"] == null) ? "" : dict["phone"].ToString(),
                address = (dict["address"] == null) ? "" : dict["address"].ToString(),
                email = (dict["email"] == null) ? "" : dict["email"].ToString(),
                is_active = (dict["is_active"] == null) ? 1 : (int)dict["is_active"],
                all_br = (dict["all_br"] == null) ? 0 : (int)dict["all_br"],
                admin_br = (dict["admin_br"] == null) ? 0 : (int)dict["admin_br"]

            };
            _context.users.Add(dbRecord);
            _context.SaveChanges();
            return Ok();
        }
        /// <summary>
        /// Rewrites a user found by the id inside values. Unlike InsertUser, is_active, all_br and
        /// admin_br have no defaults here and must be present.
        /// </summary>
        [HttpPut]
        [HttpPost]
        public async Task<IActionResult> UpdateUser(int key, string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            JObject? dict = JObject.Parse(values);
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var dbRecord = await _context.users.FindAsync((int)dict["id"]);
            if (dbRecord is null)
            {
                return NotFound("Item not found.");
            }
            dbRecord.name = dict["name"].ToString();
            dbRecord.username = dict["username"].ToString();
            // A missing or empty pw keeps the stored hash. Only a non-empty value is hashed and
            // replaces it.
            if (!string.IsNullOrEmpty((string?)dict["pw"]))
                dbRecord.pw = ExternalService.HashPassword(dict["pw"].ToString());
            dbRecord.br_id = (int)dict["br_id"];
            dbRecord.role_id = (int)dict["role_id"];
            dbRecord.phone = (dict["phone"] == null) ? "" : dict["phone"].ToString();
            dbRecord.address = (dict["address"] == null) ? "" : dict["address"].ToString();
            dbRecord.email = (dict["email"] == null) ? "" : dict["email"].ToString();
            dbRecord.is_active = (int)dict["is_active"];
            dbRecord.all_br= (int)dict["all_br"];
            dbRecord.admin_br = (int)dict["admin_br"];

            // TryValidateModel re-runs the entity's validation after the edits. On failure the
            // errors are returned and nothing is saved.
            if (!TryValidateModel(dbRecord))
            {
                return BadRequest(this.ModelState);
            }
            try
            {
                await this._context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception x)
            {

                Console.WriteLine($"exception:{x.Message}:{x.InnerException}");
                return StatusCode(500, new { success = false, message = x.Message });
            }
        }
        /// <summary>
        /// Deletes a user by key within the caller's company. A user in another company gets the
        /// same NotFound reply as a missing id, unless the caller's user_id is 0.
        /// </summary>
        [HttpDelete]
        [HttpPost]
        public async Task<IActionResult> DeleteUser(int key)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            UserInfoDto user_ = ExternalService.get_user_info();
            var dbRecord = await _context.users.Include(b => b.br)
                .FirstOrDefaultAsync(c => c.id == key && (c.br.comp_id == user_.comp_id || user_.user_id == 0));
            if (dbRecord == null || dbRecord.id == 0)
            {
                return NotFound(new { error = $"Item not found:{key}" });
            }
            _context.users.Remove(dbRecord);
            await _context.SaveChangesAsync();
            return Ok();
        }

        /// <summary>
        /// Lists companies for the grid, with the logo bytes turned into a data URI the page can
        /// show directly.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCompanies(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            UserInfoDto user_ = ExternalService.get_user_info();
            // Callers whose user_id is not 0 see only their own company, and user_id 0 sees every
            // company. Rows are ordered by id.
            var records = _context.companies.Where(c=>c.id == user_.comp_id || user_.user_id==0).OrderBy(r => r.id);
            // logoBase64 always carries the image/png prefix, whatever the stored bytes are, and
            // is null when no logo is stored. The raw logo bytes are sent as well.
            var result = records.Select(c => new companyViewModel
            {
                id = c.id,
                name = c.name,
                address = c.address,
                date_ = c.date_,
                desc_ = c.desc_,
                gsm = c.gsm,
                is_active = c.is_active,
                logo = c.logo,
                param1 = c.param1,
                param2 = c.param2,
                remarks = c.remarks,
                tax_no = c.tax_no,
                cr_no = c.cr_no,
                logoBase64 = c.logo != null
                    ? "data:image/png;base64," + Convert.ToBase64String(c.logo)
                    : null
            });
            return Json(DataSourceLoader.Load(result, loadOptions));
        }
       
        /// <summary>
        /// Reads branches under the Basic_Data/Branches permission pair and needs only CanView,
        /// unlike the user screens. Both the requested comp_id and the caller's company must match,
        /// so a caller whose user_id is not 0 who asks for another company gets an empty list.
        /// </summary>
        [HttpGet]
        public IActionResult GetBranches(DataSourceLoadOptions loadOptions,int comp_id)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Branches);
            if (!_permissionService.GetResult().CanView) return 
                redirect_forbid();

            UserInfoDto user_ = ExternalService.get_user_info();
            var records = _context.branches.OrderBy(r => r.id).Where(c => c.comp_id == comp_id && (c.comp_id == user_.comp_id || user_.user_id == 0)) ;
            return Json(DataSourceLoader.Load(records, loadOptions));
        }

        /// <summary>
        /// Returns the JSON string Not_Allowed instead of a redirect because the method's return
        /// type is JsonResult. Callers must check for that string before treating the result as a
        /// list.
        /// </summary>
        public JsonResult LoadBranches(int comp_id)
        {
            if (reset_sessions_info())
            {
                return Json("Not_Allowed");
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Branches);
            if (!_permissionService.GetResult().CanAdd) return 
                Json("Not_Allowed");

            // Returns id and name pairs for every branch of the given company, in no set order.
            var result = _context.branches.Where(u => u.comp_id == comp_id).Select(u => new { id = u.id, name = u.name });

            return Json(result);
        }

        /// <summary>
        /// Looks up one branch by id after the session check alone. When no branch matches,
        /// FirstOrDefault gives null and the response body is JSON null.
        /// </summary>
        [HttpGet]
        public IActionResult LoadBranchById(int id)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }

            var result = _context.branches.Where(u => u.id == id).Select(u => new { id = u.id, name = u.name }).FirstOrDefault();


            return Json(result);
        }
        /// <summary>
        /// Creates a company from the grid's JSON. Only name is required.
        /// </summary>
        [HttpPost]
        public IActionResult InsertCompany(string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            JObject? dict = JObject.Parse(values);
            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // If desc_, address, gsm, param1, param2, tax_no or cr_no is missing it becomes an
            // empty string, and is_active defaults to 1.
            var dbRecord = new company
            {
                id = 0,
                name = dict["name"].ToString(),
                desc_ = (dict["desc_"] == null) ? "" : dict["desc_"].ToString(),
                address = (dict["address"] == null) ? "" : dict["address"].ToString(),
                gsm = (dict["gsm"] == null) ? "" : dict["gsm"].ToString(),
                param1 = (dict["param1"] == null) ? "" : dict["param1"].ToString(),
                param2 = (dict["param2"] == null) ? "" : dict["param2"].ToString(),
                tax_no = (dict["tax_no"] == null) ? "" : dict["tax_no"].ToString(),
                cr_no = (dict["cr_no"] == null) ? "" : dict["cr_no"].ToString(),
                is_active = (dict["is_active"] == null) ? 1 : (int)dict["is_active"]
            };
            // UploadedImage carries the logo as plain base64 without a data: prefix.
            // Convert.FromBase64String throws a FormatException on anything else, and when the key
            // is absent the logo stays null.
            if (dict["UploadedImage"] != null)
            {
                dbRecord.logo = Convert.FromBase64String(dict["UploadedImage"].ToString());
            }
            _context.companies.Add(dbRecord);
            _context.SaveChanges();
            return Ok();
        }
        /// <summary>
        /// Rewrites a company found by the id inside values. is_active is not read here, so it
        /// keeps its stored value.
        /// </summary>
        [HttpPut]
        [HttpPost]
        public async Task<IActionResult> UpdateCompany(int key, string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            JObject? dict = JObject.Parse(values);
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var dbRecord = await _context.companies.FindAsync((int)dict["id"]);
            if (dbRecord is null)
            {
                return NotFound("Item not found.");
            }
            dbRecord.name = dict["name"].ToString();
            dbRecord.desc_ = (dict["desc_"] == null) ? "" : dict["desc_"].ToString();
            dbRecord.address = (dict["address"] == null) ? "" : dict["address"].ToString();
            dbRecord.gsm = (dict["gsm"] == null) ? "" : dict["gsm"].ToString();
            dbRecord.param1 = (dict["param1"] == null) ? "" : dict["param1"].ToString();
            dbRecord.param2 = (dict["param2"] == null) ? "" : dict["param2"].ToString();
            dbRecord.tax_no = (dict["tax_no"] == null) ? "" : dict["tax_no"].ToString();
            dbRecord.cr_no = (dict["cr_no"] == null) ? "" : dict["cr_no"].ToString();

            // The logo is replaced only when UploadedImage is sent. Leaving it out keeps the
            // stored logo rather than clearing it.
            if (dict["UploadedImage"] != null)
            {
                dbRecord.logo = Convert.FromBase64String(dict["UploadedImage"].ToString());
            }


            if (!TryValidateModel(dbRecord))
            {
                return BadRequest(this.ModelState);
            }
            try
            {
                await this._context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception x)
            {

                Console.WriteLine($"exception:{x.Message}:{x.InnerException}");
                return StatusCode(500, new { success = false, message = x.Message });
            }
        }
        /// <summary>
        /// Deletes a company and its item_types rows. Company id 0 is reported as not found.
        /// </summary>
        [HttpDelete]
        [HttpPost]
        public async Task<IActionResult> DeleteCompany(int key)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            var dbRecord = await _context.companies.FindAsync(key);
            if (dbRecord == null || dbRecord.id == 0)
            {
                return NotFound(new { error = $"Item not found:{key}" });
            }
            // The company's item_types rows are loaded and marked for removal before the company.
            // Both go out in the single SaveChangesAsync below.
            var recs = _context.item_types.Where(c => c.comp_id == key).ToList();
            _context.item_types.RemoveRange(recs);
            _context.companies.Remove(dbRecord);
            await _context.SaveChangesAsync();
            return Ok();
        }
        /// <summary>
        /// Rewrites a branch found by the id inside values, including its comp_id, so a branch can
        /// be moved to another company. It has the same body as UpdateBranch2 and differs only in
        /// the permission it checks.
        /// </summary>
        [HttpPut]
        [HttpPost]
        public async Task<IActionResult> UpdateBranch(int key, string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            JObject? dict = JObject.Parse(values);
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var dbRecord = await _context.branches.FindAsync((int)dict["id"]);
            if (dbRecord is null)
            {
                return NotFound("Item not found.");
            }
            dbRecord.name = dict["name"].ToString();
            dbRecord.comp_id = (int)dict["comp_id"];
            dbRecord.address = (dict["address"] == null) ? "" : dict["address"].ToString();
            dbRecord.gsm = (dict["gsm"] == null) ? "" : dict["gsm"].ToString();
            dbRecord.is_active = (dict["is_active"] == null) ? 1 : (int)dict["is_active"];

            if (!TryValidateModel(dbRecord))
            {
                return BadRequest(this.ModelState);
            }
            try
            {
                await this._context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception x)
            {

                Console.WriteLine($"exception:{x.Message}:{x.InnerException}");
                return StatusCode(500, new { success = false, message = x.Message });
            }
        }

        /// <summary>
        /// Same update as UpdateBranch, but checked against the Basic_Data/Branches pair and
        /// requiring CanEdit instead of CanAdd.
        /// </summary>
        [HttpPut]
        [HttpPost]
        public async Task<IActionResult> UpdateBranch2(int key, string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            JObject? dict = JObject.Parse(values);
            // check permissions
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Branches);
            if (!_permissionService.GetResult().CanEdit) return 
                redirect_forbid();

            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var dbRecord = await _context.branches.FindAsync((int)dict["id"]);
            if (dbRecord is null)
            {
                return NotFound("Item not found.");
            }
            dbRecord.name = dict["name"].ToString();
            dbRecord.comp_id = (int)dict["comp_id"];
            dbRecord.address = (dict["address"] == null) ? "" : dict["address"].ToString();
            dbRecord.gsm = (dict["gsm"] == null) ? "" : dict["gsm"].ToString();
            dbRecord.is_active = (dict["is_active"] == null) ? 1 : (int)dict["is_active"];

            if (!TryValidateModel(dbRecord))
            {
                return BadRequest(this.ModelState);
            }
            try
            {
                await this._context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception x)
            {

                Console.WriteLine($"exception:{x.Message}:{x.InnerException}");
                return StatusCode(500, new { success = false, message = x.Message });
            }
        }

        /// <summary>
        /// Creates a branch under the same permission pair as the user screens. name and comp_id
        /// are required, a missing address or gsm becomes an empty string, and is_active defaults
        /// to 1.
        /// </summary>
        [HttpPost]
        public IActionResult InsertBranch(string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 22);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            JObject? dict = JObject.Parse(values);
            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var dbRecord = new branch
            {
                id = 0,
                name = dict["name"].ToString(),
                comp_id = (int)dict["comp_id"],
                address = (dict["address"] == null) ? "" : dict["address"].ToString(),
                gsm = (dict["gsm"] == null) ? "" : dict["gsm"].ToString(),
                is_active = (dict["is_active"] == null) ? 1 : (int)dict["is_active"]
            };

            _context.branches.Add(dbRecord);
            _context.SaveChanges();
            return Ok();
        }
        /// <summary>
        /// Same insert as InsertBranch, but checked against the Basic_Data/Branches pair with
        /// CanAdd.
        /// </summary>
        [HttpPost]
        public IActionResult InsertBranch2(string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Branches);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            JObject? dict = JObject.Parse(values);
            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var dbRecord = new branch
            {
                id = 0,
                name = dict["name"].ToString(),
                comp_id = (int)dict["comp_id"],
                address = (dict["address"] == null) ? "" : dict["address"].ToString(),
                gsm = (dict["gsm"] == null) ? "" : dict["gsm"].ToString(),
                is_active = (dict["is_active"] == null) ? 1 : (int)dict["is_active"]
            };

            _context.branches.Add(dbRecord);
            _context.SaveChanges();
            return Ok();
        }
        /// <summary>
        /// Serves the activation panel with no session or permission check. It uses the same
        /// ajax-or-redirect pattern as Index, pointing the shell at /users/loadact.
        /// </summary>
        public IActionResult activation()
        {
            bool res = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (res)
            { return PartialView("activation"); }
            else
            {

                return RedirectToAction("Default", "Home", new { page = @"/users/loadact" });
            }
        }
        /// <summary>
        /// Target of the activation redirect. It returns the partial unconditionally.
        /// </summary>
        public IActionResult Loadact()
        {
            return PartialView("activation");
        }
        /// <summary>
        /// In this response, success=true means check_lisence returned false. The caller then gets
        /// the machine's imei and flags to show the panel and both buttons. When the licence check
        /// passes, only success=false is returned.
        /// </summary>
        [HttpGet]
        public IActionResult HideActivation()
        {
            DB.fun f = define_db();
            if (!f.check_lisence())
            {
                // read_imei fills the static DB.fun.imei, which is echoed here. ActivationCallback
                // reads the same field and does not call read_imei itself.
                f.read_imei();
                return Json(new
                {
                    success = true,
                    imei = DB.fun.imei,
                    state = true,
                    show = true,
                    showRequestButton = true,
                    showRenewButton = true,
                });
            }
            else
            {
                return Json(new { success = false }
                );
            }
        }
        /// <summary>
        /// Handles the two panel buttons. It always replies with success=true, a message and a
        /// colour, except when parameter is blank.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ActivationCallback(string parameter,string cus_name_add,string cus_gsm_add)
        {
            string message = "";
            string messageColor = "red"; ;
            DB.fun f= define_db();

            // A null, empty or whitespace parameter is rejected before any network call.
            if (string.IsNullOrWhiteSpace(parameter))
            {
                return Json(new { success = false, message = "Invalid request parameter." });
            }
            // Sends a new activation request with the stored imei and the customer name and phone.
            // The message reports no internet, success or failure, in that order of checks.
            if (parameter == "1")
            {//new user activate
                if (!f.check_internet())
                    message = "*تأكد من إتصالك بالإنترنت*";
                else if (f.send_request(DB.fun.imei,cus_name_add, cus_gsm_add))
                    message = "*تم تسجيل طلبك بنجاح*";
                else
                    message = "*لم يتم تسجيل الطلب*";
            }
            else if (parameter == "2")
            {//existing user
                // Asks the activation service for this imei's state, after checking the internet
                // connection.
                if (!f.check_internet())
                    message = "*تأكد من إتصالك بالإنترنت*";
                else
                {
                    // check_activation returns -1, which shows the same message as a failed
                    // internet check, or 0, which shows a distinct message. Any other value is
                    // treated as the subscription end date, shown in blue and stored locally.
                    string res = await f.check_activation(DB.fun.imei);
                   
                    if (res == "-1")
                        message = "*تأكد من إتصالك بالإنترنت*";
                    else if (res == "0")
                        message = "*تواصل مع فريق البرنامج لتجديد الإشتراك*";
                    else
                    {
                        message = "تم الإشتراك بنجاح حتى تاريخ : " + res;
                        messageColor = "blue";
                        // Any earlier hd_valid row for this imei is deleted before the insert, so
                        // this path leaves one row per imei. Single quotes in the imei are doubled
                        // so it stays inside the SQL literal.
                        f.excute_query($"delete from hd_valid where f1='{DB.fun.imei?.Replace("'", "''")}'");
                        // f2 holds the encrypted end date, and f3 holds the encrypted text SUCESS
                        // joined with the imei.
                        f.excute_query($@"
                    insert into hd_valid(f1, f2, f3) values(
                        '{DB.fun.imei?.Replace("'", "''")}',
                        '{Encrypt.EncryptString(res)}',
                        '{Encrypt.EncryptString("SUCESS" + DB.fun.imei)}'
                    )");
                    }
                }

            }

            // A parameter other than 1 or 2 reaches here with an empty message and the colour red.
            return Json(new { success = true, message = message, color = messageColor });

        }

        /// <summary>
        /// Serves the settings screen under the 0/23 permission pair, loading the sys_conf values
        /// before rendering. Non-ajax hits are redirected to /users/loadsettings.
        /// </summary>
        public IActionResult settings()
        {
            if (reset_sessions_info()) 
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 23);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            bool isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjax)
            {
                var viewModel = update_cnf_params();
                return PartialView("settings", viewModel);
            }
            else
            {

                return RedirectToAction("Default", "Home", new { page = @"/users/loadsettings" });
            }
        }

        /// <summary>
        /// Target of the settings redirect. It applies the same checks and loads the same view
        /// model without testing the header.
        /// </summary>
        public IActionResult Loadsettings()
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 23);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            var viewModel = update_cnf_params(); 
            return PartialView("settings",viewModel);
        }
        /// <summary>
        /// Reads every sys_conf row into a dictionary keyed by id and also places it in
        /// ViewBag.sys_conf, so the view can use either. The returned dictionary is the one
        /// SaveSettings later sends back, with the same keys.
        /// </summary>
        public Dictionary<int, string> update_cnf_params()
        {
            // ToDictionary throws on a duplicate id. Ids are the table's primary key, so they are
            // unique.
            var viewModel = _context.sys_confs.ToDictionary(x => x.id, x => x.value_);
            ViewBag.sys_conf = viewModel; 
            return viewModel;

        }
        // The printers this machine knows (the thermal printer picker of the settings page); none off Windows.
        [HttpGet]
        public IActionResult LoadPrinters()
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // Each installed printer's name is used as both its id and its display text. The list
            // is empty when nothing is installed.
            var printers = new List<object>();
            // InstalledPrinters is reached only on Windows, so on other systems the action returns
            // an empty list and does not touch System.Drawing.
            if (OperatingSystem.IsWindows())
                foreach (string p in System.Drawing.Printing.PrinterSettings.InstalledPrinters) printers.Add(new { id = p, name = p });
            return Json(printers);
        }
        /// <summary>
        /// Returns object so one method can give either the login redirect or the data from
        /// ExternalService.get_data, which is selected by the key customers_cash_only.
        /// </summary>
        public object LoadCustomers_Cash_only(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }

            return ExternalService.get_data(_context, loadOptions,"customers_cash_only");
        }
        /// <summary>
        /// Same as the cash variant, but it asks get_data for customers_bank_only.
        /// </summary>
        public object LoadCustomers_Bank_only(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }

            return ExternalService.get_data(_context, loadOptions,"customers_bank_only");
        }
        /// <summary>
        /// Lists taxes ordered by id under the settings permission pair. The grid's own options are
        /// applied on top of that order.
        /// </summary>
        [HttpGet]
        public IActionResult GetTax(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 23);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            var records = _context.taxes.OrderBy(r => r.id);
            return Json(DataSourceLoader.Load(records, loadOptions));
        }

        /// <summary>
        /// Lists tax types ordered by id for the tax grid's type lookup.
        /// </summary>
        [HttpGet]
        public IActionResult GetTaxTypes(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 23);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            var records = _context.tax_types.OrderBy(r => r.id);
            return Json(DataSourceLoader.Load(records, loadOptions));
        }
        /// <summary>
        /// Receives a JSON object whose keys are sys_conf ids and whose values are the new strings,
        /// for example {"5":"on"}, bound to a dictionary from the request body.
        /// </summary>
        [HttpPost]
        public IActionResult SaveSettings([FromBody] Dictionary<int, string> updatedSettings)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 23);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            // Each key costs one query. Ids with no matching row are skipped without an error.
            foreach (var setting in updatedSettings)
            {
                // `Key` is the primary key of the sys_conf table
                var conf = _context.sys_confs.FirstOrDefault(x => x.id == setting.Key);
                if (conf != null)
                {
                    conf.value_ = setting.Value;
                }
            }

            // All changed values are written in one SaveChanges after the loop. An empty
            // dictionary saves nothing and still returns Ok.
            _context.SaveChanges();
            return Ok(); // Indicate success
        }

        /// <summary>
        /// Rewrites a tax found by the id inside values. name, tax_type_id and per are required.
        /// </summary>
        [HttpPut]
        [HttpPost]
        public async Task<IActionResult> UpdateTax(int key, string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            JObject? dict = JObject.Parse(values);
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 23);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var dbRecord = await _context.taxes.FindAsync((int)dict["id"]);
            if (dbRecord is null)
            {
                return NotFound("Item not found.");
            }
            dbRecord.name = dict["name"].ToString();
            dbRecord.tax_type_id = (int)dict["tax_type_id"];

            // per is read as a decimal, so a string that cannot be converted to a number throws
            // here.
            dbRecord.per = (decimal)dict["per"];
            // A missing is_active becomes 1, and a missing is_default becomes 0.
            dbRecord.is_active = (dict["is_active"] == null) ? 1 : (int)dict["is_active"];
            dbRecord.is_default = (dict["is_default"] == null) ? 0 : (int)dict["is_default"];

            if (!TryValidateModel(dbRecord))
            {
                return BadRequest(this.ModelState);
            }
            try
            {
                await this._context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception x)
            {

                Console.WriteLine($"exception:{x.Message}:{x.InnerException}");
                return StatusCode(500, new { success = false, message = x.Message });
            }
        }
        /// <summary>
        /// Creates a tax with id 0 so the database assigns the key. Required fields and defaults
        /// are the same as in UpdateTax.
        /// </summary>
        [HttpPost]
        public IActionResult InsertTax(string values)
        {
            if (reset_sessions_info())
            {
                return redirect_login();
            }
            // check permissions
            ExternalService.VerifyPermission(_permissionService, 0, 23);
            if (!_permissionService.GetResult().CanAdd) return 
                redirect_forbid();

            JObject? dict = JObject.Parse(values);
            if (dict == null)
            {
                return BadRequest(new { error = "Invalid Item." });
            }
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var dbRecord = new tax
            {
                id = 0,
                name = dict["name"].ToString(),
                tax_type_id = (int)dict["tax_type_id"],
                per = (decimal)dict["per"],
                is_active = (dict["is_active"] == null) ? 1 : (int)dict["is_active"],
                is_default = (dict["is_default"] == null) ? 0 : (int)dict["is_default"]
            };
            _context.taxes.Add(dbRecord);
            _context.SaveChanges();
            return Ok();
        }

    }
}
