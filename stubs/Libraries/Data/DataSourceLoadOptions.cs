// Stand-in for DevExtreme's ASP.NET server library (DevExtreme.AspNet.Data / DevExtreme.AspNet.Mvc), written
// here from the callers, since no registry serves it. DataSourceLoadOptions is model-bound for real, by a
// custom IModelBinder, from the query string that DevExpress.data.AspNet.createStore sends.
using System.Collections;
using System.Globalization;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json.Linq;

namespace DevExtreme.AspNet.Data
{
    /// <summary>One sort key: the field (selector) and its direction.</summary>
    public class SortingInfo
    {
        public string Selector { get; set; }
        public bool Desc { get; set; }
    }

    /// <summary>What the client asks of a load: paging, counting, sorting, filtering, searching, selecting.</summary>
    public class DataSourceLoadOptionsBase
    {
        public int Skip { get; set; }
        public int Take { get; set; }
        public bool RequireTotalCount { get; set; }
        public bool IsCountQuery { get; set; }
        public SortingInfo[] Sort { get; set; }
        /// <summary>A DevExtreme filter array: [field, op, value], criteria joined by "and"/"or", or ["!", criterion].</summary>
        public IList Filter { get; set; }
        public string[] SearchExpr { get; set; }
        public string SearchOperation { get; set; }
        public object SearchValue { get; set; }
        public string[] Select { get; set; }
        /// <summary>Compare text in lower case. Left unset, text is compared in lower case only for in-memory sources.</summary>
        public bool? StringToLower { get; set; }
    }
}

namespace DevExtreme.AspNet.Mvc
{
    [ModelBinder(typeof(DataSourceLoadOptionsBinder))]
    public class DataSourceLoadOptions : DataSourceLoadOptionsBase
    {
    }

    /// <summary>Reads the load options from the request values (query string, form, route).</summary>
    internal sealed class DataSourceLoadOptionsBinder : IModelBinder
    {
        public Task BindModelAsync(ModelBindingContext context)
        {
            string Get(string key) => context.ValueProvider.GetValue(key).FirstValue;
            int Int(string key) => int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
            bool Bool(string key) => bool.TryParse(Get(key), out var v) && v;

            var o = new DataSourceLoadOptions
            {
                Skip = Int("skip"),
                Take = Int("take"),
                RequireTotalCount = Bool("requireTotalCount"),
                IsCountQuery = Bool("isCountQuery"),
                SearchOperation = Get("searchOperation"),
                SearchValue = Get("searchValue"),
            };
            var sort = Get("sort");
            if (!string.IsNullOrEmpty(sort))
                o.Sort = JArray.Parse(sort).Select(t => t.Type == JTokenType.String
                    ? new SortingInfo { Selector = (string)t }
                    : new SortingInfo { Selector = (string)t["selector"], Desc = (bool?)t["desc"] ?? false }).ToArray();
            var filter = Get("filter");
            if (!string.IsNullOrEmpty(filter)) o.Filter = FilterValue.Normalize(JToken.Parse(filter)) as IList;
            o.SearchExpr = Names(Get("searchExpr"));
            o.Select = Names(Get("select"));
            context.Result = ModelBindingResult.Success(o);
            return Task.CompletedTask;
        }

        // Either a JSON array of names or a single name.
        static string[] Names(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            if (value.TrimStart().StartsWith("[")) return JArray.Parse(value).Select(t => (string)t).ToArray();
            if (value.TrimStart().StartsWith("\"")) return new[] { (string)JToken.Parse(value) };
            return new[] { value };
        }
    }
}
