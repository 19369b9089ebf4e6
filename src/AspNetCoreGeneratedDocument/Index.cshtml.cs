/*
 * Renders the units page: a permission check, page styles, a breadcrumb, a head script that keeps
 * at most one master row expanded, and a DevExtreme data grid of units bound to the Units
 * controller. Each unit row expands into a detail grid whose rows are loaded for that unit's id.
 * The injected permission service is used twice: for the opening check, and to switch adding,
 * updating and deleting on or off in the master grid. Markup is written in source order, and the
 * head tag helper must be opened and closed around its script.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using global::DevExtreme.AspNet.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::PrileRex.Models_db;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Units/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Units_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models_db.currency>
    {
        /// <summary>
        /// Shared by the head tag helper block; it is set by Begin and reset by End, so it only
        /// holds a live context between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Created lazily on first access so that the scope manager is bound to this page's
        /// StartTagHelperWritingScope and EndTagHelperWritingScope.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page top to bottom; each Write or WriteLiteral appends to the current writer,
        /// so the order of calls is the order of the output.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            // Called with the injected permission service before any page content after the first
            // line break is written; the two numeric arguments are passed as they stand.
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService, 0, 11);

            WriteLiteral("\u003Cstyle\u003E\r\n    #gridContainer {\r\n        max-width: 100%;\r\n        overflow-x: hidden;\r\n    }\r\n\r\n    .dx-datagrid .dx-form {\r\n        max-width: 100% !important;\r\n        overflow-x: auto;\r\n    }\r\n\r\n    .hide-expand-icon {\r\n        display: none !important;\r\n    }\r\n\u003C/style\u003E\r\n\u003Cdiv\u003E\r\n    ");
            // The breadcrumb view component is awaited and its HTML is written inline inside the
            // wrapping div.
            Write(await Component.InvokeAsync("Breadcrumb"));
            WriteLiteral("\r\n\u003C/div\u003E\r\n\u003Ch6 id=\"title_\" style=\"display:none;\"\u003Eالوحدات المخزنية\u003C/h6\u003E\r\n");
            // Begin pushes a new tag helper scope; the lambda supplies the head element's child
            // content, which is the row-expansion script.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "045f929352e037c80fe872fcc5166ff62a89dfce04993de007048dac50926edd5530", async() => {
                // The script tracks the last expanded master row. When another row starts
                // expanding, the old one is collapsed first. For example, expanding row 3 and then
                // row 7 collapses row 3, and onRowExpanded then records 7.
                WriteLiteral("\r\n    \u003Cscript\u003E\r\n                var previouslyExpandedRowKey = null;\r\n\r\n        function onRowExpanding(e) {\r\n            const grid = e.component;\r\n            if (e.key === 0) {\r\n               // e.cancel = true; // Prevent expand\r\n            }\r\n            \r\n            // If a different row is expanding\r\n            if (previouslyExpandedRowKey !== null && previouslyExpandedRowKey !== e.key) {\r\n                grid.collapseRow(previouslyExpandedRowKey);\r\n            }\r\n            \r\n        }\r\n\r\n        function onRowExpanded(e) {\r\n            previouslyExpandedRowKey = e.key;\r\n          \r\n        }\r\n         \r\n\r\n    \u003C/script\u003E\r\n");
            }
            );
            __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // Default content is produced only if the head helper did not already replace it,
            // which keeps the helper's own changes intact.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // End must match the Begin above; it pops the scope and restores the previous
            // execution context.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n\u003Cdiv class=\"container-fluid p-0 m-0\"\r\n     style=\"max-width: 100vw; overflow-x: hidden;\"\r\n     dir=\"rtl\"\u003E\r\n\r\n\r\n    \u003Cdiv id=\"grid_div\" class=\"px-2 w-100\"\u003E\r\n\r\n        \u003Cdiv id=\"gridContainer\" class=\"bg-white p-2 shadow-sm rounded\"\u003E\r\n            ");
            // Load, insert, update and delete requests all go to the Units controller, with rows
            // keyed by "id". The handler names passed as strings are looked up by the client in
            // page scope when the grid runs.
            Write(
#nullable restore
#line (7, 13)-(14, 14) "D:\asp\MohasebProject\Views\Units\Index.cshtml"
Html.DevExtreme().DataGrid<PrileRex.Models_db.unit>().ID("gridContainer").ColumnAutoWidth(true).DataSource(ds => ds.Mvc().Controller("Units").LoadAction("GetItems")
                    .InsertAction("InsertUnit")
                    .UpdateAction("UpdateUnit")
                    .DeleteAction("DeleteUnit").Key("id")).SearchPanel(p => p.Visible(true)).Height("80vh").Columns(columns => {
                        // The key column stays in the data so that updates and deletes can send
                        // it, but it is hidden from both the grid and the popup form.
                        columns.AddFor(m => m.id).Visible(false).AllowEditing(false).FormItem(f => f.Visible(false));
                        var name = columns.AddFor(m => m.name).Caption("الوحدة");
                        var code = columns.AddFor(m => m.code).Caption("كود الوحدة");
                        // The unit name and code columns are passed together so that both get the
                        // required-field treatment.
                        PrileRex.Services.ExternalService.ApplyRequired(name, code);
                    }).Editing(editing => editing.Mode(GridEditMode.Popup)
                        .AllowAdding(_permissionService.GetResult().CanAdd)
                        .AllowUpdating(_permissionService.GetResult().CanEdit)
                        .AllowDeleting(_permissionService.GetResult().CanDelete)
                    ).OnRowUpdating("onRowUpdating_all").OnRowExpanding("onRowExpanding").OnRowExpanded("onRowExpanded").OnToolbarPreparing("onToolbarPreparing_all").MasterDetail(md => md.Enabled(true).Template(
#line default
#line hidden
#nullable disable
            item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async(__razor_template_writer) => {
                // Template output goes to the writer supplied for each template invocation;
                // PopWriter below must restore the page writer, or later markup would go into the
                // template.
                PushWriter(__razor_template_writer);
                // The <%- data.id %> placeholder is filled by the client template for each master
                // row, so every detail section carries its own unit id.
                WriteLiteral("\r\n                <div style=\"overflow-x:auto; width: 100%;\">\r\n                    <input type=\"hidden\" class=\"current-master-id\"\r\n                           value=\"<%- data.id %>\" />\r\n                    ");
#nullable restore
#line (20, 21)-(36, 54) "D:\asp\MohasebProject\Views\Units\Index.cshtml"
// The detail grid sends unit_id as the raw JavaScript expression data.id, which is evaluated in
// the client template. Each expanded unit therefore loads only its own rows from GetDetails, five
// per page.
Write(Html.DevExtreme().DataGrid<unit_item>()
                    .ColumnAutoWidth(true)
                    .Width("100%")
                    .DataSource(ds => ds.Mvc().Controller("Units")
                    .LoadAction("GetDetails").LoadParams(new {
                        unit_id = new JS("data.id")
                    }).Key("id"))
                    .ShowBorders(true)
                    .ShowColumnLines(true)
                    .ShowRowLines(true)
                    .ColumnAutoWidth(true)
                    .Paging(paging => paging.PageSize(5))
                    .Scrolling(s => s.Mode(GridScrollingMode.Standard))  
                    .Columns(columns => {
                        columns.AddFor(m => m.id).Visible(false).AllowEditing(false).FormItem(f => f.Visible(false));
                        // The item and unit columns show names through lookups served by the Bills
                        // controller. Both map id to name, and neither can be edited or appears in
                        // the form.
                        var item = columns.AddFor(m => m.item_id).Caption("الصنف").AllowEditing(false).FormItem(f => f.Visible(false)).Lookup(lookup => lookup.DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadItems").Key("id")).ValueExpr("id").DisplayExpr("name"));
                        var unit = columns.AddFor(m => m.unit_id).Caption("الوحدة").Visible(true).AllowEditing(false).FormItem(f => f.Visible(false)).Lookup(lookup => lookup.DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadUnits").Key("id")).ValueExpr("id").DisplayExpr("name"));
                        // The values in this column are formatted for display by the client-side
                        // num_format function.
                        var u_val = columns.AddFor(m => m.u_val).Caption("العبوة").CustomizeText("num_format");
                        // The item, unit and u_val columns are passed together so that all three
                        // get the required-field treatment.
                        PrileRex.Services.ExternalService.ApplyRequired(item, unit, u_val);
                    })

                    .OnRowUpdating("onRowUpdating_all").OnEditorPreparing("onEditorPreparing_keyboard_form"));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n                </div>\r\n            ");
                PopWriter();
            }
            ))));
            // The script is loaded after the grid markup, so the grid container already exists
            // when the script runs.
            WriteLiteral("\r\n        </div>\r\n    </div>\r\n</div>\r\n<script src=\"/js/reload_partial.js\"></script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These properties are set by the view activator before ExecuteAsync runs; the private
        /// setters keep the page from replacing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Services.IPermissionService _permissionService { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// The HTML helper is typed to the page's model type, which is why the grids name their own
        /// row types explicitly.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models_db.currency> Html { get; private set; }
    }
}
#pragma warning restore 1591
