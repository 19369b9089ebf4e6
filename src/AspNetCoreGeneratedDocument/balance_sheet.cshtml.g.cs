#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Localization;
    using DevExtreme.AspNet.Mvc;
#nullable restore
#line (1,2)-(1,10) "../../Views/Reports/balance_sheet.cshtml"
using Microsoft.AspNetCore.Http;

#line default
#line hidden
#nullable disable
#nullable restore
#line (2,2)-(2,22) "../../Views/Reports/balance_sheet.cshtml"
using System.Text.Json;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,2)-(3,37) "../../Views/Reports/balance_sheet.cshtml"
using Microsoft.AspNetCore.Http.Features;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,2)-(4,21) "../../Views/Reports/balance_sheet.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,2)-(5,28) "../../Views/Reports/balance_sheet.cshtml"
using Microsoft.AspNetCore;

#line default
#line hidden
#nullable disable
#nullable restore
#line (6,2)-(6,35) "../../Views/Reports/balance_sheet.cshtml"
using Microsoft.AspNetCore.Http.Features;

#line default
#line hidden
#nullable disable
#nullable restore
#line (7,2)-(7,31) "../../Views/Reports/balance_sheet.cshtml"
using Microsoft.AspNetCore.Http;

#line default
#line hidden
#nullable disable
#nullable restore
#line (8,2)-(8,31) "../../Views/Reports/balance_sheet.cshtml"
using Microsoft.AspNetCore.Http;

#line default
#line hidden
#nullable disable
#nullable restore
#line (9,2)-(9,25) "../../Views/Reports/balance_sheet.cshtml"
using System.Text.Json;

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Reports/balance_sheet.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Reports_balance_sheet : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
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
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("<!-- START: ASP.NET Core Razor version of GridView with DevExpress Core -->\r\n");
            WriteLiteral("\r\n<style>\r\n    .dx-data-row > td {\r\n        vertical-align: top !important;\r\n    }\r\n</style>\r\n\r\n<div>\r\n    ");
