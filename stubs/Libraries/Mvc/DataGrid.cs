// Stand-in for DevExtreme's ASP.NET server library (DevExtreme.AspNet.Mvc), written here from the callers,
// since no registry serves it. The DataGrid builder and its nested option builders; each method sets the
// dxDataGrid option of the same (camelCase) name, and the grid renders for real through WidgetBuilder.
using System.Collections;
using System.Linq.Expressions;

namespace DevExtreme.AspNet.Mvc.Builders
{
    public sealed class DataGridBuilder<T> : WidgetBuilder<DataGridBuilder<T>>
    {
        internal DataGridBuilder() { }
        internal override string WidgetName => "dxDataGrid";

        public DataGridBuilder<T> ID(string id) => Ident(id);
        public DataGridBuilder<T> DataSource(Func<DataSourceFactory, object> configure) => Source(configure);
        public DataGridBuilder<T> DataSource(JS store) => Set("dataSource", store);
        public DataGridBuilder<T> Columns(Action<DataGridColumnCollectionFactory<T>> configure) { configure(new DataGridColumnCollectionFactory<T>(List("columns"))); return this; }
        public DataGridBuilder<T> ColumnAutoWidth(bool v) => Set("columnAutoWidth", v);
        public DataGridBuilder<T> Editing(Action<DataGridEditingBuilder<T>> configure) => Nest("editing", () => new DataGridEditingBuilder<T>(), configure);
        public DataGridBuilder<T> Height(string v) => Set("height", v);
        public DataGridBuilder<T> Width(string v) => Set("width", v);
        public DataGridBuilder<T> ShowBorders(bool v) => Set("showBorders", v);
        public DataGridBuilder<T> ShowRowLines(bool v) => Set("showRowLines", v);
        public DataGridBuilder<T> ShowColumnLines(bool v) => Set("showColumnLines", v);
        public DataGridBuilder<T> RtlEnabled(bool v) => Set("rtlEnabled", v);
        public DataGridBuilder<T> ColumnResizingMode(ColumnResizingMode v) => Set("columnResizingMode", v);
        public DataGridBuilder<T> SearchPanel(Action<DataGridSearchPanelBuilder> configure) => Nest("searchPanel", () => new DataGridSearchPanelBuilder(), configure);
        public DataGridBuilder<T> Summary(Action<DataGridSummaryBuilder> configure) => Nest("summary", () => new DataGridSummaryBuilder(), configure);
        public DataGridBuilder<T> LoadPanel(Action<DataGridLoadPanelBuilder> configure) => Nest("loadPanel", () => new DataGridLoadPanelBuilder(), configure);
        public DataGridBuilder<T> Scrolling(Action<DataGridScrollingBuilder> configure) => Nest("scrolling", () => new DataGridScrollingBuilder(), configure);
        public DataGridBuilder<T> Paging(Action<DataGridPagingBuilder> configure) => Nest("paging", () => new DataGridPagingBuilder(), configure);
        public DataGridBuilder<T> Selection(Action<DataGridSelectionBuilder> configure) => Nest("selection", () => new DataGridSelectionBuilder(), configure);
        public DataGridBuilder<T> StateStoring(Action<DataGridStateStoringBuilder> configure) => Nest("stateStoring", () => new DataGridStateStoringBuilder(), configure);
        public DataGridBuilder<T> MasterDetail(Action<DataGridMasterDetailBuilder> configure) => Nest("masterDetail", () => new DataGridMasterDetailBuilder(), configure);
        public DataGridBuilder<T> HeaderFilter(Action<DataGridHeaderFilterBuilder> configure) => Nest("headerFilter", () => new DataGridHeaderFilterBuilder(), configure);
        public DataGridBuilder<T> RemoteOperations(Action<DataGridRemoteOperationsBuilder> configure) => Nest("remoteOperations", () => new DataGridRemoteOperationsBuilder(), configure);
        public DataGridBuilder<T> KeyboardNavigation(Action<DataGridKeyboardNavigationBuilder> configure) => Nest("keyboardNavigation", () => new DataGridKeyboardNavigationBuilder(), configure);
        public DataGridBuilder<T> Toolbar(Action<DataGridToolbarBuilder> configure) => Nest("toolbar", () => new DataGridToolbarBuilder(), configure);
        public DataGridBuilder<T> OnRowUpdating(string handler) => Fn("onRowUpdating", handler);
        public DataGridBuilder<T> OnEditorPreparing(string handler) => Fn("onEditorPreparing", handler);
        public DataGridBuilder<T> OnToolbarPreparing(string handler) => Fn("onToolbarPreparing", handler);
        public DataGridBuilder<T> OnContentReady(string handler) => Fn("onContentReady", handler);
        public DataGridBuilder<T> OnRowPrepared(string handler) => Fn("onRowPrepared", handler);
        public DataGridBuilder<T> OnInitNewRow(string handler) => Fn("onInitNewRow", handler);
        public DataGridBuilder<T> OnCellPrepared(string handler) => Fn("onCellPrepared", handler);
        public DataGridBuilder<T> OnCellClick(string handler) => Fn("onCellClick", handler);
        public DataGridBuilder<T> OnRowRemoving(string handler) => Fn("onRowRemoving", handler);
        public DataGridBuilder<T> OnRowInserting(string handler) => Fn("onRowInserting", handler);
        public DataGridBuilder<T> OnRowInserted(string handler) => Fn("onRowInserted", handler);
        public DataGridBuilder<T> OnKeyDown(string handler) => Fn("onKeyDown", handler);
        public DataGridBuilder<T> OnRowDblClick(string handler) => Fn("onRowDblClick", handler);
        public DataGridBuilder<T> OnRowExpanding(string handler) => Fn("onRowExpanding", handler);
        public DataGridBuilder<T> OnRowExpanded(string handler) => Fn("onRowExpanded", handler);
        public DataGridBuilder<T> OnRowUpdated(string handler) => Fn("onRowUpdated", handler);
        public DataGridBuilder<T> OnEditorPrepared(string handler) => Fn("onEditorPrepared", handler);
        public DataGridBuilder<T> OnRowValidating(string handler) => Fn("onRowValidating", handler);
        public DataGridBuilder<T> OnEditingStart(string handler) => Fn("onEditingStart", handler);
        public DataGridBuilder<T> OnSelectionChanged(string handler) => Fn("onSelectionChanged", handler);
    }

