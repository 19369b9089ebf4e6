/*
 * Renders the opening-balance page as one editable DevExtreme data grid, after checking that the
 * user has edit permission on the Opening menu. ExecuteAsync writes its output in a fixed order: a
 * breadcrumb, a script block with the grid's client handlers, the opening container markup, the
 * grid itself and then the closing markup. The grid loads and saves rows through the Opening
 * controller. Its lookup columns load their choices from Bills controller actions. The injected
 * PermissionService decides whether the page may proceed and which of the add, edit and delete
 * actions the grid offers.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Opening_Index), "mvc.1.0.view", "/Views/Opening/Index.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Razor;
    using global::Microsoft.AspNetCore.Mvc.Razor.Internal;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Razor.Hosting;
    using global::Microsoft.Extensions.Configuration;
    using global::Microsoft.Extensions.Localization;
    using global::PrileRex;
    using global::PrileRex.Models;
    using global::PrileRex.Services;
    using global::Microsoft.AspNetCore.Http;
    using global::DevExtreme.AspNet.Mvc;
    using global::DevExtreme.AspNet.Mvc.Builders;

    /// <summary>
    /// Razor page typed to CompRequestViewModel; the injected properties at the end of the class
    /// are set before ExecuteAsync runs.
    /// </summary>
    [RazorCompiledItemMetadata("Identifier", "/Views/Opening/Index.cshtml")]
    internal sealed class Views_Opening_Index : RazorPage<CompRequestViewModel>
    {
        /// <summary>
        /// Client script whose function names are bound to grid events further down.
        /// onInitNewRow_opening seeds each new row with defaults: toISOString gives the UTC date,
        /// so near midnight the date can differ from the local day. onToolbarPreparing_opening
        /// unshifts the title so it comes first, then pushes the Excel import button and the export
        /// buttons to the right. onContentReady filters by the "r" query parameter: "121,123"
        /// becomes [["id","=",121],"or",["id","=",123]], and a third id nests as
        /// [[…],"or",["id","=",c]].
        /// </summary>
        private const string HeadContent = """

    <script>


        function onInitNewRow_opening(e) {
        e.data = {
        date_: new Date().toISOString().slice(0, 10), // Today's date in yyyy-MM-dd
        remarks: "",fund_id: -13,curr_id: 0,cr_amount: 0,db_amount: 0
        };
        }
        function onToolbarPreparing_opening(e) {
        const grid = $("#gridContainer").dxDataGrid("instance");
        const title_ = $("#title_").text();

        // Add title block
        e.toolbarOptions.items.unshift({
        location: "before",
        template: () => $("<div>")
        .addClass("toolbar-title fw-bold text-primary m-0 p-0")
        .html(`📋 ${title_}`)
        });

        // Define styled button groups
        const actionGroup1 = [

        {
        icon: "upload",
        text: "إستيراد من إكسل",
        hint: "إضافة الأرصدة من الإكسل",
          stylingMode: "outlined",
            type: "default",
        onClick: () => spa_link("/Excel/load?t=2")
        }
        ];



        const exportGroup = [
        {
        icon: "xlsxfile",
        text: "Excel",
        hint: "تصدير إلى Excel",
        stylingMode: "outlined",
            type: "success",
        onClick: () => exportGridToExcelAndOpen(grid, title_)
        },
        {
        icon: "pdffile",
        text: "PDF",
        hint: "تصدير إلى PDF",
        stylingMode: "outlined",
            type: "danger",
        onClick: () => exportDataGridToPdf(grid, title_)
        }
        ];



        // Helper: push button group to toolbar with spacing
        const pushGroup = (group) => {
        e.toolbarOptions.items.push({
        location: "after",
        locateInMenu: "never",
        template: () => {
        const container = $("<div>").addClass("d-flex gap-2");
        group.forEach(btn => {
        const $btn = $("<div>").dxButton(btn);
        container.append($btn);
        });
        return container;
        }
        });
        };
        pushGroup(actionGroup1);
        pushGroup(exportGroup);

        // Selection logic
        if (grid) {
        grid.on("selectionChanged", function (e) {
        const hasSelection = e.selectedRowsData.length > 0;
        if (printThermalBtnInstance) printThermalBtnInstance.option("disabled", !hasSelection);
        if (printABtnInstance) printABtnInstance.option("disabled", !hasSelection);
        });
        }

        }


        function onContentReady(e) {
                const parentIdParam = getQueryParam("r"); // e.g. "121,123"

                if (parentIdParam) {
                    const ids = parentIdParam.split(",").map(id => parseInt(id.trim()));

                            const filter = ids.map(id => ["id", "=", id])
                                      .reduce((prev, curr, index) =>
                                          index === 0 ? curr : [prev, "or", curr]);

                    e.component.filter(filter);
                }
            }
        



    </script>

""";

        /// <summary>
        /// The hidden h6 is where the toolbar script reads the title text for its caption and
        /// export file names. The grid markup is written between this literal and BodyEnd.
        /// </summary>
        private const string BodyStart = """

<h6 id="title_" style="display:none;">الأرصدة الإفتتاحية</h6>
<div class="container-fluid p-0 m-0" dir="rtl">


    <div id="grid_div" class="px-2 " style="width: 100%; overflow-x: auto;">

        <div id="gridContainer" class=" bg-white p-2 shadow-sm rounded">

            
""";

        /// <summary>
        /// Closes the three divs opened by BodyStart and then loads reload_partial.js.
        /// </summary>
        private const string BodyEnd = """



        </div>
    </div>
</div>
<script src="/js/reload_partial.js"></script>

""";

        /// <summary>
        /// Renders the whole page in one pass. Every write lands in order in the response, so the
        /// literals and the grid must keep this sequence for the markup to nest correctly.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Runs before anything is written, so the permission check comes ahead of all page
            // output.
            ExternalService.VerifyPermission(PermissionService, PermissionMenues.Opening, PermissionTypes.Edit);

            // The breadcrumb view component is awaited and its HTML is written inside its own div.
            WriteLiteral("\r\n<div>\r\n    ");
            Write(await Component.InvokeAsync("Breadcrumb"));
            WriteLiteral("\r\n</div>\r\n<head>");
            // The handler script is emitted before the grid, so the functions named in the grid
            // options are declared earlier in the page than the grid that references them.
            WriteLiteral(HeadContent);
            WriteLiteral("</head>");
            WriteLiteral(BodyStart);

            // Grid bound to the Opening controller's GetItems, UpdateItem, InsertItem and
            // DeleteItem actions, keyed on "id". Editing uses a 4-column popup-less form. Update,
            // delete and add are each enabled from a separate PermissionService.GetResult() call,
            // so a user lacking a flag gets no matching button. Handlers are attached by name, and
            // onRowUpdating_all and onEditorPreparing_doc are resolved in the browser.
            Write(Html.DevExtreme().DataGrid()
                .ID("gridContainer")
                .DataSource(ds => ds.Mvc()
                    .Controller("Opening")
                     .LoadAction("GetItems")
                    .UpdateAction("UpdateItem")
                    .InsertAction("InsertItem")
                    .DeleteAction("DeleteItem")
                    .Key("id")
                )
                .Width("100%")
               
                .Height("80vh")
                .ColumnAutoWidth(true)
                .SearchPanel(p => p.Visible(true).Width(250))
                    .Columns(columns =>
                    {
                        
                        // Hidden, read-only key column that is also kept out of the edit form. Its
                        // values are what the data source Key and the "r" query filter match on.
                        columns.Add().DataField("id")
                                    .Caption("id")
                                   .Visible(false)
                                    .AllowEditing(false)
                                    .FormItem(f => f.Visible(false));

                        // Account lookup whose value is the customer id and whose text is the
                        // name, loaded from Bills/LoadCustomers. The editor allows clearing and
                        // custom items through the named JS callbacks. The builder is kept in c
                        // for the required-field call below.
                        DataGridColumnBuilder<object> c = columns.Add()
                            .DataField("cus_id")
                            .Caption("إسم الحساب")
                      
                            .Lookup(lookup => lookup
                                .DataSource(ds => ds.Mvc()
                                .Controller("Bills")
                                .LoadAction("LoadCustomers")
                                .Key("id"))
                                .ValueExpr("id")
                                .DisplayExpr("name")
                            ).EditorOptions(new
                            {
                                showClearButton = true,
                                onCustomItemCreating = new JS("onCustomCreating"),
                                onInitialized = new JS("onSelectBoxInit")
                            });




                        // Date column shown as yyyy-MM-dd. New rows get today's UTC date from
                        // onInitNewRow_opening.
                        DataGridColumnBuilder<object> d = columns.Add()
                            .DataField("date_")
                            .Caption("التاريخ")
                            .DataType(GridColumnDataType.Date)
                            .Format("yyyy-MM-dd")
                            .Visible(true);

                        // Numeric amount column whose displayed text passes through the client
                        // function num_format. New rows start at 0.
                        DataGridColumnBuilder<object> e = columns.Add()
                            .DataField("cr_amount")
                            .Caption("مدين")
                              .DataType(GridColumnDataType.Number)
                            .CustomizeText("num_format")
                            .Visible(true);

                        // Second amount column, formatted the same way and also defaulting to 0 on
                        // new rows.
                        DataGridColumnBuilder<object> g = columns.Add()
                            .DataField("db_amount")
                            .Caption("دائن")
                               .DataType(GridColumnDataType.Number)
                                    .CustomizeText("num_format")

                            .Visible(true);

                        // Currency lookup from Bills/LoadCurrency, with empty editor options. New
                        // rows start with curr_id 0.
                        DataGridColumnBuilder<object> h = columns.Add()
                           .DataField("curr_id")
                           .Caption("العملة")
                                    .Lookup(lookup => lookup
                                .DataSource(ds => ds.Mvc()
                                .Controller("Bills")
                                .LoadAction("LoadCurrency")
                                .Key("id"))
                                .ValueExpr("id")
                                .DisplayExpr("name")
                            ).EditorOptions(new
                            {
                            })
                                ;


                        // Cost-centre lookup from Bills/LoadCC_Customers. Its builder i is not
                        // passed to ApplyRequired, so that call leaves this column optional.
                        DataGridColumnBuilder<object> i = columns.Add()
                         .DataField("cc_cus_id")
                         .Caption("مركز التكلفة")
                                  .Lookup(lookup => lookup
                                .DataSource(ds => ds.Mvc()
                                .Controller("Bills")
                                .LoadAction("LoadCC_Customers")
                                .Key("id"))
                                .ValueExpr("id")
                                .DisplayExpr("name")
                            ).EditorOptions(new
                                    {
                                    });


                        // Free-text remarks, seeded with an empty string on new rows and likewise
                        // not passed to ApplyRequired.
                        columns.Add()
                                .DataField("remarks")
                                .Caption("التفاصيل");
                                
                        // Capital-account lookup from Bills/LoadCustomers_Fund. It allows clearing
                        // and custom entries through onFundCreating, and new rows start with the
                        // fixed fund_id set in onInitNewRow_opening.
                        DataGridColumnBuilder<object> k = columns.Add().DataField("fund_id")
                                .Caption("ح/ رأس المال")
                                    .Lookup(lookup => lookup
                                .DataSource(ds => ds.Mvc()
                                .Controller("Bills")
                                .LoadAction("LoadCustomers_Fund")
                                .Key("id"))
                                .ValueExpr("id")
                                .DisplayExpr("name")
                            ).EditorOptions(new
                            {
                                showClearButton = true,
                                onCustomItemCreating = new JS("onFundCreating")
                            });

                        // Receives the six builders for account, date, both amounts, currency and
                        // capital account; any column added later must be passed here to be
                        // treated the same way.
                        ExternalService.ApplyRequired(c, d, e, g, h, k);

                        })
              
                
                .Editing(editing => editing
                        .Mode(GridEditMode.Form)
                         .AllowUpdating(PermissionService.GetResult().CanEdit)
                             .AllowDeleting(PermissionService.GetResult().CanDelete)
                                 .AllowAdding(PermissionService.GetResult().CanAdd)


                    .Form(form => form.ColCount(4))
            .UseIcons(true))
                  .OnInitNewRow("onInitNewRow_opening")
                .OnToolbarPreparing("onToolbarPreparing_opening")
                  .OnRowUpdating("onRowUpdating_all")
                .OnEditorPreparing("onEditorPreparing_doc")
                 .OnContentReady("onContentReady")
            );

            // Written after the grid so the divs opened in BodyStart are closed around it.
            WriteLiteral(BodyEnd);
        }

        /// <summary>
        /// Used twice per render: once for the up-front check and again through GetResult for the
        /// grid's add, edit and delete flags.
        /// </summary>
        [RazorInject]
        public IPermissionService PermissionService { get; private set; }

        [RazorInject]
        public IConfiguration _configuration { get; private set; }

        [RazorInject]
        public IStringLocalizer<Resource> Localizer { get; private set; }

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        /// <summary>
        /// Invokes the Breadcrumb view component at the top of the page.
        /// </summary>
        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        /// <summary>
        /// Typed HTML helper that provides the DevExtreme() builder entry point used for the grid.
        /// </summary>
        [RazorInject]
        public IHtmlHelper<CompRequestViewModel> Html { get; private set; }
    }
}
