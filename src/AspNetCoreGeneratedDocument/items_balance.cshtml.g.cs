#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    #nullable restore
    #line 1 "Views\_ViewImports.cshtml"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 2 "Views\_ViewImports.cshtml"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 3 "Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Http;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 4 "Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authorization;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 5 "Views\_ViewImports.cshtml"
    using DevExtreme.AspNet.Mvc;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 6 "Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;

    #line default
    #line hidden
    #nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Reports/items_balance.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Reports_items_balance : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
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
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("<!-- START: ASP.NET Core Razor version of GridView with DevExpress Core -->\r\n\r\n");
#nullable restore
#line 7 "Views\Reports\items_balance.cshtml"
  
    string report_id= Context.Request.Query["t"];
    int.TryParse(report_id, out int report_no);
    string report_js = report_no.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
    string title_ = report_id == "1" ? "حركة الأصناف": "حركة الصنف";
    if (report_id == "3")
    {
        title_ = "حركة الإنتاج";
    }
    var f_date=Context.Request.Query["d1"];
    var t_date=Context.Request.Query["d2"];
    var item_id=Context.Request.Query["r"];
    var br_id=Context.Request.Query["c"];
    var item_name=Context.Request.Query["item_name"];
    var br_name=Context.Request.Query["br_name"];

#line default
#line hidden
#nullable disable
            WriteLiteral("<div>\r\n    ");
