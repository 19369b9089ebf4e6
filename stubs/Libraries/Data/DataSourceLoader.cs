// Stand-in for DevExtreme's ASP.NET server library (DevExtreme.AspNet.Data), written here from the callers,
// since no registry serves it. DataSourceLoader.Load really filters (DevExtreme filter arrays), searches,
// sorts, counts, pages and selects over an IQueryable with System.Linq.Expressions (so EF translates it)
// or over in-memory rows, typed objects or dictionaries (Dapper rows) alike.
using System.Collections;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using DevExtreme.AspNet.Data.ResponseModel;
using Newtonsoft.Json.Linq;

namespace DevExtreme.AspNet.Data
{
    public static class DataSourceLoader
    {
        public static LoadResult Load<T>(IEnumerable<T> source, DataSourceLoadOptionsBase options) =>
            Load(source as IQueryable<T> ?? source.AsQueryable(), options);

        public static LoadResult Load<T>(IQueryable<T> source, DataSourceLoadOptionsBase options)
        {
            var (query, result) = Prepare(source, options);
            if (query != null) result.Data = Finish(query.ToList(), options);
            return result;
        }

        public static async Task<LoadResult> LoadAsync<T>(IQueryable<T> source, DataSourceLoadOptionsBase options, CancellationToken cancellationToken = default)
        {
            var (query, result) = Prepare(source, options);
            if (query == null) return result;
            var list = new List<T>();
            if (query is IAsyncEnumerable<T> rows)
                await foreach (var row in rows.WithCancellation(cancellationToken)) list.Add(row);
            else list.AddRange(query);
            result.Data = Finish(list, options);
            return result;
        }

        // Filter and search, count, sort and page. A null query means only the count was asked for.
        static (IQueryable<T>, LoadResult) Prepare<T>(IQueryable<T> source, DataSourceLoadOptionsBase o)
        {
            // Grouping and group or total summaries are never applied here, so a result's
            // GroupCount stays -1 and its Summary stays null; the DevExtreme library groups rows
            // and computes summaries when the load options ask for them.
            o ??= new DataSourceLoadOptionsBase();
            var result = new LoadResult();
            var inMemory = source.Provider is EnumerableQuery;
            var lower = o.StringToLower ?? inMemory;
            var p = Expression.Parameter(typeof(T), "x");

            Expression where = null;
            if (o.Filter != null && o.Filter.Count > 0) where = Filters.Build(p, FilterValue.Normalize(o.Filter) as IList, lower);
            if (o.SearchExpr != null && o.SearchExpr.Length > 0 && o.SearchValue != null && !string.IsNullOrEmpty(o.SearchValue.ToString()))
            {
                Expression search = null;
                foreach (var field in o.SearchExpr)
                {
                    var c = Filters.Build(p, new List<object> { field, o.SearchOperation ?? "contains", o.SearchValue }, lower);
                    search = search == null ? c : Expression.OrElse(search, c);
                }
                where = where == null ? search : Expression.AndAlso(where, search);
            }
            var query = where == null ? source : source.Where(Expression.Lambda<Func<T, bool>>(where, p));

            if (o.RequireTotalCount || o.IsCountQuery) result.TotalCount = query.Count();
            if (o.IsCountQuery) return (null, result);

            var first = true;
            foreach (var s in o.Sort ?? Array.Empty<SortingInfo>())
            {
                if (string.IsNullOrEmpty(s.Selector)) continue;
                var key = Filters.Member(p, s.Selector);
                var method = (first ? (s.Desc ? "OrderByDescending" : "OrderBy") : (s.Desc ? "ThenByDescending" : "ThenBy"));
                query = query.Provider.CreateQuery<T>(Expression.Call(typeof(Queryable), method, new[] { typeof(T), key.Type },
                    query.Expression, Expression.Quote(Expression.Lambda(key, p))));
                first = false;
            }
            if (o.Skip > 0) query = query.Skip(o.Skip);
            if (o.Take > 0) query = query.Take(o.Take);
            return (query, result);
        }

        // With "select", each row becomes an object holding only the named fields.
        static IEnumerable Finish<T>(List<T> rows, DataSourceLoadOptionsBase o)
        {
            if (o.Select == null || o.Select.Length == 0) return rows;
            return rows.Select(r => o.Select.ToDictionary(f => f, f => FilterValue.Get(r, f))).ToList();
        }
    }

    /// <summary>Turns DevExtreme filter arrays into LINQ expressions.</summary>
    internal static class Filters
    {
        static readonly MethodInfo MatchMethod = typeof(FilterValue).GetMethod(nameof(FilterValue.Match), BindingFlags.Static | BindingFlags.NonPublic);
        static readonly MethodInfo GetMethod = typeof(FilterValue).GetMethod(nameof(FilterValue.Get), BindingFlags.Static | BindingFlags.NonPublic);
        static readonly MethodInfo ToLower = typeof(string).GetMethod(nameof(string.ToLower), Type.EmptyTypes);
        static readonly MethodInfo CompareStrings = typeof(string).GetMethod(nameof(string.Compare), new[] { typeof(string), typeof(string) });