    public sealed class DataGridColumnCollectionFactory<T>
    {
        readonly List<object> _list;
        internal DataGridColumnCollectionFactory(List<object> list) { _list = list; }

        public DataGridColumnBuilder<T> Add() { var c = new DataGridColumnBuilder<T>(); _list.Add(c); return c; }

        public DataGridColumnBuilder<T> AddFor<TValue>(Expression<Func<T, TValue>> member)
        {
            // In this stub, only dataField and dataType come from the member. The real AddFor also
            // takes the column caption from display attributes on the member, and builds
            // validation rules from its data-annotation attributes.
            var c = Add().DataField(MemberPath.Of(member));
            var type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
            if (type == typeof(bool)) c.DataType(GridColumnDataType.Boolean);
            else if (type == typeof(DateTime) || type == typeof(DateOnly) || type == typeof(DateTimeOffset)) c.DataType(GridColumnDataType.Date);
            else if (type.IsPrimitive && type != typeof(char) || type == typeof(decimal)) c.DataType(GridColumnDataType.Number);
            else if (type == typeof(string)) c.DataType(GridColumnDataType.String);
            return c;
        }
    }

    public sealed class DataGridColumnBuilder<T> : OptionsBuilder<DataGridColumnBuilder<T>>
    {
        internal DataGridColumnBuilder() { }
        public DataGridColumnBuilder<T> Caption(string v) => Set("caption", v);
        public DataGridColumnBuilder<T> DataField(string v) => Set("dataField", v);
        public DataGridColumnBuilder<T> DataType(GridColumnDataType v) => Set("dataType", v);
        public DataGridColumnBuilder<T> Visible(bool v) => Set("visible", v);
        public DataGridColumnBuilder<T> CustomizeText(string handler) => Fn("customizeText", handler);
        public DataGridColumnBuilder<T> Lookup(Action<DataGridColumnLookupBuilder> configure) => Nest("lookup", () => new DataGridColumnLookupBuilder(), configure);
        public DataGridColumnBuilder<T> AllowEditing(bool v) => Set("allowEditing", v);
        public DataGridColumnBuilder<T> EditorOptions(object options) => Set("editorOptions", options);
        public DataGridColumnBuilder<T> FormItem(Action<FormSimpleItemBuilder> configure) => Nest("formItem", () => new FormSimpleItemBuilder(), configure);
        public DataGridColumnBuilder<T> Format(string v) => Set("format", v);
        public DataGridColumnBuilder<T> CellTemplate(JS template) => Set("cellTemplate", template);
        public DataGridColumnBuilder<T> CellTemplate(RazorBlock template) => Set("cellTemplate", template);
        public DataGridColumnBuilder<T> Width(int v) => Set("width", v);
        public DataGridColumnBuilder<T> MinWidth(int v) => Set("minWidth", v);
        public DataGridColumnBuilder<T> Columns(Action<DataGridColumnCollectionFactory<T>> configure) { configure(new DataGridColumnCollectionFactory<T>(List("columns"))); return this; }
        public DataGridColumnBuilder<T> Type(GridCommandColumnType v) => Set("type", v);
        public DataGridColumnBuilder<T> Buttons(Action<CollectionFactory<DataGridColumnButtonBuilder>> configure) { configure(new CollectionFactory<DataGridColumnButtonBuilder>(List("buttons"), () => new DataGridColumnButtonBuilder())); return this; }
        public DataGridColumnBuilder<T> AllowHeaderFiltering(bool v) => Set("allowHeaderFiltering", v);
        public DataGridColumnBuilder<T> AllowFiltering(bool v) => Set("allowFiltering", v);
        public DataGridColumnBuilder<T> GroupIndex(int v) => Set("groupIndex", v);
        public DataGridColumnBuilder<T> EncodeHtml(bool v) => Set("encodeHtml", v);
        public DataGridColumnBuilder<T> ValidationRules(Action<ValidationRuleCollectionFactory> configure) { configure(new ValidationRuleCollectionFactory(List("validationRules"))); return this; }
        public DataGridColumnBuilder<T> SetCellValue(string handler) => Fn("setCellValue", handler);
        public DataGridColumnBuilder<T> Name(string v) => Set("name", v);
    }

