#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Views_Reports_report_partial), @"mvc.1.0.view", @"/Views/Reports/report_partial.cshtml")]
namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Mvc.Localization;
#nullable restore
#line 1 "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
using DevExtreme.AspNet.Mvc;

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", @"/Views/Reports/report_partial.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Reports_report_partial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models.DynamicGridModel>
    {
        #line hidden
        #pragma warning disable 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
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
            WriteLiteral("\r\n");
#nullable restore
#line (1,5)-(10,7) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
 

    string report_id = Context.Request.Query["id"].ToString();
    string report_type = Context.Request.Query["t"].ToString();
    string title_ = Context.Request.Query["name"].ToString();
    string p_title_ = Context.Request.Query["p_name"].ToString();
    var f_date=Context.Request.Query["f_date"];
    var t_date=Context.Request.Query["t_date"];
    var item_id=Context.Request.Query["item_id"];
    var br_id=Context.Request.Query["br_id"];
    var cus_id=Context.Request.Query["cus_id"];
    var curr_id=Context.Request.Query["curr_id"];
    var unit_id=Context.Request.Query["unit_id"];
    var end_date=Context.Request.Query["end_date"];
    var cus_name=Context.Request.Query["cus_name"];
    var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(Model.Data); 
   

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n\r\n\r\n");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5d0aa82bf3fe93159d3da22d7fd6f12e18f1f39499aefa85e9658e537f05bd5e6061", async() => {
                WriteLiteral(@"
    <script>
        var bind_flag=false;

        function onToolbarPreparing_reports(e) {
        var report_id=");
#nullable restore
#line (17,24)-(17,33) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(JsNumber(report_id)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n        var title_ =\"");
#nullable restore
#line (18,22)-(18,37) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(title_)));

#line default
#line hidden
#nullable disable
                WriteLiteral(@""";
        const grid = $(""#gridContainer"").dxDataGrid(""instance"");

        e.toolbarOptions.items.unshift(
        {
        widget: ""dxButton"",
         location: ""before"",
        options: {
        text: ""PDF"",
        icon: ""pdffile"",
        stylingMode: ""outlined"",
        type: ""danger"",
        onClick: () => exportDataGridToPdf(grid, toolbarLabelInstance.text(),report_id)
        }
        },
        {
        widget: ""dxButton"",
         location: ""before"",
        options: {
        text: ""Excel"",
        icon: ""xlsxfile"",
        stylingMode: ""outlined"",
        type: ""success"",
        onClick: () => exportGridToExcelAndOpen(grid, toolbarLabelInstance.text())
        }
        
        },
        {
        location: ""before"",
        widget: ""dxButton"",
        options: {
        text: ""🔙 رجوع"",
        icon: ""fa fa-arrow-left"", // optional
        stylingMode: ""outlined"",
        onClick: ()=> {
        spa_back();
        // console.log(document.referrer , document.URL);
        // window.location.href = document.referrer;
        }
        }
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
        location: ""center"",
        template: () => {
        const $container = $(""<div>"").css({
        display: ""flex"",
        flex: 1,
        alignItems: ""center""
        });

        toolbarLabelInstance = $(""<div>"")
        .text(title_)
        .attr(""id"", ""toolbarT");
                WriteLiteral(@"itle"")
        .css({
          maxWidth: ""100%"",
          minWidth: 0,                 // ✅ IMPORTANT for flex ellipsis
          whiteSpace: ""nowrap"",
          overflow: ""hidden"",
          textOverflow: ""ellipsis"",
          fontWeight: ""bold"",
          textAlign: ""center""
        });

        $container.append(toolbarLabelInstance);
        return $container;
        }
        });
        }

        function updateToolbarLabel() {
        const f_date_ = getDateBoxValueAsLocalString(""f_date"")==""%""?"""":getDateBoxValueAsLocalString(""f_date"");
        const t_date_ = getDateBoxValueAsLocalString(""t_date"")==""%""?"""":getDateBoxValueAsLocalString(""t_date"");

        var report_id=");
#nullable restore
#line (102,24)-(102,33) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(JsNumber(report_id)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n        var title_ =\"");
#nullable restore
#line (103,22)-(103,37) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(title_)));

#line default
#line hidden
#nullable disable
                WriteLiteral("\";\r\n        const p_title_ =\"");
#nullable restore
#line (104,26)-(104,43) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(p_title_)));

#line default
#line hidden
#nullable disable
                WriteLiteral(@""";
        title_=p_title_+"" ""+title_;
        if (toolbarLabelInstance) {
        toolbarLabelInstance.text(`${get_header(title_,f_date_,t_date_)}`);
        }
        }

        function bindGrid(e) {
        // alert(""bindGrid"");
        if(bind_flag==true){
        // alert(bind_flag);
        return;
        }
        if (!validateDates()) {
        return; // prevent binding if invalid
        }

        updateToolbarLabel();
        $(""#gridContainer"").dxDataGrid(""instance"").refresh();




        }
        function getToolbarValues() {
        // alert(""getToolbarValues"");
        var report_id=");
#nullable restore
#line (133,24)-(133,33) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(JsNumber(report_id)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n        var report_type=\'");
#nullable restore
#line (134,26)-(134,37) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(report_type)));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n        var item_id=\'");
#nullable restore
#line (135,23)-(135,31) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(item_id.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n        var br_id=\'");
#nullable restore
#line (136,22)-(136,29) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(br_id.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n        var cus_id=\'");
#nullable restore
#line (137,23)-(137,31) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(cus_id.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n        var curr_id=\'");
#nullable restore
#line (138,24)-(138,33) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(curr_id.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n        var unit_id=\'");
#nullable restore
#line (139,24)-(139,33) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(unit_id.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n        var end_date=\'");
#nullable restore
#line (140,24)-(140,33) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(end_date.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n        var cus_name=\'");
#nullable restore
#line (141,24)-(141,33) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(cus_name.ToString())));

#line default
#line hidden
#nullable disable
                WriteLiteral(@"';

        return {
        f_date: getDateBoxValueAsLocalString(""f_date""),
        t_date: getDateBoxValueAsLocalString(""t_date""),
        id: report_id,t:report_type,item_id:item_id,br_id:br_id,cus_id:cus_id
        ,curr_id:curr_id,unit_id:unit_id,end_date:end_date,cus_name:cus_name
        };



        }


        function loadPartialView(url, doPush = true) {
        // loadPartial(url,doPush,""spa-content"");
        const container_ = document.getElementById(""spa-content"");
        const spa_=container_?""#spa-content"":""#spa-container"";
        $.get(url)
        .done( function (html) {
        // alert(url);
        $(spa_).html(html);
        if (doPush) {
        history.pushState({ spa: true, url: url }, """", url); // 🔁 push to browser history
        //  window.history.pushState({ url: url }, '', url);
        }
        }).fail(() => {
        $(spa_).html(""<div class='p-3 text-danger'>Failed to load content.</div>"");
        });


        }
        /*  window.addEventListener(""popstate"", function (e) {
        //alert(popstate);
        // alert(""popstate1"");
        const url = event.state?.url || location.pathname + location.search;
        //alert(url);
        if (url === ""/"" || url.toLowerCase().includes(""home"")||url.toLowerCase().includes(""/reports/loadothers_reports"")) {
        // loadPartial(""/Default"", false); // or whatever route loads your Default SPA view
        window.location.href = '/Home'; // Redirect to SPA page
        }
        else if (e.state && e.state.spa && e.state.url) {
        // Load without pushing a new state
        loadPartialView(e.state.url, false);
        } else {
        // Fallback (non-SPA state)
        location.reload();
        }
        });*/


        function OnRowDblClick_items(e) {

        // alert(e.data.id+':'+e.data.f6+':'+e.data.f5);
        const report_id=");
#nullable restore
#line (218,24)-(218,33) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(JsNumber(report_id)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n         var title_ =\"");
#nullable restore
#line (219,23)-(219,38) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(title_)));

#line default
#line hidden
#nullable disable
                WriteLiteral(@""";

        //alert(report_id+':'+e.data.f2+""-""+e.data.f1);
        const report_type=");
#nullable restore
#line (222,26)-(222,37) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Json.Serialize(report_type));

#line default
#line hidden
#nullable disable
                WriteLiteral(@";
        if ([1,3,6,17,12,14].includes(parseInt(report_id))) {
        var new_report_id=2;
        var new_name="""";
        if(report_id==1) 
        {
        new_report_id=2;
        new_name=(e.data.f2+""-""+e.data.f1);
        }
        else if(report_id==3) {
        new_report_id=8;
        new_name=(e.data.f1+""-""+e.data.f9+""-""+e.data.cus_name);
        }
        else if(report_id==6) {
        new_report_id=7;
        new_name=(e.data.f2+""-""+e.data.f1+""-""+e.data.f7+""-""+e.data.f8+""-""+e.data.f6);
        }
        else if(report_id==17) {
        new_report_id=18;
        new_name=(e.data.f1+""-""+e.data.f7+""-""+e.data.f6);
        }
        else if(report_id==12) {
        new_report_id=13;
        new_name=(e.data._id+""-""+e.data.f1+""-""+e.data.end_date);
        }
        else if(report_id==14) {
        new_report_id=13;
        n");
                WriteLiteral(@"ew_name=(e.data._id+""-""+e.data.f1);
        }
        const values={
        id:new_report_id,t:report_type,
        name: new_name,
        p_name:title_,
        f_date: getDateBoxValueAsLocalString(""f_date""),
        t_date: getDateBoxValueAsLocalString(""t_date""),
        item_id: e.data?.item_id||"""",br_id:e.data?.br_id||"""",cus_id:e.data?.cus_id||""""
        ,curr_id:e.data?.curr_id||"""",unit_id:e.data?.unit_id||"""",end_date:e.data.end_date
        ,cus_name:e.data?.cus_name||""""

        };
        var queryString = new URLSearchParams(values).toString();
        const url_=`/Reports/LoadReportPartial?${queryString}`;
        // alert(url_);
        loadPartialView(url_); // in others_report


        //  console.log(""OnRowDblClick_items:""+report_id+"":""+(!container_?""spa-container"":""spa-content""));
        //loadPartial(url_,true,container_?""spa-content"":""spa-container"");
        //loadPartial(url_);
        }
        else if(report_id==16||report_id==19){
        const new_t=report_id==16?1:2;
        const values={
        f_date: getDateBoxValueAsLocalString(""f_date""),
        t_date: getDateBoxValueAsLocalString(""t_date"")
        };
        var queryString = new URLSearchParams(values).toString();
        const url_=`/reports/loadCustomer_Details_list?t=${new_t}&r=${e.data.id}&c=${e.data.curr_id}&${queryString}`;
        // alert(url_);
        loadPartial(url_);
        }
        else if(report_id==2||report_id==3||report_id==13||report_id==15){
        RowDblClick(e); //buildGrid
        }
        }
        var itemsDataSource = new DevExpress.data.CustomStore({
        //key: ""id"", // your unique key field
        load: function (loadOptions) {
        const extraParams = getToolbarValues(); // 🔁 call your dynamic filter function

        const payload = {
        ...loadOptions,     // ✅ includes filter, sort, skip, take, etc.
        ...extraParams    // ✅ your own custom filters
        };

        return $.ajax({
        url: ""/Reports/GetGridData"",
        method: ""POST"",
        contentType: ""application/json"",
        data: JSON.stringify(payload)
        });
        }
        });

        function");
                WriteLiteral(@" onRowPrepared(e) {
        if (e.rowType === ""data"" && e.data.f5 === 1) {
        e.rowElement.css({
        ""font-weight"": ""bold"",
        ""background-color"": ""#ffffcc"" // optional
        });
        }
        }

        function onContentReady(e) {
        const grid = e.component;


        var report_id = ");
#nullable restore
#line (297,25)-(297,34) "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(Html.Raw(JsNumber(report_id)));

#line default
#line hidden
#nullable disable
                WriteLiteral(@";
        if (report_id == 4) {

        const totalF2 = grid.getTotalSummaryValue(""f2"");
        const totalF3 = grid.getTotalSummaryValue(""f3"");
        const diff = totalF2 - totalF3;
        if(Math.abs(diff) >= 1){
        // Get the summary footer row
        const footerRow = grid.element().find("".dx-datagrid-total-footer .dx-row"").first(); // Only first summary row
        const columns = grid.getVisibleColumns();

        // Find index of ""f1"" column
        const f1Index = columns.findIndex(c => c.dataField === ""f1"");
        if (f1Index >= 0) {
        const f1Cell = footerRow.find(""td"").eq(f1Index);
        f1Cell.text(`الصافي : ${num_format2(diff)}`);
        }
        }
        }
        else if (report_id == 15) {
        const totalF2 = grid.getTotalSummaryValue(""f4"");
        const totalF3 = grid.getTotalSummaryValue(""f5"");
        const diff = totalF2 - totalF3;
        // console.log(diff);
        // Get the summary footer row
        const footerRow = grid.element().find("".dx-datagrid-total-footer .dx-row"").first(); // Only first summary row
        const columns = grid.getVisibleColumns();

        // Find index of ""f1"" column
        const f1Index = columns.findIndex(c => c.dataField === ""f6"");
        if (f1Index >= 0) {
        const f1Cell = footerRow.find(""td"").eq(f1Index);
        f1Cell.text(`${num_format2(diff)}`);
        }

        }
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
            WriteLiteral("\r\n\r\n<div class=\"container-fluid p-2 m-0 w-100\" style=\"height: 100vh;\" dir=\"rtl\">\r\n    <div id=\"breadcrumb-host\">\r\n        ");
#nullable restore
#line 315 "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
   Write(await Component.InvokeAsync("Breadcrumb"));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n    </div>\r\n    <br />\r\n");
#nullable restore
#line 318 "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
     var b=Html.DevExtreme().DataGrid()
        .ID("gridContainer")
        .DataSource(new JS("itemsDataSource"))
        .Height("80vh")
        .ShowBorders(true)
        .ColumnAutoWidth(true)
        .ShowRowLines(true)
        .LoadPanel(lp => {
            lp.Enabled(true);
        }).SearchPanel(sp => { sp.Visible(true).Placeholder("بحث ..."); })

.ColumnResizingMode(ColumnResizingMode.Widget)
.SearchPanel(sp => { sp.Visible(true).Placeholder("بحث ..."); })
.HeaderFilter(hf => { hf.Visible(true); })
        .Selection(s => s.Mode(SelectionMode.Single))
        .Editing(edit => {
            edit.Mode(GridEditMode.Popup);
            edit.AllowAdding(false);
            edit.AllowDeleting(false);
            edit.AllowUpdating(false);
        })
        .Columns(columns =>
        {
            var groups = Model.Columns.GroupBy(c => c.P_Caption ?? "");
            foreach (var group in groups)
            {
                if (string.IsNullOrWhiteSpace(group.Key))
                {
                    // Add columns without group
                    foreach (var col in group)
                    {   var column_col=columns.Add()
                            .DataField(col.DataField)
                            .Caption(col.Caption)
                            .Visible(col.Visible);
                         column_col.AllowFiltering(true);
                            
                         
                            if (!string.IsNullOrEmpty(col.Format))
                            {
                                column_col.Format(col.Format);
                            }
                            if (col.DataType != default(GridColumnDataType))
                            {
                                column_col.DataType(col.DataType);
                            }
                            if (col.print_num)
                            {
                                column_col.CustomizeText("num_format");
                            }
                            if(col.DataField=="bill_no2"||col.DataField=="p_ref_no"){
                                column_col.CellTemplate(new JS("billNoTemplate"));
                            } 
                            if(col.cell_template.Length>0)
                            {
                                column_col.CellTemplate(new JS(col.cell_template));
                            }
                            if(col.group_index>=0)
                            {
                                 column_col.GroupIndex(col.group_index);
                            }
                            
                    }
                }
                else
                {
                    // Add grouped header
                    columns.Add()
                        .Caption(group.Key)
                        .Columns(childColumns =>
                        {
                            foreach (var col in group)
                            {
                                var column_Col=childColumns.Add()
                                    .DataField(col.DataField)
                                    .Caption(col.Caption)
                                    .Visible(col.Visible);
                                    
                                     column_Col.AllowFiltering(true);
                                    if (!string.IsNullOrEmpty(col.Format))
                                    {
                                        column_Col.Format(col.Format);
                                    }
                                    if (col.DataType != default(GridColumnDataType))
                                    {
                                        column_Col.DataType(col.DataType);
                                    }
                                     if (col.print_num)
                                    {
                                        column_Col.CustomizeText("num_format");
                                    }
                            }
                        });
                }
            }
        })
        .Summary(s=>{
            s.TotalItems(items => {
                foreach (var col in Model.Columns)
                {
                    if(col.sum_item){
                        items.Add()
                        .SummaryType(SummaryType.Sum)
                        .Column(col.DataField)
                        .CssClass("summary-center")
                        .CustomizeText("num_format_sum");
                    }
                    


                }
                if(report_id=="4")
                {
                    items.Add().SummaryType(SummaryType.Custom)
                    .Name("diffSummary")
                    .Column("f1").CustomizeText("function(e) { return ''; }");
                }
                else if(report_id=="15")
                {
                    items.Add().SummaryType(SummaryType.Custom)
                    .Name("diffSummary_15")
                    .Column("f6").CustomizeText("function(e) { return ''; }");
                }
                else if(report_id=="9")
                {
                       items.Add()
                .Name("SelectedRowsSummary")
                .ShowInColumn("amount")
                .DisplayFormat("{0}")
                .CssClass("summary-center")
                .SummaryType(SummaryType.Custom);
                items.Add()
                .Name("SelectedRowsSummary_net")
                .ShowInColumn("net_total")
                .DisplayFormat("{0}")
                .SummaryType(SummaryType.Custom);
                }
            })
.CalculateCustomSummary("bill_summary_combined");
        })
        .OnToolbarPreparing("onToolbarPreparing_reports")
        .OnRowDblClick("OnRowDblClick_items");
        if(report_id=="4" || report_id=="15")
        {
            b.OnContentReady("onContentReady");
        }
        
#line default
#line hidden
#nullable disable
            WriteLiteral("    ");
#nullable restore
#line 486 "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
Write(b);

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
#line 492 "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
                      Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(f_date.ToString())));

#line default
#line hidden
#nullable disable
            WriteLiteral("\';\r\n            const t_date = \'");
#nullable restore
#line 493 "E:\Projects\MAHASEBA\2sln\PrileRex\Views\Reports\report_partial.cshtml"
                      Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(t_date.ToString())));

#line default
#line hidden
#nullable disable
            WriteLiteral(@"';
            bind_flag=true;


            if (f_date && f_date !== ""%"") $(""#f_date"").dxDateBox(""instance"").option(""value"",new Date(f_date));
            if (t_date && t_date !== ""%"") $(""#t_date"").dxDateBox(""instance"").option(""value"",new Date(t_date));


            //$(""#gridContainer"").dxDataGrid(""instance"").refresh();
             updateToolbarLabel();
         }
      setTimeout(() => {
         set_def_values();
         bind_flag=false;
     }, 0);
</script>");
        }
        #pragma warning restore 1998
        private static string JsNumber(string value)
        {
            return long.TryParse(value, global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture, out var number)
                ? number.ToString(global::System.Globalization.CultureInfo.InvariantCulture)
                : "null";
        }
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models.DynamicGridModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
