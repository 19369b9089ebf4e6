/*
 * Runs the application's PostgreSQL data access, stock and account calculations, schema upgrades,
 * licence checks and invoice QR building. Most methods put their values straight into SQL text and
 * run it through a small set of executors. Some executors open a fresh connection from conn_string
 * and close it. Others use a connection the caller passes, or the shared conn2/comm2 pair.
 * Failures are caught and recorded through insert_log, or in the static error and the instance
 * exception fields, so callers see null, 0 or an empty result instead of an exception. Static
 * flags (imei, block_done, update_done, upgrade_flag, recreate_flag) are shared by every instance,
 * so licence checks, the daily upgrade and the cost rebuild run once per process or per day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Npgsql;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Globalization;
using System.Management;
using RestSharp;
using System.Security.Cryptography;
using Dapper;
using Microsoft.Extensions.Caching.Memory;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing.Constraints;
using Microsoft.AspNetCore.Session;
using System.Drawing;
using QRCoder;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Mvc;
using PrileRex;
using PrileRex.Models;
using System.Xml;
using System.Reflection;
using System.Text;

using PrileRex.Services;

namespace DB
{
  /// <summary>
  /// Fields marked static (imei, error, the done flags and the guard flags) are shared by every
  /// instance and every request. conn_string, conn2, comm2 and exception belong to one instance, so
  /// each instance must be given its own conn_string before any query runs.
  /// </summary>
  public class fun
    {

        public static int screen_no = 1;

        public static int module_no = 1;


        /// <summary>
        /// update_db looks for a row with exactly this name in the app_ver table, and a missing row
        /// triggers upgrade_db.
        /// </summary>
        public static string app_ver = "1.0001";

        /// <summary>
        /// Machine key shared by the whole process. read_imei fills it once and returns early on
        /// later calls. check_lisence and set_block_status use it to find the hd_valid row through
        /// column f1, and the licence service calls send it as the device id.
        /// </summary>
        public static string imei = "";

        /// <summary>
        /// Composite format template: {0} takes the server host and {1} the database name. Pooling
        /// keeps at least ten connections open, which is why the executors can open and close a
        /// connection on every call without much cost.
        /// </summary>
        public static string db_conn = "Server={0};Port=5432;Database={1};User Id=postgres;Password=YOUR_DB_PASSWORD;Pooling=true;MinPoolSize=10;";
        /// <summary>
        /// Every executor that opens its own connection reads this value, so it must be set before
        /// the first query; an unset value makes NpgsqlConnection fail inside each method's catch
        /// block.
        /// </summary>
        public string conn_string;
        /// <summary>
        /// read_imei reads this value, removes any "Dsn=" text and uses the rest as the prefix of
        /// the machine key; it must not be null when read_imei computes a key.
        /// </summary>
        public string db_;
        /// <summary>
        /// Shared connection for the methods whose names end in 3. comm2 must already have conn2 as
        /// its Connection. Those methods open conn2 when it is closed and leave it open after
        /// success, so consecutive calls reuse one session.
        /// </summary>
        public NpgsqlConnection conn2;
        public NpgsqlCommand comm2;
        public string query = "";
        /// <summary>
        /// Holds the last error message from the update, delete and Get_Data executors of this
        /// instance. The static error field below gets messages from excute_query, its variants and
        /// the transaction methods.
        /// </summary>
        public string exception = "";


        /// <summary>
        /// Decrypted expiry date from the hd_valid row, stored by check_lisence so other code can
        /// show it without another query.
        /// </summary>
        public static string act_end_date = "";

        /// <summary>
        /// Lines of the header text file loaded by read_headers; after a failed or short read it
        /// holds four single-space strings.
        /// </summary>
        public static string[] header_s;

        public static Image myThumbnail;  //thumbnail image placeholders

        /// <summary>
        /// Re-entry guard for recreate_items_calc, shared across instances, so a second call made
        /// during a rebuild returns at once.
        /// </summary>
        private static bool recreate_flag = false;

        /// <summary>
        /// Set to true once the black-list service has answered and been parsed. update_db caches
        /// block_date only when this is true, and clears it on a new day so the check runs again.
        /// </summary>
        public static bool block_done = false;

        /// <summary>
        /// Set to true after check_app_notify has stored a notification; update_db uses it the same
        /// way it uses block_done, with the update_date cache key.
        /// </summary>
        public static bool update_done = false;

        public fun()
        {
        }

        /// <summary>
        /// Last exception message from excute_query and its variants and from ExecuteTransaction;
        /// it is static, so concurrent callers overwrite one another's value.
        /// </summary>
        public static string error = "";
        /// <summary>
        /// JSON shape of the black-list check response; check_black_list_mac reads only
        /// black_list[0].cnt.
        /// </summary>
        public class Black_MAC
        {
            public bool error { get; set; }

            public Black_List[] black_list { get; set; }
        }
        public class Black_List
        {
            public int cnt { get; set; }

            public string t_date { get; set; }
        }

        /// <summary>
        /// JSON shape of the device check response used by check_mac; only imei_cnt[0].cnt is read.
        /// </summary>
        public class Valid_Mac
        {
            public bool error { get; set; }

            public Imei_Cnt[] imei_cnt { get; set; }

        }
        public class Imei_Cnt
        {
            public int cnt { get; set; }

        }

        /// <summary>
        /// JSON shape of the registration response from send_request; only the error flag decides
        /// the result.
        /// </summary>
        public class Valid_Request
        {
            public bool error { get; set; }

            public users_ _users { get; set; }

        }
        public class users_
        {
            public string imei { get; set; }

        }

        /// <summary>
        /// Builds a quoted, comma-separated list for a SQL IN clause: ids {7, 42} give
        /// 'seven'-style text "'7','42'", because the loop adds "'7','42'," and Substring then
        /// drops the trailing comma. An empty array leaves txt empty, and Substring(0, -1) then
        /// throws ArgumentOutOfRangeException, so at least one id is required.
        /// </summary>
        public string castLongToStrin(long[] ids)
        {
            string txt = "";
            for (int i = 0; i < ids.Length; i++)
            {
                txt = txt + "'" + ids[i].ToString() + "',";
            }
            return txt.Substring(0, txt.Length - 1);
        }




        /// <summary>
        /// Turns text into a single-quoted SQL literal by doubling each apostrophe. "O'Neil" splits
        /// into "O" and "Neil", the loop builds "O''Neil''", the last two characters are cut to
        /// give "O''Neil", and the result is "'O''Neil'". Text without apostrophes gives one piece,
        /// so only the added pair is removed. Empty text gives "''".
        /// </summary>
        public string CastStrin(string txt)
        {
            string[] words = txt.Split('\'');
            string fwords = "";
            for (int x = 0; x < words.Length; x++)
            {
                fwords = fwords + words[x] + "'" + "'";
            }
            fwords = fwords.Substring(0, fwords.Length - 2);
            return "'" + fwords + "'";
        }

        //////////////////// SQL ////////////////////
        public string excute_query(string sql)
        { string return_ = null;
            // Runs a query on a fresh connection and returns the first column of the first row as
            // a string. It returns null when there are no rows or the query fails, so many callers
            // test for null before parsing. Only the first row is read; any further rows are
            // ignored.
            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            comm.CommandText = sql;
            try
            {
                conn.Open();
                
                NpgsqlDataReader dr = comm.ExecuteReader(CommandBehavior.Default);

                if (dr.Read())
                {
                    // A SQL NULL arrives as DBNull, not null, so it passes this test and ToString
                    // turns it into an empty string; callers therefore get "" for NULL and null
                    // for no row.
                    if (dr[0] != null)
                    {
                        return_ = dr[0].ToString();
                    }
                    else
                    {
                        return_ = "";
                    }
                }

                dr.Close();
                conn.Close();

                return return_;
            }
            catch (Exception ex)
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                    
                }
                error = ex.Message;
// Apostrophes in the SQL are turned into asterisks so the text fits inside insert_log's quoted
// literal. insert_log writes through excute_query_update_del2, which never logs its own failures,
// so a failing log insert cannot loop back here.
insert_log("exec_query:" + sql.Replace("'", "*") + ":" + ex.Message);
                return return_;
            }
        }


        /// <summary>
        /// Same contract as excute_query, using ExecuteScalar and using blocks so the connection is
        /// disposed on every path. It differs on empty results: ExecuteScalar gives null for no
        /// rows, and that becomes "" here, while excute_query returns null. Null comes back only
        /// for blank SQL or a failure.
        /// </summary>
        public string excute_query_scaler(string sql)
        {
            // Validate input
            if (string.IsNullOrWhiteSpace(sql))
                return null;

            try
            {
                using (NpgsqlConnection conn = new NpgsqlConnection(conn_string))
                using (NpgsqlCommand comm = new NpgsqlCommand(sql, conn))
                {
                    conn.Open();

                    // ExecuteScalar automatically returns the first column of the first row
                    object result = comm.ExecuteScalar();

                    // Handle DBNull and null results
                    result = (result == null || result is DBNull) ? "" : result.ToString();
                    return result.ToString();
                }
            }
            catch (Exception ex)
            {
                // Log and return null on error
                Console.WriteLine("sql_error:" + ex.ToString());
                error = ex.Message;
                try
                {
                    // The log call sits in its own try so a failing log insert cannot replace the
                    // null result with an exception.
                    insert_log("exec_query:" + (sql ?? "").Replace("'", "*") + ":" + ex.Message);
                }
                catch
                {
                    // Suppress any errors while inserting log
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the first column of the first row as a byte array, for bytea columns. A SQL NULL
        /// is DBNull, the cast to byte[] then throws InvalidCastException, and the catch logs it
        /// and returns null, the same value as for no row.
        /// </summary>
        public byte[] excute_query_bytes(string sql)
        {
            byte[] retunr_bytes = null;
            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            comm.CommandText = sql;
            try
            {
                conn.Open();
                NpgsqlDataReader dr = comm.ExecuteReader(CommandBehavior.Default);

                if (dr.Read())
                {
                    if (dr[0] != null)
                    {
                        retunr_bytes = (byte[])dr[0];
                    }
                    else
                    {
                        retunr_bytes = null;
                    }
                }

                dr.Close();
                conn.Close();

                return retunr_bytes;
            }
            catch (Exception ex)
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();

                }
                error = ex.Message;
insert_log("exec_query:" + sql.Replace("'", "*") + ":" + ex.Message);
                return retunr_bytes;
            }
        }



        /// <summary>
        /// Same as excute_query except that the value is converted without a null test and a null
        /// exception message is stored as "". The result is still null for no row or failure and ""
        /// for SQL NULL.
        /// </summary>
        public string excute_query2(string sql)
        {
            string return_ = null;

            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            comm.CommandText = sql;
            try
            {
                conn.Open();



                NpgsqlDataReader dr = comm.ExecuteReader(CommandBehavior.Default);
                if (dr.Read())
                {
                    return_ = dr[0].ToString();
                }
                dr.Close();
                conn.Close();
                return return_;
            }
            catch (Exception ex)
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
                error = ex.Message??"";
insert_log("exec_query:" + sql.Replace("'", "*") + ":" + ex.Message);
                return return_;
            }
        }
        /// <summary>
        /// Runs on a connection the caller has already opened and does not close it, so several
        /// reads can share one session. Failures are logged but neither error nor exception is set.
        /// </summary>
        public string excute_query_bX(string sql, NpgsqlConnection conn)
        {
            string return_ = null;

            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            comm.CommandText = sql;
            try
            {
                NpgsqlDataReader dr = comm.ExecuteReader(CommandBehavior.Default);
                if (dr.Read())
                {
                    return_ = dr[0].ToString();
                }
                dr.Close();
                return return_;
            }
            catch (Exception ex)
            {

insert_log("exec_query:" + sql.Replace("'", "*") + ":" + ex.Message);
                return return_;
            }
        }

        /// <summary>
        /// Returns every column of the first row as strings, in select-list order, or null when
        /// there is no row or the query fails. Callers check the length before indexing, as
        /// get_item_tax does.
        /// </summary>
        public string[] excute_query_row(string sql)
        {
            string[] return_ = null;

            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            comm.CommandText = sql;
            try
            {
                conn.Open();

                NpgsqlDataReader dr = comm.ExecuteReader(CommandBehavior.Default);
                if (dr.Read())
                {
                      // The array is sized from the row's column count, so a query selecting six
                      // columns always yields six entries, with SQL NULLs as "".
                      return_ = new string[dr.FieldCount];
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            return_[i] = dr[i].ToString();
                        }
                }
                dr.Close();
                conn.Close();
                return return_;
            }
            catch (Exception ex)
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                    
                }
insert_log("exec_query:" + sql.Replace("'", "*") + ":" + ex.Message);
                return return_;
            }
        }

        /// <summary>
        /// Despite returning a list, this reads at most one row, so the result holds zero or one
        /// ArrayList. get_item_cost2 relies on Count == 0 meaning no matching row to fall back to
        /// its second query.
        /// </summary>
        public List<ArrayList> excute_query_list(string sql)
        {
            List<ArrayList> return_ = new List<ArrayList>();

            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            comm.CommandText = sql;
            try
            {
                conn.Open();

                NpgsqlDataReader dr = comm.ExecuteReader(CommandBehavior.Default);
                if (dr.Read())
                {
                     ArrayList ref_ = new ArrayList();
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            ref_.Add(dr[i].ToString());
                        }
                        return_.Add(ref_);
                }
                dr.Close();
                conn.Close();
                return return_;
            }
            catch (Exception ex)
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                    
                }
insert_log("exec_query:" + sql.Replace("'", "*") + ":" + ex.Message);
                return return_;
            }
        }
        /// <summary>
        /// Single-value read on the shared conn2/comm2 pair; comm2 must be linked to conn2
        /// beforehand. The reader is closed but the connection is left open for the next call.
        /// </summary>
        public string excute_query3(string sql)
        {
            string return_ = null;

            comm2.CommandText = sql;
            try
            {
                if (conn2.State != System.Data.ConnectionState.Open)
                {
                    conn2.Open();
                }
                NpgsqlDataReader dr = comm2.ExecuteReader(CommandBehavior.Default);
                if (dr.Read())
                {
                    return_ = dr[0].ToString();
                }
                dr.Close();
                return return_;
            }
            catch (Exception ex)
            {
                // conn2 is closed after a failure so that the next call opens it again rather than
                // reusing a session that may be in a failed state.
                if (conn2.State == System.Data.ConnectionState.Open)
                {
                    conn2.Close();
                }
insert_log("exec_query:" + sql.Replace("'", "*") + ":" + ex.Message);
                return return_;
            }
        }

        /// <summary>
        /// Runs an INSERT, UPDATE, DELETE or DDL statement on a fresh connection and returns the
        /// affected row count. A failure also returns 0, after storing the message in exception and
        /// logging it, so callers cannot tell a failure from a statement that matched no rows.
        /// </summary>
        public int excute_query_update_del(string sql)
        {
            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            int return_ = 0;
            try
            {
                comm.CommandText = sql;
                conn.Open();
                return_ = comm.ExecuteNonQuery();
                conn.Close();
                return return_;
            }
            catch (Exception ex)
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                    
                }
                exception = ex.Message;
insert_log(exception + ":" + sql.Replace("'", "*"));
                return return_;
            }
        }

        /// <summary>
        /// Non-query with bound parameters instead of values pasted into the text. A null
        /// parameters array runs the SQL as it is. The using blocks dispose the command and
        /// connection on every path; the result is the row count, or 0 after a logged failure.
        /// </summary>
        public int excute_query_with_params(string sql, NpgsqlParameter[] parameters)
        {
            int return_ = 0;
            using (var conn = new NpgsqlConnection(conn_string))
            {
                using (var comm = new NpgsqlCommand(sql, conn))
                {
                    if (parameters != null)
                    {
                        comm.Parameters.AddRange(parameters);
                    }

                    try
                    {
                        conn.Open();
                        return_ = comm.ExecuteNonQuery();
                        return return_;
                    }
                    catch (Exception ex)
                    {
                        exception = ex.Message;
                        insert_log(exception + ":" + sql.Replace("'", "*"));
                        return return_;
                    }
                }
            }
        }


        /// <summary>
        /// Non-query on a caller-owned open connection; it neither opens nor closes it, so it can
        /// run inside work the caller is managing on that connection.
        /// </summary>
        public int excute_query_update_del_bX(string sql, NpgsqlConnection conn)
        {

            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            int return_ = 0;
            try
            {
                comm.CommandText = sql;
                return_ = comm.ExecuteNonQuery();
                return return_;
            }
            catch (Exception ex)
            {
                exception = ex.Message;
insert_log(exception + ":" + sql.Replace("'", "*"));
                return return_;
            }
        }


        /// <summary>
        /// Non-query on the shared conn2/comm2 pair. The connection is opened when needed, kept
        /// open after success and closed after a failure.
        /// </summary>
        public int excute_query_update_del3(string sql)
        {
            int return_ = 0;
            try
            {
                comm2.CommandText = sql;
                if (conn2.State != System.Data.ConnectionState.Open)
                {
                    conn2.Open();
                }
                return_ = comm2.ExecuteNonQuery();
                return return_;
            }
            catch (Exception ex)
            {
                if (conn2.State == System.Data.ConnectionState.Open)
                {
                    conn2.Close();
                }
                exception = ex.Message;
insert_log(exception + ":" + sql.Replace("'", "*"));
                return return_;
            }

        }

        /// <summary>
        /// Same as excute_query_update_del but with no insert_log call on failure, only the
        /// exception field. insert_log depends on this, since logging through a method that logs
        /// its own failures could recurse without end.
        /// </summary>
        public int excute_query_update_del2(string sql)
        {
            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            int return_ = 0;
            try
            {
                comm.CommandText = sql;

                conn.Open();

                return_ = comm.ExecuteNonQuery();
                conn.Close();
                return return_;
            }
            catch (Exception ex)
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                    
                }
                exception = ex.Message;


                return return_;
            }
        }

        // execute select statment and return DataTable use this
        public DataTable Get_Data_bX(string sql, NpgsqlConnection conn)
        {
            // Fills a DataSet through a caller-supplied connection. DbDataAdapter.Fill opens a
            // closed connection and restores its state afterwards, so the caller may pass it open
            // or closed. Returns the first result table, or null after a logged failure.
            DataTable return_ = null;

            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            try
            {
                comm.CommandText = sql;
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(comm);

                DataSet ds = new DataSet();
                adapter.Fill(ds);
                comm.Dispose();
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                exception = ex.Message;
insert_log(exception + ":" + sql.Replace("'", "*"));
                return return_;
            }
        }
        // execute select statment and return DataTable use this
        public DataTable Get_Data(string sql)
        {
            // Opens its own connection, fills a DataSet and returns the first table, or null after
            // a failure. A statement that returns no result set leaves the DataSet without tables,
            // so Tables[0] throws and the method returns null.
            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            DataTable return_ = null;

            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            try
            {
                comm.CommandText = sql;

                conn.Open();
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(comm);

                DataSet ds = new DataSet();
                adapter.Fill(ds);
                comm.Dispose();
                conn.Close();
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                    
                }
                exception = ex.Message;
insert_log(exception + ":" + sql.Replace("'", "*"));
                return return_;
            }
        }

        /// <summary>
        /// Runs the query through Dapper's QueryAsync, which opens the closed connection itself,
        /// and yields rows as dynamic objects keyed by column name. No exception is caught here, so
        /// errors reach the caller; the finally block only disposes the connection.
        /// </summary>
        public async Task<IEnumerable<dynamic>> ExecuteDynamicQuery(string sql)
        {
            var conn = new NpgsqlConnection(conn_string);
            try
            {
                var result = await conn.QueryAsync(sql);
                return result;
            }
            finally
            {
                conn?.Dispose();
            }
        }
        /// <summary>
        /// Async counterpart of Get_Data. It returns null after a logged failure, otherwise the
        /// filled table, which is empty when there are no rows.
        /// </summary>
        public async Task<DataTable> Get_Data_async(string sql)
        {
            DataTable dt = null;
            try
            {
                dt = await FillDataTableAsync(conn_string, sql); ;
                return dt;
            }
            catch (Exception ex)
            {
                exception = ex.Message;
                insert_log(exception + ":" + sql.Replace("'", "*"));
                return dt;
            }
        }
        /// <summary>
        /// NpgsqlDataAdapter.Fill is synchronous, so it runs on a thread-pool thread through
        /// Task.Run to keep the awaiting caller's thread free. The table is created outside the
        /// lambda and filled inside it, so the awaited task's completion means the rows are all in
        /// place.
        /// </summary>
        private static async Task<DataTable> FillDataTableAsync(string connectionString, string query)
        {
            var dataTable = new DataTable();

            // Run the synchronous NpgsqlDataAdapter.Fill on a background thread
            await Task.Run(() =>
            {
                // The using declarations dispose the adapter and the connection when the lambda
                // ends, on success or failure; an exception passes through the awaited task to
                // Get_Data_async.
                using var connection = new NpgsqlConnection(connectionString);
                connection.Open();
                using var adapter = new NpgsqlDataAdapter(query, connection);
                adapter.Fill(dataTable);
            });

            return dataTable;
        }


        /// <summary>
        /// DataTable read on the shared conn2/comm2 pair, with the same open-on-demand and
        /// close-after-failure handling as excute_query3.
        /// </summary>
        public DataTable Get_Data3(string sql)
        {
            DataTable return_ = null;

            try
            {
                comm2.CommandText = sql;
                if (conn2.State != System.Data.ConnectionState.Open)
                {
                    conn2.Open();
                }
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(comm2);

                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                if (conn2.State == System.Data.ConnectionState.Open)
                {
                    conn2.Close();
                }
                exception = ex.Message;
                insert_log(exception + ":" + sql.Replace("'", "*"));

                return return_;
            }
        }

//////////////////// SQL ////////////////////

        public int insert_log(string log_)
        {
            // Writes one row to the logs table. Apostrophes become asterisks so the message cannot
            // end the quoted literal. update_db creates logs with a unique name column, so a
            // message that has already been logged fails silently and returns 0.
            return excute_query_update_del2("insert into logs(name) values('" + log_.Replace("'", "*") + "');");
        }


        public decimal get_doc_account_pending(string session_id, string user_id, string tr_id, string comp_id)
        {
            // Balances use twice the configured rounding: the minimum round of 5 from
            // get_web_conf2 gives 10 decimal places here.
            int round_ = get_web_conf2("round") * 2;
            decimal bal = 0;
            // Adds up the pending entries of one document for this session and user. An entry
            // whose t_cus_id is the customer counts as -out, any other as in*out, and each is
            // scaled by curr_price/p_curr_price with a zero price treated as 1. For example out
            // 100, curr_price 3.75, p_curr_price 0 on the t_cus side gives -375, which abs turns
            // into 375.
            string sql = string.Format(@"select round(COALESCE(abs (sum(case when (b.t_cus_id=a.id) then -1*b.out*
(case when b.curr_price=0 then 1 else
b.curr_price end )
/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end ) else  (b.in_*b.out*(case when b.curr_price=0 then 1 else
b.curr_price end )/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end )) end)),0),{0}) as _id from  tr_p_temps b, customers a where
(b.cus_id=a.id or b.t_cus_id=a.id) and session_id='" + session_id + "' and user_id='" + user_id + "' and p_id=" + tr_id + " and a.comp_id= " + comp_id + " ", round_);
            // excute_query returns null on failure, so the balance then stays 0; an empty table
            // still yields a number because of COALESCE(…, 0).
            string dt = excute_query(sql);
            if (dt != null)
            {
                bal = decimal.Parse(dt);
            }
            return bal;
        }

        /// <summary>
        /// Same sum as get_doc_account_pending, narrowed with a.id = cash_id to the one cash or
        /// fund account of a daily entry.
        /// </summary>
        public decimal get_doc_account_pending_daily(string session_id, string user_id, string tr_id, string comp_id, string cash_id)
        {
            int round_ = get_web_conf2("round") * 2;
            decimal bal = 0;
            string sql = string.Format(@"select round(COALESCE(abs (sum(case when (b.t_cus_id=a.id) then -1*b.out*
(case when b.curr_price=0 then 1 else
b.curr_price end )
/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end ) else  (b.in_*b.out*(case when b.curr_price=0 then 1 else
b.curr_price end )/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end )) end)),0),{0}) as _id from  tr_p_temps b, customers a where
(b.cus_id=a.id or b.t_cus_id=a.id) and session_id='" + session_id + "' and user_id='" + user_id + "' and p_id=" + tr_id + " and a.comp_id= " + comp_id + " and a.id= "+cash_id, round_);
            string dt = excute_query(sql);

            if (dt != null)
            {
                bal = decimal.Parse(dt);
            }

            return bal;
        }

        /// <summary>
        /// Totals the unsaved bill lines in items_temp for this session and user; tr_id, comp_id
        /// and cash_id do not enter the query.
        /// </summary>
        public decimal get_doc_account_pending_bills(string session_id, string user_id, string tr_id, string comp_id, string cash_id)
        {
            int round_ = get_web_conf2("round") * 2;
            decimal bal = 0;
            // Each line is qty_pr*u_val times a unit amount: price plus cost2, plus the per-unit
            // share of t_val when tax_type_id is -1, minus d_val/u_val. Lines in a currency other
            // than 0 use u_cost2 and are multiplied by curr_price.
            string sql = string.Format(@"select round(COALESCE(sum(b.qty_pr*b.u_val*
(case when b.curr_id=0 then b.price+b.cost2
+(case when b.tax_type_id = -1 then b.tax_type_id * b.t_val else 0 end)/(b.qty_pr*b.u_val)
-b.d_val/b.u_val
else b.curr_price*(b.price+b.u_cost2
+(case when b.tax_type_id = -1 then b.tax_type_id * b.t_val else 0 end)/(b.qty_pr*b.u_val)
-b.d_val/b.u_val) end )),0),{0}) as _id from  items_temp b  where
 session_id='" + session_id + "' and user_id='" + user_id + "'", round_);
            string dt = excute_query(sql);

            if (dt != null)
            {
                bal = decimal.Parse(dt);
            }

            return bal;
        }

        /// <summary>
        /// Same signed and scaled sum as get_doc_account_pending, but over saved transactions with
        /// b.in = -1 and tr_type 6 for the given p_id, not over the temporary table.
        /// </summary>
        public decimal get_doc_account_pending_doc_out(string session_id, string user_id, string tr_id, string comp_id)
        {
            int round_ = get_web_conf2("round") * 2;
            decimal bal = 0;
            string sql = string.Format(@"select round(COALESCE(abs (sum(case when (b.t_cus_id=a.id) then -1*b.out*
(case when b.curr_price=0 then 1 else
b.curr_price end )
/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end ) else  (b.in*b.out*(case when b.curr_price=0 then 1 else
b.curr_price end )/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end )) end)),0),{0}) as _id from  transactions b, customers a where
(b.cus_id=a.id or b.t_cus_id=a.id)  and user_id=" + user_id + " and p_id=" + tr_id + " and a.comp_id= " + comp_id + " and b.in=-1 and b.tr_type=6 ", round_);
            string dt = excute_query(sql);
            if (dt != null)
            {
                bal = decimal.Parse(dt);
            }
            return bal;
        }

        /// <summary>
        /// Saved-document sum limited to rows with bill_id = -2 and to the given cash account.
        /// </summary>
        public decimal get_doc_account_pending_doc_out_daily(string session_id, string user_id, string tr_id, string comp_id, string cash_id)
        {
            int round_ = get_web_conf2("round") * 2;
            decimal bal = 0;
            string sql = string.Format(@"select round(COALESCE(abs (sum(case when (b.t_cus_id=a.id) then -1*b.out*
(case when b.curr_price=0 then 1 else
b.curr_price end )
/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end ) else  (b.in*b.out*(case when b.curr_price=0 then 1 else
b.curr_price end )/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end )) end)),0),{0}) as _id from  transactions b, customers a where
(b.cus_id=a.id or b.t_cus_id=a.id)  and user_id=" + user_id + " and p_id=" + tr_id + " and a.comp_id= " + comp_id + " and b.bill_id=-2 and a.id= " + cash_id, round_);
            string dt = excute_query(sql);

            if (dt != null)
            {
                bal = decimal.Parse(dt);
            }

            return bal;
        }

        /// <summary>
        /// Unlike the other document sums, this one has no abs, so the sign of the net amount is
        /// kept. It filters on bill_id equal to tr_id instead of p_id.
        /// </summary>
        public decimal get_doc_account_pending_doc_out_bill(string session_id, string user_id, string tr_id, string comp_id, string cash_id)
        {
            int round_ = get_web_conf2("round") * 2;
            decimal bal = 0;
            string sql = string.Format(@"select round(COALESCE( (sum(case when (b.t_cus_id=a.id) then -1*b.out*
(case when b.curr_price=0 then 1 else
b.curr_price end )
/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end ) else  (b.in*b.out*(case when b.curr_price=0 then 1 else
b.curr_price end )/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end )) end)),0),{0}) as _id from  transactions b, customers a where
(b.cus_id=a.id or b.t_cus_id=a.id)  and user_id=" + user_id + " and bill_id=" + tr_id + " and a.comp_id= " + comp_id + " and b.bill_id>0 and a.id= " + cash_id, round_);
            string dt = excute_query(sql);

            if (dt != null)
            {
                bal = decimal.Parse(dt);
            }

            return bal;
        }


       

        /// <summary>
        /// Net balance of one customer in one currency from cus_tr_curr_view, rounded to
        /// numeric(28,10).
        /// </summary>
        public decimal get_account_bal(string cus_id, string comp_id, string curr_id)
        {
            decimal bal = 0;

            // Each row's signed value is -out when t_cus_id equals b_id, otherwise in*out. N is
            // the absolute sum of the negative values, P that of the positive ones, and the result
            // is (N - P) * -1, which equals P - N. Entries of +500 and -200 give (200 - 500) * -1
            // = 300.
            string sql = @"select  ( (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else     
                   (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else     
                        (a.in * a.out) end)  end )),0)   
                            -COALESCE(abs(sum(case when(case when(a.t_cus_id = a.b_id) then - 1 * a.out else
                (a.in * a.out) end)>= 0 then(case when(a.t_cus_id = a.b_id) then - 1 * a.out else
                (a.in * a.out) end) else 0 end )),0)) *-1)::numeric(28,10)
                   AS f2
     FROM cus_tr_curr_view a
   where  a.a_id is not null
and a.comp_id = '" + comp_id + "' and a.b_id = '" + cus_id + "' and d_id = '" + curr_id + "' ";
            string dt = excute_query(sql);
            if (dt != null)
            {
                bal = decimal.Parse(dt);
            }
            return bal;
        }
        /// <summary>
        /// Writes the black-list outcome for the current machine key into hd_valid.f3: 1 stores the
        /// FAILED marker, any other value the other marker, each followed by the key and passed
        /// through Encrypt.EncryptString. It does nothing while imei is empty, so read_imei must
        /// run first.
        /// </summary>
        public void set_block_status(int block_)
        {
            if (imei == null || imei == "" || imei.Length == 0)
            {
                return;
            }
            string str = "";
            if (block_ == 1)
            {
                str = "FAILED" + imei;

            }
            else
            {
                str = "SUCESS" + imei;

            }
            excute_query(string.Format(@"update  hd_valid set f3='{0}' where f1='{1}'"
            , Encrypt.EncryptString(str), imei));
            // block_done is set after the update is attempted whatever its result, since
            // excute_query only records a failure in the log.
            block_done = true;
        }


        /// <summary>
        /// Licence test for this machine: it needs an hd_valid row for the key, must not find a
        /// blocked marker in f3, and the stored end date must be today or later. It returns false
        /// as soon as any of these fails.
        /// </summary>
        public bool check_lisence()
        {
            bool lisence_ = false;
            // read_imei must fill the static key before it is used in the lookup below.
            read_imei();
            DataTable dt = Get_Data(@"select f2,f3 from hd_valid where f1='" + imei + "' ");
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            // f2 holds the encrypted end date; the decrypted text is kept in act_end_date and also
            // inserted into the date comparison below.
            string end_date = Encrypt.DecryptString(dt.Rows[0]["f2"].ToString());
            act_end_date = end_date;
            string str = Encrypt.DecryptString(dt.Rows[0]["f3"].ToString());
            // The marker written by set_block_status(1) holds both FAILED and the key, so a
            // machine blocked by the black-list service is refused even before its end date.
            if (str.Contains("FAILED") && str.Contains(imei))
            {
                return false;
            }
            // date('now') is evaluated by PostgreSQL as today's date, so the count is 1 while
            // today is on or before the end date and 0 after it; null from a failed query also
            // ends as false.
            string count = excute_query("select count(*) from hd_valid where f1='" + imei + "' and date('now')<=date('" + end_date + "')");
            if (count != null && count != "0")
            {
                lisence_ = true;
            }
            return lisence_;
        }


        /// <summary>
        /// Environment type of the branch's active unit; when no active row exists or the query
        /// fails, excute_query gives null and the default 1 is returned.
        /// </summary>
        public int get_def_env_type(int br_id)
        {
            string ret_ = excute_query("select env_type from z_units where br_id='" + br_id.ToString() + "' and is_active=1");
            if (ret_ != null)
            {
                return int.Parse(ret_);
            }

            return 1;
        }
        /// <summary>
        /// Ordinal, case-insensitive comparison, so "SCSI" equals "scsi" without culture rules.
        /// </summary>
        public static bool compare_str(string str1, string str2)
        {
            return string.Equals(str1, str2, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Builds the machine key from the local disk drives and stores it in the static imei. Once
        /// imei is non-empty later calls only strip spaces, so the key is computed once per
        /// process. The key ends up prefixed with the database name taken from db_.
        /// </summary>
        public void read_imei()
        {
            if (imei != null && imei != "")
            {
                imei = imei.Replace(" ", "");
                return;
            }
            ArrayList arr_imei = new ArrayList();
            ManagementObjectSearcher mSearcher = OperatingSystem.IsWindows() ? new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive") : null; // no disk query off Windows: no machine id, so no licence
            // Rows of hd_exclude name drive interface types to skip; their f1 values are compared
            // after removing the database prefix.
            DataTable dt_exclude = Get_Data("select * from hd_exclude");
            // f1 of the first hd_valid row is the key already stored for this database; with the
            // prefix removed it is compared against each drive so that the stored key is picked
            // again.
            string def_imei = excute_query("select f1 from hd_valid");
            // With db_ "Dsn=shop" the prefix is "shop-", removed here from stored values and added
            // to the final key.
            string str_name = db_.Replace("Dsn=", "") + "-";
            if (def_imei != null)
            {
                def_imei = def_imei.Replace(str_name, "");
            }
            foreach (ManagementObject item in mSearcher?.Get().Cast<ManagementObject>() ?? Enumerable.Empty<ManagementObject>())
            {
                bool exist_flag = false;
                if (dt_exclude != null)
                {
                    exist_flag = false;
                    foreach (DataRow dr in dt_exclude.Rows)
                    {
                        // Only the drive's InterfaceType is compared, so an excluded value skips
                        // every drive of that interface, not one drive.
                        if (compare_str(dr["f1"].ToString().Replace(str_name, ""), item["InterfaceType"].ToString().Replace(" ", "")))
                        {
                            exist_flag = true;
                        }
                    }
                }
                if (!exist_flag)
                {
                    // Key part per drive: InterfaceType-Model-SerialNumber with spaces,
                    // backslashes and ampersands removed. PNPDeviceID stands in when the serial
                    // number is null. A SCSI drive of model "Disk X" with serial "AB 12" gives
                    // "SCSI-DiskX-AB12".
                    string mac_ = item["InterfaceType"].ToString().Trim().Replace(" ", "")
                                    + "-"
                                    + item["Model"].ToString().Trim().Replace(" ", "") + "-"
                                    + (item["SerialNumber"] == null ? item["PNPDeviceID"] : item["SerialNumber"]).ToString().Trim().Replace(" ", "").Replace("\\", "").Replace("&", "");
                    // With no stored key, each drive overwrites imei, so the last drive wins. A
                    // drive matching the stored key selects that key. Non-matching drives are only
                    // collected.
                    if (def_imei == null)
                    {
                        arr_imei.Add(mac_);
                        imei = mac_;
                    }
                    else if (compare_str(def_imei, mac_))
                    {
                        imei = def_imei;
                    }
                    else
                    {
                        arr_imei.Add(mac_);
                    }

                }
            }
            // Reached when a stored key exists but no drive matched: all collected drive keys are
            // joined with "***" into one key.
            if (arr_imei.Count > 0 && imei.Length == 0)
            {

                for (int i = 0; i < arr_imei.Count; i++)
                {
                    imei = (imei.Length == 0 ? "" : imei + "***") + arr_imei[i].ToString();
                }
            }
            imei = imei.Replace(" ", "");
            // The final key always carries the database prefix, so "SCSI-DiskX-AB12" becomes
            // "shop-SCSI-DiskX-AB12".
            if (!imei.StartsWith(str_name))
            {
                imei = db_.Replace("Dsn=", "") + "-" + imei;
            }

        }

        /// <summary>
        /// Counts transactions in the same document (p_id) with this reference number and type; a
        /// non-zero count means the reference is already used there. A failed query returns null
        /// and int.Parse then throws ArgumentNullException.
        /// </summary>
        public int get_doc_tr_id_check2(string bill_no, int tr_type, string tr_id, string comp_id)
        {
            int return_ = 0;
            string sql = "select count(*) from transactions where p_ref_no='" + bill_no?.Replace("'", "''") + "' and tr_type=" + tr_type.ToString() + " and p_id=" + tr_id + " and comp_id=" + comp_id;
            return_ = int.Parse(excute_query(sql));
            return return_;
        }

        /// <summary>
        /// Counts other documents (p_id different from tr_id) of this type that use the same
        /// reference number with the cash account whose name is fund_name; apostrophes in both
        /// texts are doubled.
        /// </summary>
        public int get_doc_tr_id_check3(string bill_no, int tr_type, string tr_id, string fund_name, string comp_id)
        {
            int return_ = 0;
            string sql = "select count(*) from transactions where p_ref_no='" + bill_no?.Replace("'", "''") + "' and tr_type=" + tr_type.ToString() + " and p_id!=" + tr_id + " and comp_id=" + comp_id + " and cash_id=(select id from customers where name='" + fund_name?.Replace("'", "''") + "' and comp_id=" + comp_id + ") ";
            return_ = int.Parse(excute_query(sql));
            return return_;
        }

        /// <summary>
        /// Counts bills of this type in the company that already use this bill_no2; same
        /// null-to-exception behaviour as the other checks.
        /// </summary>
        public int get_bill_tr_id_check2(string bill_no, int tr_type, string comp_id)
        {
            int return_ = 0;
            string sql = "select count(*) from bills where bill_no2='" + bill_no?.Replace("'", "''") + "' and tr_type =" + tr_type.ToString() + "  and comp_id=" + comp_id;
            return_ = int.Parse(excute_query(sql));
            return return_;
        }
        /// <summary>
        /// Same check as get_bill_tr_id_check2 against the bills2 table.
        /// </summary>
        public int get_bill2_tr_id_check2(string bill_no, int tr_type, string comp_id)
        {
            int return_ = 0;
            string sql = "select count(*) from bills2 where bill_no2='" + bill_no?.Replace("'", "''") + "' and tr_type=" + tr_type.ToString() + "  and comp_id=" + comp_id;
            return_ = int.Parse(excute_query(sql));
            return return_;
        }

        /// <summary>
        /// Counts entries of the same document and bill with this reference number.
        /// </summary>
        public int get_doc_tr_id_check(string bill_no, int bill_id, string tr_id, string comp_id)
        {
            int return_ = 0;
            string sql = "select count(*) from transactions where p_ref_no='" + bill_no?.Replace("'", "''") + "' and bill_id=" + bill_id.ToString() + " and p_id=" + tr_id + " and comp_id=" + comp_id;
            return_ = int.Parse(excute_query(sql));
            return return_;
        }
        /// <summary>
        /// Counts entries with this reference and bill in any other document, for detecting a
        /// duplicate elsewhere.
        /// </summary>
        public int get_doc_tr_id_check4(string bill_no, int bill_id, string tr_id, string comp_id)
        {
            int return_ = 0;
            string sql = "select count(*) from transactions where p_ref_no='" + bill_no?.Replace("'", "''") + "' and bill_id=" + bill_id.ToString() + " and p_id!=" + tr_id + " and comp_id=" + comp_id;
            return_ = int.Parse(excute_query(sql));
            return return_;
        }


        /// <summary>
        /// Runs all statements on one connection inside one transaction: 1 after commit, 0 after
        /// any failure, in which case none of the statements take effect. The connection is
        /// disposed by the using block in both cases.
        /// </summary>
        public int ExecuteTransaction(string[] sql_s, UserInfoDto user_ = null)
        {
            int ret_flag = 0;
            using (NpgsqlConnection conn = new NpgsqlConnection(conn_string))
            {
                NpgsqlCommand comm = new NpgsqlCommand();
                NpgsqlTransaction transaction = null;
                comm.Connection = conn;



                try
                {
                    conn.Open();
                    transaction = conn.BeginTransaction();
                    comm.Connection = conn;
                    comm.Transaction = transaction;

                    if (user_ != null)
                    {
                        // set_config with true as the third argument makes audit.user_id local to
                        // this transaction, so database-side audit code in the same transaction
                        // can read the acting user and the setting ends at commit or rollback.
                        string sql_ = "SELECT set_config('audit.user_id', '{0}', true)";
                        sql_ = string.Format(sql_, user_.user_id.ToString());
                        comm.CommandText = sql_;
                        comm.ExecuteNonQuery();
                    }

                    // Statements run in array order on one command, so later ones see the effects
                    // of earlier ones, and the first failure stops the loop.
                    for (int i = 0; i < sql_s.Length; i++)
                    {
                        comm.CommandText = sql_s[i];
                        comm.ExecuteNonQuery();
                    }

                    transaction.Commit();
                    ret_flag = 1;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message + ":" + ex.InnerException);
                    try
                    {
                        // If Open or BeginTransaction failed, transaction is still null and this
                        // throws; the inner catch then writes only the console line, and the
                        // message is neither stored nor logged.
                        transaction.Rollback();
                        error = ex.Message ?? "";
// comm.CommandText still holds the statement that failed, so the log shows which one stopped the
// batch.
insert_log("exe_transaction:" + ex.Message + ":" + comm.CommandText.Replace("'", "*"));
                    }
                    catch
                    {
                        Console.WriteLine("Error:Exception");
                    }

                }
            }
            return ret_flag;

        }

        /// <summary>
        /// Same all-or-nothing batch without the audit user, with a 120-second command timeout for
        /// the cost rebuild statements of recreate_items_calc.
        /// </summary>
        public int ExecuteTransaction_long(string[] sql_s)
        {
            int ret_flag = 0;
            using (NpgsqlConnection conn = new NpgsqlConnection(conn_string))
            {
                NpgsqlCommand comm = new NpgsqlCommand();
                NpgsqlTransaction transaction = null;
                comm.Connection = conn;
comm.CommandTimeout = 120; 

                try
                {
                    conn.Open();
                    transaction = conn.BeginTransaction();
                    comm.Connection = conn;
                    comm.Transaction = transaction;
                    for (int i = 0; i < sql_s.Length; i++)
                    {
                        comm.CommandText = sql_s[i];
                        comm.ExecuteNonQuery();
                    }
                    transaction.Commit();
                    ret_flag = 1;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message + ":" + ex.InnerException);
                    try
                    {
                        transaction.Rollback();
                        error = ex.Message ?? "";
insert_log("exe_transaction:" + ex.Message + ":" + comm.CommandText.Replace("'", "*"));
                    }
                    catch
                    {
                        Console.WriteLine("Error:Exception");
                    }
                }
            }
            return ret_flag;
        }

        /// <summary>
        /// Transactional batch on a connection the caller has already opened; it is left open
        /// afterwards. Failures are rolled back and logged but set no error field.
        /// </summary>
        public int ExecuteTransaction(string[] sql_s, NpgsqlConnection connection)
        {
            int ret_flag = 0;

            NpgsqlCommand comm = new NpgsqlCommand();
            NpgsqlTransaction transaction = null;
            comm.Connection = connection;

            try
            {
                transaction = connection.BeginTransaction();
                comm.Connection = connection;
                comm.Transaction = transaction;
                for (int i = 0; i < sql_s.Length; i++)
                {
                    comm.CommandText = sql_s[i];
                    comm.ExecuteNonQuery();
                }
                transaction.Commit();
                ret_flag = 1;
            }
            catch (Exception ex)
            {
                try
                {
                    transaction.Rollback();
insert_log("exe_transaction:" + ex.Message + ":" + comm.CommandText.Replace("'", "*"));
                }
                catch
                {
                }
            }

            return ret_flag;

        }





        /// <summary>
        /// Runs every &lt;statement&gt; element of an XML file as a separate command on one
        /// connection, with no transaction, so each statement succeeds or fails on its own and
        /// later ones still run.
        /// </summary>
        public void read_xml_file(string file_path)
        {
            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            conn.Open();

            XmlDocument doc = new XmlDocument();
            doc.Load(file_path);

            XmlNodeList nodeList = doc.GetElementsByTagName("statement");

            foreach (XmlNode node in nodeList)
            {
                try
                {
                    // Plain inserts get "on conflict do nothing", so running the same script again
                    // skips rows that already exist instead of failing on them.
                    if (node.InnerText.Trim().StartsWith("insert into ") && !node.InnerText.Trim().Contains("on conflict do nothing"))
                    {
                        // Every semicolon in the statement becomes a space, including any inside
                        // string literals, and one terminator is added after the clause.
                        comm.CommandText = node.InnerText.Replace(";", " ") + " on conflict do nothing;";
                    }
                    else
                    {
                        comm.CommandText = node.InnerText;
                    }
                    comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Failures are logged on the same connection with apostrophes removed from
                        // the statement; any error while logging is ignored.
                        comm.CommandText = "insert into logs(name) values('" + ex.Message + ":" + node.InnerText.Replace("'", "") + "')";
                        comm.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            conn.Close();
        }

        /// <summary>
        /// Reads an embedded resource of this assembly as text. The name must be the manifest name,
        /// namespace plus folder path plus file name, as in upgrade_db's calls.
        /// </summary>
        public string get_resource_content(string resourceName)
        {
            string script_ =  "";
            Assembly assembly =  Assembly.GetExecutingAssembly();
            using( var stream = assembly.GetManifestResourceStream(resourceName))
                {

                // Check if the stream is null (the resource might be missing)
                    if (stream == null)
                    {
                       
                        // A missing resource gives an XML document with one empty statement, so
                        // read_xml_resource finds a single empty statement and no script of
                        // substance runs.
                        return "<sql><statement></statement></sql>";
                    }
                    using (StreamReader reader = new StreamReader(stream))
                    {
                       script_ = reader.ReadToEnd();
                        return script_;
                    }
                }
            
        }
        
        /// <summary>
        /// Same statement runner as read_xml_file, with the XML taken from an embedded resource
        /// through get_resource_content.
        /// </summary>
        public void read_xml_resource(string file_name)
        {
            NpgsqlConnection conn = new NpgsqlConnection(conn_string);
            NpgsqlCommand comm = new NpgsqlCommand();
            comm.Connection = conn;
            conn.Open();

            XmlDocument doc = new XmlDocument();
            
            doc.InnerXml = get_resource_content(file_name);
            XmlNodeList nodeList = doc.GetElementsByTagName("statement");


            foreach (XmlNode node in nodeList)
            {
                try
                {
                    if (node.InnerText.Trim().StartsWith("insert into ") && !node.InnerText.Trim().Contains("on conflict do nothing"))
                    {
                        comm.CommandText = node.InnerText.Replace(";", " ") + " on conflict do nothing;";
                    }
                    else
                    {
                        comm.CommandText = node.InnerText;
                    }
                    comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    try
                    {
                        comm.CommandText = "insert into logs(name) values('" + ex.Message + ":" + node.InnerText.Replace("'", "") + "')";
                        comm.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            conn.Close();
        }
        /// <summary>
        /// Runs a text resource as one transaction: 1 when every statement commits, 0 after the
        /// first failure, which rolls back all of them.
        /// </summary>
        public int read_TXT_resource(string file_name)
        {
            int ret_flag = 0;
            using (NpgsqlConnection conn = new NpgsqlConnection(conn_string))
            {
                NpgsqlCommand comm = new NpgsqlCommand();
                NpgsqlTransaction transaction = null;
                comm.Connection = conn;

                conn.Open();
                transaction = conn.BeginTransaction();
                comm.Transaction = transaction;
                var script_  =get_resource_content(file_name);
                // Statements are separated by a double semicolon, so a single semicolon inside a
                // statement does not split it.
                string[] sql_s = script_.Split(new string[] { ";;" }, StringSplitOptions.None);
                string yyyy_ = DateTime.Now.Year.ToString();
                string sql_ = "";
                try
                {
                    for (int i = 0; i < sql_s.Length; i++)
                    {
                        string stmt_ = sql_s[i];
                        if (stmt_.Trim().StartsWith("insert into ") && !stmt_.Trim().Contains("on conflict do nothing"))
                        {
                            stmt_ = stmt_.Replace(";", " ") + " on conflict do nothing;";
                        }
                        // The $yyyy token is replaced with the current four-digit year before the
                        // statement runs.
                        if (stmt_.Contains("$yyyy"))
                        {
                            comm.CommandText = stmt_.Replace("$yyyy", yyyy_);
                        }
                        else
                        {
                            comm.CommandText = stmt_;
                        }
                        sql_ = comm.CommandText;
                        // Only exactly empty pieces are skipped, such as the one after a trailing
                        // ";;"; a piece made only of whitespace is still sent.
                        if (sql_.Length != 0)
                        {
                            comm.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                    ret_flag = 1;
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    Console.WriteLine($"ERROR:{ex.Message}:{ex.InnerException}:{sql_}:{sql_s.Length}");

                }
            }
            return ret_flag;
        }
/// <summary>
/// Re-entry guard for upgrade_db, shared by all instances; update_db reads it afterwards to decide
/// whether the upgrade ran to its end.
/// </summary>
private static bool upgrade_flag = false;
        /// <summary>
        /// Applies the embedded schema scripts and then checks several conditions, re-running the
        /// other all.xml resource when data or structure looks out of date. Setting upgrade_flag
        /// first makes a parallel call return at once; it is cleared at the end.
        /// </summary>
        public void upgrade_db()
        {
            if(upgrade_flag)
                return;

            upgrade_flag = true;
            // Scripts run in this order (base tables, functions, the rest, the tree), each
            // statement on its own, so a failing statement does not stop the others.
            read_xml_resource("PrileRex.sql.sql.xml");
            read_xml_resource("PrileRex.sql.fn.xml");
            read_xml_resource("PrileRex.sql.all.xml");
            read_xml_resource("PrileRex.sql.tree.xml");
            // Counts positive tr_type 1 bills while no transaction touches account -19, then adds
            // items with a non-zero opening quantity times cost while no bill_id -4 item entries
            // exist. ?? "0" turns a failed count into zero.
            int cnt_ = int.Parse(excute_query(@"select count(*) from bills a where tr_type=1 and amount>0 
and 0=(select count(*) from transactions b 
			   where ((cus_id=-19 and t_cus_id is not null) or t_cus_id=-19)
)") ?? "0");
            cnt_ = cnt_ + int.Parse(excute_query(@"SELECT count(*)
FROM items where o_qty*o_cost!=0 and 0=(select count(*) from transactions where item_id!=0 and bill_id=-4)") ?? "0");
            // Either condition re-runs the other all.xml script and rebuilds the cost tables with
            // the bill cost pass, recreate_items_calc(true).
            if (cnt_ > 0)
            {
                read_xml_resource("MohasebWA.sql.all.xml");
                recreate_items_calc();
            }
            // Customers without acc_no, no customer with a br_id, a missing items_op_insert
            // trigger on public.items, or a missing comp_id column in account_tree each re-run the
            // other all.xml script.
            cnt_ = int.Parse(excute_query("select count(*) from customers a where acc_no is null") ?? "0");
            if (cnt_ > 0)
            {
                read_xml_resource("MohasebWA.sql.all.xml");
            }
            cnt_ = int.Parse(excute_query("select count(*) from customers a where br_id is not null") ?? "0");
            if (cnt_ == 0)
            {
                read_xml_resource("MohasebWA.sql.all.xml");
            }
            cnt_ = int.Parse(excute_query(@"SELECT count(*)
FROM pg_trigger
JOIN pg_class ON pg_trigger.tgrelid = pg_class.oid
JOIN pg_namespace ON pg_class.relnamespace = pg_namespace.oid
WHERE tgname = 'items_op_insert'
AND relname = 'items'
  AND nspname = 'public'
  AND NOT tgisinternal") ?? "0");
            if (cnt_ == 0)
            {
                read_xml_resource("MohasebWA.sql.all.xml");
            }
            cnt_ = int.Parse(excute_query(@"SELECT count(*)
FROM information_schema.columns
WHERE table_name = 'account_tree'
  AND column_name = 'comp_id'
  AND table_schema = 'public'") ?? "0");
            if (cnt_ == 0)
            {
                read_xml_resource("MohasebWA.sql.all.xml");
            }
            upgrade_flag = false;
        }
        /// <summary>
        /// Empties the temporary line tables items_temp and tr_p_temps once per lifetime of the
        /// memory cache: the first call stores "first_run" and later calls find it and skip. Any
        /// error is swallowed and the key is not set, so the next call tries again.
        /// </summary>
        public void clear_temp_data(IMemoryCache _cache)
        {
            try
            {
                string first_run = null;
                _cache.TryGetValue("first_run", out first_run);
                if (first_run == null)
                {
                    excute_query_update_del(@"delete from items_temp;");
                    excute_query_update_del(@"delete from tr_p_temps;");
                    _cache.Set<string>("first_run", "1");
                }
            }
            catch (Exception)
            {


            }
        }
        /// <summary>
        /// Per-request maintenance with daily gates held in the memory cache. It first ensures the
        /// log and session tables exist, records the session, and removes entries older than seven
        /// days. It then runs the schema upgrade, the black-list check and the notification fetch
        /// when their cached date is not today.
        /// </summary>
        public void update_db(IMemoryCache _cache)
        {
            string session_id = SessionHelper.GetSessionId();
            // The unique name column makes repeated inserts of the same log text or session id
            // fail or do nothing instead of adding duplicates.
            excute_query_update_del(@"create table if not exists logs(id serial,name text unique,date_ date default date (now()));");
            excute_query_update_del(@"create table if not exists session_id(id serial,name text unique,date_ date default date (now()));");
            excute_query_update_del(string.Format(@"insert into session_id(name) values('{0}') on conflict do nothing",
           session_id));
            // date_ defaults to the insert day, so rows from seven or more days ago are removed on
            // each call.
            excute_query_update_del(@"delete from logs where date_<=date(now())-7;");
            excute_query_update_del(@"delete from session_id where date_<=date(now())-7;");
            // ToShortDateString depends on the current culture; the same text is stored and
            // compared, so the daily gates only need it to be consistent within the process.
            string str_date_now_ = DateTime.Now.ToShortDateString();
            string update_date = null;
            _cache.TryGetValue("update_date", out update_date);
            string db_date = null;
            _cache.TryGetValue("db_date", out db_date);
            string block_date = null;
            _cache.TryGetValue("block_date", out block_date);
            clear_temp_data(_cache);

            // The query selects the name only when it equals app_ver, so app_ver_ is either
            // app_ver or null, and a missing version row forces the upgrade.
            string app_ver_ = excute_query("select name from app_ver where name='" + app_ver + "'");
            if (string.IsNullOrEmpty(db_date) || app_ver_ == null || app_ver_ != app_ver || db_date != str_date_now_)
            {
                upgrade_db();
                
                // upgrade_flag is cleared at the end of a completed upgrade_db, so false here
                // means this call ran it to its end; if another instance was already upgrading,
                // the early return leaves it true and db_date stays uncached.
                if (!upgrade_flag)
                {
                    _cache.Set<string>("db_date", str_date_now_);
                }
                    
            }

            // The black-list check runs when no block_date is cached, when the last check did not
            // finish, or on a new day; a new day also clears block_done so that an earlier success
            // does not count.
            if (block_date == null || !block_done || block_date != str_date_now_)
            {
                if (block_date != str_date_now_)
                {
                    block_done = false;
                }
                read_imei();
                // check_black_list_mac is async and is not awaited here, so block_done is read as
                // soon as the call returns to this method, before any later part of the check has
                // finished.
                check_black_list_mac(imei);
                if (block_done)
                    _cache.Set<string>("block_date", str_date_now_);
            }
            // Same daily pattern for the notification fetch; here update_done is only cleared when
            // a cached date exists and differs from today.
            if (update_date == null || !update_done || update_date != str_date_now_)
            {
                if (update_date != null && update_date != str_date_now_)
                {
                    update_done = false;
                }
                check_app_notify();
                if (update_done)
                    _cache.Set<string>("update_date", DateTime.Now.ToShortDateString());
            }


        }

        /// <summary>
        /// Price from the database function get_item_price for the item, currency, document type,
        /// return flag, reference document, original type, unit name and branch, rounded to the
        /// configured decimals. Argument {8} (the branch) sits before {7} (the rounding) in the
        /// text, matching the function's signature order.
        /// </summary>
        public decimal get_item_price(string item_id, string curr_id, int tr_type, bool is_back, string r_tr_id, int org_tr_type, string unit_name, string r_br_id = "0")
        {
            int round_ = get_web_conf2("round");
            string str_sql_ = string.Format(@"select round(get_item_price({0},{1},{2},{3}
                ,{4},{5},'{6}',{8}),{7})", item_id, curr_id, tr_type, is_back, r_tr_id,
                org_tr_type, unit_name?.Replace("'", "''"), round_, r_br_id);
            decimal item_price = 0;
            // TryParse leaves 0 when the query fails (null) or returns text that is not a number,
            // so a missing price reads as zero.
            decimal.TryParse(excute_query(str_sql_), out item_price);

            return item_price;
        }

        /// <summary>
        /// Tax id and tax type of the first line with this item in the bill; both are null when no
        /// such line exists or the row has fewer than two columns.
        /// </summary>
        public (int? tax_id, int? tax_type_id) get_item_tax(string b_tr_id, string item_id_)
        {
            int? tax_id_ = null;
            int? tax_type_ = null;

            string[] f_s = excute_query_row($@"select tax_id,tax_type_id from bill_transactions where bill_id={b_tr_id} 
                and item_id={item_id_}
                limit 1");
            if (f_s != null && f_s.Length > 1)
            {
                tax_id_ = ExternalService.ToNullableInt(f_s[0]);
                tax_type_ = ExternalService.ToNullableInt(f_s[1]);
            }

            return (tax_id_, tax_type_);

        }

        /// <summary>
        /// Looks up an active item by barcode, ignoring case through lower() on both sides. It
        /// returns id, name, barcode, name and barcode joined, unit id and unit name, or null when
        /// nothing matches.
        /// </summary>
        public string[] get_item_id(string item_name_, string comp_id_)
        {

            string[] return_ = excute_query_row(string.Format(@"select a.id,a.name,b.barcode,a.name||b.barcode name_,b.unit_id unit_id,c.name unit_name
from items a,unit_item b,units c
where a.is_active=1 and a.id=b.item_id and b.unit_id=c.id and a.comp_id={0} 
and  lower(b.barcode) = lower('{1}')  limit  1 ", comp_id_,item_name_?.Replace("'", "''")));

            return return_;
        }
        /// <summary>
        /// Same lookup and columns as get_item_id but by exact, case-sensitive item name.
        /// </summary>
        public string[] get_item_id2(string item_name_, string comp_id_)
        {

            string[] return_ = excute_query_row(string.Format(@"select a.id,a.name,b.barcode,a.name||b.barcode name_,b.unit_id unit_id,c.name unit_name
from items a,unit_item b,units c
where a.is_active=1 and a.id=b.item_id and b.unit_id=c.id and a.comp_id={0} 
and   a.name = '{1}'  limit  1 ", comp_id_,item_name_?.Replace("'", "''")));

            return return_;
        }
        /// <summary>
        /// Customer or account by exact name within the company; returns {id, name} or null.
        /// </summary>
        public string[] get_account_id(string item_name_, string comp_id_)
        {

            string[] return_ = excute_query_row(string.Format(@"select a.id,a.name
from customers a
where a.comp_id={0} 
and   a.name = '{1}'  limit  1 ", comp_id_, item_name_?.Replace("'", "''")));

            return return_;
        }
        /// <summary>
        /// Latest unit cost n_u of the item. Rows are ordered by ctid, the physical row location,
        /// descending, so the row stored last in the table is taken. 0 when there is none.
        /// </summary>
        public double get_item_cost(string item_id)
        {
            string ret_value_ = excute_query(string.Format(
                @" select d.n_u as _id from items_cost_calc d where d.item_id={0} order by d.ctid desc limit 1", item_id));
            if (ret_value_ == null)
            {
                return 0;
            }
            return double.Parse(ret_value_);
        }
        /// <summary>
        /// Latest non-zero unit cost scaled to the named unit and divided by the open-ended rate of
        /// the currency (t_date null). With n_u 2.5, u_val 12 and rate 3.75 the result is
        /// 2.5*12/3.75 = 8. Currency 0 without a rate divides by 1; any other currency without a
        /// rate divides by 0, the query fails and 0 is returned.
        /// </summary>
        public double get_item_cost_adjX(string item_id, string unit_name_, string curr_id_)
        {
            string ret_value_ = excute_query(string.Format(@" select d.n_u*(select a.u_val from unit_item a,units b where a.unit_id=b.id 
                    and a.item_id=" + item_id + " and b.name='" + unit_name_?.Replace("'", "''") + @"' ) 
    /COALESCE((select aa.price as _id from currency_price aa,currency bb
    where aa.curr_id=bb.id and aa.t_date is null and bb.id={1})
    ,(case when {1}=0 then 1 else 0 end )) as _id from items_cost_calc d where d.item_id={0} and d.n_u!=0 order by d.ctid desc limit 1", item_id, curr_id_));
            if (ret_value_ == null)
            {
                return 0;
            }
            return double.Parse(ret_value_);
        }

        /// <summary>
        /// Unit cost as of a date: the latest row on or before date_, skipping tr_type 31 and
        /// adj_id -1 rows, rounded to the configured decimals.
        /// </summary>
        public double get_item_cost(string item_id, string date_, string comp_id_)
        {
            int round_ = get_web_conf2("round");
            string ret_value_ = excute_query(string.Format(@" select round(d.n_u,{3}) as _id from items_cost_calc d,items a where d.item_id=a.id and a.comp_id='{2}' and d.item_id={0}
                  and d.date_<=date('{1}') and tr_type != 31 and adj_id != -1
                   order by d.ctid desc limit 1 ", item_id, date_, comp_id_,round_));
            if (ret_value_ == null)
            {
                return 0;
            }
            return double.Parse(ret_value_);
        }

        /// <summary>
        /// As-of-date cost converted to the unit given by id and to the currency's open rate,
        /// taking only rows that moved a quantity (n_q non-zero).
        /// </summary>
        public double get_item_cost_adj(string item_id, string date_, string comp_id_, string unit_id_, string curr_id_)
        {
            int round_ = get_web_conf2("round");
            string ret_value_ = excute_query(string.Format(@" select round(d.n_u*(select a.u_val from unit_item a,units b where a.unit_id=b.id 
                    and a.item_id=" + item_id + " and b.id=" + unit_id_ + @") 
    /COALESCE((select aa.price as _id from currency_price aa,currency bb
    where aa.curr_id=bb.id and aa.t_date is null and bb.id={3})
    ,(case when {3}=0 then 1 else 0 end ))  ,{4}) as _id from items_cost_calc d,items a where d.item_id=a.id and a.comp_id='{2}' and d.item_id={0}
                  and d.date_<=date('{1}') and d.n_q!=0  and d.tr_type != 31 and d.adj_id != -1
                   order by d.ctid desc limit 1 ", item_id, date_, comp_id_, curr_id_,round_));
            if (ret_value_ == null)
            {
                return 0;
            }
            return double.Parse(ret_value_);
        }
      /// <summary>
      /// Conversion factor of a unit for an item, rounded to twice the configured decimals; 0 when
      /// the item and unit do not match or the item belongs to another company.
      /// </summary>
      public double get_item_u_val(string item_id_, string unit_id_,string comp_id_)
        {
            int round_ = get_web_conf2("round");
            string ret_value_ = excute_query(string.Format(@"select round(a.u_val,{3}*2) as _id 
from unit_item a, units b,items c
where a.unit_id = b.id and a.item_id=c.id and c.comp_id='{2}'
                    and a.item_id={0} and b.id={1} ", item_id_, unit_id_, comp_id_, round_));
            if (ret_value_ == null)
            {
                return 0;
            }
            return double.Parse(ret_value_);
        }
        /// <summary>
        /// Exchange rate on a date: a row matches when the date falls between f_date and t_date,
        /// and an open t_date counts as the date itself. With no matching row 1 is returned, the
        /// same as for the base currency.
        /// </summary>
        public decimal get_currency_price(string curr_id, string date_)
        {


            string ret_value_ = excute_query(string.Format(@" select price::numeric(28,10) from currency_price
		where curr_id={0} and
		date('{1}')
		between f_date and
		COALESCE(t_date,date('{2}'))", curr_id, date_, date_));
            if (ret_value_ == null)
            {
                return 1;
            }
            return decimal.Parse(ret_value_);
        }



        /// <summary>
        /// Number of positive rates valid on the date, used to tell whether a currency has a usable
        /// rate; a failed query gives null, which int.Parse rejects.
        /// </summary>
        public int get_currency_price_cnt(string curr_id, string date_)
        {


            string ret_value_ = excute_query(string.Format(@" select count(*) cnt from currency_price
		where curr_id={0} and  price>0 and
		date('{1}')
		between f_date and
		COALESCE(t_date,date('{2}'))", curr_id, date_, date_));
            
            return int.Parse(ret_value_);
        }






        /// <summary>
        /// Item balances per branch from the database functions get_item_qty, or
        /// get_item_qty_e_date when end_date_flag is set; the latter splits balances by expiry and
        /// fills item_date. Returns null on failure, the same as Get_Data.
        /// </summary>
        public DataTable update_item_qty_balance(int tr_id_, int item_no_, int br_id_, int tr_type_, bool is_back_, bool bill_edit, string user_id, string session_id, bool end_date_flag, string bill_date)
        {
            try
            {
                string str_sql = "";
                if (end_date_flag)
                {
                    str_sql = string.Format(@"SELECT br_id,item_name,item_qty::numeric(28,10) item_qty,COALESCE(item_date::text,'') item_date from get_item_qty_e_date({0}, {1}, {2}, {3}, {4}, {5},{6},'{7}','{8}')  ", tr_id_,
                          item_no_, br_id_, tr_type_, is_back_, bill_edit, user_id, session_id, bill_date);
                }
                else
                {
                    str_sql = string.Format(@"SELECT br_id,item_name,item_qty::numeric(28,10) item_qty,'' item_date  from get_item_qty({0}, {1}, {2}, {3}, {4}, {5},{6},'{7}','{8}') ", tr_id_,
                          item_no_, br_id_, tr_type_, is_back_, bill_edit, user_id, session_id, bill_date);
                }
                // The generated SQL is written to the console on every call.
                Console.WriteLine(str_sql);
                DataTable dt = Get_Data(str_sql);

                return dt;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Async variant that passes eight arguments without bill_date, so it calls the function
        /// versions of that arity; its quantities are not cast to numeric(28,10).
        /// </summary>
        public async Task<DataTable> update_item_qty_balance_Async(int tr_id_, int item_no_, int br_id_, int tr_type_, bool is_back_, bool bill_edit, string user_id, string session_id, bool end_date_flag)
        {
            string str_sql = "";
            if (end_date_flag)
            {
                str_sql = string.Format(@"SELECT br_id,item_name,item_qty,COALESCE(item_date::text,'') item_date from get_item_qty_e_date({0}, {1}, {2}, {3}, {4}, {5},{6},'{7}')  ", tr_id_,
                      item_no_, br_id_, tr_type_, is_back_, bill_edit, user_id, session_id);
            }
            else
            {
                str_sql = string.Format(@"SELECT br_id,item_name,item_qty,'' item_date  from get_item_qty({0}, {1}, {2}, {3}, {4}, {5},{6},'{7}') ", tr_id_,
                      item_no_, br_id_, tr_type_, is_back_, bill_edit, user_id, session_id);
            }
            DataTable dt = await Get_Data_async(str_sql);

            return dt;
        }
        /// <summary>
        /// Next document number as max(p_id)+1. On an empty table max is NULL, NULL+1 stays NULL,
        /// and excute_query returns "".
        /// </summary>
        public string get_doc_tr_id2()
        {
            return excute_query("select max(COALESCE(p_id,0)::numeric)+1  from transactions");
        }

        /// <summary>
        /// Rebuild including the bill cost pass.
        /// </summary>
        public void recreate_items_calc()
        {
            recreate_items_calc(true);
        }
        /// <summary>
        /// Rebuilds the item cost ledger through the database function
        /// recreate_items_cost_calc_optimized2. When cost_ is true it also recomputes each purchase
        /// or returned bill's r_cost from that ledger. recreate_flag makes concurrent calls return
        /// at once.
        /// </summary>
        public void recreate_items_calc(bool cost_)
        {
Console.WriteLine($"***recreate_items_calc:start:{recreate_flag}:{DateTime.Now}");
            if (recreate_flag)
            {
Console.WriteLine("recreate_items_calc:Exit");
                return;
            }

            recreate_flag = true;
Console.WriteLine($"recreate:T1:s:{DateTime.Now}");
            // The ledger function runs first, since the r_cost statements below read
            // items_cost_calc.
            excute_query("select recreate_items_cost_calc_optimized2();");
Console.WriteLine($"recreate:T1:e:{DateTime.Now}");
            string t1_p1 = "";
t1_p1= $@"drop table if exists items_cost_calc_r_cost";
// Work table of cost per bill: outgoing quantity o_q times n_u for sales, incoming quantity i_q
// for returns and returned purchases. Returned sales that reference a bill with a non-zero r_u use
// r_u. A sales line with o_q 3 and n_u 4 adds 12. Bills with any negative rounded n_q are left
// out.
string t1_p2= $@"create table items_cost_calc_r_cost as
select b.bill_id, sum((case when b.is_back=0 or (tr_type=2 and is_back=1)
                then b.o_q else b.i_q end )
*(case when b.is_back=1 and b.tr_type=1   and b.bill_no != 0 and COALESCE(b.r_u,0) != 0 
then b.r_u else  b.n_u end)) r_cost  
                from items_cost_calc b where (tr_type =1 or (tr_type=2 and is_back=1) )
and not exists(select 1 from items_cost_calc c where c.bill_id=b.bill_id and round(c.n_q,7)<0)

				group by b.bill_id";
Console.WriteLine($"recreate:T3:s:{DateTime.Now}");
            // Created outside the transaction; IF NOT EXISTS makes it a no-op after the first run.
            excute_query(@"CREATE INDEX IF NOT EXISTS ix_bills_trtype_isback_id
ON bills(tr_type, is_back, id);");
            string t1 = $@" create index if not exists items_cost_calc_r_bill_id on items_cost_calc_r_cost(bill_id);";
string t2= $@"delete from items_cost_calc_r_cost where r_cost<0";
// Updates at most 5000 bills per run whose stored r_cost differs from the work table by 0.0005 or
// more after rounding to 3 places. SKIP LOCKED leaves bills locked by other sessions for a later
// run.
string t3= $@"WITH 
                target AS (
                  SELECT b.id, r.r_cost
                  FROM bills b
                  JOIN items_cost_calc_r_cost r ON r.bill_id = b.id
                  WHERE (b.tr_type = 1 OR (b.tr_type=2 AND b.is_back=1))
                    AND abs(COALESCE(round(b.r_cost,3),0) - round(r.r_cost,3)) >= 0.0005
                  FOR UPDATE SKIP LOCKED
                  LIMIT 5000
                )
                UPDATE bills b
                SET r_cost = round(t.r_cost,5)
                FROM target t
                WHERE b.id = t.id;
";
// Bills that got no row in the work table but still have a positive r_cost are set back to 0.
string t4 = $@"
update bills set r_cost=0 where (tr_type =1 or (tr_type=2 and is_back=1) )
and r_cost>0 and not exists(select 1 from items_cost_calc_r_cost b where b.bill_id=bills.id )";
string t5 = $@"drop table if exists items_cost_calc_r_cost";
            if (cost_)
            {
                // All r_cost steps run in one transaction with the 120-second timeout, so a
                // failure leaves bills unchanged and the work table is dropped or rolled back with
                // them.
                ExecuteTransaction_long(new string[] { t1_p1,t1_p2, t1,t2,t3 ,t4 ,t5});
Console.WriteLine($"recreate:T3:e:{DateTime.Now}");
            }
            // Cleared after the rebuild so the next call can run; with cost_ false only the ledger
            // function has run.
            recreate_flag = false;
        }
        /// <summary>
        /// Prices the lines of a bills3 document at current branch cost and recomputes its total.
        /// Empty or "0" ids return 0 without touching anything. The ledger is refreshed first
        /// without the bill cost pass.
        /// </summary>
        public int update_cost_order(string tr_id_, string br_id_, int tr_type)
        {

            if (string.IsNullOrEmpty(tr_id_) || tr_id_.Equals("0"))
            {
                return 0;
            }
            recreate_items_calc(false);
            int round_ = get_web_conf2("round");
            // cost_price becomes the branch's latest n_u (excluding adj_id -1 and tr_type 31)
            // divided by the document's currency price, with 0 treated as 1. A missing cost keeps
            // the old sls_u_price. Only lines whose result is above 0 change, and their
            // sls_u_price is reset to 0.
            string sql_1 = string.Format(@"update bill_transactions3 set cost_price=COALESCE((select  round( d.n_u,{2}) /(select (case when a.curr_price=0 then 1 else a.curr_price end ) from bills3 a where a.id={0}) as _id from items_cost_calc d
    where (d.br_id={1} ) 
         and d.rowid=  ( select max(e.rowid) from items_cost_calc e  
                where e.item_id=bill_transactions3.item_id and e.adj_id!= -1 and e.tr_type!=31  and e.br_id={1} )),bill_transactions3.sls_u_price),sls_u_price=0 where bill_id={0} and COALESCE((select  round( d.n_u,{2}) /(select (case when a.curr_price=0 then 1 else a.curr_price end ) from bills3 a where a.id={0}) as _id from items_cost_calc d
    where (d.br_id={1} ) 
         and d.rowid=  ( select max(e.rowid) from items_cost_calc e  
                where e.item_id=bill_transactions3.item_id and e.adj_id!= -1 and e.tr_type!=31  and e.br_id={1} )),bill_transactions3.sls_u_price) >0 ", tr_id_, br_id_, round_);
            // Document amount = sum of cost_price * qty_pr * u_val over its lines plus cost_t; a
            // NULL u_val counts as 1.
            string sql_2 = "update bills3 set amount=(select sum(cost_price*qty_pr*COALESCE(u_val,1)) from bill_transactions3 where bill_id=bills3.id) +cost_t where id=" + tr_id_;
            string sql_3 = "update bills3 set u_val=(select b.u_val from unit_item b where b.item_id=bills3.item_id and b.unit_id=bills3.unit_id  )where tr_type=41 and id=" + tr_id_;
            // For types other than 41 the third statement is a harmless select, so the batch keeps
            // three statements and the same transaction path.
            if (tr_type != 41)
            {
                sql_3 = "select current_date";
            }

            return ExecuteTransaction(new string[] { sql_1, sql_2, sql_3 });
        }
        /// <summary>
        /// Branch whose param1 text equals the given value; a NULL param1 counts as '0'.
        /// </summary>
        public string get_br_id_param1(string param1, string comp_id)
        {
            return excute_query(string.Format(@"select id from branches where comp_id='{0}' and COALESCE(param1::text,'0')='{1}'", comp_id, param1));
        }
        /// <summary>
        /// Unit cost of an item as of a date for a unit name and currency, taken from the last
        /// qualifying ledger row. The branch is tried first, then any branch. It returns 0 when no
        /// row is found or on any failure.
        /// </summary>
        public decimal get_item_cost2(string item_id_, string unit_name_, string curr_id_, string date_, string br_id_, string tr_id_, int tr_type)
        {
            decimal item_cost_ = 0;

            List<ArrayList> return_ = new List<ArrayList>();
            int round_ = get_web_conf2("round");
            string str_sql = "";
            try
            {
// When the bill already has ledger rows of this type (bill_exists non-zero), only rows before the
// bill's last ledger row count, so the bill's own movements do not change the cost it is priced
// with. An empty tr_id_ is treated as 0.
str_sql = @" select  round(d.n_u *(select a.u_val from unit_item a,units b where a.unit_id=b.id 
                    and a.item_id=" + item_id_ + " and b.name='" + unit_name_?.Replace("'", "''") + @"' ) /COALESCE((select aa.price as _id from currency_price aa,currency bb where aa.curr_id=bb.id and '{0}' between aa.f_date and COALESCE( aa.t_date ,'{0}') and bb.id='" + curr_id_ + "'),(case when '" + curr_id_ + "'=0 then 1 else 0 end )), " + round_ + @") as _id from items_cost_calc d where d.date_<=date('{0}') and d.rowid=
  ( select e.rowid from items_cost_calc e where e.date_<=date('{0}') and e.item_id='{1}' and e.br_id='{2}'  and e.adj_id!= -1 and e.tr_type!=31 " + (int.Parse(bill_exists(tr_id_.Length == 0 ? "0" : tr_id_, tr_type)) == 0 ? " " : " and e.rowid<(select f.rowid from items_cost_calc f " +
 " where f.bill_id=" + (tr_id_.Length == 0 ? "0" : tr_id_) + " order by f.rowid desc limit 1 )") + @" order by e.rowid desc limit 1 ) ";

                str_sql = string.Format(str_sql, date_, item_id_, br_id_);
                return_ = excute_query_list(str_sql);
                // No row for the branch: the same query runs without the br_id filter.
                if (return_.Count == 0)
                {
str_sql = @" select round( d.n_u *(select a.u_val from unit_item a,units b where a.unit_id=b.id 
                    and a.item_id=" + item_id_ + " and b.name='" + unit_name_?.Replace("'", "''") + @"' ) /COALESCE((select aa.price as _id from currency_price aa,currency bb where aa.curr_id=bb.id and '{0}' between aa.f_date and COALESCE( aa.t_date ,'{0}') and bb.id='" + curr_id_ + "'),(case when '" + curr_id_ + "'=0 then 1 else 0 end )), " + round_ + @") as _id from items_cost_calc d where d.date_<=date('{0}') and d.rowid=
  ( select e.rowid from items_cost_calc e where e.date_<=date('{0}') and e.item_id='{1}' and e.adj_id!= -1 and e.tr_type!=31 " + (int.Parse(bill_exists(tr_id_.Length == 0 ? "0" : tr_id_, tr_type)) == 0 ? " " : " and e.rowid<(select f.rowid from items_cost_calc f" +
 " where f.bill_id=" + (tr_id_.Length == 0 ? "0" : tr_id_) + " order by f.rowid desc limit 1 )") + @" order by e.rowid desc limit 1 ) ";

                    str_sql = string.Format(str_sql, date_, item_id_);
                    return_ = excute_query_list(str_sql);
                }
                if (return_.Count > 0)
                {
                    // The value is rounded again in C#; Convert.ToDecimal of "" (a SQL NULL)
                    // throws and the catch returns 0.
                    item_cost_ = Math.Round(Convert.ToDecimal(return_[0][0]), round_);
                }
            }
            catch (Exception ex)
            {
                insert_log("ex1:"+ex.Message);
            }
            return item_cost_;
        }
        /// <summary>
        /// Number of ledger rows for the bill and type, as text; an empty id gives "0" without a
        /// query and a failed query gives null.
        /// </summary>
        public string bill_exists(string tr_id_, int tr_type)
        {
            if (tr_id_.Equals(""))
            {
                return "0";
            }
            return excute_query("select count(*) as _id from items_cost_calc where bill_id='" + tr_id_ + "' and tr_type= " + tr_type.ToString());
        }

        /// <summary>
        /// Currencies used by the session's temporary lines, from both curr_id and p_curr_id,
        /// skipping currency 0. UNION removes duplicate pairs, and rows are ordered by currency id
        /// descending.
        /// </summary>
        public DataTable get_tr_currency_list(string bill_id, string usre_id, string session_id)
        {
            DataTable dt_ = Get_Data(string.Format(@"select  a.curr_id as _id,b.name  
          ,a.curr_price price from tr_p_temps a,currency b 
                         where a.bill_id={0} and a.curr_id=b.id and a.curr_id<>0
                    and user_id={1} and session_id='{2}'
                         union
                         select  a.p_curr_id as _id,b.name  ,a.p_curr_price price 
                         from tr_p_temps a,currency b 
                         where a.bill_id={0} and a.p_curr_id=b.id and a.p_curr_id<>0 
            and user_id={1} and session_id='{2}'
                         order by 1 desc ", bill_id, usre_id, session_id));

            return dt_;
        }

        /// <summary>
        /// Replaces the branch's stocktake comparison view in one transaction. The view compares
        /// the book quantity of each item up to inv_date with the quantity counted in stocktake
        /// documents (tr_type 7) within a range of document ids.
        /// </summary>
        public int create_inv_check_view(string br_id, string f_bill_no, string t_bill_no, string inv_date)
        {
            // The view name uses the branch id with dashes turned into underscores: branch "12-3"
            // gives inv_check_v_12_3.
            string str1 = "drop view if EXISTS inv_check_v_" + br_id.Replace("-", "_");
            // Book quantity f3 is incoming i_q minus outgoing o_q, with the direction set by
            // tr_type, is_back and adj_id. diff_qty = counted minus book, so a count of 8 against
            // a book quantity of 10 gives -2. LEAST and GREATEST accept the two document ids in
            // either order.
            string str_ = @" create view inv_check_v_" + br_id.Replace("-", "_") + @" as select aa.id as _id ,aa.f2 br_id,aa._id br_name,aa.id item_id,aa.f1 item_name,COALESCE((select name from units where id=aa.unit_id),'') unit_item,COALESCE(bb.inv_qty,0) inv_qty,COALESCE(aa.f3,0) br_qty,COALESCE(bb.inv_qty,0)-COALESCE(aa.f3,0) diff_qty,aa.item_cost,'' e_date 
 FROM
 (
select c.id , b.name as _id,c.name as f1, b.id f2,
    sum( case when ( (a.tr_type in(2,21,211) and a.is_back=0)  or (a.tr_type=1 and a.is_back=1) 
     or (a.tr_type in(3,31) and a.i_q<>0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4))) then a.i_q else 0 end) - 
    sum( case when ( (a.tr_type in(1,11) and a.is_back=0)  or (a.tr_type=2 and a.is_back=1) 
     or (a.tr_type in(3,31) and a.o_q<>0) or (a.tr_type=4 and a.adj_id not in(2,4))) then a.o_q else 0 end) f3,c.unit_id
,(select d.n_u from items_cost_calc d where d.rowid=( select max(e.rowid) from items_cost_calc e where e.item_id=a.item_id and e.br_id=a.br_id  and e.date_=max(a.date_))) item_cost    from items_cost_calc a,branches b,items c 
     where a.br_id=b.id and a.item_id=c.id 
 and b.id='" + br_id + "'  and date(a.date_)<=date('" + inv_date + @"')  group by c.id,c.name,a.item_id,b.id,a.br_id,b.name  )  aa left join  (  select   b.item_id as item_id,a.br_id as br_id ,  sum(b.qty_pr*b.u_val*b.c_val) inv_qty  from bills2 a,bill_transactions2_v b,items_v c  where a.id=b.bill_id and b.item_id=c.id  and a.tr_type =7 and a.id BETWEEN  LEAST(" + f_bill_no + " , " + t_bill_no
+ ") and  GREATEST(" + f_bill_no + " , " + t_bill_no + @") and a.br_id='" + br_id + @"'  group by b.item_id,a.br_id ) bb  on( aa.id=bb.item_id and aa.f2=bb.br_id )";
            // With system setting 25 set to "1", quantities are split by expiry date and the join
            // also matches on e_date; this variant uses BETWEEN f_bill_no AND t_bill_no as given,
            // so the smaller id must come first.
            if (get_sys_conf("25") == "1")
            {
                str_ = @" create view inv_check_v_" + br_id.Replace("-", "_") + @" as select aa.id as _id ,aa.f2 br_id,aa._id br_name,aa.id item_id,aa.f1 item_name,COALESCE((select name from units where id=aa.unit_id),'') unit_item,COALESCE(bb.inv_qty,0) inv_qty,COALESCE(aa.f3,0) br_qty,COALESCE(bb.inv_qty,0)-COALESCE(aa.f3,0) diff_qty,aa.item_cost,aa.e_date
 FROM
 (
select c.id , b.name as _id,c.name as f1, b.id f2,
    sum( case when ( (a.tr_type in(2,21,211) and a.is_back=0)  or (a.tr_type=1 and a.is_back=1) 
     or (a.tr_type in(3,31) and a.i_q<>0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4))) then a.i_q else 0 end) - 
    sum( case when ( (a.tr_type in(1,11) and a.is_back=0)  or (a.tr_type=2 and a.is_back=1) 
     or (a.tr_type in(3,31) and a.o_q<>0) or (a.tr_type=4 and a.adj_id not in(2,4))) then a.o_q else 0 end) f3,c.unit_id
,(select d.n_u from items_cost_calc d where d.rowid=( select max(e.rowid) from items_cost_calc e where e.item_id=a.item_id and e.br_id=a.br_id  and e.date_=max(a.date_))) item_cost,COALESCE(a.e_date::text,'') e_date     from items_cost_calc a,branches b,items c 
     where a.br_id=b.id and a.item_id=c.id 
 and b.id='" + br_id + "'  and date(a.date_)<=date('" + inv_date + @"')  group by c.id,c.name,a.item_id,b.id,a.br_id,b.name,COALESCE(a.e_date::text,'')  )  aa left join  (  select   b.item_id as item_id,a.br_id as br_id ,  sum(b.qty_pr*b.u_val*b.c_val) inv_qty,COALESCE(b.e_date::text,'') e_date  from bills2 a,bill_transactions2_v b,items_v c  where a.id=b.bill_id and b.item_id=c.id  and a.tr_type =7 and a.id BETWEEN " + f_bill_no + " and " + t_bill_no
+ "  and a.br_id='" + br_id + @"'  group by b.item_id,a.br_id,COALESCE(b.e_date::text,'') ) bb  on( aa.id=bb.item_id and aa.f2=bb.br_id and aa.e_date=bb.e_date )";
            }
            return ExecuteTransaction(new string[] { str1, str_ });
        }

        /// <summary>
        /// Counts rows of the branch view whose rounded diff_qty meets the condition text appended
        /// after it, for example "&lt;&gt; 0". The rounding uses get_web_conf, which is parsed
        /// directly with no default of 5.
        /// </summary>
        public int get_inv_check_cnt(string cond_, string br_id)
        {
            int round_ = int.Parse(get_web_conf("round"));
            return int.Parse(excute_query("SELECT count(*) as _id from inv_check_v_" + br_id.Replace("-", "_") + " where round(diff_qty::numeric," + round_.ToString() + ") " + cond_));
        }

        /// <summary>
        /// Takes the next value of the bills id sequence. Each call uses one value, whether or not
        /// a bill is saved with it.
        /// </summary>
        public int get_bill_tr_id()
        {
            return int.Parse(excute_query(@"select nextval(pg_get_serial_sequence('bills','id'))"));
        }



        /// <summary>
        /// Next bill_no2 for one type, return flag and branch: the maximum plus 1, starting at 1
        /// when none exist.
        /// </summary>
        public int get_bill_tr_id(int tr_type, int is_back, string br_id)
        {
            int ret_ = int.Parse(excute_query(string.Format(
                "select COALESCE(max(a.bill_no2),0)+1   as _id from bills a where a.tr_type={0} and a.is_back={1} and a.br_id={2} ", tr_type.ToString(), is_back, br_id)));
            return ret_;
        }
        public DataTable header_info(string comp_id)
        {
            return Get_Data("select name,gsm,address,tax_no,logo from companies where id='" + comp_id + "'");
        }

        /// <summary>
        /// Printable line rows of a bill. Sales use sls_u_price, purchases use cost_price, and
        /// returns are negated. Other types show 0 in amounts, while quantities are still negated
        /// for returns. f2 falls back to the id when bill_no2 is empty, and f4 falls back to param2
        /// when the customer is not found.
        /// </summary>
        public DataTable get_bill_info(string tr_id_)
        {
            string str_sql = @"select a.id _id, f.name f1,( case when COALESCE(a.bill_no2::text,'')='' then a.id else a.bill_no2 end) f2,a.date_::text f3,COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2) f4,c.name f5,(case when a.is_back=0 then b.qty else -1*b.qty end)::numeric(28,10) f6, ((case 
 when a.tr_type=1 and a.is_back=0 then b.qty_pr*b.sls_u_price
 when a.tr_type=1 and a.is_back=1 then -1*b.qty_pr*b.sls_u_price
 when a.tr_type=2 and a.is_back=0 then b.qty_pr*cost_price
 when a.tr_type=2 and a.is_back=1 then -1*b.qty_pr*cost_price
 else 0 end )*b.u_val)::numeric(28,10) f7,d.name f8, round((b.qty*b.d_amount)::numeric,5) f9,a.remarks f10,g.name f11,a.remarks f12 
 ,(select code from units where id=b.unit_id) f13 
 ,((case 
 when a.tr_type=1 and a.is_back=0 then b.sls_u_price
 when a.tr_type=1 and a.is_back=1 then -1*b.sls_u_price
 when a.tr_type=2 and a.is_back=0 then cost_price
 when a.tr_type=2 and a.is_back=1 then -1*cost_price
 else 0 end )*b.u_val)::numeric(28,10) f14
 ,( case when COALESCE(b.remark,'')='' then '' else ' '||b.remark end) f15
 from bills_v a,bill_transactions_v b,items c,currency d,branches f,bill_type g where a.id=b.bill_id and b.item_id=c.id and a.curr_id=d.id 
 and a.br_id=f.id 
 and a.bill_type=g.id
and a.id ={0} ";

            string sql_ = string.Format(str_sql, tr_id_);
            return Get_Data(sql_);
        }

        /// <summary>
        /// Header of one bill with its branch and type name. total adds (cost_price + sls_u_price)
        /// * qty * u_val over the lines plus the tax_type -1 adjustment, rounded to 5 places.
        /// </summary>
        public DataTable get_bill_info2(string tr_id_)
        {
            string str_sql = @"select a.id _id, f.name f1,f.id f2,a.tr_type f3,a.tran_status f4,a.is_back f5,a.bill_no f6,(select name from tran_type where id=a.tr_type) f7,a.remarks f8,'' f9,'' f10,a.d_amount,a.tax_amount,a.amount ,round((select sum((cost_price+sls_u_price)*qty*u_val)  + sum(case when tax_type_id = -1 then tax_type_id * t_val else 0 end)  from bill_transactions b where b.bill_id = a.id)::numeric,5)  total,a.time_  from bills_v a,branches f where  a.br_id=f.id 
and a.id ={0} ";

            string sql_ = string.Format(str_sql, tr_id_);
            return Get_Data(sql_);
        }

        

        /// <summary>
        /// Remarks text for thermal receipts, stored in sys_conf under id 8; null when missing.
        /// </summary>
        public string get_thermal_remarks()
        {
            string remarks_ = "";
            remarks_ = excute_query(@"select value_ from sys_conf where id=8");

            return remarks_;
        }


        /// <summary>
        /// Reads one sys_conf value through excute_query: null when the id is missing, "" when the
        /// value is NULL.
        /// </summary>
        public string get_sys_conf(string conf_id)
        {
            string sql_ = string.Format(@"select value_ from sys_conf where id='{0}' ", conf_id);
            return excute_query(sql_);
        }
        /// <summary>
        /// Same read through excute_query2, with the same null and empty results.
        /// </summary>
        public string get_sys_conf2(string conf_id)
        {
            string sql_ = string.Format(@"select value_ from sys_conf where id='{0}' ", conf_id);
            return excute_query2(sql_);
        }
        /// <summary>
        /// Id of the default tax with the highest id, or null when none is marked default.
        /// </summary>
        public string get_def_tax()
        {
            string sql_ = string.Format(@"select id from tax where is_default=1 order by id desc limit 1 ");
            return excute_query(sql_);
        }

        /// <summary>
        /// Asks the licence service about the device with the given code. It returns without a
        /// request when the ping test fails; the response's count is parsed into a local variable
        /// and every error is swallowed.
        /// </summary>
        public async Task check_mac(string mac, string code)
        {
            try
            {
                if (!check_internet())
                {
                    return;
                }
                var client = new RestClient(get_web_conf3("lic_url"));
                var request = new RestRequest("svc3/v1/imei/{_ID_}/check", Method.Get);
                request.AddParameter("code", code);
                request.AddUrlSegment("_ID_", mac);
                request.RequestFormat = DataFormat.Json;
                int ret_ = -1;
                RestResponse response = await client.ExecuteAsync(request); ;
                if (response.IsSuccessful)
                {
                    try
                    {
                        
                        Valid_Mac v = JsonConvert.DeserializeObject<Valid_Mac>(response.Content);
                        ret_ = v.imei_cnt[0].cnt;
                    }
                    catch (Exception)
                    {
                       
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Reachability test: one ICMP ping with a 32-byte buffer and a one-second timeout to the
        /// host configured under ping_host. Any exception, such as an empty host name, counts as
        /// offline.
        /// </summary>
        public bool check_internet()
        {
            bool check_ = false;
            try
            {
                Ping myPing = new Ping();
                String host = get_web_conf3("ping_host");
                byte[] buffer = new byte[32];
                int timeout = 1000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                if(reply.Status== IPStatus.Success)
                {
                    check_ = true;
                } else
                {
                    check_= false;
                }
            }
            catch (Exception)
            {
                 check_ = false;
            }
            return check_;
        }

        /// <summary>
        /// Asks the licence service whether the device key is black-listed. A count of 1 writes the
        /// blocked marker that check_lisence rejects, 0 writes the other marker, and any error
        /// leaves the state as it was. Nothing is sent when the ping test fails.
        /// </summary>
        public async Task check_black_list_mac(string mac)
        {
            try
            {
                if (!check_internet())
                {
                    return;
                }
                var client = new RestClient(get_web_conf3("lic_url"));
                var request = new RestRequest("inv/v1/black_list/{_ID_}/{_AID_}/check", Method.Get);
                request.AddUrlSegment("_ID_", mac);
                request.AddUrlSegment("_AID_", mac);
                request.AddParameter("app_id", "3");
                request.RequestFormat = DataFormat.Json;
                int ret_ = -1;
                RestResponse response = await client.ExecuteAsync(request); ;
                if (response.IsSuccessful)
                {
                    try
                    {
                        Black_MAC v = JsonConvert.DeserializeObject<Black_MAC>(response.Content);
                        ret_ = v.black_list[0].cnt;
                        // block_done is set once a count has been parsed, even when it is neither
                        // 0 nor 1, so update_db then caches today's block_date.
                        block_done = true;
                        if (ret_ == 1)
                        {
                            set_block_status(ret_);
                            return;
                        }
                        if (ret_ == 0)
                        {
                            set_block_status(ret_);
                        }
                    }
                    catch (Exception ex)
                    {


                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Fetches the latest notice for app id 3 and replaces the whole app_notif table with its
        /// first message in one transaction; update_done is set only after that transaction
        /// commits.
        /// </summary>
        public async Task check_app_notify()
        {
            try
            {
                if (!check_internet())
                {
                    return;
                }
                var client = new RestClient(get_web_conf3("lic_url"));
                var request = new RestRequest("inv/v1/imei/notify/{_ID_}", Method.Get);
                request.AddUrlSegment("_ID_", "3");
                request.RequestFormat = DataFormat.Json;

                RestResponse response = await client.ExecuteAsync(request); ;
                if (response.IsSuccessful)
                {
                    try
                    {
                        dynamic v = JsonConvert.DeserializeObject(response.Content);
                        if (v.error == false)
                        {
                            // Only the first message is stored. Each field is converted to text
                            // with apostrophes doubled before it is placed into the insert, and
                            // missing fields become empty values.
                            dynamic m_ = v.messages[0];
                            string[] sql_= new string[] { "delete from app_notif", string.Format(@"insert into app_notif(id,app_id,ver,url,remarks,
action_type,action_det,date_) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                                ((object)m_.id)?.ToString().Replace("'", "''"),
                                ((object)m_.app_id)?.ToString().Replace("'", "''"),
                                ((object)m_.ver)?.ToString().Replace("'", "''"),
                                ((object)m_.url)?.ToString().Replace("'", "''"),
                                ((object)m_.remarks)?.ToString().Replace("'", "''"),
                                ((object)m_.action_type)?.ToString().Replace("'", "''"),
                                ((object)m_.action_det)?.ToString().Replace("'", "''"),
                                ((object)m_.date_)?.ToString().Replace("'", "''")) };
                             int ret_= ExecuteTransaction(sql_);
                            if (ret_ > 0)
                            {
                                update_done = true;
                            }
                        }


                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Posts a registration request with the customer's name and phone and the device key, sent
        /// both as imei and aid. It returns true only when a response was parsed and its error flag
        /// is false, and false when offline or on any failure.
        /// </summary>
        public bool send_request(string mac, string cus_name, string cus_gsm)
        {
            bool ret_ = false;

            try
            {
                if (!check_internet())
                {
                    return false;
                }
                var client = new RestClient(get_web_conf3("lic_url"));
                var request = new RestRequest("inv/v1/imei/request", Method.Post);
                request.AddParameter("name", cus_name);
                request.AddParameter("phone", cus_gsm);
                request.AddParameter("country", "PC");
                request.AddParameter("imei", mac);
                request.AddParameter("aid", mac);
                request.AddParameter("app_id", "3");
                request.AddParameter("email", "");
                request.AddParameter("user_reply", "");
                request.RequestFormat = DataFormat.Json;
                try
                {
                    RestResponse response = client.Execute(request);
                    Valid_Request v = JsonConvert.DeserializeObject<Valid_Request>(response.Content);
                    if (v.error)
                    {
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    ret_ = false;
                }

            }
            catch (Exception ex)
            {
                ret_ = false;
            }
            return ret_;
        }





        /// <summary>
        /// Activation status of the device key: "-1" when the ping test fails, "0" when the service
        /// reports no record or the response cannot be read, otherwise the t_date text sent by the
        /// service.
        /// </summary>
        public async Task<string> check_activation(string mac)
        {
            string t_date = "0";
            try
            {
                if (!check_internet())
                {
                    return "-1";
                }
                var client = new RestClient(get_web_conf3("lic_url"));
                var request = new RestRequest("inv/v1/imei/{_ID_}/check2", Method.Get);
                request.AddUrlSegment("_ID_", mac);
                request.AddParameter("imei", mac);
                request.AddParameter("app_id", "3");
                request.AddParameter("user_reply", "");
                request.RequestFormat = DataFormat.Json;
                int cnt_ = 0;
                try
                {
                    RestResponse response = await client.ExecuteAsync(request); ;
                    dynamic v = JsonConvert.DeserializeObject(response.Content);
                    cnt_ = v.imei_cnt[0].cnt;
                    if (cnt_ == 0)
                    {
                        return "0";
                    }
                    t_date = v.imei_cnt[0].t_date;
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {

            }
            return t_date;
        }





        /// <summary>
        /// Human-readable size. The group index is the base-1024 logarithm cut to an integer: 1536
        /// gives log 1.06, so group 1, 1536/1024 = 1.5 and "1.5 kB". Sizes of 0 or less return "0".
        /// </summary>
        public static string readableFileSize(long size)
        {
            if (size <= 0) return "0";
            string[] units = new string[] { "B", "kB", "MB", "GB", "TB" };
            int digitGroups = (int)(Math.Log10(size) / Math.Log10(1024));
            return (size / Math.Pow(1024, digitGroups)).ToString("0.##") + " " + units[digitGroups];
        }



        /// <summary>
        /// Loads the header lines from a fixed file. Fewer than three lines, or a failed read,
        /// leaves four single-space lines; after a failed read the file is also written with four
        /// blank lines in UTF-16.
        /// </summary>
        public static void read_headers()
        {
            try
            {

                header_s = File.ReadAllLines("C:\\dbm\\header.txt");
                if (header_s.Length < 3)
                {
                    header_s = new string[] { " ", " ", " ", " " };
                }
            }
            catch
            {
                header_s = new string[] { " ", " ", " ", " " };
                File.WriteAllText("C:\\dbm\\header.txt", " \n \n \n \n", Encoding.Unicode);

            }
        }
        /// <summary>
        /// Abort callback required by GetThumbnailImage; returning false lets the thumbnail always
        /// finish.
        /// </summary>
        public static bool ThumbnailCallback()
        {
            return false;
        }
        /// <summary>
        /// Makes a square thumbnail of size_ pixels from the file named logo in the fixed folder,
        /// or from the icon associated with the running assembly when that file does not exist, and
        /// stores it in myThumbnail.
        /// </summary>
        public static void read_logo(int size_)
        {
            string appdata_path_ = @"C:\dbm";
            var path = Path.Combine(appdata_path_, "logo");
            if (File.Exists(path))
            {
                Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                Bitmap myBitmap = new Bitmap(path);
                myThumbnail = myBitmap.GetThumbnailImage(size_, size_, myCallback,
                IntPtr.Zero);
            }
            else
            {
                System.Drawing.Icon iconForFile = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
                Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                Bitmap myBitmap = new Bitmap(iconForFile.ToBitmap());
                myThumbnail = myBitmap.GetThumbnailImage(size_, size_, myCallback,
                IntPtr.Zero);
            }
        }

        /// <summary>
        /// Today's date as yyyy-MM-dd with a fixed culture, so the text is a valid PostgreSQL date
        /// literal whatever the machine's culture.
        /// </summary>
        public static string date_now()
        {
            DateTime dt_ = DateTime.Now.Date;
            return dt_.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
        }
        public string get_web_conf(string param_name)
        {
            return ConfigAccessor.GetConfigValue(param_name);
        }
        /// <summary>
        /// Integer setting with a default of 5 when the value is missing or not a number. For
        /// "round" a value below 5 is raised to 5: a configured 2 gives 5, while 8 stays 8.
        /// </summary>
        public static int get_web_conf2(string param_name)
        {
            int ret_ = 5; //precession 28,5     28-(23+5) =0
            try
            {
                ret_ = int.Parse(ConfigAccessor.GetConfigValue(param_name));
                if (ret_ < 5 && param_name == "round")
                {
                    ret_ = 5;
                }
            }
            catch
            {

            }
            return ret_;
        }
        /// <summary>
        /// Setting text, or "" when reading it throws; the licence and ping methods take their URL
        /// and host from here.
        /// </summary>
        public static string get_web_conf3(string param_name)
        {
            string ret_ = "";
            try
            {
                ret_ = ConfigAccessor.GetConfigValue(param_name);
            }
            catch { }
            return ret_;
        }

        /// <summary>
        /// Appends the time, message and stack trace to App_Data/UploadTemp/Errors.txt under the
        /// current directory, creating the folder when needed.
        /// </summary>
        public static void WriteErrorToFile(Exception exception)
        {

            string path = Path.Combine(Directory.GetCurrentDirectory(), "App_Data/UploadTemp", "Errors.txt");
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            using (StreamWriter sw = new StreamWriter(path, true))
            {
                sw.WriteLine(DateTime.Now.ToString() + " - " + exception.Message);
                sw.WriteLine(exception.StackTrace);
            }

        }

        /// <summary>
        /// Same append target as the exception overload, with the time and a plain message only.
        /// </summary>
        public static void WriteErrorToFile(string log_)
        {
            string path = Path.Combine(Directory.GetCurrentDirectory(), "App_Data/UploadTemp", "Errors.txt");
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            using (StreamWriter sw = new StreamWriter(path, true))
            {
                sw.WriteLine(DateTime.Now.ToString() + " - " + log_);
            }

        }
        /// <summary>
        /// Writes a PDF to the response. The type argument sets the Content-Disposition type (for
        /// example inline or attachment), and the file name gets ".pdf" added. Clients may cache it
        /// privately for 60 seconds, and the write blocks until the body is written.
        /// </summary>
        public static void WriteResponse(HttpResponse response, byte[] filearray, string type, string filename_)
        {

            response.Headers["Cache-Control"] = "private, max-age=60";
            response.ContentType = "application/pdf";
            var disposition = new System.Net.Mime.ContentDisposition();
            disposition.FileName = filename_ + ".pdf";
            disposition.DispositionType = type;

            response.Headers.Append("Content-Disposition", disposition.ToString());
            response.Body.WriteAsync(filearray, 0, filearray.Length).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Tag-length-value encoding of a text: one tag byte, one length byte, then the UTF-8
        /// bytes. TLV(1, "ABC") gives 01 03 41 42 43. The length byte counts UTF-8 bytes, so a
        /// two-byte character adds 2.
        /// </summary>
        public byte[] TLV(int tag, string value_)
        {
            Console.WriteLine($"TLV:{tag}:{value_}");
   UTF8Encoding enc = new UTF8Encoding();

            byte[] arr = null;
            try
            {
              // The length goes into a single byte; the cast keeps only the low eight bits of the
              // count.
              arr = new byte[2] { (byte)tag, (byte)enc.GetBytes(value_).Length }; 
            }
            catch(Exception ex)
            {

            }
            byte[] out_ = new byte[0];

            out_ = append_bytes(arr,enc.GetBytes(value_));

            return out_;
        }
        /// <summary>
        /// Byte-array variant of TLV: tag byte, one length byte and the bytes as given.
        /// </summary>
        public byte[] TLV(int tag, byte[] value_)
        {
            UTF8Encoding enc = new UTF8Encoding();

            byte[] arr = null;
            try
            {
              arr = new byte[2] { (byte)tag, (byte)value_.Length };
            }
            catch (Exception ex)
            {

            }
            byte[] out_ = new byte[0];

            out_ = append_bytes(arr, value_);

            return out_;
        }
        
        /// <summary>
        /// Joins the arrays in argument order into one array sized by the sum of their lengths;
        /// each is copied at the running offset.
        /// </summary>
        public byte[] append_bytes(params byte[][] arrays)
        {
            byte[] rv = new byte[arrays.Sum(a => a.Length)];
            int offset = 0;
            foreach (byte[] array in arrays)
            {
                System.Buffer.BlockCopy(array, 0, rv, offset, array.Length);
                offset += array.Length;
            }
            return rv;
        }
        /// <summary>
        /// Returns the stored QR bytes of a bill, decoded from the base64 qr column. When qr is
        /// empty and ExternalService.check_bill_unit_flag returns 0, it first runs
        /// Create_ubl_simple for the bill and then calls itself again so the row is read once more.
        /// It returns null when the bill is not found, or when qr is empty and the flag is
        /// non-zero.
        /// </summary>
        public byte[] generate_qr(string comp_id_, string bill_id_, string tr_type_)
        {
            byte[] qr_ = null;
            string str_sql = string.Format(@"select a.id bill_id,a.date_::text||' '|| 
a.time_ date_time
,b.name comp_name,b.tax_no tax_no,a.amount-a.d_amount tot_amount,a.tax_amount tax_amount
,a.qr qr,a.z_unit_id,a.xml_file,a.br_id

from bills a,companies b
where a.comp_id=b.id and a.id={0} and a.tr_type={1} and b.id={2}", bill_id_, tr_type_, comp_id_);
            DataTable dt_ = Get_Data(str_sql);

            if (dt_ != null && dt_.Rows.Count > 0)
            {
                if (dt_.Rows[0]["qr"] == null || dt_.Rows[0]["qr"].ToString().Length == 0)
                {
                    if (ExternalService.check_bill_unit_flag(dt_.Rows[0]["bill_id"].ToString(), dt_.Rows[0]["br_id"].ToString()) == 0)
                    {

                        var ff = new ubl_xml();
                        ff.Create_ubl_simple(new UblInputModel(this, int.Parse(dt_.Rows[0]["bill_id"].ToString())));

                        // The recursive call reads the bill row again, so the qr value present
                        // after Create_ubl_simple decides the result.
                        return generate_qr(comp_id_, bill_id_, tr_type_);
                    }

                }
                else
                {
                    byte[] k = Convert.FromBase64String(dt_.Rows[0]["qr"].ToString());
                    qr_ = k;
                }
            }
            return qr_;
        }
        /// <summary>
        /// Invoice lines with tax for a bill. Missing tax_per values are first filled from the tax
        /// table, since the query reads them. Only lines with t_val above 0 are returned, rounded
        /// to 2 places.
        /// </summary>
        public invoice_item[] get_bill_info_items(string comp_id_, string bill_id_, string tr_type_)
        {
excute_query_update_del(@"update bill_transactions 
set tax_per=((select per from tax b where b.id=bill_transactions.tax_id 
and b.tax_type_id=bill_transactions.tax_type_id))
where tax_per is null and bill_id="+bill_id_);
            int round_ = 2;
            // unit_price is (cost_price + sls_u_price) * u_val plus, for tax_type_id -1, the
            // negative t_val spread over qty_pr*u_val. A line of 3 at 10 with t_val 4.5 and type
            // -1 gives 10 - 1.5 = 8.5 per unit and 30 - 4.5 = 25.5 in total; other tax types give
            // 10 and 30.
            string str_sql = string.Format(@"select c.item_id,d.name item_name,
e.name unit_name,c.qty qty,round((((c.cost_price+c.sls_u_price)*c.u_val)
+((case when c.tax_type_id = -1 then c.tax_type_id * c.t_val else 0 end)/(c.qty_pr*c.u_val))

)::numeric(28,10),{3}) unit_price,
round((((c.cost_price+c.sls_u_price)*c.u_val*c.qty)
+((case when c.tax_type_id = -1 then c.tax_type_id * c.t_val else 0 end))

)::numeric(28,10),{3}) total_price
,round(c.t_val,{3}) t_val
,round(c.d_val,{3}) d_val
,round(c.tax_per,{3}) tax_per

from bills a,companies b,bill_transactions c,items d,units e
where a.comp_id=b.id and c.bill_id=a.id 
and c.item_id=d.id and c.unit_id=e.id and c.t_val>0
and a.id={0} and a.tr_type={1} and b.id={2}", bill_id_, tr_type_, comp_id_, round_);
            DataTable dt_ = Get_Data(str_sql);
            // One invoice_item is built per returned row, with every numeric column passed through
            // Convert.ToDecimal of its text.
            invoice_item[] ret_ = new invoice_item[dt_.Rows.Count];
            for (int ix_ = 0; ix_ < dt_.Rows.Count; ix_++)
            {
                ret_[ix_] = new invoice_item(dt_.Rows[ix_]["item_id"].ToString(), dt_.Rows[ix_]["item_name"].ToString(), dt_.Rows[ix_]["unit_name"].ToString(), Convert.ToDecimal(dt_.Rows[ix_]["qty"].ToString()),
                      Convert.ToDecimal(dt_.Rows[ix_]["unit_price"].ToString()),
                    Convert.ToDecimal(dt_.Rows[ix_]["total_price"].ToString()),
                    Convert.ToDecimal(dt_.Rows[ix_]["t_val"].ToString()),
                    Convert.ToDecimal(dt_.Rows[ix_]["tax_per"].ToString()),
                    Convert.ToDecimal(dt_.Rows[ix_]["d_val"].ToString())
                    );
            }
            return ret_;
        }
        /// <summary>
        /// Bill header fields for the e-invoice and QR. date_time joins date and time with "T", and
        /// tax_per is the rate of the lowest tax id used on the lines. Customer fields default to
        /// "" or 0, and unit_auto is 0 when the bill has no z_unit.
        /// </summary>
        public DataTable get_bill_info_qr(string comp_id_, string bill_id_, string tr_type_)
        {
            int round_ = 2;
            string str_sql = string.Format(@"select a.id bill_id,a.date_::text||'T'|| 
a.time_ date_time
,b.name comp_name,b.tax_no tax_no,round(a.amount::numeric,{3}) tot_amount,a.tax_amount tax_amount
,a.time_,round(a.d_amount::numeric,{3}) d_amount,
(select per from tax where id in (select tax_id 
from bill_transactions b where b.bill_id=a.id ) order by id limit 1) tax_per
,COALESCE((select c.vat_no from customers c where c.id=a.cus_id),'') cus_vat_no
,COALESCE((select c.cr_no from customers c where c.id=a.cus_id),'') cus_cr_no
,COALESCE((select c.name from customers c where c.id=a.cus_id),'') cus_name
,COALESCE((select c.address from customers c where c.id=a.cus_id),'') cus_address
,COALESCE((select c.id from customers c where c.id=a.cus_id),0) cus_id
,a.is_back,a.bill_no
,COALESCE(a.remarks,'') remarks,a.bill_no2,b.tax_no,b.cr_no,a.date_::text bill_date
,a.z_unit_id,a.br_id,b.org_name,a.is_back,a.remarks,a.bill_no r_bill_id
,COALESCE((case when a.z_unit_id is null then 0
else (select cc.auto_ from z_units cc where cc.id=a.z_unit_id) end),0) unit_auto
,round(a.curr_price,{3}) curr_price
,(select cc.code_name from currency cc where cc.id=a.curr_id) curr_code

from bills a,companies b
where a.comp_id=b.id and a.id={0} and a.tr_type={1} and b.id={2}", bill_id_, tr_type_, comp_id_, round_);
            DataTable dt_ = Get_Data(str_sql);

            return dt_;

        }

        /// <summary>
        /// Builds the QR payload as nine TLV fields in tag order 1 to 9: company name, tax number,
        /// date and time, total, tax amount, then the four signature values passed in. It returns
        /// null when the table is null or empty.
        /// </summary>
        public byte[] generate_qr2(DataTable dt, string hash_xml, string ECDSA_hash_xml, string pk_key, string ECDSA_cert)
        {
            byte[] qr_ = null;
            if (dt != null && dt.Rows.Count > 0)
            {

                byte[] TLV_1 = TLV(1, dt.Rows[0]["comp_name"].ToString());
                byte[] TLV_2 = TLV(2, dt.Rows[0]["tax_no"].ToString());
                byte[] TLV_3 = TLV(3, dt.Rows[0]["date_time"].ToString());
                // The total goes through decimal.Parse and back to text, so it must be a number in
                // the current culture or an exception is thrown.
                byte[] TLV_4 = TLV(4, decimal.Parse(dt.Rows[0]["tot_amount"].ToString()).ToString());
                byte[] TLV_5 = TLV(5, dt.Rows[0]["tax_amount"].ToString());
                byte[] TLV_6 = TLV(6, hash_xml);
                byte[] TLV_7 = TLV(7, ECDSA_hash_xml);
                byte[] TLV_8 = TLV(8, pk_key);
                byte[] TLV_9 = TLV(9, ECDSA_cert);
                
                qr_ = append_bytes(TLV_1,TLV_2,TLV_3, TLV_4, TLV_5, TLV_6, TLV_7, TLV_8, TLV_9);

            }
            return qr_;
        }
        /// <summary>
        /// Lines of open entries (bill_id -1) whose ids are listed under the given cc_transactions
        /// id. Each row names the counter account other than the fund. The amount is shown as
        /// cr_amount when that account is cus_id and as db_amount when it is t_cus_id.
        /// </summary>
        public DataTable get_cc_open_tr(string tr_id, string comp_id)
        {

            string str_sql = @"select a.id _id, b.id b_id,b.name cus_name,a.date_,
(case when a.cus_id=b.id then a.out else 0 end) cr_amount,
(case when a.t_cus_id=b.id then a.out else 0 end) db_amount
,a.remarks,c.name curr_name,
(select name from customers where id=a.fund_id and comp_id=d.id) fund_name,
(select aa.name from cc_customers aa where aa.id=a.cc_cus_id ) cc_name
from transactions a,customers b,currency c,companies d 
where (a.cus_id=b.id or a.t_cus_id=b.id)
and b.id!=a.fund_id
and b.comp_id=d.id and a.comp_id=d.id
and a.bill_id=-1 
and a.curr_id=c.id  and b.comp_id=" + comp_id + " and a.id in(select tr_id from cc_transactions bb where bb.comp_id=b.comp_id and bb.id=" + tr_id + ")";
            return Get_Data(str_sql);
        }
        /// <summary>
        /// Same layout as get_cc_open_tr for a single transaction id.
        /// </summary>
        public DataTable get_open_tr(string tr_id, string comp_id)
        {

            string str_sql = @"select a.id _id, b.id b_id,b.name cus_name,a.date_,
(case when a.cus_id=b.id then a.out else 0 end) cr_amount,
(case when a.t_cus_id=b.id then a.out else 0 end) db_amount
,a.remarks,c.name curr_name,
(select name from customers where id=a.fund_id and comp_id=d.id) fund_name,
(select aa.name from cc_customers aa where aa.id=a.cc_cus_id ) cc_name
from transactions a,customers b,currency c,companies d 
where (a.cus_id=b.id or a.t_cus_id=b.id)
and b.id!=a.fund_id
and b.comp_id=d.id and a.comp_id=d.id
and a.bill_id=-1 
and a.curr_id=c.id  and b.comp_id=" + comp_id + " and a.id =" + tr_id;
            return Get_Data(str_sql);
        }
        /// <summary>
        /// Hashes a password with ASP.NET Core Identity's PasswordHasher, passing null as the user;
        /// the result holds its own salt and format marker, so it is stored as it is.
        /// </summary>
        public string hash_pwd(string pwd_)
        {
            return new Microsoft.AspNetCore.Identity.PasswordHasher<object>().HashPassword(null, pwd_);
        }

    }
}