        internal static Expression Build(ParameterExpression p, IList crit, bool lower)
        {
            if (crit == null || crit.Count == 0) return Expression.Constant(true);
            if (crit[0] is string s0 && s0 == "!") return Expression.Not(Build(p, crit[1] as IList, lower));
            if (crit[0] is IList)
            {
                // A group: criteria joined by "and"/"or" (adjacent criteria mean "and").
                Expression result = null;
                var or = false;
                foreach (var item in crit)
                {
                    if (item is string op) { or = op.Equals("or", StringComparison.OrdinalIgnoreCase); continue; }
                    var e = Build(p, item as IList, lower);
                    result = result == null ? e : or ? Expression.OrElse(result, e) : Expression.AndAlso(result, e);
                }
                return result ?? Expression.Constant(true);
            }
            var field = Convert.ToString(crit[0], CultureInfo.InvariantCulture);
            var operation = crit.Count == 2 ? "=" : Convert.ToString(crit[1], CultureInfo.InvariantCulture).ToLowerInvariant();
            var value = crit.Count == 2 ? crit[1] : crit[2];
            return Compare(Member(p, field), operation, value, lower);
        }

        // x.a.b, null-safe for the inner steps; rows typed as object (dictionaries, dynamic) are read at run time.
        internal static Expression Member(Expression target, string path)
        {
            var e = target;
            var parts = path.Split('.');
            for (var i = 0; i < parts.Length; i++)
            {
                if (e.Type == typeof(object) || typeof(IDictionary<string, object>).IsAssignableFrom(e.Type))
                {
                    e = Expression.Call(GetMethod, Expression.Convert(e, typeof(object)), Expression.Constant(parts[i]));
                    continue;
                }
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
                var member = (MemberInfo)e.Type.GetProperty(parts[i], flags) ?? e.Type.GetField(parts[i], flags)
                    ?? throw new ArgumentException($"'{parts[i]}' is not a member of {e.Type.Name}.");
                Expression next = Expression.MakeMemberAccess(e, member);
                if (i > 0 && !e.Type.IsValueType)
                {
                    var t = next.Type.IsValueType && Nullable.GetUnderlyingType(next.Type) == null ? typeof(Nullable<>).MakeGenericType(next.Type) : next.Type;
                    next = Expression.Condition(Expression.Equal(e, Expression.Constant(null, e.Type)), Expression.Constant(null, t), Expression.Convert(next, t));
                }
                e = next;
            }
            return e;
        }

        static Expression Compare(Expression m, string op, object value, bool lower)
        {
            if (m.Type == typeof(object))
                return Expression.Call(MatchMethod, m, Expression.Constant(op), Expression.Constant(value, typeof(object)), Expression.Constant(lower));
            var isString = m.Type == typeof(string);
            var canBeNull = !m.Type.IsValueType || Nullable.GetUnderlyingType(m.Type) != null;
            Expression notNull = canBeNull ? Expression.NotEqual(m, Expression.Constant(null, m.Type)) : null;
            Expression And(Expression e) => notNull == null ? e : Expression.AndAlso(notNull, e);

            switch (op)
            {
                case "contains": case "notcontains": case "startswith": case "endswith":
                {
                    Expression text = isString ? m : Expression.Call(m, m.Type.GetMethod("ToString", Type.EmptyTypes));
                    var v = FilterValue.Text(value) ?? "";
                    if (lower) { text = Expression.Call(text, ToLower); v = v.ToLowerInvariant(); }
                    var method = op == "startswith" ? "StartsWith" : op == "endswith" ? "EndsWith" : "Contains";
                    var call = And(Expression.Call(text, typeof(string).GetMethod(method, new[] { typeof(string) }), Expression.Constant(v)));
                    return op == "notcontains" ? Expression.Not(call) : call;
                }
                case "=": case "<>": case "<": case ">": case "<=": case ">=":
                {
                    if (value == null)
                    {
                        if (op == "=") return canBeNull ? Expression.Equal(m, Expression.Constant(null, m.Type)) : Expression.Constant(false);
                        if (op == "<>") return canBeNull ? notNull : Expression.Constant(true);
                        return Expression.Constant(false);
                    }
                    if (!FilterValue.TryConvert(value, m.Type, out var converted)) return Expression.Constant(op == "<>");
                    if (isString)
                    {
                        Expression left = m;
                        var right = (string)converted;
                        if (lower) { left = Expression.Call(m, ToLower); right = right.ToLowerInvariant(); }
                        var r = Expression.Constant(right, typeof(string));
                        switch (op)
                        {
                            case "=": return And(Expression.Equal(left, r));
                            case "<>": return Expression.Not(And(Expression.Equal(left, r)));
                            default: return And(Relation(op, Expression.Call(CompareStrings, left, r), Expression.Constant(0)));
                        }
                    }
                    var c = Expression.Constant(converted, m.Type);
                    try
                    {
                        return op switch { "=" => Expression.Equal(m, c), "<>" => Expression.NotEqual(m, c), _ => Relation(op, m, c) };
                    }
                    catch (InvalidOperationException) { return Expression.Constant(false); }
                }
                default:
                    throw new ArgumentException($"Unknown filter operation '{op}'.");
            }
        }

