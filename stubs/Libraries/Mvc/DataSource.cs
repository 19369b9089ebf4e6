// Stand-in for DevExtreme's ASP.NET server library (DevExtreme.AspNet.Mvc), written here from the callers,
// since no registry serves it. DataSource(ds => ds.Mvc()...) renders for real as
// DevExpress.data.AspNet.createStore({key, loadUrl, insertUrl, updateUrl, deleteUrl, loadParams}),
// the URLs coming from the action names through IUrlHelper.
namespace DevExtreme.AspNet.Mvc.Builders
{
    public sealed class DataSourceFactory
    {
        internal DataSourceFactory() { }
        public MvcDataSourceBuilder Mvc() => new MvcDataSourceBuilder();
    }

    public sealed class MvcDataSourceBuilder
    {
        internal string ControllerName, Load, Insert, Update, Delete;
        internal string[] Keys;
        internal object Params;
        internal MvcDataSourceBuilder() { }

        public MvcDataSourceBuilder Controller(string name) { ControllerName = name; return this; }
        public MvcDataSourceBuilder LoadAction(string name) { Load = name; return this; }
        public MvcDataSourceBuilder InsertAction(string name) { Insert = name; return this; }
        public MvcDataSourceBuilder UpdateAction(string name) { Update = name; return this; }
        public MvcDataSourceBuilder DeleteAction(string name) { Delete = name; return this; }
        public MvcDataSourceBuilder Key(params string[] key) { Keys = key; return this; }
        public MvcDataSourceBuilder LoadParams(object values) { Params = values; return this; }
    }
}