#nullable restore
#line 21 "Views\Reports\items_balance.cshtml"
Write(await Component.InvokeAsync("Breadcrumb"));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n</div>\r\n\r\n\r\n");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "ca1a7ce869441bc447a37558dd2a61b1c190a9e2d074b3d0d9afd060587686f45691", async() => {
                WriteLiteral(@"
    <script>


        function onToolbarPreparing_items_bal(e) {
        var report_id=");
#nullable restore
#line 32 "Views\Reports\items_balance.cshtml"
                  Write(report_js);

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n        var title_ =\"");
#nullable restore
#line 33 "Views\Reports\items_balance.cshtml"
                Write(Html.Raw(title_));

#line default
#line hidden
#nullable disable
                WriteLiteral(@""";
        const grid = $(""#gridContainer"").dxDataGrid(""instance"");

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
        },
        {
        widget: ""dxDateBox"",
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
        .text(title_)
        .attr(""id"", ""toolbarTitle"")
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
        //change_search_location(e);
        }

        function updateToolbarLabel() {
           
        const f_date_ = getDateBoxValueAsLocalString(""f_date"")==""%""?"""":getDateBoxValueAsLocalString(""f_date"");
        const t_date_ = getDateBoxValueAsLocalString(""t_date"")==""%""?"""":getDateBoxValueAsLocalString(""t_date"");

        var report_id=");
#nullable restore
#line 109 "Views\Reports\items_balance.cshtml"
          Write(report_js);

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n        const title_ =\"");
#nullable restore
#line 110 "Views\Reports\items_balance.cshtml"
                Write(Html.Raw(title_));

#line default
#line hidden
#nullable disable
                WriteLiteral("\";\r\n        const item_name_ =\"");
#nullable restore
#line 111 "Views\Reports\items_balance.cshtml"
                       Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(item_name.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\"||\"\";\r\n        const br_name_ =\"");
#nullable restore
#line 112 "Views\Reports\items_balance.cshtml"
                     Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(br_name.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral(@"""||"""";
        //alert(item_name_);
    


        if (toolbarLabelInstance) {
        toolbarLabelInstance.text(`${title_}:${item_name_} ${br_name_} ${f_date_} ${t_date_}`);
        }
        }

        function bindGrid(e) {
        // alert(""bindGrid"");
            if (!validateDates()) {
            return; // prevent binding if invalid
        }
        updateToolbarLabel();
        // trigger refresh
        $(""#gridContainer"").dxDataGrid(""instance"").refresh();
        }
        function getToolbarValues() {
        // alert(""getToolbarValues"");
        var report_id=");
#nullable restore
#line 132 "Views\Reports\items_balance.cshtml"
          Write(report_js);

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n        if(report_id==1||report_id==3){\r\n        return {\r\n        f_date: getDateBoxValueAsLocalString(\"f_date\"),\r\n        t_date: getDateBoxValueAsLocalString(\"t_date\"),\r\n        report_id: report_id\r\n        };\r\n        }\r\n        else if(report_id==2) {\r\n        var item_id=\'");
#nullable restore
#line 139 "Views\Reports\items_balance.cshtml"
                Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(item_id.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n        var br_id=\'");
#nullable restore
#line 140 "Views\Reports\items_balance.cshtml"
              Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(br_id.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n        var item_name=\"");
#nullable restore
#line 141 "Views\Reports\items_balance.cshtml"
                  Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(item_name.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\";\r\n        var br_name=\"");
#nullable restore
#line 142 "Views\Reports\items_balance.cshtml"
                 Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(br_name.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral(@""";
        return {
        f_date: getDateBoxValueAsLocalString(""f_date""),
        t_date: getDateBoxValueAsLocalString(""t_date""),
        report_id: report_id,item_id:item_id,br_id:br_id,item_name:item_name
        ,br_name:br_name
        };

        }

        }
        var itemsDataSource = new DevExpress.data.CustomStore({
        key: ""id"", // your unique key field
        load: function (loadOptions) {
        const extraParams = getToolbarValues(); // 🔁 call your dynamic filter function
        const payload = {
            ...loadOptions,     // ✅ includes filter, sort, skip, take, etc.
            ...extraParams    // ✅ your own custom filters
        };

        return $.ajax({
            url: ""/Reports/GetItemsBalance"",
            method: ""POST"",
            contentType: ""application/json"",
            data: JSON.stringify(payload)
        });
        }
        });
         var _contentReadyTimer_items_bal = null;//very important var not let
        function onMainGridContentReady(e){
            updateToolbarLabel();
            const container = document.getElementById(""errorContainer"");
            if (!container) return;
            const report_id=");
#nullable restore
#line 175 "Views\Reports\items_balance.cshtml"
          Write(report_js);

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n        if(report_id==2){\r\n            container.innerHTML = \"\";\r\n        return ; //exit\r\n        }\r\n            if (_contentReadyTimer_items_bal) clearTimeout(_contentReadyTimer_items_bal);\r\n         _contentReadyTimer_items_bal = setTimeout(() => {\r\n                checkAccounts(container);\r\n                add_click_confirm(container,e);\r\n            }, 1000);\r\n        }\r\n        function onRowPrepared(e) {\r\n        if (e.rowType === \"data\" && e.data.f5 === 1) {\r\n        e.rowElement.css({\r\n        \"font-weight\": \"bold\",\r\n        \"background-color\": \"#ffffcc\" // optional\r\n        });\r\n        }\r\n        }\r\n\r\n        function OnRowDblClick_items(e) {\r\n        // alert(e.data.id+\':\'+e.data.f6+\':\'+e.data.f5);\r\n        const report_id=");
#nullable restore
#line 192 "Views\Reports\items_balance.cshtml"
          Write(report_js);

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n        if(report_id==1){\r\n        const values=getToolbarValues();\r\n        var queryString = new URLSearchParams(values).toString();\r\n        queryString=queryString.replace(\"f_date\",\"d1\");\r\n        queryString=queryString.replace(\"t_date\",\"d2\");\r\n        const url_=`/reports/loadItems_Balance?t=2&r=${e.data.id}&c=${e.data.br_id}&item_name=${e.data.f1}&br_name=${e.data._id}&${queryString}`;\r\n        // alert(url_);\r\n        loadPartial(url_);\r\n        }\r\n        else if(report_id==2||report_id==3){\r\n        RowDblClick(e); //buildGrid\r\n        }\r\n        }\r\n\r\n\r\n    </script>\r\n\r\n");
                return;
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
#nullable restore
#line 211 "Views\Reports\items_balance.cshtml"
       var dataGrid = Html.DevExtreme().DataGrid()
    .ID("gridContainer")
    .DataSource(new JS("itemsDataSource"))
    .Height("75vh")
    .ShowBorders(true)
    .ColumnAutoWidth(true)
    .ShowRowLines(true)
    .LoadPanel(lp => lp.Enabled(true))
    .SearchPanel(sp => sp.Visible(true).Placeholder("بحث ..."))
    .ColumnResizingMode(ColumnResizingMode.Widget)
    .SearchPanel(sp => sp.Visible(true).Placeholder("بحث ..."))
    .HeaderFilter(hf => hf.Visible(true))
    .Selection(s => s.Mode(SelectionMode.Single))
    .Editing(edit => edit
       .Mode(GridEditMode.Form)
       .AllowAdding(false)
       .AllowDeleting(false)
       .AllowUpdating(false)
    )
    .Columns(columns =>
    {
        if(report_id=="1")
        {
            columns.Add().DataField("id").Caption("id").Visible(false);
            columns.Add().DataField("_id").Caption("المخزن").AllowHeaderFiltering(true);
            columns.Add().DataField("f1").Caption("اسم الصنف").AllowHeaderFiltering(true);
            columns.Add().DataField("f10").Caption("الوحدة الأساسية").AllowHeaderFiltering(true);
            columns.Add().DataField("br_id").Caption("br_id").Visible(false);
            columns.Add().Caption("الوارد").Columns(wi =>
            {
                wi.Add().DataField("f2").Caption("الكمية").DataType(GridColumnDataType.Number).CustomizeText("num_format");
                wi.Add().DataField("f7").Caption("القيمة").DataType(GridColumnDataType.Number).CustomizeText("num_format");
            });

            columns.Add().Caption("المنصرف").Columns(wo =>
            {
                wo.Add().DataField("f4").Caption("الكمية").DataType(GridColumnDataType.Number).CustomizeText("num_format");
                wo.Add().DataField("f9").Caption("القيمة").DataType(GridColumnDataType.Number).CustomizeText("num_format");
            });

            columns.Add().Caption("الرصيد").Columns(bal =>
            {
                bal.Add().DataField("f5").Caption("المتاح").DataType(GridColumnDataType.Number).CustomizeText("num_format").CellTemplate(new JS("balanceCellTemplate"));
                bal.Add().DataField("f6").Caption("التكلفة").DataType(GridColumnDataType.Number).CustomizeText("num_format");
                bal.Add().DataField("f8").Caption("المجموع").DataType(GridColumnDataType.Number).CustomizeText("num_format");
            });

        }else if(report_id=="2"){

        columns.Add().DataField("id").Visible(false);
        columns.Add().DataField("bill_no2").Caption("رقم الفاتورة").CellTemplate(new JS("billNoTemplate"));
        columns.Add().DataField("f1").Caption("نوع الفاتورة");
        columns.Add().DataField("f2").Caption("التاريخ").DataType(GridColumnDataType.Date).Format("dd/MM/yyyy");
        columns.Add().DataField("base_unit").Caption("الوحدة الأساسية");
        columns.Add().DataField("br_id").Visible(false);
        columns.Add().DataField("bill_id").Visible(false);
        columns.Add().DataField("tr_type").Visible(false);
        columns.Add().Caption("الوارد").Columns(incoming =>
        {
            incoming.Add().DataField("f4").Caption("الكمية").DataType(GridColumnDataType.Number).CustomizeText("num_format");
            incoming.Add().DataField("f8").Caption("القيمة").DataType(GridColumnDataType.Number).CustomizeText("num_format");
        });

        columns.Add().Caption("المنصرف").Columns(outgoing =>
        {
            outgoing.Add().DataField("f5").Caption("الكمية").DataType(GridColumnDataType.Number).CustomizeText("num_format");
            outgoing.Add().DataField("f9").Caption("القيمة").DataType(GridColumnDataType.Number).CustomizeText("num_format");
        });

        columns.Add().Caption("الرصيد").Columns(balance =>
        {
            balance.Add().DataField("f6").Caption("المتاح").DataType(GridColumnDataType.Number).CustomizeText("num_format");
            balance.Add().DataField("f10").Caption("التكلفة").DataType(GridColumnDataType.Number).CustomizeText("num_format");
            balance.Add().DataField("f11").Caption("المجموع").DataType(GridColumnDataType.Number).CustomizeText("num_format");
        });


        }
        else if(report_id=="3"){
         
        columns.Add().DataField("id").Visible(false);
        columns.Add().DataField("bill_id").Visible(false);
        columns.Add().DataField("bill_no2").Caption("رقم التوريد").CellTemplate(new JS("billNoTemplate"));
        columns.Add().DataField("date_").Caption("تاريخ التوريد").DataType(GridColumnDataType.Date).Format("dd/MM/yyyy");
        columns.Add().DataField("item_name").Caption("المنتج");
        columns.Add().DataField("unit_name").Caption("الوحدة");
        columns.Add().DataField("curr_name").Caption("العملة");
        columns.Add().DataField("remarks").Caption("البيان");
      
        columns.Add().DataField("in_qty").Caption("الكمية").CustomizeText("num_format");
        columns.Add().DataField("m_qty").Caption("كمية التصنيع").CustomizeText("num_format");
        columns.Add().DataField("order_no").Caption("أمر إنتاج");
        columns.Add().DataField("amount_no_cost").Caption("تكلفة المواد").DataType(GridColumnDataType.Number).CustomizeText("num_format");
        columns.Add().DataField("amount_t_cost").Caption("تكاليف تشغيلية").DataType(GridColumnDataType.Number).CustomizeText("num_format");
        columns.Add().DataField("amount_total").Caption("إجمالي التكلفة").CustomizeText("num_format");
        }
    })
    
    .Summary(s => s.TotalItems(items =>
    {

        if(report_id=="1"){
        items.Add()
    .SummaryType(SummaryType.Sum)
    .Column("f2")  // your column name in data source
    .CssClass("summary-center")
    .CustomizeText("num_format_sum");
        items.Add()
    .SummaryType(SummaryType.Sum)
    .Column("f7")  // your column name in data source
    .CssClass("summary-center")
    .CustomizeText("num_format_sum");
        items.Add()
    .SummaryType(SummaryType.Sum)
    .Column("f4")  // your column name in data source
    .CssClass("summary-center")
    .CustomizeText("num_format_sum");
        items.Add()
    .SummaryType(SummaryType.Sum)
    .Column("f9")  // your column name in data source
    .CssClass("summary-center")
    .CustomizeText("num_format_sum");
        items.Add()
    .SummaryType(SummaryType.Sum)
    .Column("f5")  // your column name in data source
    .CssClass("summary-center")
    .CustomizeText("num_format_sum");

        items.Add()
    .SummaryType(SummaryType.Sum)
    .Column("f8")  
    .CssClass("summary-center")
    .CustomizeText("num_format_sum");
                
      }else  if(report_id=="2"){
                       items.Add()
   .Column("f4")                    // your grid column
    .SummaryType(SummaryType.Sum)
    .CssClass("summary-center").CustomizeText("num_format_sum");
        items.Add()
   .Column("f8")                    // your grid column
    .SummaryType(SummaryType.Sum)
    .CssClass("summary-center").CustomizeText("num_format_sum");
     items.Add()
   .Column("f5")                    // your grid column
    .SummaryType(SummaryType.Sum)
    .CssClass("summary-center").CustomizeText("num_format_sum");
        items.Add()
   .Column("f9")                    // your grid column
    .SummaryType(SummaryType.Sum)
    .CssClass("summary-center").CustomizeText("num_format_sum");
      }
    }))
    .OnToolbarPreparing("onToolbarPreparing_items_bal")
    .OnRowDblClick("OnRowDblClick_items")
    .OnContentReady("onMainGridContentReady");


#line default
#line hidden
#nullable disable
            WriteLiteral("    ");
#nullable restore
#line 489 "Views\Reports\items_balance.cshtml"
Write(dataGrid);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
</div>
<script src=""/js/reload_partial.js""></script>
<script>
    function set_def_values() {
        
            const f_date = '");
#nullable restore
#line 494 "Views\Reports\items_balance.cshtml"
                       Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(f_date.ToString())));

#line default
#line hidden
#nullable disable
            WriteLiteral("\';\r\n            const t_date = \'");
#nullable restore
#line 495 "Views\Reports\items_balance.cshtml"
                       Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(t_date.ToString())));

#line default
#line hidden
#nullable disable
            WriteLiteral(@"';
            


            if (f_date && f_date !== ""%"") $(""#f_date"").dxDateBox(""instance"").option(""value"",new Date(f_date));
            if (t_date && t_date !== ""%"") $(""#t_date"").dxDateBox(""instance"").option(""value"",new Date(t_date));
           
           
            $(""#gridContainer"").dxDataGrid(""instance"").refresh();
             updateToolbarLabel();
         }
      setTimeout(() => {
         set_def_values();
     }, 0);
</script>");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
        #nullable restore
    }
}
#pragma warning restore 1591
