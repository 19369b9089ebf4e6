// Stand-in for DevExtreme's ASP.NET server library (DevExtreme.AspNet.Mvc), written here from the callers,
// since no registry serves it. It does the named work for real: Html.DevExtreme() builders gather their
// options and render a <div id> plus a script that creates the widget with the DevExtreme client library.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;
using DevExtreme.AspNet.Mvc.Builders;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace DevExtreme.AspNet.Mvc
{
    /// <summary>A JavaScript expression, written into the widget options as is.</summary>
    public sealed class JS
    {
        public JS(string expression) { Expression = expression; }
        internal string Expression { get; }

        // A handler given by name is looked up when it runs, so a widget is still created when the page
        // defines the function later (or not at all); any other text is a JavaScript expression.
        internal static JS Handler(string code) =>
            code == null ? null : new JS(Regex.IsMatch(code, @"^\s*[A-Za-z_$][\w$]*\s*$") ? "function(){return " + code.Trim() + ".apply(this,arguments);}" : code);
    }

    /// <summary>A Razor template (<c>@&lt;text&gt;...&lt;/text&gt;</c>); rendered into a client template.</summary>
    public delegate IHtmlContent RazorBlock(object item);

    public static class HtmlHelperExtensions
    {
        public static WidgetFactory DevExtreme(this IHtmlHelper html) => new WidgetFactory(html);
    }

    public sealed class WidgetFactory
    {
        readonly IHtmlHelper _html;
        internal WidgetFactory(IHtmlHelper html) { _html = html; }
        T Root<T>(T b) where T : WidgetBuilder { b.Html = _html; return b; }
        /// <summary>
        /// The factory here offers only eight widgets: DataGrid, Form, Button, SelectBox, TextBox,
        /// CheckBox, Popup and TabPanel. The DevExtreme library's factory has a builder for every
        /// widget, such as TreeList, Chart or Scheduler.
        /// </summary>
        public DataGridBuilder<object> DataGrid() => Root(new DataGridBuilder<object>());
        public DataGridBuilder<T> DataGrid<T>() => Root(new DataGridBuilder<T>());
        public FormBuilder<object> Form() => Root(new FormBuilder<object>());
        public FormBuilder<T> Form<T>() => Root(new FormBuilder<T>());
        public ButtonBuilder Button() => Root(new ButtonBuilder());
        public SelectBoxBuilder SelectBox() => Root(new SelectBoxBuilder());
        public TextBoxBuilder TextBox() => Root(new TextBoxBuilder());
        public CheckBoxBuilder CheckBox() => Root(new CheckBoxBuilder());
        public PopupBuilder Popup() => Root(new PopupBuilder());
        public TabPanelBuilder TabPanel() => Root(new TabPanelBuilder());
    }
}

namespace DevExtreme.AspNet.Mvc.Builders
{
    /// <summary>An object of client options (a widget, or a nested option such as editing or a column).</summary>
    public abstract class OptionsBuilder
    {
        internal readonly Dictionary<string, object> Options = new();

        internal List<object> List(string name)
        {
            if (!(Options.TryGetValue(name, out var v) && v is List<object> l)) Options[name] = l = new List<object>();
            return l;
        }

        internal TB Sub<TB>(string name, Func<TB> make) where TB : OptionsBuilder
        {
            if (!(Options.TryGetValue(name, out var v) && v is TB b)) Options[name] = b = make();
            return b;
        }

        internal Dictionary<string, object> Dict(string name)
        {
            if (!(Options.TryGetValue(name, out var v) && v is Dictionary<string, object> d))
                Options[name] = d = v == null ? new Dictionary<string, object>() : JsWriter.ToDictionary(v);
            return d;
        }
    }

    public abstract class OptionsBuilder<TSelf> : OptionsBuilder where TSelf : OptionsBuilder<TSelf>
    {
        internal TSelf Set(string name, object value) { Options[name] = value; return (TSelf)this; }
        internal TSelf Fn(string name, string js) => Set(name, JS.Handler(js));
        internal TSelf Nest<TB>(string name, Func<TB> make, Action<TB> configure) where TB : OptionsBuilder
        {
            configure?.Invoke(Sub(name, make));
            return (TSelf)this;
        }
    }

    /// <summary>Adds items of one kind to an option array (columns, toolbar items, tabs, summary items...).</summary>
    public sealed class CollectionFactory<TItem> where TItem : OptionsBuilder
    {
        readonly List<object> _list; readonly Func<TItem> _make;
        internal CollectionFactory(List<object> list, Func<TItem> make) { _list = list; _make = make; }
        public TItem Add() { var item = _make(); _list.Add(item); return item; }
    }

