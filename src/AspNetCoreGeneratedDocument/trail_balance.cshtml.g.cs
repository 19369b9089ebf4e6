#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using DevExtreme.AspNet.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;

    #nullable restore
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Reports/trail_balance.cshtml")]
    #nullable disable
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Reports_trail_balance : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden

        #nullable restore
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("<!-- START: ASP.NET Core Razor version of GridView with DevExpress Core -->\r\n");
            WriteLiteral("\r\n");
            string report_id = Context.Request.Query["t"].ToString();
            WriteLiteral("<div>\r\n    ");
            
            #nullable restore
            Write(await Component.InvokeAsync("Breadcrumb"));
            
            #line default
            #line hidden
            #nullable disable
            WriteLiteral("\r\n</div>\r\n\r\n\r\n");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "bcd2209035d88a6a643d1859b65d855ccc68d370564ce0a37e76a6c9e0e3a65d5210", async() => {
                WriteLiteral("\r\n    <script>\r\n        var toolbarLabelInstance = null;\r\n        var report_id=");
#nullable restore
#line 17 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                       Write(Json.Serialize(report_id));

#line default
#line hidden
#nullable disable
                WriteLiteral(@";
        function onToolbarPreparing(e) {
        const grid = $(""#gridContainer"").dxDataGrid(""instance"");

                        const toolbarItems = [
            { id: ""f_date"", type: ""dxDateBox"" },
            { id: ""t_date"", type: ""dxDateBox"" }
        ];

        e.toolbarOptions.items.unshift(

        {
        widget: ""dxButton"",
        options: {
        text: ""PDF"",
        icon: ""pdffile"",
        stylingMode: ""outlined"",
             type: ""danger"",
        onClick: () => exportDataGridToPdf(grid, toolbarLabelInstance.text())
        },
        location: ""before""
        },
        {
        widget: ""dxButton"",
        options: {
        text: ""Excel"",
        icon: ""xlsxfile"",
        stylingMode: ""outlined"",
             type: ""success"",
        onClick: () => exportGridToExcelAndOpen(grid, toolbarLabelInstance.text())
        },
        location: ""before""
        }
        ,
        {
        widget: ""dxDateBox"",
        options: {
        elementAttr: ");
                WriteLiteral(@"{ id: ""f_date"" },
        displayFormat: ""yyyy-MM-dd"",
        placeholder: ""من تاريخ"",
        onValueChanged: bindGrid
        },
        location: ""after""
        },
        {
        widget: ""dxDateBox"",
        options: {
        elementAttr: { id: ""t_date"" },
        displayFormat: ""yyyy-MM-dd"",
        placeholder: ""إلى تاريخ"",
        onValueChanged: bindGrid
        },
        location: ""after""
        }
        );
        // Push this last so it stretches after all other items
            e.toolbarOptions.items.push({
                location: ""after"",
                template: () => {
                    const $container = $(""<div>"").css({
                        display: ""flex"",
                        flex: 1,
                        alignItems: ""center""
                    });

                    toolbarLabelInstance = $(""<div>"")
                       .text(report_id==1?""ميزان المراجعة"":""قائمة الدخل"")
                        .attr(""id"", ""toolbarTitle"")
          ");
                WriteLiteral(@"              .css({
                            flexGrow: 1,
                            textAlign: ""right"",
                            padding: ""6px"",
                            whiteSpace: ""nowrap"",
                            overflow: ""hidden"",
                            textOverflow: ""ellipsis"",
                            fontWeight: ""bold""
                        });

                    $container.append(toolbarLabelInstance);
                    return $container;
                }
            });
        
               setTimeout(function () {
            const restored =
                GridToolbarState.restore(""gridContainer"", toolbarItems);

            
            updateToolbarLabel();

            $(""#gridContainer"")
                .dxDataGrid(""instance"")
                .refresh();

        }, 0);

        }

        function updateToolbarLabel() {
        const f_date_ = getDateBoxValueAsLocalString(""f_date"")==""%""?"""":getDateBoxValueAsLocalString(""f_date"")");
                WriteLiteral(";\r\n             const t_date_ = getDateBoxValueAsLocalString(\"t_date\")==\"%\"?\"\":getDateBoxValueAsLocalString(\"t_date\");\r\n\r\n        var report_id=");
#nullable restore
#line 134 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                       Write(Json.Serialize(report_id));

#line default
#line hidden
#nullable disable
                WriteLiteral(@";

        if (toolbarLabelInstance) {
        if(report_id==1){
        toolbarLabelInstance.text(`ميزان المراجعة:  ${f_date_} ${t_date_}`);
        }
        else if(report_id==2){
        toolbarLabelInstance.text(`قائمة الدخل:  ${f_date_} ${t_date_}`);
        }
        }
        }

        function bindGrid(e) {
        // alert(""bindGrid"");
             if (!validateDates()) {
              return; // prevent binding if invalid
          }

                          const toolbarItems = [
            { id: ""f_date"", type: ""dxDateBox"" },
            { id: ""t_date"", type: ""dxDateBox"" }
        ];

        GridToolbarState.save(""gridContainer"", toolbarItems);

        updateToolbarLabel();
        // trigger refresh
        $(""#gridContainer"").dxDataGrid(""instance"").refresh();
        }
        function getToolbarValues() {
        // alert(""getToolbarValues"");
        var report_id=");
#nullable restore
#line 165 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                       Write(Json.Serialize(report_id));

#line default
#line hidden
#nullable disable
                WriteLiteral(@";

        return {
        f_date: getDateBoxValueAsLocalString(""f_date""),
        t_date: getDateBoxValueAsLocalString(""t_date""),
        report_id: report_id
        };
        }
        var trailDataSource = new DevExpress.data.CustomStore({
        key: ""id"", // your unique key field
        load: function (loadOptions) {
        const extraParams = getToolbarValues(); // 🔁 call your dynamic filter function

        return $.getJSON(""/Reports/GetTrailBalance"", {
        ...loadOptions,
        ...extraParams // merge dynamic values (e.g., cus_id, date range)
        });
        }
        });
        function onRowPrepared(e) {
        if (e.rowType === ""data"" && e.data.f5 === 1) {
        e.rowElement.css({
        ""font-weight"": ""bold"",
        ""background-color"": ""#ffffcc"" // optional
        });
        }
        }
        function bill_summary_report(options) {

        if (options.name === ""trail_balance_cr"") {

        if (options.summaryProcess === ""start"") {
     ");
                WriteLiteral(@"   options.totalValue = 0;
        }
        if (options.summaryProcess === ""calculate"") {

        if (options.value.cr_l != null && options.value.f5 != null) {
        if(options.value.f5 == 1){
        options.totalValue +=  options.value.cr_l;
        }
        }
        }
        if (options.summaryProcess === ""finalize"") {

        options.totalValue = num_format_fix_2(options.totalValue);
        }
        }

        if (options.name === ""trail_balance_db"") {
        if (options.summaryProcess === ""start"") {
        options.totalValue = 0;
        }
        if (options.summaryProcess === ""calculate"") {

        if (options.value.db_l != null&&options.value.f5 != null) {
        if(options.value.f5 == 1){
        options.totalValue += options.value.db_l;
        }

        }
        }
        if (options.summaryProcess === ""finalize"") {
        options.totalValue = num_format_fix_2(options.totalValue);
        }
        }

             // ── NEW: footer text in f1 (comp");
                WriteLiteral(@"ute both cr & db inside one item) ──
        if (options.name === ""footer_title_f1"") {
            if (options.summaryProcess === ""start"") {
                // keep both totals in the state object
                options.totalValue = { cr: 0, db: 0 };
            }
            if (options.summaryProcess === ""calculate"") {
                const row = options.value;
                if (row && row.f5 == 1) {           // same predicate you already use
                    if (row.cr_l != null) options.totalValue.cr += row.cr_l;
                    if (row.db_l != null) options.totalValue.db += row.db_l;
                }
            }
            if (options.summaryProcess === ""finalize"") {
                const report_id = window.report_id; // you already defined this
                const cr = options.totalValue.cr || 0;
                const db = options.totalValue.db || 0;
                let diff = db - cr;

                // treat tiny rounding residuals as zero if you want
            ");
                WriteLiteral(@"    if (Math.abs(diff) < 1) diff = 0;

                let text;
                if (report_id == 1) {
                    // ميزان المراجعة
                    text = `الفارق : ${num_format_fix_2(Math.abs(diff))}`;
                } else if (report_id == 2) {
                    // قائمة الدخل
                    const title = diff > 0 ? ""صافي الربح"" : ""صافي الخسارة"";
                    text = `${title} : ${num_format2(Math.abs(diff))}`;
                } else {
                    text = """"; // fallback
                }

                // Set the final string that will appear in the f1 footer cell
                options.totalValue = text;
            }
        }

        }
        function OnRowDblClick(e) {
        // alert(e.data.id+':'+e.data.f6+':'+e.data.f5);
        if(e.data.f5!=1){
        const values=getToolbarValues();
        var queryString = new URLSearchParams(values).toString();
        queryString=queryString.replace(""f_date"",""d1"");
        queryString=queryStr");
                WriteLiteral(@"ing.replace(""t_date"",""d2"");
        const url_=`/reports/loadCustomer_Details_list?t=1&r=${e.data.id}&c=${e.data.f6}&${queryString}`;
        // alert(url_);
        loadPartial(url_);
        }
        }
        function billNoTemplate_trail(container, options) {
        const bill_no2 = options.data.f1;


        if (bill_no2) {
        if(options.data.f5!=1){
        const values=getToolbarValues();
        var queryString = new URLSearchParams(values).toString();
        queryString=queryString.replace(""f_date"",""d1"");
        queryString=queryString.replace(""t_date"",""d2"");
          const curr_id=options.data.f6==null?-1:options.data.f6;
        const url_=`/reports/loadCustomer_Details_list?t=1&r=${options.data.id}&c=${curr_id}&${queryString}`;
        const link = $(""<a>"")
            .attr(""href"", ""javascript:void(0)"")
            .text(bill_no2)
            .on(""click"", () => spa_link(url_));
        container.append(link);
        }
        else{
        container.text(bill_no2);
        }

        }
        }
        var _conte");
                WriteLiteral(@"ntReadyTimer_trail_bal = null;
        function onContentReady(e) {
            const container = document.getElementById(""errorContainer"");
            if (!container) return;
            container.innerHTML = """";
             if (_contentReadyTimer_trail_bal) clearTimeout(_contentReadyTimer_trail_bal);
         _contentReadyTimer_trail_bal = setTimeout(() => {
                checkAccounts(container);
                add_click_confirm(container,e);
            }, 1000);
        
        }

    </script>

");
            }
            );
            __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n<div class=\"container-fluid p-2\" dir=\"rtl\">\r\n");
            WriteLiteral("    ");
            
            #nullable restore
#line 344 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
   Write(Html.DevExtreme().DataGrid<dynamic>()

   .ID("gridContainer")
    .DataSource(new JS("trailDataSource"))
    .Height("80vh")
    .Scrolling(s =>
       {
           s.Mode(GridScrollingMode.Virtual);
       })

    .ShowBorders(true)
    .ColumnAutoWidth(true)
    .ShowRowLines(true)
    .LoadPanel(lp => lp.Enabled(true))
    .SearchPanel(sp => sp.Visible(true).Placeholder("بحث ..."))
    .Editing(edit => edit.Mode(GridEditMode.Form)
       .AllowAdding(false)
        .AllowDeleting(false)
        .AllowUpdating(false))
    .Columns(columns =>
    {
        


        if (report_id == "1")
        {
              columns.Add()
                       .DataField("f1")
                       .Caption("إسم الحساب")
            .CellTemplate(new JS("billNoTemplate_trail"));

            columns.Add()
                .DataField("f1_")
                .Caption("الحساب الرئيسي");

             columns.Add()
                .DataField("f7")
                .Caption("العملة");
                        
             columns.Add()
                .DataField("cr_l")
                .Caption("مدين_محلي")
                .DataType(GridColumnDataType.Number)
                .CustomizeText("num_format");
                 columns.Add()
                .DataField("db_l")
                .Caption("دائن_محلي")
                .DataType(GridColumnDataType.Number)
                .CustomizeText("num_format");
                 columns.Add()
                .DataField("cr_f")
                .Caption("مدين_أجنبي")
                .DataType(GridColumnDataType.Number)
                .CustomizeText("num_format");
                 columns.Add()
                .DataField("db_f")
                .Caption("دائن_أجنبي")
                .DataType(GridColumnDataType.Number)
                .CustomizeText("num_format");
            columns.Add().DataField("f5").Visible(false);
            columns.Add().DataField("f6").Visible(false);
        }
        else if (report_id == "2")
        {
              columns.Add()
                              .DataField("f1")
                              .Caption("إسم الحساب")
                   .CellTemplate(new JS("billNoTemplate_trail"));

                     columns.Add()
                .DataField("cr_l")
                .Caption("مدين")
                .DataType(GridColumnDataType.Number)
                .CustomizeText("num_format");
                 columns.Add()
                .DataField("db_l")
                .Caption("دائن")
                .DataType(GridColumnDataType.Number)
                .CustomizeText("num_format");

             columns.Add().DataField("f5").Visible(false);

          }

        columns.Add().DataField("id").Caption("ID").Visible(false);
      }
    )

    .OnToolbarPreparing("onToolbarPreparing")
    .OnRowPrepared("onRowPrepared")
    .OnRowDblClick("OnRowDblClick")
    .OnContentReady("onContentReady")

    .StateStoring(s => s.Enabled(true)
    .Type(StateStoringType.SessionStorage)
    .StorageKey("trail_balance_gv"))
    .Summary(s => s.TotalItems(items =>
        {
            items.Add()
                .Name("trail_balance_cr")
                .ShowInColumn("cr_l")
                .DisplayFormat("{0}")
                .CssClass("summary-center")
                .SummaryType(SummaryType.Custom);
            items.Add()
                .Name("trail_balance_db")
                .ShowInColumn("db_l")
                .DisplayFormat("{0}")
                .CssClass("summary-center")
                .SummaryType(SummaryType.Custom);
            items.Add()
                .Name("footer_title_f1")
                .ShowInColumn("f1")
                .DisplayFormat("{0}")
                .CssClass("summary-center")
                .SummaryType(SummaryType.Custom);
        })
        .CalculateCustomSummary("bill_summary_report"))

);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n</div>\r\n<script src=\"/js/reload_partial.js\"></script>");
        }
        #pragma warning restore 1998
        #nullable restore
        #line 8 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 9 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 10 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 11 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 12 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 13 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 14 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Reports\trail_balance.cshtml"
                        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }

        #line default
        #line hidden
        #nullable disable
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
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
    }
}
#pragma warning restore 1591