    public sealed class DataGridColumnLookupBuilder : OptionsBuilder<DataGridColumnLookupBuilder>
    {
        internal DataGridColumnLookupBuilder() { }
        public DataGridColumnLookupBuilder DataSource(Func<DataSourceFactory, object> configure) => Set("dataSource", configure(new DataSourceFactory()));
        public DataGridColumnLookupBuilder DataSource(JS store) => Set("dataSource", store);
        public DataGridColumnLookupBuilder ValueExpr(string v) => Set("valueExpr", v);
        public DataGridColumnLookupBuilder DisplayExpr(string v) => Set("displayExpr", v);
    }

    public sealed class DataGridColumnButtonBuilder : OptionsBuilder<DataGridColumnButtonBuilder>
    {
        internal DataGridColumnButtonBuilder() { }
        public DataGridColumnButtonBuilder Name(string v) => Set("name", v);
        public DataGridColumnButtonBuilder Name(GridColumnButtonName v) => Set("name", v);
        public DataGridColumnButtonBuilder Text(string v) => Set("text", v);
        public DataGridColumnButtonBuilder Icon(string v) => Set("icon", v);
        public DataGridColumnButtonBuilder OnClick(string handler) => Fn("onClick", handler);
    }

    public sealed class DataGridEditingBuilder<T> : OptionsBuilder<DataGridEditingBuilder<T>>
    {
        internal DataGridEditingBuilder() { }
        public DataGridEditingBuilder<T> Mode(GridEditMode v) => Set("mode", v);
        public DataGridEditingBuilder<T> AllowAdding(bool v) => Set("allowAdding", v);
        public DataGridEditingBuilder<T> AllowUpdating(bool v) => Set("allowUpdating", v);
        public DataGridEditingBuilder<T> AllowDeleting(bool v) => Set("allowDeleting", v);
        public DataGridEditingBuilder<T> UseIcons(bool v) => Set("useIcons", v);
        public DataGridEditingBuilder<T> ConfirmDelete(bool v) => Set("confirmDelete", v);
        public DataGridEditingBuilder<T> NewRowPosition(GridNewRowPosition v) => Set("newRowPosition", v);
        public DataGridEditingBuilder<T> Form(Action<FormBuilder<T>> configure) => Nest("form", () => new FormBuilder<T>(), configure);
    }

