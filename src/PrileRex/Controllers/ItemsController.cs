/*
 * Serves the item master-data screens (items, item types, unit items, branches) for DevExtreme
 * grids. Page actions return partial views, and grid actions return JSON built by DataSourceLoader
 * from EF Core queries or raw SQL. Most actions first return redirect_login when
 * reset_sessions_info() is true. They then call ExternalService.VerifyPermission with a module and
 * code, and read CanView/CanAdd/CanEdit/CanDelete from _permissionService.GetResult(). InsertItem
 * and UpdateItem write the item and its unit_item row in one transaction. DeleteItem sends guarded
 * raw SQL statements to a separate database helper.
 */
using DevExtreme.AspNet.Mvc;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PrileRex.Models_db;
using PrileRex.Models;
using PrileRex.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using PrileRex.Models_db.Enums;

namespace PrileRex.Controllers
{
    public class ItemsController : mohaseb.ControlBase
    {
        private readonly Models_db.dbcontext _context;
        private readonly IMemoryCache _cache;
        private readonly IBackgroundTaskQueue _taskQueue;
        /// <summary>
        /// Actions read GetResult() right after passing this service to
        /// ExternalService.VerifyPermission, so each permission check depends on that call order
        /// within the request.
        /// </summary>
        private readonly IPermissionService _permissionService;

        public ItemsController(Models_db.dbcontext context, IMemoryCache memoryCache, IBackgroundTaskQueue taskQueue, IPermissionService permissionService)
        {
            _context = context;
            _cache = memoryCache;
            _taskQueue = taskQueue;
            _permissionService = permissionService;
        }

        /// <summary>
        /// An AJAX request (X-Requested-With equal to XMLHttpRequest) gets the Index partial
        /// directly. A full browser navigation is redirected to Home/Default with note set to
        /// /items/load, the path of Load below.
        /// </summary>
        public IActionResult Index()
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();

            bool isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjax)
                return PartialView("Index");

            return RedirectToAction("Default", "Home", new { note = "/items/load" });
        }

        /// <summary>
        /// Unlike Index, this returns the partial without looking at the AJAX header.
        /// </summary>
        public IActionResult Load()
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();

            return PartialView("Index");
        }

        #region data_loaders

        [HttpGet]
        public object LoadComps(DataSourceLoadOptions loadOptions)
        {
            if (reset_sessions_info())
                return redirect_login();
            return ExternalService.get_data(_context, loadOptions, "companies");
        }

        [HttpGet]
        public IActionResult GetItemType(DataSourceLoadOptions loadOptions, int comp_id)
        {
            if (reset_sessions_info())
                return redirect_login();

            // The OrderBy gives the rows a default order by id before DataSourceLoader applies the
            // grid's filter, sort and paging from loadOptions.
            var query = _context.item_types.OrderBy(r => r.id).Where(c => c.comp_id == comp_id);

            return Json(DataSourceLoader.Load(query, loadOptions));
        }

        [HttpGet]
        public IActionResult GetBranches(DataSourceLoadOptions loadOptions, int comp_id)
        {
            if (reset_sessions_info())
                return redirect_login();

            var query = _context.branches.OrderBy(r => r.id).Where(c => c.comp_id == comp_id);
            return Json(DataSourceLoader.Load(query, loadOptions));
        }

        [HttpGet]
        public IActionResult GetItems(DataSourceLoadOptions loadOptions, int comp_id)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();

            // The LATERAL subquery picks, for each item, the unit_item row with the highest id
            // whose unit differs from the item's base unit. It exposes that row as unit_item_id
            // and u_val, and items without such a row get nulls there. Example: base unit 1 with
            // rows (id 3, unit 1), (id 5, unit 2, u_val 12) and (id 9, unit 4, u_val 6) yields
            // unit_item_id 4 and u_val 6.
            var sqlQuery = $@"select subq.unit_id unit_item_id,subq.u_val,
a.id,a.name,a.comp_id,a.item_type_id,a.date_,
 a.is_active ,
 a.o_qty ,
 a.o_cost,
 a.o_date,
 a.e_date,
 a.remarks ,
 a.unit_id ,
 a.barcode ,
 a.o_br_id ,a.curr_id,a.curr_price,a.param1,a.param2
from items a

