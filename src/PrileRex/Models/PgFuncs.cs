/*
 * Maps three database functions in the public schema for use inside EF Core LINQ queries. The
 * bodies throw, so these methods work only when EF translates them to SQL.
 */
using DevExtreme.AspNet.Mvc;
using Microsoft.EntityFrameworkCore;

namespace PrileRex.Models;

public static class PgFuncs
{
    [DbFunction("check_user", "public")]
    public static bool check_user(int r_user_id, int _user_id) => throw new NotSupportedException();
    [DbFunction("get_adj_name", "public")]
    public static string? get_adj_name(int _tr_type, int _adj_id, int _order_id) => throw new NotSupportedException();
    [DbFunction("get_adj_no", "public")]
    public static string? get_adj_no(int _tr_type, int _id) => throw new NotSupportedException();
}