    public sealed class DataGridSummaryBuilder : OptionsBuilder<DataGridSummaryBuilder>
    {
        internal DataGridSummaryBuilder() { }
        public DataGridSummaryBuilder TotalItems(Action<CollectionFactory<DataGridSummaryTotalItemBuilder>> configure) { configure(new CollectionFactory<DataGridSummaryTotalItemBuilder>(List("totalItems"), () => new DataGridSummaryTotalItemBuilder())); return this; }
        public DataGridSummaryBuilder CalculateCustomSummary(string handler) => Fn("calculateCustomSummary", handler);
    }

    public sealed class DataGridSummaryTotalItemBuilder : OptionsBuilder<DataGridSummaryTotalItemBuilder>
    {
        internal DataGridSummaryTotalItemBuilder() { }
        public DataGridSummaryTotalItemBuilder SummaryType(SummaryType v) => Set("summaryType", v);
        public DataGridSummaryTotalItemBuilder CssClass(string v) => Set("cssClass", v);
        public DataGridSummaryTotalItemBuilder Name(string v) => Set("name", v);
        public DataGridSummaryTotalItemBuilder Column(string v) => Set("column", v);
        public DataGridSummaryTotalItemBuilder CustomizeText(string handler) => Fn("customizeText", handler);
        public DataGridSummaryTotalItemBuilder ShowInColumn(string v) => Set("showInColumn", v);
        public DataGridSummaryTotalItemBuilder DisplayFormat(string v) => Set("displayFormat", v);
    }

    public sealed class DataGridToolbarBuilder : OptionsBuilder<DataGridToolbarBuilder>
    {
        internal DataGridToolbarBuilder() { }
        public DataGridToolbarBuilder Items(Action<CollectionFactory<DataGridToolbarItemBuilder>> configure) { configure(new CollectionFactory<DataGridToolbarItemBuilder>(List("items"), () => new DataGridToolbarItemBuilder())); return this; }
    }

    public sealed class DataGridToolbarItemBuilder : OptionsBuilder<DataGridToolbarItemBuilder>
    {
        internal DataGridToolbarItemBuilder() { }
        public DataGridToolbarItemBuilder Name(string v) => Set("name", v);
        public DataGridToolbarItemBuilder Location(ToolbarItemLocation v) => Set("location", v);
        public DataGridToolbarItemBuilder Widget(Action<ToolbarWidgetFactory> configure) { var f = new ToolbarWidgetFactory(); configure(f); Options["widget"] = f.Name; Options["options"] = f.Widget; return this; }
    }