        static Expression Relation(string op, Expression a, Expression b) => op switch
        {
            "<" => Expression.LessThan(a, b),
            ">" => Expression.GreaterThan(a, b),
            "<=" => Expression.LessThanOrEqual(a, b),
            _ => Expression.GreaterThanOrEqual(a, b),
        };
    }

    /// <summary>Filter values: JSON to plain values, conversion to a member's type, and run-time matching.</summary>
    internal static class FilterValue
    {
        static readonly string[] DateFormats =
        {
            "M/d/yyyy", "M/d/yyyy HH:mm:ss", "M/d/yyyy HH:mm:ss.fff", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyy/MM/dd",
        };

        // JSON (Newtonsoft or System.Text.Json) to lists, strings, numbers, booleans and nulls.
        internal static object Normalize(object v)
        {
            switch (v)
            {
                case null: return null;
                case JValue jv: return jv.Value is DateTime d ? d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) : jv.Value;
                case JArray ja: return ja.Select(t => Normalize(t)).ToList();
                case JsonElement je:
                    return je.ValueKind switch
                    {
                        JsonValueKind.Array => je.EnumerateArray().Select(t => Normalize(t)).ToList(),
                        JsonValueKind.String => je.GetString(),
                        JsonValueKind.Number => je.TryGetInt64(out var l) ? l : je.GetDouble(),
                        JsonValueKind.True => true,
                        JsonValueKind.False => false,
                        _ => null,
                    };
                case string s: return s;
                case IList list: return list.Cast<object>().Select(Normalize).ToList();
                default: return v;
            }
        }

        internal static string Text(object v) => v switch
        {
            null => null,
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => v.ToString(),
        };

        internal static bool TryConvert(object v, Type type, out object result)
        {
            result = null;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (v == null) return !type.IsValueType || t != type;
            try
            {
                if (t.IsInstanceOfType(v)) result = v;
                else if (t == typeof(string)) result = Text(v);
                else if (t.IsEnum) result = v is string es ? Enum.Parse(t, es, true) : Enum.ToObject(t, Convert.ChangeType(v, Enum.GetUnderlyingType(t), CultureInfo.InvariantCulture));
                else if (t == typeof(DateTime)) result = Date(v);
                else if (t == typeof(DateOnly)) result = DateOnly.FromDateTime(Date(v));
                else if (t == typeof(DateTimeOffset)) result = new DateTimeOffset(Date(v));
                else if (t == typeof(Guid)) result = Guid.Parse(Text(v));
                else if (t == typeof(bool) && v is string bs) result = bool.Parse(bs);
                else result = Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }

        static DateTime Date(object v) => v is DateTime d ? d
            : DateTime.ParseExact(Text(v), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);

        // A field of a row: dictionary entry (Dapper rows, JSON objects) or property, names matched without regard to case.
        internal static object Get(object row, string name)
        {
            switch (row)
            {
                case null: return null;
                case IDictionary<string, object> d:
                    if (d.TryGetValue(name, out var v)) return v;
                    foreach (var kv in d) if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
                    return null;
                case JObject jo: return Normalize(jo.GetValue(name, StringComparison.OrdinalIgnoreCase));
            }
            object cur = row;
            foreach (var part in name.Split('.'))
            {
                if (cur == null) return null;
                var prop = cur.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                cur = prop != null ? prop.GetValue(cur) : Get(cur as IDictionary<string, object>, part);
            }
            return cur;
        }

        // The filter test for a value known only at run time.
        internal static bool Match(object a, string op, object b, bool lower)
        {
            if (op is "contains" or "notcontains" or "startswith" or "endswith")
            {
                var text = Text(a);
                var part = Text(b) ?? "";
                var cmp = lower ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                var hit = text != null && (op == "startswith" ? text.StartsWith(part, cmp) : op == "endswith" ? text.EndsWith(part, cmp) : text.Contains(part, cmp));
                return op == "notcontains" ? !hit : hit;
            }
            if (a == null || b == null)
                return op == "=" ? a == null && b == null : op == "<>" && !(a == null && b == null);
            int order;
            if (a is string sa)
                order = string.Compare(sa, Text(b), lower ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            else if (TryConvert(b, a.GetType(), out var bc) && a is IComparable ca)
                order = ca.CompareTo(bc);
            else
                order = string.Compare(Text(a), Text(b), lower ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            return op switch
            {
                "=" => order == 0, "<>" => order != 0, "<" => order < 0, ">" => order > 0, "<=" => order <= 0, ">=" => order >= 0,
                _ => throw new ArgumentException($"Unknown filter operation '{op}'."),
            };
        }
    }
}
