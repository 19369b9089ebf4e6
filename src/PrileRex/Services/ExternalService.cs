/*
 * Static helpers for an accounting and inventory application, plus a small result type. They cover
 * company-scoped lookup lists, permission checks keyed by transaction type, rules for whether a
 * bill may be edited and which toolbar buttons show, next document numbers, currency-price checks,
 * and SQL text builders for stock and branch balances. Many methods read the current company, user
 * and branch, or the session id, through get_user_info and SessionHelper, so they depend on an
 * active session. Data goes two ways: EF Core queries on the dbcontext, and raw SQL run through a
 * fun instance or direct Npgsql calls to database functions and procedures. get_top_button_model
 * ties several together by calling allow_edit_bill, get_z_unit_id and show_curr_price, and
 * show_curr_price in turn calls check_curr_price_exist.
 */
using DB;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using DevExtreme.AspNet.Mvc;
using DevExtreme.AspNet.Mvc.Builders;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using PrileRex.Models;
using PrileRex.Models_db;
using mohaseb;
using Newtonsoft.Json.Linq;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace PrileRex.Services
{
   public class ExternalService
    {
        /// <summary>
        /// Injected configuration, read only by the instance GetSomeKeyValue; every other member is
        /// static.
        /// </summary>
        private readonly IConfiguration _configuration;
        public ExternalService(IConfiguration configuration)
        {
            _configuration = configuration;
        }
        /// <summary>
        /// Reads a key under the "AppSettings" section, so passing "X" looks up "AppSettings:X". A
        /// missing key gives null.
        /// </summary>
        public string GetSomeKeyValue(string param_name )
        {
            return _configuration["AppSettings:"+ param_name];
        }
        /// <summary>
        /// Static twin of the instance method, for callers that hold an IConfiguration but no
        /// service instance.
        /// </summary>
        public static string GetSomeKeyValue(string param_name , IConfiguration configuration)
        {
            return configuration["AppSettings:" + param_name];
        }

        /// <summary>
        /// Returns an id/name list for the lookup named by table_name. With loadOptions it returns
        /// a DevExtreme LoadResult, so paging, filtering and sorting run in the database. With null
        /// loadOptions it returns the IQueryable itself, which has not been executed yet. An
        /// unknown table_name returns null. Most lists are limited to the session company, and some
        /// are limited to active rows as well.
        /// </summary>
        public static object get_data(dbcontext _context, DataSourceLoadOptions loadOptions, string table_name)
        {
            // StringToLower makes DevExtreme compare string filters in lower case, so a search
            // typed in any case matches.
            if (loadOptions != null) loadOptions.StringToLower = true;
            // Read once here; the comp_id and user_id of this snapshot are captured by the query
            // lambdas below.
            UserInfoDto user_ = get_user_info();
            if (table_name == "customers")
            {
                // AsNoTracking is used here and for items; the other branches query with tracking,
                // which does not change the rows returned by a projection.
                var data = _context.customers.AsNoTracking().AsQueryable()
               .Where(b => b.comp_id == user_.comp_id)
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "customers_cash")
            {
                // The account parent id is turned into text and its first three characters are
                // compared. A customer whose acc_p_id starts with 121 or 122 is included, and
                // other prefixes are dropped.
                var data = _context.customers.AsQueryable()
              .Where(b =>
              new string[] { "121", "122" }.Contains(b.acc_p_id.ToString().Substring(0, 3))
              && b.comp_id == user_.comp_id)
              .OrderBy(i => i.name).Select(i => new IdName<int, string>()
              {
                  id = i.id,
                  name = i.name
              });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "customers_cash_only")
            {
                // Same prefix filter as the branch above, but with only the "121" prefix.
                var data = _context.customers.AsQueryable()
              .Where(b =>
              new string[] { "121" }.Contains(b.acc_p_id.ToString().Substring(0, 3))
              && b.comp_id == user_.comp_id)
              .OrderBy(i => i.name).Select(i => new IdName<int, string>()
              {
                  id = i.id,
                  name = i.name
              });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "customers_bank_only")
            {
                // Only parent ids that start with "122".
                var data = _context.customers.AsQueryable()
              .Where(b =>
              new string[] { "122" }.Contains(b.acc_p_id.ToString().Substring(0, 3))
              && b.comp_id == user_.comp_id)
              .OrderBy(i => i.name).Select(i => new IdName<int, string>()
              {
                  id = i.id,
                  name = i.name
              });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "customers_fund")
            {
                // Only parent ids that start with "211".
                var data = _context.customers.AsQueryable()
              .Where(b =>
              new string[] { "211" }.Contains(b.acc_p_id.ToString().Substring(0, 3))
              && b.comp_id == user_.comp_id)
              .OrderBy(i => i.name).Select(i => new IdName<int, string>()
              {
                  id = i.id,
                  name = i.name
              });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "cc_customers")
            {
                var data = _context.cc_customers.AsQueryable()
              .Where(b =>b.comp_id == user_.comp_id)
              .OrderBy(i => i.name).Select(i => new IdName<int, string>()
              {
                  id = i.id,
                  name = i.name
              });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "items")
            {
                var data = _context.items.AsNoTracking().AsQueryable()
               .Where(b => b.comp_id == user_.comp_id && b.is_active == 1)
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "item_type")
            {
                var data = _context.item_types.AsQueryable()
               .Where(b => b.comp_id == user_.comp_id)
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "branches")
            {
                var data = _context.branches.AsQueryable()
               .Where(b => b.comp_id == user_.comp_id && b.is_active == 1)
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "branches_order")
            {
                // Same as "branches", but rows whose param1 equals "-2" are also left out.
                var data = _context.branches.AsQueryable()
               .Where(b => b.comp_id == user_.comp_id && b.is_active == 1&&b.param1!= "-2")
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "bill_type")
            {
                // Not limited by company; only the row with id 0 is left out.
                var data = _context.bill_types.AsQueryable()
               .Where(b => b.id != 0)
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "doc_type")
            {
                // Returns exactly the tran_types with id 5 or 6, sorted by name.
                var data = _context.tran_types.AsQueryable()
               .Where(b => b.id == 5 || b.id == 6)
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "pay_type")
            {
                var data = _context.pay_types.AsQueryable()
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "adj_type")
            {
                // "adj_type" and "adj_type_manu" split one table: the first takes every id except
                // -1, and the second takes only -1.
                var data = _context.adj_types.AsQueryable()
               .Where(b => b.id != -1)
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "adj_type_manu")
            {
                var data = _context.adj_types.AsQueryable()
               .Where(b => b.id == -1)
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "currency")
            {
                var data = _context.currencies.AsQueryable()
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "companies")
            {
                // When the session user_id is 0, the company filter is skipped and every active
                // company is listed. Otherwise only the session company is listed. This list is
                // sorted by id, not by name.
                var data = _context.companies.AsQueryable()
               .Where(b => b.is_active == 1 && (b.id == user_.comp_id||user_.user_id==0))
               .OrderBy(i => i.id).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "discount_type")
            {
                var data = _context.discount_types.AsQueryable()
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "tax")
            {
                var data = _context.taxes.AsQueryable()
               .Where(b=>b.is_active==1)
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "units")
            {
                var data = _context.units.AsQueryable()
               .OrderBy(i => i.name).Select(i => new IdName<int, string>()
               {
                   id = i.id,
                   name = i.name
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else if (table_name == "bills3")
            {
                // Only bills3 rows with tr_type 41 for the company are listed. The "name" shown is
                // the numeric bill_no2, hence the IdName<int, int?> shape.
                var data = _context.bills3s.AsQueryable()
               .Where(b => b.comp_id == user_.comp_id && b.tr_type == 41)
               .OrderBy(i => i.bill_no2).Select(i => new IdName<int , int?>()
               {
                   id = i.id,
                   name = i.bill_no2
               });

                return loadOptions != null ? DataSourceLoader.Load(data, loadOptions) : (object)data;
            }
            else
            {
                return null;
            }
           
        }

        /// <summary>
        /// Returns null when no tran_type has that id.
        /// </summary>
        public static tran_type get_tr_type(dbcontext _context, int tr_type)
        {
            return _context.tran_types.Where(b => b.id == tr_type).FirstOrDefault();
        }
        /// <summary>
        /// Returns the id of an active z unit for the branch, or -1 when there is none or a query
        /// fails. Any and First run as two separate queries. When several active units exist, First
        /// has no ordering, so which one is returned is not defined.
        /// </summary>
        public static int get_z_unit_id(dbcontext _context, int? br_id)
        {
            try
            {
                bool has_unit = _context.z_units.Any(x => x.br_id == br_id&& x.is_active==1) ;
                if (has_unit)
                {
                    var unit = _context.z_units.Where(x => x.br_id == br_id && x.is_active == 1).First();
                    return unit.id;
                }
            }
            catch (Exception ex)
            {
              // Errors are only written to the console; the caller sees -1, the same as when there
              // is no unit.
              Console.WriteLine( $"ExternalService:Error:get_z_unit_id:{ex.Message}:{ex.InnerException}");
            }
            return -1;
        }


        /// <summary>
        /// Returns the SAR price of one unit of the currency on the invoice date. The code is
        /// matched without regard to case after trimming, so " usd " becomes "USD". An unknown code
        /// throws. A code with no price row valid on that date returns 0 instead of throwing.
        /// </summary>
        public static decimal GetRate(dbcontext _dbcontext,string fromCurrency, DateTime invoiceDate)
        {
            fromCurrency = (fromCurrency ?? "").Trim().ToUpperInvariant();

            // SAR is always 1.0
            if (fromCurrency == "SAR")
                return 1.0m;

            // 1) resolve currency id from code_name
            var fromCurr = _dbcontext.currencies
                .AsNoTracking()
                .FirstOrDefault(x => x.code_name.ToLower() == fromCurrency.ToLower());

            // Only a missing currency throws; a currency with no valid price continues and gives
            // 0.
            if (fromCurr == null)
                throw new Exception("Currency not found: " + fromCurrency);

            // 2) get effective rate for invoice date
            var rate = _dbcontext.currency_prices
                .AsNoTracking()
                .Where(x =>
                    x.curr_id == fromCurr.id &&
                    x.f_date <= DateOnly.FromDateTime(invoiceDate) &&
                    (x.t_date == null || x.t_date >= DateOnly.FromDateTime(invoiceDate))
                )
                .OrderByDescending(x => x.f_date)
                .FirstOrDefault();

            // A missing price row, or a price of zero or less, becomes 0. For example,
            // 3.75123456789 rounds to 3.75123457 on the next line.
            var price = (rate?.price_sar ?? 0m) <= 0 ? 0m : rate?.price_sar ?? 0m;

            // 3) round to 8 decimals
            return Math.Round(price, 8);
        }


        /// <summary>
        /// String overload: the id is turned into text in the query, so "5" matches id 5 but " 5"
        /// or "05" do not.
        /// </summary>
        public static tran_type get_tr_type(dbcontext _context, string tr_type)
        {
            return _context.tran_types.Where(b => b.id.ToString() == tr_type).FirstOrDefault();
        }

       
        /// <summary>
        /// Changes the given JObject in place and returns the same instance. Date tokens keep only
        /// their date as "yyyy-MM-dd", so the time is dropped. Booleans become 1 or 0, so true
        /// becomes 1. Other token types and nested objects are left unchanged.
        /// </summary>
        public static JObject reformat_date_only_bool_int(JObject obj)
        {
            foreach (var property in obj.Properties())
            {
                if (property.Value.Type == JTokenType.Date &&
                    DateTime.TryParse(property.Value.ToString(), out var dateTimeValue))
                {
                    var dateOnly = DateOnly.FromDateTime(dateTimeValue);
                    obj[property.Name] = dateOnly.ToString("yyyy-MM-dd");
                }
                else if (property.Value.Type == JTokenType.Boolean)
                {
                    var b = (bool)property.Value;
                    obj[property.Name] = b ? 1 : 0;
                }
            }
            return obj;
        }
        /// <summary>
        /// Null or empty input gives null. Text that DateTime.TryParse rejects is not reported:
        /// selectedDate1 stays DateTime.MinValue and the result is 0001-01-01. Parsing uses the
        /// current culture.
        /// </summary>
        public static DateOnly? convert_date_only(string obj)
        {
            if (String.IsNullOrEmpty(obj))
            {
                return null;
            }
            DateTime selectedDate1;
            DateTime.TryParse(obj, out selectedDate1);
            return DateOnly.FromDateTime(selectedDate1);

        }

        /// <summary>
        /// Builds the text from its parts, so the output is always zero-padded yyyy-MM-dd whatever
        /// the culture: year 5, month 3, day 7 gives "0005-03-07".
        /// </summary>
        public static string convert_date_format(DateOnly date_)
        {
            return $"{date_.Year:D4}-{date_.Month:D2}-{date_.Day:D2}";
        }
        /// <summary>
        /// Builds an SQL fragment that starts with " and " and ends with a space, ready to append
        /// to a WHERE clause. "%" means no bound on that side. For example, f_date "F" and t_date
        /// "%" give " and col &gt;= 'F' ". Both "%" give a single space. Quotes in the dates are
        /// doubled by sql_text.
        /// </summary>
        public static string date_query(string col_name, string f_date, string t_date)
        {
            string tr_date = "";
            if (f_date != "%" && t_date != "%")
            {
                tr_date = tr_date + " and " + col_name + " between '" + sql_text(f_date) + "' and '" + sql_text(t_date) + "'";
            }
            else if (f_date != "%" && t_date == "%")
            {
                tr_date = tr_date + " and " + col_name + " >= '" + sql_text(f_date) + "'";
            }
            else if (f_date == "%" && t_date != "%")
            {
                tr_date = tr_date + " and " + col_name + " <= '" + sql_text(t_date) + "'";
            }
            return tr_date + " ";
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// O'x becomes O''x. Null becomes an empty string.
        /// </summary>
        private static string sql_text(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Returns the value only when it parses as a whole number. NumberStyles.Integer allows a
        /// sign and surrounding spaces, so " 42 " gives "42", while "4x" or "1.5" give "0".
        /// </summary>
        private static string sql_number(string value)
        {
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number) ? number.ToString(CultureInfo.InvariantCulture) : "0";
        }

        /// <summary>
        /// Adds Arabic from/to labels and the dates to the title when a bound is given. An empty
        /// date or "%" adds nothing for that side.
        /// </summary>
        public static string get_header(string name_, string f_date_, string t_date_)
        {
            string headerWithRange = name_;
            if (f_date_.Length > 0 && f_date_ != "%")
            {
                headerWithRange += " من تاريخ " + f_date_;
            }
            if (t_date_.Length > 0 && t_date_ != "%")
            {
                headerWithRange += " إلى تاريخ " + t_date_;
            }
            return headerWithRange;
        }

        /// <summary>
        /// Returns the id of the first tax with is_default 1, or null when none is flagged.
        /// </summary>
        public static int? get_def_tax_id(dbcontext _context)
        {
            var def_tax = _context.taxes.Where(b => b.is_default == 1).FirstOrDefault(); ;
            return def_tax?.id;

        }

        /// <summary>
        /// Returns the value_ column of the sys_confs row with that id as text, or null when the
        /// row or value is missing.
        /// </summary>
        public static string get_sys_conf(dbcontext _context, int param_id)
        {
            var value_ = _context.sys_confs.Where(b => b.id == param_id).Select(b => b.value_).FirstOrDefault();
            if (value_ == null) return null;
            return value_.ToString();
        }

        /// <summary>
        /// Blank input or text that is not an int gives null; " 7" gives 7 because int.TryParse
        /// allows surrounding spaces.
        /// </summary>
        public static int? ToNullableInt(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            if (!int.TryParse(value, out int result))
                return null;

            return result;
        }
        /// <summary>
        /// Treats null, whitespace and the word "null" in any case as missing, so "NULL" gives
        /// null.
        /// </summary>
        public static string? NullIfEmpty(string value)
        {
           return string.IsNullOrWhiteSpace(value)||value.ToLower()=="null"|| value.Length==0 ? null : value;
        }

        /// <summary>
        /// Uses ASP.NET Core Identity's PasswordHasher with no user instance. The output holds a
        /// random salt, so hashing the same password twice gives different strings, and checks must
        /// go through the hasher's verify method.
        /// </summary>
        public static string HashPassword(string password)
        {
            return new Microsoft.AspNetCore.Identity.PasswordHasher<user>().HashPassword(null, password);

        }

        /// <summary>
        /// Marks each grid column as required; the error text is just "*".
        /// </summary>
        public static void ApplyRequired<T>(params DataGridColumnBuilder<T>[] columns)
        {
            foreach (var column in columns)
            {
                column.ValidationRules(rules =>
                {
                    rules.AddRequired().Message("*");
                });
            }
        }
        /// <summary>
        /// Same required rule for tree-list columns of AccountTreeViewModel.
        /// </summary>
        public static void ApplyRequired(params DevExtreme.AspNet.Mvc.Builders.TreeListColumnBuilder<AccountTreeViewModel>[] columns)
        {
            foreach (var column in columns)
            {
                column.ValidationRules(rules =>
                {
                    rules.AddRequired().Message("*");
                });
            }
        }
        /// <summary>
        /// Form items get a custom rule instead of the built-in required rule. The client must
        /// define a JavaScript function named validateRequiredId for the check to run.
        /// </summary>
        public static void ApplyRequired(params FormSimpleItemBuilder[] fields)
        {
            foreach (var field in fields)
            {
                field.ValidationRules(rules =>
                {
                    rules.AddCustom().ValidationCallback("validateRequiredId").Message("*");
                });
            }
        }

        /// <summary>
        /// Maps a transaction type to the page id whose permission is checked. A non-zero page_id
        /// takes priority and skips the mapping. Paired types share a page: 3 and 31 use the same
        /// page, as do 21 and 211, 7 and 71, and 5 and 6.
        /// </summary>
        public static void VerifyPermission(IPermissionService _permissionService, int tr_type, int page_id = 0)
        {

            if (page_id != 0)
            {
                _permissionService.VerifyPermission(page_id);
                return;
            }

            if (tr_type == 1)
            {
                _permissionService.VerifyPermission(15);
            }
            else if (tr_type == 2)
            {
                _permissionService.VerifyPermission(16);
            }
            else if (tr_type == 3 || tr_type == 31)
            {
                _permissionService.VerifyPermission(6);
            }
            else if (tr_type == 4)
            {
                _permissionService.VerifyPermission(7);
            }
            else if (tr_type == 11)
            {
                _permissionService.VerifyPermission(29);
            }
            else if (tr_type == 21 || tr_type == 211)
            {
                _permissionService.VerifyPermission(28);
            }
            else if (tr_type == 7 || tr_type == 71)
            {
                _permissionService.VerifyPermission(8);
            }
            else if (tr_type == 8)
            {
                _permissionService.VerifyPermission(13);
            }
            else if (tr_type == 9)
            {
                _permissionService.VerifyPermission(30);
            }
            else if (tr_type == 41)
            {
                _permissionService.VerifyPermission(33);
            }
            else if (tr_type == 42)
            {
                _permissionService.VerifyPermission(34);
            }
            else if (tr_type == 5 || tr_type == 6)
            {
                _permissionService.VerifyPermission(2);
            }
            else if (tr_type == -2)
            {
                _permissionService.VerifyPermission(3);
            }
            else if (tr_type == -1)
            {
                _permissionService.VerifyPermission(4);
            }
            else
            {
                // This branch is reached only with page_id 0, so an unmapped tr_type checks page
                // 0.
                _permissionService.VerifyPermission(page_id);
            }

        }
        // The permission of a screen named by its menu (its tr_type); the action is read from GetResult().
        public static void VerifyPermission(IPermissionService _permissionService, PermissionMenues menu, PermissionTypes type) =>
            VerifyPermission(_permissionService, (int)menu);

        /// <summary>
        /// Decides whether a bill may still be changed. A saved tr_type 1 bill passed with a
        /// dbcontext is first checked against its branch z unit and QR. Otherwise the rules that
        /// follow apply. tr_id is only used for the database checks.
        /// </summary>
        public static bool allow_edit_bill(int tr_type_, int adj_id_, int status, int tr_id = 0, dbcontext? _dbcontext = null, BillViewModel? bill = null)//tr_id db only
        {
            try
            {
                // This first block runs only when both the bill and the context are given;
                // get_top_button_model calls without the bill once, for the title, and with it
                // once, for the save button.
                if (bill != null && _dbcontext != null)
                    if (tr_type_ == 1 && bill.id > 0)
                    {
                        Console.WriteLine("allow_edit_bill:Yyyy1");
                        int z_unit_id = get_z_unit_id(_dbcontext, bill.br_id);
                        // No active z unit and no QR yet means the bill is editable, whatever its
                        // status.
                        if (z_unit_id == -1 && string.IsNullOrEmpty(bill.qr))
                        {
                            Console.WriteLine("Y1-1");
                            return true;
                        }
                        else if (z_unit_id != -1 && (bill.z_status ?? 0) == 0 && string.IsNullOrEmpty(bill.qr))
                        {
                            if ((bill.cus_vat_no ?? "").Length > 0)
                            {
                                Console.WriteLine("Y2-1");
                                return true;
                            }
                            else
                            {
                                Console.WriteLine("Y2-2");
                                return true;
                            }
                        }
                        Console.WriteLine("Y3-3");
                    }

            }
            catch (Exception ex)
            {
                // A failure here is logged and the general rules below still decide.
                Console.WriteLine($"Error:allow_edit_bill:{ex.Message}:{ex.InnerException}");
            }

            if (tr_id > 0 && new[] { 1 }.Contains(tr_type_) && _dbcontext != null)
            {
                // System setting 18 equal to "1" locks every saved tr_type 1 bill that did not
                // pass the z-unit check above.
                if (ExternalService.get_sys_conf(_dbcontext, 18) == "1")
                {
                    return false;
                }
            }

            // Once saved, tr_type 71 is never editable.
            if (tr_type_ == 71 && tr_id > 0)
            {
                return false;
            }
            // Otherwise the bill is editable only when the type is not 31 or 211, adj_id is not
            // -1, and status is 0. For example, type 4 with status 0 and adj_id 2 gives true, but
            // adj_id -1 gives false.
            return !new[] { 31, 211 }.Contains(tr_type_) && adj_id_ != -1 && status == 0;

        }


       
        /// <summary>
        /// Reads company, user and branch ids from the session. A missing or non-numeric value
        /// gives 0, not -1, because int.TryParse sets its out variable to 0 when it fails.
        /// </summary>
        public static UserInfoDto get_user_info()
        {
            int comp_id = -1;
            int user_id = -1;
            int br_id = -1;
            int.TryParse(SessionHelper.GetSessionValue("comp_id"), out comp_id);
            int.TryParse(SessionHelper.GetSessionValue("user_id"), out user_id);
            int.TryParse(SessionHelper.GetSessionValue("br_id"), out br_id);
            return new UserInfoDto { comp_id = comp_id, user_id = user_id, br_id = br_id, session_id = SessionHelper.GetSessionId() };
        }

        /// <summary>
        /// The session tr_type is written before the permission check, so it holds t even when the
        /// check then fails.
        /// </summary>
        public static void update_tr_type_permission(IPermissionService _permissionService, int t, bool check_permission = true)
        {
            SessionHelper.SetSessionValue("tr_type", t.ToString());
            if (check_permission)
            {
                VerifyPermission(_permissionService, t, 0);
            }
        }

        /// <summary>
        /// Returns 1 when the bill with that id has a z_unit_id, and 0 when it has none or the id
        /// matches no row. A result that cannot be parsed also gives 0.
        /// </summary>
        public static int check_bill_unit_flag(string bill_id, string br_id)
        {
            fun FF = ControlBase.define_db2();
            string q_ = string.Format(@"select ((select count(*) 
from bills a where a.id='{0}'
  and a.z_unit_id is not null)
) ", sql_text(bill_id));
            int.TryParse(FF.excute_query(q_), ExternalService.provider_En(), out int result);
            return result;

        }
        /// <summary>
        /// Counts the price evidence for a currency on a date. It counts price rows valid that day,
        /// and then either a saved bill carrying a price or the session's temporary payment rows.
        /// Currency "0" adds nothing from currency_price. For example, one valid price row and a
        /// saved type 1 bill with curr_price above 0 give 2.
        /// </summary>
        public static int check_curr_price_exist(string curr_id, string date_, int? bill_id, int? tr_type, int? user_id)
        {
            fun FF = ControlBase.define_db2();

            // A price row with no t_date is open-ended: COALESCE replaces the missing end with the
            // date itself, so the BETWEEN test passes from f_date onward.
            string q_ = $@"select count(*) from currency_price where curr_id='{sql_text(curr_id)}'
 and date('{sql_text(date_)}') between f_date and COALESCE(t_date,'{sql_text(date_)}') and price>0 ";

            int result = 0;

            if (curr_id.Equals("0"))
            {
                result = 0;
            }
            else
            {
                // Int32.Parse throws if the query text is not a number.
                result = Int32.Parse(FF.excute_query(q_), ExternalService.provider_En());
            }

            // For a saved bill, only the bill header table for its type is checked: bills for
            // types 1, 2, 11 and 21, and bills2 for types 8 and 9. Other types keep just the
            // currency_price count.
            if (bill_id != null && bill_id > 0)
            {
                if (new[] { 1, 2, 11, 21 }.Contains(tr_type ?? 0))
                {
                    q_ = $@"select count(*) from bills where curr_id='{sql_text(curr_id)}'
 and id={bill_id} and curr_price>0 ";
                    result = result + Int32.Parse(FF.excute_query(q_), ExternalService.provider_En());
                }
                else if (new[] { 8, 9 }.Contains(tr_type ?? 0))
                {
                    q_ = $@"select count(*) from bills2 where curr_id='{sql_text(curr_id)}'
 and id={bill_id} and curr_price>0 ";
                    result = result + Int32.Parse(FF.excute_query(q_), ExternalService.provider_En());
                }
                return result;
            }
            else
            {
                // For an unsaved document, the session's tr_p_temps rows with a non-zero currency
                // count if the currency has a valid price that day or the row already carries a
                // non-zero curr_price.
                q_ = String.Format(@"select count(*) 
from tr_p_temps a,currency c 
where a.bill_id={0}
and a.curr_id=c.id
and c.id!=0 
and a.user_id={1} and a.session_id='{2}' and a.tr_type={3}
and  (exists(select 1 from currency_price f where f.curr_id=c.id 
 and date('{4}') between f_date and COALESCE(t_date,'{4}') and price>0 ) or a.curr_price!=0) ", bill_id, user_id, SessionHelper.GetSessionId(), tr_type, sql_text(date_));
                var q = FF.excute_query(q_);
                if (q != null)
                    result = result + Int32.Parse(FF.excute_query(q_));
            }

            return result;
        }

        /// <summary>
        /// A looser form of check_curr_price_exist. Any currency other than "0" counts as 1 without
        /// querying prices, and a saved bill returns at once. Only unsaved documents add the count
        /// of the session's temp rows with a non-zero currency.
        /// </summary>
        public static int check_curr_price_exist2(string curr_id, string date_, int? bill_id, int? tr_type, int? user_id)
        {
            fun FF = ControlBase.define_db2();

            string q_ = $@"select count(*) from currency_price where curr_id='{curr_id}'
 and date('{date_}') between f_date and COALESCE(t_date,'{date_}') and price>0 ";

            int result = 0;

            if (curr_id.Equals("0"))
            {
                result = 0;
            }
            else
            {
                result = 1;
            }

            if (bill_id != null && bill_id > 0)
            {
                return result;
            }
            else
            {
                q_ = String.Format(@"select count(*) 
from tr_p_temps a,currency c 
where a.bill_id={0}
and a.curr_id=c.id
and c.id!=0 
and a.user_id={1} and a.session_id='{2}' and a.tr_type={3}
 ", bill_id, user_id, SessionHelper.GetSessionId(), tr_type, date_);
                var q = FF.excute_query(q_);
                if (q != null)
                    result = result + Int32.Parse(FF.excute_query(q_));
            }

            return result;
        }




        /// <summary>
        /// Looks up the item's name; the id must exist, because a missing row leaves item_ null
        /// before .name is read.
        /// </summary>
        public static string get_item_name(dbcontext _dbcontext, int? item_id)
        {

            var item_ = _dbcontext.items.Where(c => c.id == item_id).FirstOrDefault();
            return item_.name;

        }
        /// <summary>
        /// True when the customer belongs to the session company and its account parent id starts
        /// with 121 or 122, the same test as the "customers_cash" list.
        /// </summary>
        public static bool check_account_cash(dbcontext _dbcontext, int? cus_id)
        {
            UserInfoDto user_ = get_user_info();

            var cus = _dbcontext.customers.Where(b => new[] { "121", "122" }.Contains(b.acc_p_id.ToString().Substring(0, 3))
               && b.id == cus_id && b.comp_id == user_.comp_id).FirstOrDefault();
            if (cus == null) return false; else return true;

        }
        
        /// <summary>
        /// Same lookup pattern as get_item_name, against taxes.
        /// </summary>
        public static string get_tax_name(dbcontext _dbcontext, int? tax_id)
        {

            var item_ = _dbcontext.taxes.Where(c => c.id == tax_id).FirstOrDefault();
            return item_.name;

        }
        /// <summary>
        /// Turns a save error into a message for the user. It works on the innermost exception. A
        /// PostgreSQL error that names a constraint is mapped by SQLSTATE: 23505 is a unique
        /// violation and 23503 is a foreign-key violation. Other codes are described through the
        /// database. Errors without a constraint give the server's message text, and non-PostgreSQL
        /// errors give ex.Message.
        /// </summary>
        public static string get_exception_error(Exception ex, dbcontext _context)
        {
            var baseEx = ex.GetBaseException();

            if (baseEx is PostgresException pgEx)
            {
                var constraint = pgEx.ConstraintName ?? "";

                if (constraint.Length > 0)
                {
                    switch (pgEx.SqlState)
                    {
                        case "23505":
                            {
                                // The constraint on bill numbers gets its own Arabic hint. Any
                                // other unique constraint gets a generic label followed by the
                                // constraint name.
                                if (pgEx.ConstraintName == "uq_bills_no") 
                                {
                                    return "تأكد من رقم الفاتورة";
                                }
                                else
                                {
                                    return "موجود مسبقا :" + constraint;
                                }
                            }
                        case "23503": return "مرتبط بعمليات أخرى";
                        default:
                            {
                                // An empty description from the database falls back to the raw
                                // constraint name.
                                var cs = GetConstraintType(constraint, _context);
                                if (cs.Length > 0)
                                {
                                    return cs;
                                }
                                else { return constraint; }
                            }


                    }
                }
                return pgEx.MessageText;
            }

            return ex.Message;
        }

       
        /// <summary>
        /// Asks the database function get_constraint_type for a description of the constraint,
        /// passing the name as a parameter. It uses the context's own connection and opens it if
        /// needed without closing it. A null result gives "", and an error returns "name:message"
        /// instead of throwing.
        /// </summary>
        public static string GetConstraintType(string constraintName, dbcontext _context)
        {
            try
            {

                int round_ = fun.get_web_conf2("round_");
                var connection = _context.Database.GetDbConnection();
                using var cmd = connection.CreateCommand();
                cmd.CommandText = @"SELECT get_constraint_type(@_name)";
                cmd.CommandType = System.Data.CommandType.Text;

                var parameter = new NpgsqlParameter("_name", constraintName);
                cmd.Parameters.AddRange(new[] { parameter });

                if (connection.State != System.Data.ConnectionState.Open) connection.Open();

                object result = cmd.ExecuteScalar();
                return (string)result ?? "";
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{constraintName}:{ex.Message}:{ex.InnerException}");
                return constraintName + ":" + ex.Message;
            }
        }

        /// <summary>
        /// Builds a new en-US culture on each call; parsing with it expects "." as the decimal
        /// point whatever the server culture.
        /// </summary>
        public static IFormatProvider provider_En() { return CultureInfo.CreateSpecificCulture("en-US"); }

        /// <summary>
        /// Builds the bill page toolbar model. Each button combines the permission result with the
        /// bill type, whether the bill is saved (id &gt; 0) and the edit rules. For example, a
        /// saved type 1 bill shows Save only with CanEdit and an allow_edit_bill result of true.
        /// </summary>
        public static TopButtonComponentModel get_top_button_model(IPermissionService _permissionService, BillViewModel bill, dbcontext _dbcontext)
        {

            int[] sale_ = new int[] { 1, 2 };
            // Return is offered only for sale or purchase types (1 or 2) on a bill that is not
            // itself a return.
            bool is_back = sale_.Contains(bill.tr_type ?? 0) && (bill.is_back == 0 );
            var edit_title = " [" + (bill.id == 0 ? "جديد" : "تعديل") + " ] ";

            // This call omits the bill, so the z-unit branch is skipped and only the general rules
            // decide whether the new/edit tag appears.
            if (!ExternalService.allow_edit_bill((bill.tr_type ?? 0), (bill.adj_id ?? 0), (bill.status ?? 0),bill.id, _dbcontext))
            {
                edit_title = "";
            }
            var inv_name_title = "فاتورة";
            var ts_ = new[] { 7, 71, 8, 9, 41,42 };
            if (ts_.Contains(bill.tr_type ?? 0))
            {
                inv_name_title = " ";
            }
            if (bill.is_back == 1)
            {
                inv_name_title = "فاتورة مرتجع ";
            }
            // This call passes the bill, so a type 1 bill with no QR can stay editable through the
            // z-unit branch even when the general rules, such as status or setting 18, would lock
            // it.
            var visible_save_button = allow_edit_bill((bill.tr_type ?? 0), (bill.adj_id ?? 0), (bill.status ?? 0), bill.id, _dbcontext,bill);
            TopButtonComponentModel data = new()
            {
                bill_title = inv_name_title + " " + bill.tr_name + " " + edit_title,
                Visible_save = ((_permissionService.GetResult().CanEdit && bill.id > 0) || (_permissionService.GetResult().CanAdd && bill.id == 0)) && visible_save_button,
                Visible_delete = ((_permissionService.GetResult().CanDelete && bill.id > 0)) && visible_save_button,
                Visible_tran = _permissionService.GetResult().CanEdit && bill.id > 0 && bill.adj_id != -1 && !new[] { 7, 71, 8, 9, 41, 42,-2 }.Contains(bill.tr_type ?? 0),
                Visible_print = _permissionService.GetResult().CanView && bill.id > 0,
                Visible_return = _permissionService.GetResult().CanEdit && is_back && bill.id > 0 && bill.b_tr_id == 0,
                Visible_info = true,
                Visible_back = false,
                Visible_manu = bill.tr_type == 42 && !new[] { 3 }.Contains(bill.status ?? 0) && bill.id > 0 ? _permissionService.GetResult().CanEdit : false,
                manu_status = bill.status,
                Visible_design = bill.tr_type == 41 && bill.id > 0,
                Visible_inv_add_items = bill.tr_type == 7 && ((bill.id > 0 && _permissionService.GetResult().CanEdit) || (bill.id == 0 && _permissionService.GetResult().CanAdd)),
                Visible_post_inv = _permissionService.GetResult().CanEdit && bill.tr_type == 71 && bill.tran_status == 0 && bill.id > 0,
                orders_cnt = bill.orders_cnt,
                qty = (new[] { 41,42 }.Contains(bill.tr_type ?? 0)?(bill.qty == null || bill.qty_p == null) ? null :(bill.qty??0)-(bill.qty_p ?? 0):0),

                tr_type = bill.tr_type,
                bill_id = bill.id,
                comp_id = bill.comp_id,
                user_id = bill.user_id,
                date_ = bill.date_,
                curr_id = bill.curr_id,
                Visible_curr_price = show_curr_price(bill),
                p_id= bill.id,
                curr_price = bill.curr_price,
                z_status = bill.z_status,
                bill_z_status = bill.z_status_name
                
            };
            // The QR, reporting and clearing flags are set only for saved type 1 bills. If the
            // user lacks CanEdit, the else-if is skipped and they are not set here.
            if (bill.tr_type != 1 || bill.id == 0)
            {
                data.Visible_reporting = false;
                data.Visible_clearing = false;
                data.Visible_qr = false;
            }
            else if (bill.tr_type == 1 && _permissionService.GetResult().CanEdit && bill.id > 0)
            {
                // No active z unit and no QR shows the QR button. With a unit, a bill linked to it
                // and a z_status of 0 or less shows clearing when the customer has a VAT number
                // and reporting when it does not.
                int z_unit_id= get_z_unit_id(_dbcontext, bill.br_id);
                if (z_unit_id == -1&& string.IsNullOrEmpty(bill.qr))
                {
                    data.Visible_qr = true;
                }
                else  if (z_unit_id !=-1 && (bill.z_unit_id ?? 0) > 0 && (bill.z_status ?? 0) <= 0 )
                {
                    Console.WriteLine($"Y2:{(bill.cus_vat_no ?? "").Length}");
                    //Y2-1 or Y2-2
                    if ((bill.cus_vat_no ?? "").Length > 0)
                    {
                        data.Visible_clearing = true;
                    }
                    else
                    {
                        data.Visible_reporting= true;
                    }
                }
            }

            // Type 1 titles gain the z status name in brackets when one is set.
            if ( bill.tr_type==1 )
            {
                if ((bill.z_status_name ?? "").Length > 0)
                {
                    data.bill_title = data.bill_title + " ["+ bill.z_status_name+"]";
                }
            }
            Console.WriteLine(JsonSerializer.Serialize(data));
            return data;
        }
        /// <summary>
        /// Shows the currency price field only for a non-zero currency that has price evidence on
        /// the bill date, and only for types 1, 11, 2, 21, 41, 8 and 9. date_ must have a value.
        /// </summary>
        public static bool show_curr_price(BillViewModel bill)
        {
            if (bill.curr_id != 0)
                if (check_curr_price_exist(bill.curr_id.ToString(), ExternalService.convert_date_format(bill.date_.Value), bill.id, bill.tr_type, bill.user_id) > 0)
                {
                    return new[] { 1, 11, 2, 21,41 ,8,9}.Contains(bill.tr_type ?? 0);
                }
            return false;
        }

        /// <summary>
        /// Toolbar model for receipt, payment and journal documents. The title comes from tr_type 5
        /// or 6, or from bill_id -2. Return, info, manufacturing and design buttons are always
        /// hidden here.
        /// </summary>
        public static TopButtonComponentModel get_top_button_model(IPermissionService _permissionService, DocViewModel tran)
        {

            var edit_title = " [" + (tran.p_id == 0 ? "جديد" : "تعديل") + " ] ";
            string name_ = " ";
            if (tran.tr_type == 5)
            {
                name_ = "سند قبض";
            }
            else if (tran.tr_type == 6)
            {
                name_ = "سند صرف";
            }
            else if (tran.bill_id == -2)
            {
                name_ = "قيد يومي";
            }
            TopButtonComponentModel data = new()
            {
                bill_title = name_ + "  " + edit_title,
                Visible_save = (_permissionService.GetResult().CanEdit && tran.p_id > 0) || (_permissionService.GetResult().CanAdd && tran.p_id == 0),
                Visible_delete = _permissionService.GetResult().CanDelete && tran.p_id > 0,
                Visible_tran = _permissionService.GetResult().CanEdit && tran.p_id > 0 &&tran.bill_id!=-2 && !(new[] { 3, 7, 8, 9,41, 42, -2 }.Contains(tran.tr_type??0)),
                Visible_print = _permissionService.GetResult().CanView && tran.p_id > 0,
                Visible_return = false,
                Visible_info = false,
                Visible_back = false,
                Visible_manu = false,
                manu_status = 0,
                Visible_design = false,
                orders_cnt = 0,
                qty = 0,

                tr_type = tran.tr_type,
                bill_id = tran.bill_id,
                comp_id = tran.comp_id,
                user_id = tran.user_id,
                date_ = tran.p_date,
                curr_id = tran.p_curr_id,
                Visible_curr_price = show_curr_price(tran),
                p_id = tran.p_id,
                curr_price = tran.p_curr_price

            };
            return data;
        }

        /// <summary>
        /// Unlike the bill overload, there is no tr_type filter. A currency id of 0 still gives
        /// false because check_curr_price_exist adds nothing for "0", and the temp-row query only
        /// counts non-zero currencies.
        /// </summary>
        public static bool show_curr_price(DocViewModel tran)
        {
            if (check_curr_price_exist(tran.p_curr_id.ToString(), ExternalService.convert_date_format(tran.p_date.Value), tran.bill_id, tran.tr_type, tran.user_id) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// InferType narrows every value to int, decimal, bool, DateTime or string. So this is true
        /// for int, long, decimal, double and float values and for strings that parse as int or
        /// decimal. It is false for other numeric types such as short, which fall through to
        /// string.
        /// </summary>
        public static bool IsNumeric(object value_)
        {
            var type = InferType(value_);
            return type == typeof(sbyte) || type == typeof(byte) || type == typeof(short) || type == typeof(ushort) || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong) || type == typeof(float) || type == typeof(double) || type == typeof(decimal);
        }
        /// <summary>
        /// Strings are tried in order: int, then decimal, then DateTime, then bool, all with the
        /// current culture. So "12" is int, "1.5" is decimal, and "true" is bool.
        /// </summary>
        private static Type InferType(object value)
        {
            if (value is int || value is long) return typeof(int);
            if (value is decimal || value is double || value is float) return typeof(decimal);
            if (value is bool) return typeof(bool);
            if (value is DateTime) return typeof(DateTime);

            if (value is string str)
            {
                if (int.TryParse(str, out _)) return typeof(int);
                if (decimal.TryParse(str, out _)) return typeof(decimal);
                if (DateTime.TryParse(str, out _)) return typeof(DateTime);
                if (bool.TryParse(str, out _)) return typeof(bool);
            }

            return typeof(string); // Default to string if no match
        }

        /// <summary>
        /// Rounds to the configured "round" digits, then formats with the current culture's
        /// currency pattern at that precision and removes the currency symbol, which keeps group
        /// separators. For example, with 2 digits in en-US, 1234.567 becomes "1,234.57" before
        /// Print_pdf.TrimEnd. The value must parse as a double.
        /// </summary>
        public static string format_number(object Value)
        {
            int round_ = fun.get_web_conf2("round");
            Double qty = Math.Round((double.Parse(Value.ToString())), round_);
            string str_qty = string.Format("{0:c" + round_.ToString() + "}", qty).Replace(NumberFormatInfo.CurrentInfo.CurrencySymbol, "");
            return Print_pdf.TrimEnd(str_qty);
        }
        /// <summary>
        /// Same as format_number with a fixed 2 digits.
        /// </summary>
        public static string format_number2(object Value)
        {
            int round_ = 2;
            Double qty = Math.Round((double.Parse(Value.ToString())), round_);
            string str_qty = string.Format("{0:c" + round_.ToString() + "}", qty).Replace(NumberFormatInfo.CurrentInfo.CurrencySymbol, "");
            return Print_pdf.TrimEnd(str_qty);
        }
        /// <summary>
        /// Returns the next document number as max(bill_no2)+1 within a scope that depends on the
        /// type. Types 1 and 2 are scoped by company, type, branch and return flag. Types 11, 21,
        /// 211, 3 and 4 use company, type and return flag, not branch. Types 8, 9, 7 and 71 use
        /// bills2 and types 41 and 42 use bills3, both by company and type. No existing rows, or
        /// any other type, gives "1".
        /// </summary>
        public static string get_doc_no_bills(fun f, int comp_id_,int tr_type_ ,int br_id_,int is_back_)
        {
            string result = "";
            if (new[] { 1, 2 }.Contains(tr_type_))
            {
                result = f.excute_query(String.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1} and br_id={2} and is_back={3}",
      comp_id_, tr_type_, br_id_, is_back_));

            }
            else if (new[] { 11, 21, 211, 3, 4 }.Contains(tr_type_))
            {
                // br_id_ is still passed to Format but the text has no {2}, so the branch does not
                // narrow this scope.
                result = f.excute_query(String.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1}  and is_back={3}",
   comp_id_, tr_type_, br_id_, is_back_));

            }
            else if (new[] { 8, 9, 7, 71 }.Contains(tr_type_))
            {
                result = f.excute_query(String.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills2 where comp_id={0} and tr_type={1} ",
     comp_id_, tr_type_, br_id_, is_back_));
            }
            else if (new[] { 41, 42 }.Contains(tr_type_))
            {
                result = f.excute_query(String.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills3 where comp_id={0} and tr_type={1}  ",
   comp_id_, tr_type_, br_id_, is_back_));
            }
            if (string.IsNullOrEmpty(result))
            {
                result = "1";
            }

            return result;
        }
        /// <summary>
        /// Next reference number: receipts and payments (5 or 6) count per company, type, bill and
        /// cash account; journals (-2) count per company and bill across all types. An empty result
        /// gives "1".
        /// </summary>
        public static string get_doc_no_Docs(fun f, int comp_id_, int tr_type_, int bill_id_,int cash_id_)
        {
            string result = "";
            if (new[] { 5, 6 }.Contains(tr_type_))
            {
                result = f.excute_query(String.Format("select max(COALESCE(p_ref_no,0)::numeric)+1  from transactions where comp_id={0} and tr_type={1} and bill_id={2} and cash_id={3}",
      comp_id_, tr_type_, bill_id_, cash_id_));

            }
            else if (new[] {-2}.Contains(tr_type_))
            {
                result = f.excute_query(String.Format("select max(COALESCE(p_ref_no,0)::numeric)+1  from transactions where comp_id={0} and bill_id={1} ", comp_id_, bill_id_));
            }
            if (string.IsNullOrEmpty(result))
            {
                result = "1";
            }

            return result;
        }
        /// <summary>
        /// Any null argument returns 0. Otherwise it calls the database function
        /// get_item_base_price and rounds the result to twice the configured "round_" digits, so a
        /// setting of 3 keeps 6 decimals. The context's connection is opened if needed and left
        /// open.
        /// </summary>
        public static decimal? get_item_base_price(dbcontext _context, int? item_id, int? unit_id, decimal? price)
        {
            if (item_id == null || unit_id == null || price == null)
                return 0.0M;
            int round_ = fun.get_web_conf2("round_")* 2;
            var connection = _context.Database.GetDbConnection();
            using var cmd = connection.CreateCommand();
            cmd.CommandText = @"SELECT get_item_base_price(@item_id, @unit_id,@price)";
            cmd.CommandType = System.Data.CommandType.Text;

            var p1 = new NpgsqlParameter("item_id", item_id);
            var p2 = new NpgsqlParameter("unit_id", unit_id);
            var p3 = new NpgsqlParameter("price", price);
            cmd.Parameters.AddRange(new[] { p1, p2,p3 });

            if (connection.State != System.Data.ConnectionState.Open) connection.Open();

            object result = cmd.ExecuteScalar();
            return Math.Round(Convert.ToDecimal(result), round_);
        }

        /// <summary>
        /// Asks the database function get_acc_no for an account number under the parent for the
        /// company. A null argument returns 0, and the result is parsed with long.Parse.
        /// </summary>
        public static long? get_acc_no(dbcontext _context, long? acc_p_id, int? comp_id)
        {
            if (acc_p_id == null || comp_id == null)
                return 0;
            int round_ = fun.get_web_conf2("round_");
            var connection = _context.Database.GetDbConnection();
            using var cmd = connection.CreateCommand();
            cmd.CommandText = @"SELECT get_acc_no(@acc_p_id, @comp_id)";
            cmd.CommandType = System.Data.CommandType.Text;

            var p1 = new NpgsqlParameter("acc_p_id", acc_p_id);
            var p2 = new NpgsqlParameter("comp_id", comp_id);
            cmd.Parameters.AddRange(new[] { p1, p2 });

            if (connection.State != System.Data.ConnectionState.Open) connection.Open();

            object result = cmd.ExecuteScalar();
            return long.Parse(result.ToString());
        }
        /// <summary>
        /// Returns a display name for a bill's type. Types 1 and 2 get nothing. Types 3, 11 and 21
        /// get the tran_type name. Types 211 and 31 get that name plus the number of the linked
        /// type 42 order in bills3. Type 4 gets the adjustment type name when adj_id is not 0. Any
        /// other type gets "".
        /// </summary>
        public static string get_adj_name(fun f, bill b)
        {
            var q_ = $"select name from tran_type where id={b.tr_type}";
            if (new[] { 1, 2 }.Contains(b.tr_type ?? 0))
            {
                return "";
            }
            else if (new[] { 3, 11, 21 }.Contains(b.tr_type ?? 0))
            {
                return f.excute_query(q_);
            }
            else if (new[] { 211, 31 }.Contains(b.tr_type ?? 0))
            {
                string order_no = f.excute_query($"select bill_no2 from bills3 where id={b.order_id} and tr_type=42");
               

                var tr_name = f.excute_query(q_);
                string result = tr_name + " [أمر إنتاج # " + order_no + "]";
                return result;
            }
            else if (new[] { 4 }.Contains(b.tr_type ?? 0))
            {
                if (b.adj_id != 0)
                {
                    var q_1 = $"select name from adj_type where id={b.adj_id}";
                    return f.excute_query(q_1);
                }
            }
            return "";
        }
        /// <summary>
        /// Next p_id over every transaction, with no company filter.
        /// </summary>
        public static string get_doc_tr_id2(fun f)
        {
            var q_ = "select max(COALESCE(p_id,0)::numeric)+1  from transactions";
            return f.excute_query(q_);
        }
       
        public static string get_curr_name_by_id(fun f,int id_)
        {
            return f.excute_query($"select name  from currency where id={id_}");
        }

        /// <summary>
        /// Calls the procedure update_items_temp on a separate connection with the session user,
        /// company and session id. Npgsql binds parameters by name, so the order of the
        /// AddWithValue calls does not matter.
        /// </summary>
        public static async Task Update_Items_tempProcedureAsync(fun f, int? bill_id,int? tr_type)
        {
            using (var conn = new NpgsqlConnection(f.conn_string))
            {
                await conn.OpenAsync();
                var user_ = get_user_info();
                using (var cmd = new NpgsqlCommand("CALL update_items_temp(@user_id, @comp_id, @bill_id,@tr_type,@session_id)", conn))
                {
                 
                    cmd.Parameters.AddWithValue("user_id", user_.user_id);
                    cmd.Parameters.AddWithValue("comp_id", user_.comp_id);
                    cmd.Parameters.AddWithValue("tr_type", tr_type);
                    cmd.Parameters.AddWithValue("bill_id",bill_id);
                    cmd.Parameters.AddWithValue("session_id", SessionHelper.GetSessionId());
                    await cmd.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Same pattern as Update_Items_tempProcedureAsync, calling update_tr_p_temps with the
        /// payment id as well.
        /// </summary>
        public static async Task Update_tr_p_tempProcedureAsync(fun f, int? p_id, int? bill_id,int? tr_type)
        {
            using (var conn = new NpgsqlConnection(f.conn_string))
            {
                await conn.OpenAsync();
                var user_ = get_user_info();
                using (var cmd = new NpgsqlCommand("CALL update_tr_p_temps(@user_id, @comp_id, @bill_id,@p_id,@tr_type,@session_id)", conn))
                {

                    cmd.Parameters.AddWithValue("user_id", user_.user_id);
                    cmd.Parameters.AddWithValue("comp_id", user_.comp_id);
                    cmd.Parameters.AddWithValue("tr_type", tr_type);
                    cmd.Parameters.AddWithValue("bill_id", bill_id);
                    cmd.Parameters.AddWithValue("p_id", p_id);
                    cmd.Parameters.AddWithValue("session_id", SessionHelper.GetSessionId());
                    await cmd.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Calls the set-returning function get_bills3_42_factor_qty with the session identity and
        /// the configured rounding, and maps only the first row. It returns null when the function
        /// returns no rows.
        /// </summary>
        public static FactorResult? get_bills3_42_factor_qty(fun f,int item_id,int unit_id ,int bill_no2,decimal qty,int status)
        {
            using (var conn = new NpgsqlConnection(f.conn_string))
            {
                conn.Open();
                var user_ = get_user_info();
                using (var cmd = new NpgsqlCommand(@"select * from get_bills3_42_factor_qty(@session_id,@user_id, @comp_id,@item_id,@unit_id, @bill_no2,@qty,@status,@round) ", conn))
                {

                    cmd.Parameters.AddWithValue("user_id", user_.user_id);
                    cmd.Parameters.AddWithValue("comp_id", user_.comp_id);
                    cmd.Parameters.AddWithValue("item_id", item_id);
                    cmd.Parameters.AddWithValue("unit_id", unit_id);
                    cmd.Parameters.AddWithValue("bill_no2", bill_no2);
                    cmd.Parameters.AddWithValue("qty", qty);
                    cmd.Parameters.AddWithValue("status", status);
                    cmd.Parameters.AddWithValue("round", fun.get_web_conf2("round"));
                    cmd.Parameters.AddWithValue("session_id", SessionHelper.GetSessionId());

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new FactorResult
                            {
                                cost_t = reader.GetDecimal(reader.GetOrdinal("cost_t")),
                                cost1 = reader.GetDecimal(reader.GetOrdinal("cost1")),
                                cost2 = reader.GetDecimal(reader.GetOrdinal("cost2")),
                                cost3 = reader.GetDecimal(reader.GetOrdinal("cost3")),
                                factor_qty = reader.GetDecimal(reader.GetOrdinal("factor_qty"))
                            };
                        }

                        return null;
                    }
                }
            }
        }
        public static string SanitizeNumericString(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return input;

            // Remove bidi control characters and other weird unicode
            return new string(input
                .Where(c => !char.IsControl(c) && c != '\u200E' && c != '\u200F' && c != '\u061C' && c != '\u202A' && c != '\u202B' && c != '\u202C')
                .ToArray());
        }

        /// <summary>
        /// Builds SQL that lists a type 42 production order's lines with a remaining quantity. For
        /// each item it adds the negated opening quantity to the order quantity minus branch stock
        /// movements, converted to the line's unit by dividing by u_val and c_val. Where no balance
        /// row exists, the order's qty_pr is used. Rows whose rounded quantity is 0 or less are
        /// left out.
        /// </summary>
        public static string get_item_order_balance_query(string tr_id_, string br_id_, string comp_id_)
        {
            // tr_id_ and br_id_ are put in the SQL without quotes, so they are reduced to integers
            // ("0" if invalid). comp_id_ is placed inside quotes, so only its quotes are doubled.
            tr_id_ = sql_number(tr_id_);
            br_id_ = sql_number(br_id_);
            comp_id_ = sql_text(comp_id_);
            string round_ = fun.get_web_conf2("round").ToString();
            // Movement signs follow the first digit of the type, so 21 and 211 count like 2. Types
            // starting with 2 add, except a type 2 return, which subtracts. Types starting with 1
            // subtract, except a type 1 return, which adds. Type 3 moves subtract from the source
            // branch and add to the target branch. Type 4 adds for adj_id 2 or 4 and subtracts
            // otherwise.
            string result = $@"select  
a.item_id,a.item_type_id  ,COALESCE(b.item_qty,a.qty_pr)  qty,COALESCE(b.item_qty,a.qty_pr)   qty_t, COALESCE(b.cost_price,a.cost_price) price,
COALESCE(b.curr_id,a.curr_id_) curr_id ,COALESCE(b.remarks,a.remark) remarks ,a.unit_id,a.u_val,a.base_unit, COALESCE(b.item_qty,a.qty_pr)  qty_pr  
from  (select a.*,b.curr_id curr_id_ from bill_transactions3_v a,bills3 b   where a.bill_id=b.id and b.id={tr_id_} and b.comp_id='{comp_id_}' and b.tr_type=42 ) 
a left join (select item_id,item_type_id, _id,item_name ,curr_id, remarks,unit_id,u_val,base_unit,cost_price ,sum(item_qty) item_qty from(select  d.id item_id,d.item_type_id,c.name _id,d.name item_name , round((-1*d.o_qty)::numeric,{round_})/f.u_val/f.c_val  as item_qty,h.curr_id,'' remarks,f.unit_id,f.u_val,f.base_unit,f.cost_price from branches c,items d ,bill_transactions3_v f,bills3 h where  c.id=h.br_id1 and c.id=d.o_br_id  and  f.item_id=d.id and f.bill_id=h.id and h.tr_type=42 and c.id={br_id_} and c.comp_id='{comp_id_}' and h.id={tr_id_} and h.comp_id='{comp_id_}'  group by c.name,d.name,d.id ,d.item_type_id,d.o_qty,f.item_id,h.curr_id,f.unit_id,f.u_val,f.c_val,f.base_unit,f.qty_pr,f.cost_price union all select  d.id item_id,d.item_type_id,c.name _id,d.name item_name ,f. qty_pr- round(sum(case when substring(a.tr_type::text,1,1)='2' and a.is_back=0 then b.qty_pr*b.u_val*b.c_val  when a.tr_type=2 and a.is_back=1 then b.qty_pr*-1*b.u_val*b.c_val  when substring(a.tr_type::text,1,1)='1' and a.is_back=0 then b.qty_pr*-1*b.u_val*b.c_val when a.tr_type=1 and a.is_back=1 then b.qty_pr*b.u_val*b.c_val when substring(a.tr_type::text,1,1)='3' and a.is_back=0 and c.id=a.br_id then b.qty_pr*-1*b.u_val*b.c_val  when a.tr_type=4 and a.adj_id in(2,4) and c.id=a.br_id then b.qty_pr*b.u_val*b.c_val  when a.tr_type=4 and a.adj_id not in(2,4) and c.id=a.br_id then b.qty_pr*-1*b.u_val*b.c_val  when substring(a.tr_type::text,1,1)='3' and a.is_back=0 and c.id=a.to_br_id then b.qty_pr*b.u_val*b.c_val else 0 end )::numeric,{round_})/f.u_val/f.c_val  as item_qty,h.curr_id,'' remarks,f.unit_id,f.u_val,f.base_unit,f.cost_price from bills a,bill_transactions_v b,branches c,items d ,bill_transactions3_v f,bills3 h where a.id=b.bill_id  and (c.id=a.br_id or c.id=a.to_br_id)  and b.item_id=d.id and f.item_id=d.id and f.bill_id=h.id and h.tr_type=42 and c.id={br_id_} and c.comp_id='{comp_id_}' and h.id={tr_id_} and h.comp_id='{comp_id_}'  group by c.name,d.name,d.id ,d.item_type_id,f.item_id,h.curr_id,f.unit_id,f.u_val,f.c_val,f.base_unit,f.qty_pr,f.cost_price) aa group by  item_id,item_type_id, _id,item_name ,curr_id, remarks,unit_id,u_val,base_unit,cost_price ) b on (a.item_id=b.item_id )   where round(COALESCE(b.item_qty,a.qty_pr),{round_})  >0 ";
            return result;
        }

        /// <summary>
        /// Returns SQL that lists the currencies and prices on a document. bill_id -2 forces
        /// tr_type -2. Only tr_type 41 reads bills3; others read bills. A saved bill gives one row
        /// from its header. Unsaved documents read the session's tr_p_temps, or transactions_v for
        /// the p_id when printing. Both curr_id and p_curr_id columns are merged, and no_ is the
        /// highest row number followed by ":" and the currency id.
        /// </summary>
        public static string GetCurrPrice_query( int tr_type, int bill_id,  int user_id ,int p_id , bool print=false)
        {
            int tr_type_ = tr_type;
            int bill_id_ = bill_id;
            if (bill_id_ == -2)
            {
                tr_type_ = -2;
            }

            int round_ = fun.get_web_conf2("round_");
            var user_ = ExternalService.get_user_info();
            string q_ = "";
            string table_ = tr_type_ == 41 ? "bills3" : "bills";
            if (bill_id_ > 0)
            {
                q_ = $@"select a.id bill_id,a.id p_id, a.curr_id as id,b.name  
          ,a.curr_price price,a.tr_type,a.id::text no_ from {table_} a,currency b 
                         where a.id={bill_id_} and a.curr_id=b.id and a.curr_id!=0
                    and user_id={user_id} 
                         ";
            }
            else
            {
                if (!print)
                    q_ = $@"select aa.bill_id,aa.p_id,aa.id,aa.name,aa.price,aa.tr_type,max(aa.no_)||':'||aa.id no_ 
from(select a.bill_id,a.p_id, a.curr_id as id,b.name  
          ,a.curr_price price,a.tr_type,max(a.no_) no_ from tr_p_temps a,currency b 
                         where a.bill_id={bill_id_} and a.curr_id=b.id and a.curr_id!=0
                    and user_id={user_id} and session_id='{SessionHelper.GetSessionId()}'
group by a.bill_id,a.p_id,a.curr_id,b.name,a.curr_price,a.tr_type
                         union
                         select  a.bill_id,a.p_id,a.p_curr_id as id,b.name  
                        ,a.p_curr_price price ,a.tr_type,max(a.no_) no_
                         from tr_p_temps a,currency b 
                         where a.bill_id={bill_id_} and a.p_curr_id=b.id and a.p_curr_id!=0 
            and user_id={user_id} and session_id='{SessionHelper.GetSessionId()}'
group by a.bill_id,a.p_id,a.p_curr_id,b.name,a.p_curr_price,a.tr_type
                         order by 1 desc) as aa 
group by aa.bill_id,aa.p_id,aa.id,aa.name,aa.price,aa.tr_type";
                else
                    q_ = $@"select aa.bill_id,aa.p_id,aa.id,aa.name,aa.price,aa.tr_type,max(aa.no_)||':'||aa.id no_ 
from(select a.bill_id,a.p_id, a.curr_id as id,b.name  
          ,a.curr_price price,a.tr_type,max(a.id) no_ from transactions_v a,currency b 
                         where a.bill_id={bill_id_} and a.curr_id=b.id and a.curr_id!=0
                    and user_id={user_id} and p_id='{p_id}'
group by a.bill_id,a.p_id,a.curr_id,b.name,a.curr_price,a.tr_type
                         union
                         select  a.bill_id,a.p_id,a.p_curr_id as id,b.name  
                        ,a.p_curr_price price ,a.tr_type,max(a.id) no_
                         from transactions_v a,currency b 
                         where a.bill_id={bill_id_} and a.p_curr_id=b.id and a.p_curr_id!=0 
            and user_id={user_id} and p_id='{p_id}'
group by a.bill_id,a.p_id,a.p_curr_id,b.name,a.p_curr_price,a.tr_type
                         order by 1 desc) as aa 
group by aa.bill_id,aa.p_id,aa.id,aa.name,aa.price,aa.tr_type";
            }

            return q_;
        }
        /// <summary>
        /// Recalculates item balances for a bill and stores the resulting table in the session
        /// under "item_balance". A return linked to a base bill uses the base bill's id and turns
        /// on return handling when tr_id_inp is set. Types 211, 31, 8 and 9 always pass id 0.
        /// Errors are only logged, leaving the session value unchanged.
        /// </summary>
        public static void update_item_qty(fun f, int tr_id_inp, int b_tr_id, int tr_type_, int is_back_, int br_id_, string conf_25,string bill_date_)
        {
            try
            {
                bool calc_return_back = false;
                int tr_id_ = tr_id_inp;
                // Example: editing return 50 of bill 20 passes tr_id 20 with calc_return_back
                // true. A new return (tr_id_inp 0) passes 20 with it false.
                if (b_tr_id != 0)
                {
                    tr_id_ = b_tr_id;
                    calc_return_back = ((is_back_ == 1 && tr_id_inp != 0) ? true : false);
                }
                if (new[] { 211, 31,8,9 }.Contains(tr_type_))
                {
                    tr_id_  = 0; 
                }
                var user_ = get_user_info();

                SessionHelper.SetDataTableInSession("item_balance", f.update_item_qty_balance(tr_id_, 0, br_id_, tr_type_, is_back_ == 1, calc_return_back, user_.user_id.ToString(), SessionHelper.GetSessionId(), conf_25 == "1" ? true : false, bill_date_));
            }
            catch (Exception ex)
            {
                Console.WriteLine($"update_item_qty:error:{ex.Message}:{ex.InnerException}");
            }
        }
        
        /// <summary>
        /// Counts items_cost_calc rows whose quantity, after rounding to the configured digits, is
        /// below zero. A result that cannot be parsed gives 0.
        /// </summary>
        public static int get_neg_items_history_balance_CNT(fun f)
        {
            int round_ = fun.get_web_conf2("round");
            string qc_ = string.Format(@"select count(*) from items_cost_calc where round(n_q,{0})<0", round_);
            int.TryParse(f.excute_query(qc_), out int h);
            return h;
        }
        /// <summary>
        /// Returns one figure for all branches. It takes the account balance of branch-linked
        /// customers and subtracts the latest stock value per item and branch. It then subtracts
        /// the unproduced cost of open type 42 orders, adds the cost already produced for status 2
        /// orders, and subtracts bill and non-bill movements on those accounts. Orders count only
        /// from the last closing_year date; with no closing, every order counts. A result that
        /// cannot be parsed gives 0.
        /// </summary>
        public static decimal get_br_account_diff(fun f)
        {
            int round_ = fun.get_web_conf2("round");
            // For each item and branch, the latest stock row is the one with the highest rowid,
            // and n_q times n_u is its value.
            string qc_ = $@"SELECT
  round(
    round(
      coalesce(
        sum(
          CASE
            WHEN (a.t_cus_id = a.b_id) THEN -1 * a.out_
            ELSE (a.""in"" * a.out_)
          END
        ), 0
      ), {round_}
    )
    - coalesce((
        SELECT round(sum(n_q * n_u), {round_})
        FROM items_cost_calc aa
        WHERE aa.rowid = (
          SELECT max(e.rowid)
          FROM items_cost_calc e
          WHERE e.item_id = aa.item_id
            AND e.br_id   = aa.br_id
        )
      ), 0)
  , {round_})

  -- pending orders (subtract)
  - coalesce((
      SELECT round(
        sum( cost_t / qty * (qty - qty_p) * (CASE WHEN curr_price = 0 THEN 1 ELSE curr_price END) )
      , {round_})
      FROM bills3 c
      WHERE c.tr_type = 42
        AND c.date_::date >= (
          SELECT coalesce(max(closing_year.date_), (c.date_::date - interval '1 day')::date)
          FROM closing_year
        )
        AND c.status IN (1,2)
    ), 0)

  -- pending orders (add)
  + coalesce((
      SELECT round(
        sum( cost_t / qty * qty_p * (CASE WHEN curr_price = 0 THEN 1 ELSE curr_price END) )
      , {round_})
      FROM bills3 c
      WHERE c.tr_type = 42
        AND c.date_::date >= (
          SELECT coalesce(max(closing_year.date_), (c.date_::date - interval '1 day')::date)
          FROM closing_year
        )
        AND c.status = 2
        AND qty_t <> 0
    ), 0)

  -- exclude income/outcome with acc as br account OR Non Bills
  - (
      SELECT round(
        coalesce(
          sum(
            CASE
              WHEN (bb.t_cus_id = bb.b_id) THEN -1 * bb.out_
              ELSE (bb.""in"" * bb.out_)
            END
          ), 0
        ), {round_}
      )
      FROM cus_tr_curr_view bb
      WHERE bb.b_id IN (SELECT id FROM customers c WHERE c.br_id IS NOT NULL)
        AND (
          bb.bill_id IN (
            SELECT b.id
            FROM bills b
            WHERE b.id = bb.bill_id
              AND b.tr_type IN (1,11,2,21)
              AND b.cus_id = bb.b_id
          )
          OR (bb.bill_id <= 0 AND bb.bill_id <> -4)
        )
    ) AS _id
FROM cus_tr_curr_view a
WHERE a.b_id IN (SELECT id FROM customers c WHERE c.br_id IS NOT NULL);";

            decimal.TryParse(f.excute_query(qc_), out decimal h);
            return h;
        }
        /// <summary>
        /// Same calculation grouped per branch account, with stock limited to each account's
        /// branch. It returns the first non-zero difference it reads, or 0 when all are zero. The
        /// SQL has no ORDER BY, so when several branches differ, which one is returned is not
        /// fixed.
        /// </summary>
        public static decimal get_br_account_diff_per_branch(fun f)
        {
            int round_ = fun.get_web_conf2("round");
            string qc_ = $@"SELECT a.b_id,
  round(
    round(
      coalesce(
        sum(
          CASE
            WHEN (a.t_cus_id = a.b_id) THEN -1 * a.out_
            ELSE (a.""in"" * a.out_)
          END
        ), 0
      ), {round_}
    )
    - coalesce((
        SELECT round(sum(n_q * n_u), {round_})
        FROM items_cost_calc aa
        WHERE aa.br_id= (select br_id from customers cc where cc.id=a.b_id)
      and aa.rowid = (
          SELECT max(e.rowid)
          FROM items_cost_calc e
          WHERE e.item_id = aa.item_id
            AND e.br_id   = aa.br_id
        )
      ), 0)
  , {round_})

  -- pending orders (subtract)
  - coalesce((
      SELECT round(
        sum( cost_t / qty * (qty - qty_p) * (CASE WHEN curr_price = 0 THEN 1 ELSE curr_price END) )
      , {round_})
      FROM bills3 c
      WHERE c.tr_type = 42
        AND c.date_::date >= (
          SELECT coalesce(max(closing_year.date_), (c.date_::date - interval '1 day')::date)
          FROM closing_year
        )
        AND c.status IN (1,2)
    ), 0)

  -- pending orders (add)
  + coalesce((
      SELECT round(
        sum( cost_t / qty * qty_p * (CASE WHEN curr_price = 0 THEN 1 ELSE curr_price END) )
      , {round_})
      FROM bills3 c
      WHERE c.tr_type = 42
        AND c.date_::date >= (
          SELECT coalesce(max(closing_year.date_), (c.date_::date - interval '1 day')::date)
          FROM closing_year
        )
        AND c.status = 2
        AND qty_t <> 0
    ), 0)

  -- exclude income/outcome with acc as br account OR Non Bills
  - (
      SELECT round(
        coalesce(
          sum(
            CASE
              WHEN (bb.t_cus_id = bb.b_id) THEN -1 * bb.out_
              ELSE (bb.""in"" * bb.out_)
            END
          ), 0
        ), {round_}
      )
      FROM cus_tr_curr_view bb
      WHERE bb.b_id IN (SELECT id FROM customers c WHERE c.br_id IS NOT NULL)
 and bb.b_id=a.b_id
        AND (
          bb.bill_id IN (
            SELECT b.id
            FROM bills b
            WHERE b.id = bb.bill_id
              AND b.tr_type IN (1,11,2,21)
              AND b.cus_id = bb.b_id
          )
          OR (bb.bill_id <= 0 AND bb.bill_id <> -4)
        )
    ) AS _id
FROM cus_tr_curr_view a
WHERE a.b_id IN (SELECT id FROM customers c WHERE c.br_id IS NOT NULL)
group by a.b_id;";

            var data = f.excute_query_list(qc_);
            foreach (var h in data)
            {
                // A value that cannot be parsed counts as 0 and is skipped.
                decimal.TryParse(h[1].ToString(), out decimal v);
                if (v != 0)
                    return v;
            }
            return 0;
        }
    }
}

namespace PrileRex.Models
{
    /// <summary>
    /// Holds the first row returned by get_bills3_42_factor_qty; the property names match that
    /// function's column names, which the reader looks up by name.
    /// </summary>
    public class FactorResult
        {
            public decimal cost_t { get; set; }
            public decimal cost1 { get; set; }
            public decimal cost2 { get; set; }
            public decimal cost3 { get; set; }
            public decimal factor_qty { get; set; }
        }
}