    /// <summary>A widget: rendered at the top level of a page, or used as the options of an editor or a toolbar item.</summary>
    public abstract class WidgetBuilder : OptionsBuilder, IHtmlContent
    {
        internal IHtmlHelper Html;
        internal string Id;
        internal abstract string WidgetName { get; }

        internal void SetId(string id)
        {
            Id = id;
            // Used as an editor or a toolbar widget, the id goes on the widget's element.
            if (Html == null) Dict("elementAttr")["id"] = id;
        }

        public void WriteTo(TextWriter writer, HtmlEncoder encoder)
        {
            if (Html == null) throw new InvalidOperationException(WidgetName + " is not a top-level widget.");
            var ctx = RenderContext.Get(Html);
            var topLevel = ctx.Depth == 0;
            if (topLevel) ctx.Templates = new List<string>();
            try
            {
                var js = new JsWriter(ctx, Html, encoder);
                js.Value(Options);
                var options = js.ToString();
                if (topLevel)
                {
                    var id = Id ?? "dx-" + Guid.NewGuid().ToString("N");
                    foreach (var t in ctx.Templates) writer.Write(t);
                    // Created at once, so that the page's own scripts after it (and their ready handlers) find the instance.
                    writer.Write("<div id=\"" + encoder.Encode(id) + "\"></div><script>");
                    if (ctx.Templates.Count > 0) writer.Write("DevExpress.aspnet.setTemplateEngine();");
                    writer.Write("jQuery(" + JsWriter.Str("#" + Regex.Replace(id, @"[^\w-]", @"\$&")) + ")." + WidgetName + "(" + options + ");</script>");
                }
                else
                {
                    // Inside a template: the client template engine renders the element and creates the widget.
                    writer.Write("<%= DevExpress.aspnet.renderComponent(" + JsWriter.Str(WidgetName) + "," + options + ","
                        + (Id == null ? "null" : JsWriter.Str(Id)) + ") %>");
                }
            }
            finally { if (topLevel) ctx.Templates = null; }
        }
    }

    public abstract class WidgetBuilder<TSelf> : WidgetBuilder where TSelf : WidgetBuilder<TSelf>
    {
        internal TSelf Set(string name, object value) { Options[name] = value; return (TSelf)this; }
        internal TSelf Fn(string name, string js) => Set(name, JS.Handler(js));
        internal TSelf Nest<TB>(string name, Func<TB> make, Action<TB> configure) where TB : OptionsBuilder
        {
            configure?.Invoke(Sub(name, make));
            return (TSelf)this;
        }
        internal TSelf Ident(string id) { SetId(id); return (TSelf)this; }
        internal TSelf Attr(string name, object value) { Dict("elementAttr")[name] = value; return (TSelf)this; }
        internal TSelf Attrs(object attributes)
        {
            foreach (var kv in JsWriter.ToDictionary(attributes)) Dict("elementAttr")[kv.Key] = kv.Value;
            return (TSelf)this;
        }
        internal TSelf Source(Func<DataSourceFactory, object> configure) => Set("dataSource", configure(new DataSourceFactory()));
    }

    /// <summary>Per-request render state: template depth and the templates a top-level widget must write before itself.</summary>
    internal sealed class RenderContext
    {
        internal int Depth;
        internal List<string> Templates;

        internal static RenderContext Get(IHtmlHelper html)
        {
            var items = html.ViewContext.HttpContext.Items;
            if (items["DevExtreme.RenderContext"] is not RenderContext c) items["DevExtreme.RenderContext"] = c = new RenderContext();
            return c;
        }
    }

    /// <summary>Writes option values as a JavaScript object literal.</summary>
    internal sealed class JsWriter
    {
        readonly StringBuilder _sb = new();
        readonly RenderContext _ctx;
        readonly IHtmlHelper _html;
        readonly HtmlEncoder _encoder;
        IUrlHelper _url;

        internal JsWriter(RenderContext ctx, IHtmlHelper html, HtmlEncoder encoder) { _ctx = ctx; _html = html; _encoder = encoder; }
        public override string ToString() => _sb.ToString();

        static readonly Newtonsoft.Json.JsonSerializerSettings PlainSettings = new()
        {
            ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
            StringEscapeHandling = Newtonsoft.Json.StringEscapeHandling.EscapeHtml,
        };