-- Precompute subquery for cc_cus
LEFT JOIN LATERAL (
  SELECT bb.unit_id, bb.u_val
  FROM unit_item bb
  WHERE bb.item_id = a.id
    AND bb.unit_id <> a.unit_id
  ORDER BY bb.id desc 
  LIMIT 1
) subq ON true  
where a.comp_id={comp_id} order by a.id desc
";

            // The column names and aliases in the SQL must match ItemViewModel members for EF Core
            // to map them. DataSourceLoader composes its own filtering and paging on top of this
            // raw query.
            var query = _context.Set<Models.ItemViewModel>()
                              .FromSqlRaw(sqlQuery);

            return Json(DataSourceLoader.Load(query, loadOptions));
        }

        /// <summary>
        /// Returns the most recently written unit_item row for the item, excluding the given unit.
        /// Recency comes from ordering by the PostgreSQL xmin system column, cast through text to
        /// bigint. The {0} and {1} placeholders become parameters. When unit_id is null, the SQL
        /// comparison unit_id != NULL is never true, so the result is null. The row is read with
        /// AsNoTracking, so changing it has no effect on SaveChanges unless it is attached.
        /// </summary>
        public static unit_item? GetLastUnitItem(Models_db.dbcontext _context, int id, int? unit_id)
        {
            var sql = @"
            SELECT * FROM unit_item 
            WHERE item_id = {0} AND unit_id != {1}
            ORDER BY CAST(xmin AS text)::bigint DESC 
            LIMIT 1";

            return _context.unit_items.FromSqlRaw(sql, id, unit_id).AsNoTracking().FirstOrDefault();
        }

        [HttpGet]
        public IActionResult LoadGrid(int comp_id)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();

            // Hands comp_id to the _ItemsGrid partial wrapped in a CompRequestViewModel.
            CompRequestViewModel comp_request = new CompRequestViewModel() { comp_id = comp_id, table_id = 1 };
            return PartialView("_ItemsGrid", comp_request);

        }

        [HttpPut]
        public async Task<IActionResult> UpdateItem(int key, string values)
        {
            if (reset_sessions_info())
                return redirect_login();
            // The transaction starts before the permission check. Early returns inside the try
            // still reach the finally, and disposing an uncommitted transaction rolls it back.
            var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
                if (!_permissionService.GetResult().CanEdit)
                    return redirect_forbid();

                // Two copies are parsed. jsonObject loses the unit fields so PopulateObject only
                // sees item data, while dict_org keeps the original keys for the unit_item and
                // barcode steps below.
                var jsonObject = JObject.Parse(values);
                var dict_org = JObject.Parse(values);
                jsonObject.Remove("unit_item_id");
                jsonObject.Remove("u_val");

                jsonObject = ExternalService.reformat_date_only_bool_int(jsonObject);
                string valuesAsString = jsonObject.ToString();
                var item = (from i in _context.items where i.id == key select i).FirstOrDefault();
                if (item == null)
                    return NotFound();
                // PopulateObject sets only the properties present in the JSON, so columns the grid
                // did not send keep their loaded values.
                JsonConvert.PopulateObject(valuesAsString, item);
                if (!TryValidateModel(item))
                    return BadRequest(ModelState);
                // Both keys must be present and non-null, because a missing key yields null and
                // fails the pattern. Example: {"u_val": 12} alone skips this block.
                if (dict_org["unit_item_id"] is JValue { Type: not JTokenType.Null } && dict_org["u_val"] is JValue { Type: not JTokenType.Null })
                {
                    int unit_item_id_ = (int)dict_org["unit_item_id"];
                    decimal u_val_ = (decimal)dict_org["u_val"];

                    // Updates the conversion value when the item already has a row for that unit;
                    // otherwise it adds a new row that is saved with the item changes.
                    var unitItem = _context.unit_items.Where(c => c.item_id == item.id && c.unit_id == unit_item_id_).FirstOrDefault();
                    if (unitItem is not null)
                        unitItem.u_val = u_val_;
                    else
                    {
                        unitItem = new(); unitItem.item_id = item.id; unitItem.unit_id = unit_item_id_; unitItem.u_val = u_val_;
                        _context.unit_items.Add(unitItem);
                    }
                }
                // A barcode key sent as JSON null still passes this check, and its ToString()
                // gives an empty string.
                if (dict_org["barcode"] != null)
                {
                    string barcode=dict_org["barcode"].ToString();
                    // The barcode goes on the stored unit_item row for the item's base unit, read
                    // from item.unit_id after populating. When no such row exists, the barcode is
                    // not stored anywhere.
                    var u_item = _context.unit_items.Where(c=>c.item_id==item.id &&c.unit_id==item.unit_id).FirstOrDefault();
                    if (u_item!=null)
                        u_item.barcode=barcode;
                }
                    

                // The item edits, the unit_item change and the barcode are saved and committed
                // together. Any failure rolls all of them back and returns 500 with the text from
                // get_exception_error.
                try
                {
                    await _context.SaveChangesAsync();
                    await transaction.CommitAsync();
                }
                catch (Exception ex)
                {
                    await transaction.RollbackAsync();
                    return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));

                }
                return Ok();
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
            }

        }

        [HttpPost]
        public async Task<IActionResult> InsertItem(string values)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanAdd)
                return redirect_forbid();
            var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                var item = new Models_db.item();
                // Same two-copy parsing as UpdateItem: the stripped copy fills the new item, and
                // dict_org keeps unit_item_id, u_val and barcode.
                var _jsonObject = JObject.Parse(values);
                var dict_org = JObject.Parse(values);
                _jsonObject.Remove("unit_item_id");
                _jsonObject.Remove("u_val");

                _jsonObject = ExternalService.reformat_date_only_bool_int(_jsonObject);
                string valuesAsString = _jsonObject.ToString();
                JsonConvert.PopulateObject(valuesAsString, item);
                if (!TryValidateModel(item))
                    return BadRequest(ModelState);

                _context.items.Add(item);
                // The first save is needed so the database-generated item.id exists before the
                // unit_item row below references it.
                await _context.SaveChangesAsync();

                if (dict_org["unit_item_id"] is JValue { Type: not JTokenType.Null } && dict_org["u_val"] is JValue { Type: not JTokenType.Null })
                {
                    int unit_item_id_ = (int)dict_org["unit_item_id"];
                    decimal u_val_ = (decimal)dict_org["u_val"];
                    // A new item always gets a fresh unit_item row here, with no lookup for an
                    // existing one.
                    var unitItem =new Models_db.unit_item() { item_id = item.id, unit_id = unit_item_id_, u_val = u_val_ };
                    _context.unit_items.Add(unitItem);
                }
                if (dict_org["barcode"] != null)
                {
                    string barcode=dict_org["barcode"].ToString();
                    // This query reads the database, so it finds only unit_item rows already
                    // stored for the new item's base unit.
                    var u_item = _context.unit_items.Where(c=>c.item_id==item.id &&c.unit_id==item.unit_id).FirstOrDefault();
                    if (u_item!=null)
                        u_item.barcode=barcode;
                }


                // The second save writes the unit_item and barcode changes. Because both saves
                // share the transaction, the rollback in the catch also undoes the item inserted
                // earlier.
                await _context.SaveChangesAsync();
                await transaction.CommitAsync();
                return Ok();
            }
            catch (Exception ex)
            {
                await transaction.RollbackAsync();
                return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
            }
        }

        /// <summary>
        /// Returns a SQL fragment starting with "and", so it must follow a WHERE clause. It limits
        /// a statement to rows whose p_table.p_col item id has no rows in any of the three bill
        /// transaction tables. Example: ("unit_item", "item_id") adds three not-exists tests on
        /// bill_transactions*.item_id = unit_item.item_id.
        /// </summary>
        public string get_cascade_item_query(string p_table, string p_col)
        {
            return $@"
and not exists(select * from bill_transactions 
where bill_transactions.item_id={p_table}.{p_col})
and not exists(select * from bill_transactions2 
where bill_transactions2.item_id={p_table}.{p_col})
and not exists(select * from bill_transactions3 
where bill_transactions3.item_id={p_table}.{p_col})
";
        }

        [HttpDelete]
        public IActionResult DeleteItem(int key)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanDelete)
                return redirect_forbid();

            var db = define_db();

            // The comp_id is read first so the final delete and the count can also match on
            // company. An unknown key gives 0.
            int comp_id = _context.items.Where(c => c.id == key).FirstOrDefault()?.comp_id ?? 0;
            // The statements run in this order: price history, prices, clearing items.unit_id,
            // unit_item rows, then the item itself. Every one carries the bill-transaction guard,
            // so an item used in any bill changes nothing.
            string q1 = $"delete from item_price_history where item_id={key}  " + get_cascade_item_query("item_price_history", "item_id");
            string q2 = $"delete from item_price where item_id={key}  " + get_cascade_item_query("item_price", "item_id");
            string q3 = $"update items set unit_id=null where id={key}" + get_cascade_item_query("items", "id");
            string q4 = $"delete from unit_item  where item_id={key} " + get_cascade_item_query("unit_item", "item_id");
            string q5 = $"delete from items  where id={key} and comp_id={comp_id} " + get_cascade_item_query("items", "id");

            // process transaction
            int res = db.ExecuteTransaction(
                [q1, q2, q3, q4, q5]
                );
            // Success is confirmed by counting the row afterwards. Example: a billed item survives
            // all five guarded statements, the count is 1, and the caller gets BadRequest with the
            // fixed message.
            int i = int.Parse(db.excute_query($"select count(*) from items  where id={key} and comp_id={comp_id} "));

            if (res > 0 && i == 0)
                return Ok();
            else
                return BadRequest("مرتبط بعمليات");

        }

        [HttpPut]
        public IActionResult UpdateItemType(int key, string values)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanEdit)
                return redirect_forbid();

            var jsonObject = JObject.Parse(values);

            jsonObject = ExternalService.reformat_date_only_bool_int(jsonObject);
            string valuesAsString = jsonObject.ToString();
            var item_type = (from i in _context.item_types where i.id == key select i).FirstOrDefault();
            if (item_type == null)
                return NotFound();
            JsonConvert.PopulateObject(valuesAsString, item_type);
            if (!TryValidateModel(item_type))
                return BadRequest(ModelState);
            try
            {
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));
            }
            return Ok();
        }

        [HttpGet]
        public object LoadItemType_comp(DataSourceLoadOptions loadOptions, int comp_id)
        {
            if (reset_sessions_info())
                return redirect_login();

            var itemTypes = _context.item_types
                .Where(c => c.comp_id == comp_id)
                .Select(c => new
                {
                    id = c.id,
                    name = c.name
                });

            return Json(DataSourceLoader.Load(itemTypes, loadOptions));
        }
        [HttpGet]
        public object LoadItemsByComp(DataSourceLoadOptions loadOptions, int comp_id)
        {
            if (reset_sessions_info())
                return redirect_login();

            var items = _context.items
                .Where(c => c.comp_id == comp_id)
                .Select(c => new
                {
                    id = c.id,
                    name = c.name
                });

            return Json(DataSourceLoader.Load(items, loadOptions));
        }


        [HttpPost]
        public IActionResult AddItemType([FromBody] dynamic request)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanAdd)
                return redirect_forbid();

            var itemType = new item_type
            {
                name = request.name,
                comp_id = request.comp_id
            };

            if (!TryValidateModel(itemType))
            {
                return BadRequest(ModelState);
            }
            _context.item_types.Add(itemType);
            try
            {
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));
            }
            return Ok(itemType);
        }
        [HttpGet]
        public IActionResult GetUnitItems(DataSourceLoadOptions loadOptions, int item_id)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanView)
                return Json("Not_Allowed");

            var item_unit_id_ = _context.items.Where(c => c.id == item_id).FirstOrDefault().unit_id;

            // Lists only the alternate units, leaving out the row for the base unit. Every row
            // repeats base_unit so the client knows which unit the u_val values relate to.
            var unitItems = _context.unit_items.Where(u => u.item_id == item_id && u.unit_id != item_unit_id_)
                .Select(u => new
                {
                    id = u.id,
                    item_id = u.item_id,
                    u_val = u.u_val,
                    unit_id = u.unit_id,
                    barcode = u.barcode,
                    item_name = u.item.name,
                    base_unit = item_unit_id_
                });

            return Json(DataSourceLoader.Load(unitItems, loadOptions));
        }
        [HttpGet]
        [Route("Items/LoadUnitsByItem")]
        public JsonResult LoadUnitsByItem(int itemId)
        {
            if (reset_sessions_info())
                return Json("Not_Allowed");
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);

            if (!_permissionService.GetResult().CanView)
                return Json("Not_Allowed");

            var item_unit_id_ = _context.items.Where(c => c.id == itemId).FirstOrDefault().unit_id;

            // Returns every alternate unit with its name, excluding the base unit, without
            // DataSourceLoader paging or filtering.
            var unitItems = _context.unit_items.Where(u => u.item_id == itemId && u.unit_id != item_unit_id_)
                .Select(u => new
                {
                    unit_id = u.unit_id,
                    unit_name = u.unit.name
                });

            return Json(unitItems);
        }
        [HttpPost]
        public IActionResult InsertUnitItem(string values)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Item_Units);
            if (!_permissionService.GetResult().CanAdd)
                return redirect_forbid();

            var jsonObject = JObject.Parse(values);

            jsonObject = ExternalService.reformat_date_only_bool_int(jsonObject);
            string valuesAsString = jsonObject.ToString();
            var unitItem = new Models_db.unit_item();
            JsonConvert.PopulateObject(valuesAsString, unitItem);

            if (unitItem == null)
            {
                return BadRequest(new { error = "Invalid Unit Item." });
            }

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            _context.unit_items.Add(unitItem);
            try
            {
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));

            }
            return Ok(unitItem);
        }
        [HttpPut]
        public IActionResult UpdateUnitItem(int key, string values)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Item_Units);
            if (!_permissionService.GetResult().CanEdit)
                return redirect_forbid();

            var jsonObject = JObject.Parse(values);

            jsonObject = ExternalService.reformat_date_only_bool_int(jsonObject);
            string valuesAsString = jsonObject.ToString();
            var unit_item = (from i in _context.unit_items where i.id == key select i).FirstOrDefault();
            if (unit_item == null)
                return NotFound();
            JsonConvert.PopulateObject(valuesAsString, unit_item);
            if (!ModelState.IsValid)
                return BadRequest(ModelState);
            try
            {
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));
            }

            return PartialView("index");
        }
        [HttpDelete]

        public IActionResult DeleteUnitItem(int key)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Item_Units);
            if (!_permissionService.GetResult().CanDelete)
                return redirect_forbid();

            var po_unit_item = _context.unit_items.Where(i => i.id == key).FirstOrDefault();
            if (po_unit_item != null)
            {
                _context.unit_items.Remove(po_unit_item);
            }

            try
            {
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                return StatusCode(500, "ERROR: " + ExternalService.get_exception_error(ex, _context));
            }
            return Ok();
        }
        #endregion

        [HttpPost]
        public IActionResult LoadUnitItemPopup([FromBody] dynamic request)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Items);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();

            var data = new
            {
                item_id = request.item_id,
                unit_id = request.unit_id,
                comp_id = request.comp_id
            };
            return PartialView("_UnitItemsPopup", data);
        }


         /// <summary>
         /// Same AJAX-or-redirect pattern as Index, but checked against the Branches code, with
         /// note set to /items/loadbranches.
         /// </summary>
         public IActionResult Index_Branches()
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Branches);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();

            bool isAjax = Request.Headers["X-Requested-With"] == "XMLHttpRequest";
            if (isAjax)
                return PartialView("Index_Branches");

            return RedirectToAction("Default", "Home", new { note = "/items/loadbranches" });
        }

        /// <summary>
        /// Returns the branches page partial without looking at the AJAX header, guarded by the
        /// Branches view permission.
        /// </summary>
        public IActionResult LoadBranches()
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Branches);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();

            return PartialView("Index_branches");
        }
        [HttpGet]
        public IActionResult LoadBranchesGrid(int comp_id)
        {
            if (reset_sessions_info())
                return redirect_login();
            ExternalService.VerifyPermission(_permissionService, (int)Enums.ModuleTypes.Basic_Data, (int)Enums.CodeTypes.Branches);
            if (!_permissionService.GetResult().CanView)
                return redirect_forbid();

            CompRequestViewModel comp_request = new CompRequestViewModel() { comp_id = comp_id, table_id = 1 };
            return PartialView("_BranchesGrid", comp_request);

        }

    }
}
