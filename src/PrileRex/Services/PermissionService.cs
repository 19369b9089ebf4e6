/*
 * Decides what the signed-in user may do. HasAccess applies fixed role rules to the
 * ClaimsPrincipal. VerifyPermission turns the session's user_id into View/Add/Edit/Delete flags
 * for a page. It reads privilege rows from a session-cached "pages" table, or otherwise from a
 * database query converted to a DataTable by DataTableHelper. The last VerifyPermission result is
 * kept on the instance for GetResult.
 */
using Microsoft.AspNetCore.Http;

using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models;
using PrileRex.Models_db;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using System.Xml;
using System.Xml.Linq; // For LINQ to XML
using System.Xml.Serialization;
using Microsoft.AspNetCore.Html;

namespace PrileRex.Services
{
    public class PermissionService : IPermissionService
    {
        private readonly dbcontext _context;
        private PagePermissionResult result_;
        public PermissionService(dbcontext context) => _context = context;
        public bool HasAccess(ClaimsPrincipal user, string module, string action, string? billType = null)
        {
            if (!user.Identity.IsAuthenticated)
                return false;

            // Example: Billing module logic
            if (module == "Bills")
            {
                // Editors may edit any bill type except "Return", a null billType included; only
                // Admin may delete.
                if (action == "Edit")
                    return user.IsInRole("Admin") || (user.IsInRole("Editor") && billType != "Return");
                if (action == "Delete")
                    return user.IsInRole("Admin");
                if (action == "Print")
                    return user.IsInRole("Admin") || user.IsInRole("Accountant") || user.IsInRole("Viewer");
            }

            // Any module other than "Bills", or any action not handled above, is denied.
            return false;
        }
        public PagePermissionResult GetResult()
        {
            // Null until VerifyPermission has run on this instance.
            return result_;
        }
        public PagePermissionResult VerifyPermission(int page_id)
        {

            PagePermissionResult result = new PagePermissionResult
            {
                CanView = false,
                CanAdd = false,
                CanEdit = false,
                CanDelete = false
            };
            // A page id of 0 or no user in the session yields the all-false result; every exit
            // stores its result in result_ so GetResult matches the last return.
            if (SessionHelper.GetSessionValue("user_id") == null || page_id == 0)
            {
                result_ = result;
                return result;
            }
            var session_user_id = SessionHelper.GetSessionValue("user_id");
            if (session_user_id == null || session_user_id.Length == 0)
            {
                result_ = result;
                return result;
            }

            // FromSqlRaw binds {0} as a database parameter rather than pasting it into the text;
            // the joins link the user's role through role privileges to page privileges, giving
            // one row per page and privilege.
            string sql_ = @"select b.id id,b.p_g_id p_g_id,c.id priv_id
        from page_group a, pages b, privileges c, page_privilege d, users f, role_privilege e
        where a.id = b.p_g_id and d.priv_id = c.id and d.page_id = b.id
        and e.page_priv_id = d.id and  e.role_id = f.role_id
        and f.id = {0}";
            // A cached table is used as-is; a table queried below is not saved back to the
            // session, so each call without a cached table queries again.
            DataTable? dt = SessionHelper.GetDataTableFromSession("pages");
            if (dt == null)
            {
                // A user_id that is not a whole number denies everything.
                if (!long.TryParse(session_user_id, out var userId))
                {
                    result_ = result;
                    return result;
                }
                var result1 = _context.Set<PrivilegeResults>()
                                .FromSqlRaw(sql_, userId)
                                .ToList();
                dt = DataTableHelper.ToDataTable(result1);
            }
            if (dt == null)
            {
                result_ = result;
                return result;
            }
            // This filter and the row["priv_id"] lookup rely on PrivilegeResults exposing
            // properties named id and priv_id, because DataTableHelper names columns after
            // properties.
            DataRow[] rows = dt.Select($"id={page_id}");
            foreach (DataRow row in rows)
            {
                // priv_id values 1 to 4 map to View, Add, Edit and Delete, and other values are
                // ignored; for example, rows with 1 and 3 for a page give CanView and CanEdit. A
                // non-integer priv_id makes int.Parse throw.
                if (int.Parse(row["priv_id"].ToString()) == 1)
                {
                    result.CanView = true;
                }
                else if (int.Parse(row["priv_id"].ToString()) == 2)
                {
                    result.CanAdd = true;
                }
                else if (int.Parse(row["priv_id"].ToString()) == 3)
                {
                    result.CanEdit = true;
                }
                else if (int.Parse(row["priv_id"].ToString()) == 4)
                {
                    result.CanDelete = true;
                }
            }
            result_ = result;
            return result;

        }
    }
    public class PagePermissionResult
    {
        public bool CanView { get; set; }
        public bool CanAdd { get; set; }
        public bool CanEdit { get; set; }
        public bool CanDelete { get; set; }
    }
    public static class DataTableHelper
    {
        /// <summary>
        /// Creates one column per public instance property, unwrapping nullable types because
        /// DataTable columns cannot be Nullable&lt;T&gt;; row values are filled in GetProperties
        /// order.
        /// </summary>
        public static DataTable ToDataTable<T>(IEnumerable<T> data)
        {
            DataTable dt = new DataTable(typeof(T).Name);
            var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // Create columns based on object properties
            foreach (var prop in props)
            {
                dt.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }

            // Populate rows
            foreach (var item in data)
            {
                var values = new object[props.Length];
                for (int i = 0; i < props.Length; i++)
                {
                    values[i] = props[i].GetValue(item, null);
                }
                dt.Rows.Add(values);
            }

            return dt;
        }
    }
}
