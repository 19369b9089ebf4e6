/*
 * Serves the accounts-tree screen, which combines tree nodes (acc_type 0) and customer accounts
 * (acc_type 1) from one of two table sets: table_id 1 uses account_tree and customers, and other
 * values use the cc_ tables. Every action first calls reset_sessions_info and redirects to login
 * when it returns true. It then calls VerifyPermission with screen 1 (table_id 1) or 27 (anything
 * else) and reads the matching flag from _permissionService.GetResult(), so VerifyPermission must
 * run before GetResult. Reads go through EF Core (raw SQL or LINQ) shaped by DevExtreme's
 * DataSourceLoader. Writes build SQL text with SqlText and SqlNumber and run it through
 * DB.fun.ExecuteTransaction with the current user info.
 */
using System;
using System.Globalization;
using System.Linq;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models;
using PrileRex.Models_db;
using PrileRex.Services;
using Newtonsoft.Json.Linq;

namespace PrileRex.Controllers
{

    /// <summary>
    /// Uses reset_sessions_info, redirect_login, redirect_forbid and define_db unqualified, so
    /// these come from the mohaseb.ControlBase base class.
    /// </summary>
    public class AccountsTreeController : mohaseb.ControlBase
    {
        /// <summary>
        /// EF Core context used for the raw-SQL grid query, the LINQ lookups in LoadAccountTree and
        /// the SaveChanges calls after writes.
        /// </summary>
        private readonly dbcontext _context;
        private readonly Microsoft.Extensions.Caching.Memory.IMemoryCache _cache;
        private readonly PrileRex.Services.IBackgroundTaskQueue _taskQueue;
        /// <summary>
        /// Stateful between calls: VerifyPermission fills it and GetResult reads the outcome, so
        /// each action must call them in that order.
        /// </summary>
        private readonly PrileRex.Services.IPermissionService _permissionService;

        public AccountsTreeController(dbcontext context, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache, PrileRex.Services.IBackgroundTaskQueue taskQueue, PrileRex.Services.IPermissionService permissionService)
        {
            _context = context;
            _cache = memoryCache;
            _taskQueue = taskQueue;
            _permissionService = permissionService;
        }




        /// <summary>
        /// TryParse leaves t at 0 when the query value is missing or not a number, so for example
        /// t=abc checks screen 27 and only t=1 checks screen 1.
        /// </summary>
        public IActionResult Index()
        {
            if (reset_sessions_info()) return redirect_login();
 
            int t;
            int.TryParse(this.HttpContext.Request.Query["t"], out t);
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, t == 1 ? 1 : 27);

            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }

            //زيارة عبر الموقع
            var pagecheck = this.Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            // An AJAX request gets the partial view directly. A normal browser navigation is sent
            // to Home/Default with currentpage pointing at Load and the same t, so the shell page
            // can fetch the view afterwards.
            if (pagecheck)
            {
                return PartialView("Index");
            }
            else return this.RedirectToAction("Default", "Home", new { currentpage = "/AccountsTree/load?t=" + t });

        }

        /// <summary>
        /// Target of the redirect in Index; it applies the same permission check but always returns
        /// the partial, with no header test.
        /// </summary>
        public IActionResult Load(int t)
        {
            if (reset_sessions_info()) return redirect_login();

            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, t == 1 ? 1 : 27);

            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }


            return PartialView("Index");
        }



        /// <summary>
        /// Grid data source: comp_id scopes every row, and table_id picks both the permission
        /// screen and the table pair the union reads from.
        /// </summary>
        [HttpGet]
        public IActionResult GetAccounts(DataSourceLoadOptions loadOptions, int comp_id, int table_id)
        {
            if (reset_sessions_info()) return redirect_login();
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, table_id == 1 ? 1 : 27);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }
            string q = "";
            // Each branch unions customers (acc_type 1, admin = 1 when id is negative) with tree
            // nodes (acc_type 0, parent_id 0 turned into null so the node becomes a root).
            // parent_id2 is the grandparent id, found through two nested subselects. order_id is
            // text, so sorting is lexicographic: '10' comes before '2'. Customers take their
            // parent's id as order_id, which places them next to that node.
            if (table_id == 1)

                q = "select a.id_no as acc_id,a.acc_no acc_no, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id parent_id,\r\n(select b.name from account_tree b where b.id = a.acc_p_id and b.comp_id=a.comp_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address\r\n                ,a.vat_no vat_no\r\n                ,(select b.id from account_tree b where b.id = \r\n  (select c.parent_id from account_tree c where c.id=a.acc_p_id and c.comp_id=a.comp_id) and b.comp_id=a.comp_id ) parent_id2\r\n                ,(case when abs(a.id)!=a.id then 1 else 0 end ) as admin,a.id,1 table_id,a.comp_id,a.cr_no\r\nfrom customers a\r\nwhere a.comp_id=" + comp_id + "\r\n\r\nunion\r\nselect a.id,a.id acc_no,  a.id::text order_id\r\n,id as acc_id, name as acc_name, (case when parent_id=0 then null else parent_id end) parent_id,\r\n(select b.name from account_tree b where b.id = a.parent_id and b.comp_id=a.comp_id ) acc_parent,0 acc_type\r\n                ,'' phone,'' email,'' address,'' vat_no\r\n                ,(select b.id from account_tree b where b.id = \r\n  (select c.parent_id from account_tree c where c.id=a.parent_id and c.comp_id=a.comp_id) and b.comp_id=a.comp_id ) parent_id2,a.admin\r\n,a.id,1 table_id, comp_id,'' cr_no\r\n  from account_tree a \r\n               where a.comp_id=" + comp_id + "\r\n                order by  order_id,acc_no,order_id2 desc";
            else
                q = "select a.id_no as acc_id,acc_no acc_no, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id parent_id,\r\n(select b.name from cc_account_tree b where b.id = a.acc_p_id and b.comp_id=a.comp_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address\r\n                ,'' vat_no\r\n        ,(select b.id from cc_account_tree b where b.id = \r\n  (select c.parent_id from cc_account_tree c where c.id=a.acc_p_id and c.comp_id=a.comp_id) \r\n        and b.comp_id=a.comp_id\r\n        ) parent_id2,(case when abs(a.id)!=a.id then 1 else 0 end ) as admin,a.id\r\n,2 table_id,a.comp_id,'' cr_no\r\nfrom cc_customers a\r\nwhere a.comp_id=" + comp_id + "\r\n\r\nunion\r\nselect a.id, a.id acc_no, a.id::text order_id\r\n,id as acc_id, name as acc_name, (case when parent_id=0 then null else parent_id end) parent_id,\r\n(select b.name from cc_account_tree b where b.id = a.parent_id and b.comp_id=a.comp_id) acc_parent,0 acc_type\r\n                ,'' phone,'' email,'' address,'' vat_no\r\n         ,(select b.id from cc_account_tree b where b.id = \r\n  (select c.parent_id from cc_account_tree c where c.id=a.parent_id and c.comp_id=a.comp_id) and b.comp_id=a.comp_id\r\n        \r\n        ) parent_id2,a.admin,a.id,2 table_id,a.comp_id,'' cr_no\r\n  from cc_account_tree a where a.comp_id=" + comp_id + "\r\n               \r\n                order by  order_id,order_id2 desc";



            // FromSqlRaw maps result columns to AccountTreeViewModel by name, so a column alias
            // that is renamed must also be renamed on the model.
            var items = _context.Set<PrileRex.Models.AccountTreeViewModel>().FromSqlRaw(q);



            // Lists only properties whose type is exactly string, int or decimal; nullable int? or
            // decimal? properties are left out.
            var searchableFields = typeof(PrileRex.Models.AccountTreeViewModel).GetProperties()
    .Where(p => p.PropertyType == typeof(string) || p.PropertyType == typeof(int) || p.PropertyType == typeof(decimal))
    .Select(p => p.Name).ToArray();
            ViewBag.SearchFields = searchableFields;

            // DataSourceLoader applies the grid's filter, sort, paging and grouping from
            // loadOptions to the raw-SQL queryable.
            return Json(DataSourceLoader.Load(items, loadOptions));


        }


        /// <summary>
        /// Passes comp_id and table_id through CompRequestViewModel, so the _ItemsTree partial can
        /// call back with the same scope.
        /// </summary>
        public IActionResult LoadTree(int comp_id, int table_id)
        {

            if (reset_sessions_info()) return redirect_login();

            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, table_id == 1 ? 1 : 27);

            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }

            var comp_request = new CompRequestViewModel
            {
                comp_id = comp_id,
                table_id= table_id,
            };
            return PartialView("_ItemsTree", comp_request);
        }



        /// <summary>
        /// The row is located by id inside the values JSON. values must also carry table_id,
        /// acc_type and comp_id, because the (int) casts on a missing JToken throw.
        /// </summary>
        [HttpPut]
        [HttpPost]
        public IActionResult UpdateItem(int key, string values)
        {
            if (reset_sessions_info()) return redirect_login();

            var jObj = JObject.Parse(values);
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, (int)jObj["table_id"] == 1 ? 1 : 27);

            if (!_permissionService.GetResult().CanEdit)
            {
                return redirect_forbid();
            }

            DB.fun db = define_db();


            if ((int)jObj["table_id"] == 1)
            {
                var admin = jObj["admin"].ToString();
                var id = jObj["id"];
                var ins = 0;
                var parent_id = jObj["parent_id"];
                if ((int)jObj["acc_type"] == 0)
                {


                    // Tree nodes are only renamed here. Rows with admin = 1 are excluded, so a
                    // protected node matches nothing and control falls through to the final Ok
                    // below.
                    string q = string.Format("update account_tree set name='{0}' where id={1} and comp_id={2} and admin<>1"

                                                    , SqlText(jObj["acc_name"]), SqlNumber(id), SqlNumber(jObj["comp_id"]));

                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());
                    if (ins > 0)
                        return Ok();
                }
                else if ((int)jObj["acc_type"] == 1)
                {

                    // The placeholders are not in argument order: {5} is id and {9} is comp_id.
                    // acc_no comes from acc_no_ref, and id>0 leaves out negative-id rows. A
                    // non-numeric id becomes null through SqlNumber, and id=null matches no row.
                    string q = string.Format("update customers set name='{0}',gsm='{1}',address='{2}',email='{3}'\r\n\r\n            ,acc_p_id='{4}',vat_no='{6}',acc_no={7},cr_no='{8}' where id={5} and id>0 and comp_id={9}",
                        SqlText(jObj["acc_name"]), SqlText(jObj["phone"]), SqlText(jObj["address"]), SqlText(jObj["email"]), SqlText(jObj["parent_id"]), SqlNumber(id), SqlText(jObj["vat_no"]), SqlNumber(jObj["acc_no_ref"])
                        , SqlText(jObj["cr_no"]), SqlNumber(jObj["comp_id"]));
                    Console.WriteLine(q);
                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());
                    if (ins > 0)
                        return Ok();
                }
            }
            else if ((int)jObj["table_id"] == 2)
            {
                // For table_id 2 the id is cast straight to int and written unquoted, so a
                // non-integer id throws here.
                var id = (int)jObj["id"];
                var ins = 0;
                if ((int)jObj["acc_type"] == 0)
                {
                    // int.Parse needs a numeric parent_id, so a rename request without one throws
                    // before the update runs.
                    var parent_id = int.Parse(jObj["parent_id"].ToString());

                    

                    string q = string.Format("update cc_account_tree set name='{0}' where id={1} and admin<>1\r\n and comp_id={2}"

                                                , SqlText(jObj["acc_name"]), id, SqlNumber(jObj["comp_id"]));

                    db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());
                   
                }
                else if ((int)jObj["acc_type"] == 1)
                {
                    var parent_id = int.Parse(jObj["parent_id"].ToString());
                  
                    // Only name, acc_p_id and acc_no are written to cc_customers. The row is
                    // matched by id and comp_id, and id>0 applies as in the customers branch.
                    string q = string.Format("update cc_customers set name='{0}'\r\n            ,acc_p_id='{4}',acc_no={7} where id={5} and id>0 and comp_id={8}",
                       SqlText(jObj["acc_name"]), jObj["phone"], jObj["address"], jObj["email"], SqlText(jObj["parent_id"]), id, jObj["vat_no"], SqlNumber(jObj["acc_no_ref"]), SqlNumber(jObj["comp_id"]));

                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());
                   
                }
            }
            _context.SaveChanges();

            return Ok();
        }




        /// <summary>
        /// values must hold table_id, acc_type, parent_id, comp_id and acc_name. The new id or
        /// account number is worked out inside the SQL, not here.
        /// </summary>
        [HttpPost]
        public IActionResult InsertItem(string values)
        {
            if (reset_sessions_info()) return redirect_login();
            var jObj = JObject.Parse(values);
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, (int)jObj["table_id"] == 1 ? 1 : 27);

            if (!_permissionService.GetResult().CanAdd)
            {
                return redirect_forbid();
            }


            DB.fun db = define_db();

            if ((int)jObj["table_id"] == 1)
            {

                var ins = 0;
                var parent_id = jObj["parent_id"];
                if ((int)jObj["acc_type"] == 0)
                {

                    // The new node id is greatest(parent id followed by the digit 1, max sibling
                    // id + 1), using siblings that share this parent_id. Example: parent 12 with
                    // no children gives max(id) null, which greatest skips, so the id is 121. With
                    // children 121 and 122 it is 123. p is always set to 1.
                    string q = "insert into account_tree(id,name,parent_id,p,comp_id) values(((select greatest (('" + SqlText(jObj["parent_id"]) + "'||'1')::integer,max(id)+1) from account_tree where parent_id=" + SqlNumber(jObj["parent_id"]) + "))::integer,'" + SqlText(jObj["acc_name"]) + "'," + SqlNumber(jObj["parent_id"]) + ",1," + SqlNumber(jObj["comp_id"]) + ")";

                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());
                    if (ins > 0)
                        return Ok();
                }
                else if ((int)jObj["acc_type"] == 1)
                {
                    // acc_no is computed in the database by get_acc_no(parent_id, comp_id).
                    // comp_id is written as a quoted literal, and {4} appears twice: once as
                    // acc_p_id and once as a function argument.
                    string q = string.Format("insert into customers(name,gsm,address,email,acc_p_id,comp_id,acc_no,vat_no,cr_no) \r\n             values('{0}','{1}','{2}','{3}','{4}','{5}',(select get_acc_no({4},{5})) ,'{6}','{7}')",
                       SqlText(jObj["acc_name"]), SqlText(jObj["phone"]), SqlText(jObj["address"]), SqlText(jObj["email"]), SqlNumber(jObj["parent_id"]), SqlNumber(jObj["comp_id"]), SqlText(jObj["vat_no"]), SqlText(jObj["cr_no"]));
                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());
                    if (ins > 0)
                        return Ok();
                }
            }
            else if ((int)jObj["table_id"] == 2)
            {
                var ins = 0;
                if ((int)jObj["acc_type"] == 0)
                {
                    // int.Parse makes a numeric parent_id mandatory for table_id 2; it is then
                    // placed unquoted in the SQL.
                    var parent_id = int.Parse(jObj["parent_id"].ToString());



                    // Same id rule as the table_id 1 branch, but max(id) is taken only over rows
                    // with this comp_id and parent_id. comp_id is passed through SqlText and
                    // written quoted.
                    string q = "insert into cc_account_tree(id,name,parent_id,p,comp_id) values(((select greatest (('" + SqlText(jObj["parent_id"])  + "'||'1')::integer,max(id)+1) from cc_account_tree where comp_id=" + SqlNumber(jObj["comp_id"])  + " and parent_id=" + parent_id  + "))::integer,'" + SqlText(jObj["acc_name"])  + "'," + parent_id + ",1,'" + SqlText(jObj["comp_id"])  + "')";

                    db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());
                    
                }
                else if ((int)jObj["acc_type"] == 1)
                {
                    var parent_id = int.Parse(jObj["parent_id"].ToString());
                    // Only name, acc_p_id, comp_id and acc_no (from get_acc_no_cc) go into
                    // cc_customers.
                    string q = string.Format("insert into cc_customers(name,acc_p_id,comp_id,acc_no) \r\n             values('{0}','{4}','{5}',(select get_acc_no_cc({4},{5})) )",
                       SqlText(jObj["acc_name"]), jObj["phone"], jObj["address"], jObj["email"], SqlNumber(jObj["parent_id"]), SqlNumber(jObj["comp_id"]), jObj["vat_no"], jObj["cr_no"]);

                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());

                }
            }
            _context.SaveChanges();

            return Ok();
        }


        /// <summary>
        /// The JSON body is read dynamically. table_id, comp_id, acc_type and id must all be
        /// present, since the casts run before any other check.
        /// </summary>
        [HttpPost]
        [HttpDelete]
        public IActionResult DeleteItem([FromBody] dynamic request)
        {
            int table_id = (int)request.table_id;
            int comp_id = (int)request.comp_id;
            int acc_type = (int)request.acc_type;
            string id = request.id.ToString();


            if (reset_sessions_info()) return redirect_login();
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, table_id == 1 ? 1 : 27);

            if (!_permissionService.GetResult().CanDelete)
            {
                return redirect_forbid();
            }

            DB.fun db = define_db();
            var ins = 0;
            if (table_id == 1)
            {
                if (acc_type == 0)
                {


                    // admin<>1 protects system nodes; for customers the id>0 condition plays the
                    // same role.
                    string q = string.Format("delete from account_tree  where id={0} and comp_id={1} and admin<>1",
                        SqlNumber(id), comp_id);
                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());

                }
                else if (acc_type == 1)
                {
                    string q = string.Format("delete from customers where id={0} and comp_id={1} and id>0",
                        SqlNumber(id), comp_id);
                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());
                }
            }
            else if (table_id == 2)
            {
                if (acc_type == 0)
                {
                    string q = string.Format("delete from cc_account_tree  where id={0} and comp_id={1} and admin<>1",
                        SqlNumber(id), comp_id);
                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());

                }
                else if (acc_type == 1)
                {
                    string q = string.Format("delete from cc_customers where id={0} and comp_id={1} and id>0",
                        SqlNumber(id), comp_id);
                    ins = db.ExecuteTransaction(new string[] { q }, ExternalService.get_user_info());
                }
            }
            // When ExecuteTransaction does not return a positive count, for example because the
            // guard leaves out the row or acc_type matches no branch, the client gets a 400 with
            // the message text below.
            if (ins > 0)
                return Ok();
            else return BadRequest("مرتبط بعمليات");

        }


        /// <summary>
        /// Lookup source of id and name pairs for tree nodes, sorted by name, for parent selectors.
        /// It returns object so it can give back a redirect, a DataSourceLoader result, the bare
        /// queryable or null.
        /// </summary>
        [HttpGet]
        public object LoadAccountTree(DataSourceLoadOptions loadOptions, int comp_id, int table_id)
        {
            if (reset_sessions_info()) return redirect_login();
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, table_id == 1 ? 1 : 27);
            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }
            if (table_id == 2)
            {
                var items = from i in _context.cc_account_trees.AsQueryable().Where(b => b.comp_id == comp_id).OrderBy(i => i.name)
                            select new
                            {
                                id = i.id,
                                name = i.name
                            };
                // When no loadOptions are bound, the projected queryable itself is returned and
                // serialized as a full list.
                if (loadOptions != null)
                    return DataSourceLoader.Load(items, loadOptions);
                else
                    return items;
            }
            else if (table_id == 1)
            {
                var items = from i in _context.account_trees.AsQueryable().Where(b => b.comp_id == comp_id).OrderBy(i => i.name)
                            select new
                            {
                                id = i.id,
                                name = i.name
                            };
                if (loadOptions != null)
                    return DataSourceLoader.Load(items, loadOptions);
                else
                    return items;
            }
            else
                return null;


        }


        /// <summary>
        /// Previews the next account number for the edit form before the insert happens.
        /// </summary>
        [HttpGet]
        public IActionResult GetAcc_no(int comp_id, int table_id,string acc_p_id, int acc_type)
        {
            if (reset_sessions_info()) return redirect_login();

            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, table_id == 1 ? 1 : 27);

            if (!_permissionService.GetResult().CanView)
            {
                return redirect_forbid();
            }
            DB.fun db = define_db();
            string r = "";
            // acc_type 1 delegates to the same database functions that InsertItem uses. acc_type 0
            // counts existing children of acc_p_id.
            if (acc_type == 1) {
                if (table_id == 1)
                {
                    r = db.excute_query(string.Format("select get_acc_no({0},{1})", SqlNumber(acc_p_id),comp_id));
                }
                else if (table_id == 2)
                {
                    r = db.excute_query(string.Format("select get_acc_no_cc({0},{1})", SqlNumber(acc_p_id), comp_id));
                }
            } else if (acc_type == 0) {
                if (table_id == 1)
                {
                    // In PostgreSQL + binds tighter than ||, so count(*)+1 is computed first and
                    // then appended. Example: parent 12 with two children gives '12'||3 = '123'.
                    r = db.excute_query(string.Format("select '" + SqlNumber(acc_p_id) + "'||count(*)+1 from account_tree where parent_id="+ SqlNumber(acc_p_id)+" and comp_id="+ comp_id.ToString()));
                }
                else if (table_id == 2)
                {
                    r = db.excute_query(string.Format("select '" + SqlNumber(acc_p_id) + "'||count(*)+1 from cc_account_tree where parent_id=" + SqlNumber(acc_p_id) + " and comp_id=" + comp_id.ToString()));
                }
            }
            // r stays empty when acc_type or table_id matches no branch, and the empty string is
            // returned as JSON.
            return Json(r);
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a '...' literal: O'Neil becomes
        /// O''Neil. Null input gives null, which string.Format and concatenation render as empty
        /// text.
        /// </summary>
        private static string SqlText(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns the text unchanged when it parses as a signed 64-bit integer, otherwise the SQL
        /// word null. Examples: "-7" stays -7, while "12.5", " 12" (whitespace is not allowed) and
        /// values beyond the long range all become null.
        /// </summary>
        private static string SqlNumber(object value)
        {
            string text = value?.ToString();
            long number;
            return long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number) ? text : "null";
        }

    }
}