    public sealed class DataGridSearchPanelBuilder : OptionsBuilder<DataGridSearchPanelBuilder>
    {
        internal DataGridSearchPanelBuilder() { }
        public DataGridSearchPanelBuilder Visible(bool v) => Set("visible", v);
        public DataGridSearchPanelBuilder Placeholder(string v) => Set("placeholder", v);
        public DataGridSearchPanelBuilder Width(int v) => Set("width", v);
    }

    public sealed class DataGridLoadPanelBuilder : OptionsBuilder<DataGridLoadPanelBuilder>
    {
        internal DataGridLoadPanelBuilder() { }
        public DataGridLoadPanelBuilder Enabled(bool v) => Set("enabled", v);
    }

    public sealed class DataGridScrollingBuilder : OptionsBuilder<DataGridScrollingBuilder>
    {
        internal DataGridScrollingBuilder() { }
        public DataGridScrollingBuilder Mode(GridScrollingMode v) => Set("mode", v);
    }

    public sealed class DataGridPagingBuilder : OptionsBuilder<DataGridPagingBuilder>
    {
        internal DataGridPagingBuilder() { }
        public DataGridPagingBuilder PageSize(int v) => Set("pageSize", v);
    }

    public sealed class DataGridSelectionBuilder : OptionsBuilder<DataGridSelectionBuilder>
    {
        internal DataGridSelectionBuilder() { }
        public DataGridSelectionBuilder Mode(SelectionMode v) => Set("mode", v);
    }

    public sealed class DataGridStateStoringBuilder : OptionsBuilder<DataGridStateStoringBuilder>
    {
        internal DataGridStateStoringBuilder() { }
        public DataGridStateStoringBuilder Enabled(bool v) => Set("enabled", v);
        public DataGridStateStoringBuilder Type(StateStoringType v) => Set("type", v);
        public DataGridStateStoringBuilder StorageKey(string v) => Set("storageKey", v);
    }

    public sealed class DataGridMasterDetailBuilder : OptionsBuilder<DataGridMasterDetailBuilder>
    {
        internal DataGridMasterDetailBuilder() { }
        public DataGridMasterDetailBuilder Enabled(bool v) => Set("enabled", v);
        public DataGridMasterDetailBuilder Template(RazorBlock template) => Set("template", template);
    }

    public sealed class DataGridHeaderFilterBuilder : OptionsBuilder<DataGridHeaderFilterBuilder>
    {
        internal DataGridHeaderFilterBuilder() { }
        public DataGridHeaderFilterBuilder Visible(bool v) => Set("visible", v);
    }

    public sealed class DataGridKeyboardNavigationBuilder : OptionsBuilder<DataGridKeyboardNavigationBuilder>
    {
        internal DataGridKeyboardNavigationBuilder() { }
        public DataGridKeyboardNavigationBuilder EditOnKeyPress(bool v) => Set("editOnKeyPress", v);
    }

    public sealed class DataGridRemoteOperationsBuilder : OptionsBuilder<DataGridRemoteOperationsBuilder>
    {
        internal DataGridRemoteOperationsBuilder() { }
        public DataGridRemoteOperationsBuilder Grouping(bool v) => Set("grouping", v);
    }

    /// <summary>Stand-in for the ApplyRequired overload that takes tree-list columns.</summary>
    public sealed class TreeListColumnBuilder<T> : OptionsBuilder<TreeListColumnBuilder<T>>
    {
        internal TreeListColumnBuilder() { }
        public TreeListColumnBuilder<T> ValidationRules(Action<ValidationRuleCollectionFactory> configure) { configure(new ValidationRuleCollectionFactory(List("validationRules"))); return this; }
    }

    internal static class MemberPath
    {
        // m => m.a.b gives "a.b".
        internal static string Of(LambdaExpression e)
        {
            var parts = new Stack<string>();
            var body = e.Body;
            while (body is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked)) body = u.Operand;
            while (body is MemberExpression m) { parts.Push(m.Member.Name); body = m.Expression; }
            return string.Join(".", parts);
        }
    }
}