#nullable restore
#line (24,5)-(24,57) "../../Views/Reports/balance_sheet.cshtml"
Write(await Component.InvokeAsync("Breadcrumb"));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n</div>\r\n\r\n\r\n");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "19204dbd0c011ca0c32a25b7f81e331e126c7e92f7ec0b0a7b785f36ba86b26c5024", async() => {
                WriteLiteral(@"
    <script>
        var toolbarLabelInstance = null;
       
        function onToolbarPreparing_balance_sheet(e) {
        const grid = $(""#gridContainer"").dxDataGrid(""instance"");

        e.toolbarOptions.items.unshift(

              {
                 widget: ""dxButton"",
                        options: {
                            text: ""طباعة"",
                            icon: ""print"",

               stylingMode: ""outlined"",
               type: ""normal"",

                            onClick: () => {
                                const values=getToolbarValues();
                                const queryString = new URLSearchParams(values).toString();
                               // alert(queryString);
                                window.open(`/Pdf/GenerateDataTable?${queryString}&report_id=1`, '_blank');
                            }
                        },
                        location: ""before""

                }
        ,
        {
        widget: ""dx");
                WriteLiteral(@"DateBox"",
        options: {
        elementAttr: { id: ""f_date"" },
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
                              .text(""المركز المالي"")
  ");
                WriteLiteral(@"                         .attr(""id"", ""toolbarTitle"")
                           .css({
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
        }

        function updateToolbarLabel() {
            const f_date_ = getDateBoxValueAsLocalString(""f_date"")==""%""?"""":getDateBoxValueAsLocalString(""f_date"");
                const t_date_ = getDateBoxValueAsLocalString(""t_date"")==""%""?"""":getDateBoxValueAsLocalString(""t_date"");



           if (toolbarLabelInstance) {
         toolbarLabelInstance.text(`المركز المالي:  ${f");
                WriteLiteral(@"_date_} ${t_date_}`);
        }
        }

        function bindGrid(e) {
        // alert(""bindGrid"");
        updateToolbarLabel();
        // trigger refresh
        $(""#gridContainer"").dxDataGrid(""instance"").refresh();
        }
        function getToolbarValues() {
        // alert(""getToolbarValues"");
        

        return {
        f_date: getDateBoxValueAsLocalString(""f_date""),
        t_date: getDateBoxValueAsLocalString(""t_date"")
      
        };
        }
        var sheetDataSource = new DevExpress.data.CustomStore({
        key: ""id"", // your unique key field
        load: function (loadOptions) {
        const extraParams = getToolbarValues(); // 🔁 call your dynamic filter function

        return $.getJSON(""/Reports/GetBalanceSheet"", {
        ...loadOptions,
        ...extraParams // merge dynamic values (e.g., cus_id, date range)
        });
        }
        });
        
        function bill_summary_report(options) {

           if (options.name === ""t");
                WriteLiteral(@"rail_balance_cr"") {

        if (options.summaryProcess === ""start"") {
        options.totalValue = 0;
        }
        if (options.summaryProcess === ""calculate"") {

        if (options.value.f2 != null && options.value.f3 != null) {
        if(options.value.f3 == 1){
        options.totalValue +=  options.value.f2;
        }
        }
        }
        if (options.summaryProcess === ""finalize"") {

           options.totalValue = num_format_fix_2(options.totalValue);
        }
        }

        

        }

     
        function highlightRowIfF5(e) {
               //   alert(""highlightRowIfF5"");
               if (e.rowType === ""data"" && e.data.f3 === 1) {
               
                e.rowElement.css(""font-weight"", ""bold"");
            }
        }
         var _contentReadyTimer_bal_sheet = null;
             function onMainGridContentReady(e) {
            var total1 = """";
            var total2 = """";
                

                if (_contentReadyTimer_bal_s");
                WriteLiteral(@"heet) clearTimeout(_contentReadyTimer_bal_sheet);
         _contentReadyTimer_bal_sheet =  setTimeout(() => {
                document.querySelectorAll("".dx-datagrid-summary-item"").forEach((el, i) => {
                    if (i == 0) total1 = el.textContent.trim();
                    else if (i == 1) total2 = el.textContent.trim();
                });

                const num1 = parseFloat(total1.replace(/,/g, """")) || 0;
                const num2 = parseFloat(total2.replace(/,/g, """")) || 0;
                const diff_ = (num2 - num1);

                const container = document.getElementById(""errorContainer"");
                if (!container) return;

                // reset
                container.innerHTML = """";

                // show diff
                if (Math.abs(diff_) >= 1) {
                    container.innerHTML += `الفارق : ${num_format2(Math.abs(diff_))}`;
                    return;//Exit
                }
                     checkAccounts(container);
          ");
                WriteLiteral(@"           add_click_confirm(container,e);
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
            WriteLiteral("\r\n");
            WriteLiteral("<div class=\"container-fluid p-2\" dir=\"rtl\">\r\n");
            WriteLiteral("    ");
#nullable restore
#line (157,1)-(254,3) "../../Views/Reports/balance_sheet.cshtml"
    Write(Html.DevExtreme().DataGrid()
        .ID("gridContainer")
        .DataSource(new JS("sheetDataSource"))
        .Height("75vh")
        .ShowBorders(true)
        .ColumnAutoWidth(true)
    .ShowRowLines(true)
    .ShowColumnLines(true)
    .LoadPanel(lp => lp.Enabled(true))
        .Editing(edit => edit.Mode(GridEditMode.Popup).AllowAdding(false).AllowDeleting(false).AllowUpdating(false))
    .Columns(columns => {
        // Generate a nested GridView by using a custom cell (nested in first column)
        columns.Add()
            .Caption("الأصول")
            .CellTemplate(new RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
            PushWriter(__razor_template_writer);
            WriteLiteral("\r\n            <div class=\"nested-grid-top\" id=\"div_col1\">\r\n                ");
                Write(Html.DevExtreme().DataGrid()
                    .ID("assetsGrid")
                    .DataSource(new JS("data.assets")) // unique component IDs

                .ShowBorders(true)
                .Height("60vh")
                .Scrolling(s => s.Mode(GridScrollingMode.Virtual))
                .OnRowPrepared("highlightRowIfF5")
                
                .Columns(a => {
                    a.Add().DataField("f1").Caption("الحساب");
                    a.Add().DataField("f2").Caption("الرصيد").CustomizeText("num_format");
                    a.Add().DataField("f3").Visible(false);
                })
                        .Summary(s => s
                            .TotalItems(items =>
                            {
                                items.Add()
                                    .Name("trail_balance_cr")   // must be unique
                                    .ShowInColumn("f2")
                                    .CssClass("summary-center")
                                    .SummaryType(SummaryType.Custom);
                            })
                            .CalculateCustomSummary("bill_summary_report")
                        )
                );
            WriteLiteral("\r\n            </div>\r\n\r\n            ");
            PopWriter();
            })));
        columns.Add()
            .Caption("الإلتزامات والملكية")
            .CellTemplate(new RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
            PushWriter(__razor_template_writer);
            WriteLiteral("\r\n            <div class=\"nested-grid-top\" id=\"div_col1\">\r\n                ");
                Write(Html.DevExtreme().DataGrid()
                    .ID("liabilitiesGrid")
                    .DataSource(new JS("data.liabilities")) // unique component IDs

                .ShowBorders(true)
                .Scrolling(s => s.Mode(GridScrollingMode.Virtual))
                .Height("60vh")
                .OnRowPrepared("highlightRowIfF5")
                .Columns(b => {
                    b.Add().DataField("f1").Caption("الحساب");
                    b.Add().DataField("f2").Caption("الرصيد").CustomizeText("num_format");
                    b.Add().DataField("f3").Visible(false);
                })
                        .Summary(s => s
                            .TotalItems(items =>
                            {
                                items.Add()
                                    .Name("trail_balance_cr")   // must be unique
                                    .ShowInColumn("f2")
                                    .CssClass("summary-center")
                                    .SummaryType(SummaryType.Custom);
                            })
                            .CalculateCustomSummary("bill_summary_report")
                        )
                );
            WriteLiteral("\r\n            </div>\r\n\r\n        ");
            PopWriter();
        })));
    })
        .OnToolbarPreparing("onToolbarPreparing_balance_sheet")
    .OnContentReady("onMainGridContentReady")
    );
#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n</div>\r\n");
            WriteLiteral("<script src=\"/js/reload_partial.js\"></script>");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