        internal void Value(object v)
        {
            switch (v)
            {
                case null: _sb.Append("null"); break;
                case JS js: _sb.Append(js.Expression); break;
                case string s: _sb.Append(Str(s)); break;
                case bool b: _sb.Append(b ? "true" : "false"); break;
                case Enum e: _sb.Append(Str(Camel(e.ToString()))); break;
                case char c: _sb.Append(Str(c.ToString())); break;
                case DateTime d: _sb.Append(Str(d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy'-'MM'-'dd" : "yyyy'-'MM'-'dd'T'HH':'mm':'ss", CultureInfo.InvariantCulture))); break;
                case DateOnly d: _sb.Append(Str(d.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture))); break;
                case RazorBlock rb: _sb.Append(Template(rb)); break;
                case MvcDataSourceBuilder ds: Store(ds); break;
                case OptionsBuilder ob: Object(ob.Options); break;
                case IDictionary d: Object(d.Keys.Cast<object>().Select(k => new KeyValuePair<string, object>(Convert.ToString(k, CultureInfo.InvariantCulture), d[k]))); break;
                case Newtonsoft.Json.Linq.JToken t: _sb.Append(Plain(t)); break;
                case IEnumerable list:
                    _sb.Append('[');
                    var first = true;
                    foreach (var item in list) { if (!first) _sb.Append(','); first = false; Value(item); }
                    _sb.Append(']');
                    break;
                default:
                    var type = v.GetType();
                    if (type.IsPrimitive || v is decimal) _sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
                    else if (IsAnonymous(type)) Object(ToDictionary(v));
                    else _sb.Append(Plain(v));
                    break;
            }
        }

        static string Plain(object v) =>
            Newtonsoft.Json.JsonConvert.SerializeObject(v, PlainSettings).Replace("%", "\\u0025");

        void Object(IEnumerable<KeyValuePair<string, object>> props)
        {
            _sb.Append('{');
            var first = true;
            foreach (var kv in props)
            {
                if (!first) _sb.Append(',');
                first = false;
                _sb.Append(Str(kv.Key)).Append(':');
                Value(kv.Value);
            }
            _sb.Append('}');
        }

        void Store(MvcDataSourceBuilder ds)
        {
            _url ??= _html.ViewContext.HttpContext.RequestServices.GetRequiredService<IUrlHelperFactory>().GetUrlHelper(_html.ViewContext);
            var o = new List<KeyValuePair<string, object>>();
            if (ds.Keys != null) o.Add(new("key", ds.Keys.Length == 1 ? ds.Keys[0] : ds.Keys));
            foreach (var (option, action) in new[] { ("loadUrl", ds.Load), ("insertUrl", ds.Insert), ("updateUrl", ds.Update), ("deleteUrl", ds.Delete) })
                if (action != null) o.Add(new(option, Url(action, ds.ControllerName)));
            if (ds.Params != null) o.Add(new("loadParams", ds.Params));
            _sb.Append("DevExpress.data.AspNet.createStore(");
            Object(o);
            _sb.Append(')');
        }

        string Url(string action, string controller)
        {
            // With no controller named, Url.Action keeps the current route's controller.
            var url = _url.Action(action, controller);
            if (url != null) return url;
            controller ??= _html.ViewContext.RouteData.Values["controller"] as string;
            return "/" + controller + "/" + action;
        }

        string Template(RazorBlock block)
        {
            string markup;
            _ctx.Depth++;
            try
            {
                using var sw = new StringWriter();
                block(null)?.WriteTo(sw, _encoder);
                markup = sw.ToString();
            }
            finally { _ctx.Depth--; }
            // Script tags inside the template would end the template's own script element early.
            markup = Regex.Replace(markup, "</(script)", "<%= \"<\" %>/$1", RegexOptions.IgnoreCase);
            var id = "dxt-" + Guid.NewGuid().ToString("N");
            var script = "<script type=\"text/html\" id=\"" + id + "\">" + markup + "</script>";
            if (_ctx.Templates != null) _ctx.Templates.Add(script);
            return "jQuery(\"#" + id + "\")";
        }

        internal static string Str(string s)
        {
            var sb = new StringBuilder(s.Length + 2).Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        // <, >, & and ' keep the text safe inside a script element; % keeps it safe inside a <% %> template.
                        if (c < ' ' || c == '<' || c == '>' || c == '&' || c == '\'' || c == '%' || c == '\u2028' || c == '\u2029')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        internal static string Camel(string name) => name.Length == 0 ? name : char.ToLowerInvariant(name[0]) + name.Substring(1);

        static bool IsAnonymous(Type t) =>
            t.IsDefined(typeof(CompilerGeneratedAttribute), false) && t.Name.Contains("AnonymousType");

        internal static Dictionary<string, object> ToDictionary(object o)
        {
            if (o is IDictionary<string, object> d) return new Dictionary<string, object>(d);
            if (o is IDictionary nd) return nd.Keys.Cast<object>().ToDictionary(k => Convert.ToString(k, CultureInfo.InvariantCulture), k => nd[k]);
            return o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(o));
        }
    }
}
