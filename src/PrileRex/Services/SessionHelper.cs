/*
 * Static gateway to the current HTTP request's session, usable without an HttpContext parameter
 * once Configure has stored the accessor. Plain strings are read and written directly. DataTables
 * and SiteMapNode lists are stored under a key as Newtonsoft JSON strings and deserialized on
 * read. Session reads return null when there is no accessor, request or stored value.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using PrileRex.Controllers;
using PrileRex.Models;
using Newtonsoft.Json;
using System.Data;

namespace PrileRex.Services
{
    public static class SessionHelper
    {
        public static IHttpContextAccessor? _httpContextAccessor;

        public static void Configure(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public static string? GetSessionValue(string key)
        {
            string? value_ = _httpContextAccessor?.HttpContext?.Session?.GetString(key)?.ToString() ?? null;
            // Only tr_type is normalized: en dashes and minus signs become ASCII hyphens before
            // ExternalService.SanitizeNumericString runs on the value.
            if (key.Equals("tr_type") && value_ != null)
            {
                value_ = value_.Replace('–', '-').Replace('−', '-');
                value_ = ExternalService.SanitizeNumericString(value_);
            }
            return value_;
        }
        public static void SetSessionValue(string key, string value_)
        {
            // Does nothing when there is no current request.
            _httpContextAccessor?.HttpContext?.Session?.SetString(key, value_);
        }
        public static string? GetSessionId()

        {
            var feature = _httpContextAccessor?.HttpContext?.Features?.Get<ISessionFeature>();
            // Null when no session feature is registered for the request.
            return feature?.Session.Id;
        }
        public static int? GetRequestPort()
        {
            // Returns 80 when there is no request or the Host header has no explicit port,
            // whatever the scheme.
            return _httpContextAccessor?.HttpContext?.Request?.Host.Port ?? 80;
        }
        public static void SetDataTableInSession(string key, DataTable table)
        {
            var json = JsonConvert.SerializeObject(table);
            _httpContextAccessor?.HttpContext?.Session.SetString(key, json);
        }

        public static DataTable? GetDataTableFromSession(string key)
        {
            var json = _httpContextAccessor?.HttpContext?.Session.GetString(key);
            if (string.IsNullOrEmpty(json)) return null;

            // An empty table comes back without its columns (its JSON is "[]"), which Select cannot filter: none then.
            var table = JsonConvert.DeserializeObject<DataTable>(json);
            return table?.Columns.Count > 0 ? table : null;
        }
        public static void SetSiteMapNodeInSession(string key, List<SiteMapNode> table)
        {
            var json = JsonConvert.SerializeObject(table);
            _httpContextAccessor?.HttpContext?.Session.SetString(key, json);
        }

        public static List<SiteMapNode>? GetSiteMapNodeFromSession(string key)
        {
            var json = _httpContextAccessor?.HttpContext?.Session.GetString(key);
            if (string.IsNullOrEmpty(json)) return null;

            return JsonConvert.DeserializeObject<List<SiteMapNode>>(json);
        }
    }
}
