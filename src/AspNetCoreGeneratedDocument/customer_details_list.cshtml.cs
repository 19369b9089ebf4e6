/*
 * Renders an account statement or cost-centre report page from the query parameters t (report
 * number), d1 and d2 (dates), r (account) and c (currency), and picks a title from t. It writes a
 * head script block and then a DevExtreme data grid whose client data source posts the toolbar's
 * filter values, merged with the grid's own load options, to /Reports/GetAccountDetails. The
 * toolbar is built in onToolbarPreparing_cus. Each selector or date change runs bindGrid, which
 * validates the dates, rewrites the title label and reloads the grid. Server values are written
 * into the script text as it renders, so the browser behaviour for report 3 (single date, account
 * preset to -3) depends on what ExecuteAsync read from the query.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.Mvc.ViewComponents;
    using Microsoft.Extensions.Localization;
    using Microsoft.Extensions.Options;
    using global::Mohaseb.Resources;
    using global::Mohaseb.Service;
    using global::Mohaseb.Service.Models;
    using global::Mohaseb.Service.Services;
    using global::Mohaseb.Service.Tools;
    using global::Mohaseb._End.Pages;
    using global::Service.Models;
    using DevExtreme.AspNet.Mvc;
    using DevExtreme.AspNet.Data;
    using DevExtreme.AspNet.Mvc.Builders;
    using Microsoft.Extensions.Configuration;
    /// <summary>
    /// Registers the page under its view path, so the view engine finds it when
    /// /Views/Reports/customer_details_list.cshtml is requested.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Reports/customer_details_list.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Reports_customer_details_list : Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    {
        #line hidden
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // Created lazily because it needs the page's StartTagHelperWritingScope and
                // EndTagHelperWritingScope. These capture the head block's body into a separate
                // buffer instead of the main output.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Head tag helper for the single head element below; a new instance is created on each
        /// render.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page top to bottom. Order matters: the head script defines accountDataSource
        /// and the toolbar callbacks before the grid markup that refers to them by name.
        /// </summary>
        public override async Task ExecuteAsync()
        {
WriteLiteral("<!-- START: ASP.NET Core Razor version of GridView with DevExpress Core -->\r\n");

            // StringValues.ToString gives an empty string when t is absent, so report_id is never
            // null; later checks compare it as text.
            string report_id = Context.Request.Query["t"].ToString();
            // Parses t for the script, so it can compare numbers. For example, t=3 gives 3, and t
            // missing or t=abc gives null. Json.Serialize then writes null, so every report_id==1
            // and ==3 test in the browser is false.
            int? report_no = int.TryParse(report_id, out var report_n) ? report_n : null;
            // These stay as StringValues and are later written inside quoted script strings; a
            // missing parameter writes an empty string.
            var f_date = Context.Request.Query["d1"];
            var t_date = Context.Request.Query["d2"];
            var cus_id = Context.Request.Query["r"];
            var curr_id = Context.Request.Query["c"];
            // Exact string match: only "1" selects the first title and every other value the
            // second, and "3" then overrides it. Because the match is on text, t=01 makes
            // report_no 1 but still takes the second title.
            string title_ = report_id == "1" ? "كشف الحساب" : "مركز التكلفة";
            if (report_id == "3")
            {
                title_ = "حركة ";
            }

WriteLiteral("\r\n<div>\r\n    ");

// The breadcrumb view component renders before the head block, so its markup comes first in the
// body output.
Write(await Component.InvokeAsync("Breadcrumb"));

WriteLiteral("\r\n</div>\r\n\r\n\r\n");
            // The async lambda is the head element's body. The tag helper runner invokes it when
            // the content is first requested.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "87cfc9696b2425b195ab5f45139a1067944be28ab344a71888443032cdd8061a5796", async() => {
WriteLiteral(@"
    <script>
                 var toolbarLabelInstance_cus = null;
                 function onToolbarPreparing_cus(e) {
                     const grid = $(""#gridContainer"").dxDataGrid(""instance"");
                     const report_id=");
// Serialized as a bare number or null, not a quoted string, so strict checks such as report_id ===
// 3 in the toolbar code match the number 3.
Write(Json.Serialize(report_no));
// The buttons and selectors are added with unshift, so they sit ahead of the grid's built-in
// toolbar items such as the search panel. Print turns getToolbarValues into a query string and
// opens /Pdf/GenerateAccount in a new tab. The PDF and Excel buttons pass the label's current text
// as the export title, so they rely on toolbarLabelInstance_cus, which the template pushed at the
// end of this function assigns.
WriteLiteral(@";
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
                             //console.log(values);
                             const queryString = new URLSearchParams(values).toString();
                            // alert(queryString);
                          window.open(`/Pdf/GenerateAccount?${queryString}`, '_blank');
                         }
                     },
                     location: ""before""

             },
                 {
                     widget: ""dxButton"",
                     options: {
                         text: ""PDF"",
                         icon: ""pdffile"",
                         stylin");
WriteLiteral(@"gMode: ""outlined"",
            type: ""danger"",
                         onClick: () => exportDataGridToPdf(grid, toolbarLabelInstance_cus.text())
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
                         onClick: () => exportGridToExcelAndOpen(grid, toolbarLabelInstance_cus.text())
                     },
                     location: ""before""
                 },
                 {
                     widget: ""dxSelectBox"",
                     options: {
                         elementAttr: { id: ""cusSelector"" },
                         dataSource: DevExpress.data.AspNet.createStore({
                             key: ""id"",
                             loadUrl: report_id==1?""/Bills/");
// The account source follows the report number: 1 loads /Bills/LoadCustomers, 3 loads
// /Bills/LoadCustomers_Cash, and anything else, including null, loads /Bills/LoadCC_Customers.
// Report 3 starts with the value -3, so its first load already has an account.
WriteLiteral(@"LoadCustomers"":(report_id==3?""/Bills/LoadCustomers_Cash"":""/Bills/LoadCC_Customers"")
                         }),
                         displayExpr: ""name"",
                         valueExpr: ""id"",
                         showClearButton: true,
                         placeholder: report_id!==2?""الحساب"":""مركز التكلفة"",
                           value : report_id == 3? -3:null,
                         onValueChanged: bindGrid,
                         onInitialized :onSelectBoxInit
                          
                     },
                     location: ""after""
                 },
                 {
                     widget: ""dxSelectBox"",
                     options: {
                         elementAttr: { id: ""currSelector"" },
                         dataSource: DevExpress.data.AspNet.createStore({
                             key: ""id"",
                             loadUrl: ""/Bills/LoadCurrency""
                         }),
                         displayExpr: ""n");
// Currency selector. Clearing it leaves a null value, which getToolbarValues sends as -1.
WriteLiteral(@"ame"",
                         valueExpr: ""id"",
                         showClearButton: true,
                         placeholder: ""العملة"",
                         onValueChanged: bindGrid
                         
                     },
                     location: ""after""
                 },
                 {
                     widget: ""dxDateBox"",
                     options: {
                         elementAttr: { id: ""f_date"" },
                         displayFormat: ""yyyy-MM-dd"",
                         placeholder: report_id!=3? ""من تاريخ"":""تاريخ"",
                          value : report_id === 3? new Date():null,
                         onValueChanged: bindGrid,
                             onKeyDown: function(e) {
                            // 8 = Backspace, 46 = Delete
                            if(report_id==3){
                            if (e.event.keyCode === 8 || e.event.keyCode === 46) {
                                e.event.preventDefault(); // stop");
// For report 3, Backspace and Delete are blocked so the single date can't be emptied. The to-date
// box is hidden by the item-level visible flag, and the centre template pushed last creates the
// title label.
WriteLiteral(@" clearing
                            }
                            }
                        }
                         //showClearButton: report_id==3?false:true
                     },
                     location: ""after""
                 },
                 {
                     widget: ""dxDateBox"",
                        visible: report_id !== 3,       // ✅ hide when report_id==3
                     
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
   ");
// minWidth 0 lets the flex child shrink below its text width, so a long title ends in an ellipsis
// instead of widening the toolbar.
WriteLiteral(@"                     display: ""flex"",
                        flex: 1,
                        alignItems: ""center""
                    });

                    toolbarLabelInstance_cus = $(""<div>"")
                        //.text(title_)
                        .attr(""id"", ""toolbarTitle"")
                           .css({
                             maxWidth: ""100%"",
                             minWidth: 0,                 // ✅ IMPORTANT for flex ellipsis
                             whiteSpace: ""nowrap"",
                             overflow: ""hidden"",
                             textOverflow: ""ellipsis"",
                             fontWeight: ""bold"",
                             textAlign: ""center""
                           });

                    $container.append(toolbarLabelInstance_cus);
                    return $container;
                }
            });
             
          
         }

         function updateToolbarLabel() {
              var report_id=");
// Runs after every grid load through OnContentReady, and also from bindGrid. The query ids are
// pushed into the selectors only while the label is still empty, which is the first pass after the
// selectors exist, so later user choices are not overwritten. For example, r=12 sets the account
// to parseInt('12') = 12. That raises onValueChanged, which runs bindGrid and refreshes the grid.
Write(Json.Serialize(report_no));
WriteLiteral(";\r\n                const cus_id = \'");
// An absent r writes '' here, and the cus_id!="" test then skips the preset.
Write(cus_id);
WriteLiteral("\';\r\n            const curr_id = \'");
Write(curr_id);
WriteLiteral(@"';

            if(cus_id!=null&&$(""#cusSelector"").dxSelectBox(""instance"")!=null&&toolbarLabelInstance_cus!=null){
                //alert((toolbarLabelInstance_cus.text()==""""));
                          //     console.log(cus_id,(cus_id==""""),toolbarLabelInstance_cus.text());
                if(toolbarLabelInstance_cus.text()==""""&&cus_id!=""""){
                  //  console.log(""Y1"");
                 $(""#cusSelector"").dxSelectBox(""instance"")?.option(""value"",parseInt(cus_id));
                }
             }
             if(curr_id!=null&&$(""#currSelector"").dxSelectBox(""instance"")!=null&&toolbarLabelInstance_cus!=null){
                 if(toolbarLabelInstance_cus.text()==""""&&curr_id!=""""){
                    // alert(curr_id);
                 $(""#currSelector"").dxSelectBox(""instance"")?.option(""value"",parseInt(curr_id));
                 }
             }

             const cusText = ($(""#cusSelector"").dxSelectBox(""instance"")?.option(""text"") || """");
             const currText = $(""#currSelector"").dxSe");
// A date box that yields "%" is shown as blank in the label, while getToolbarValues still sends
// the raw value to the server.
WriteLiteral("lectBox(\"instance\")?.option(\"text\") || \"\";\r\n             \r\n             const f_date_ = getDateBoxValueAsLocalString(\"f_date\")==\"%\"?\"\":getDateBoxValueAsLocalString(\"f_date\");\r\n             const t_date_ = getDateBoxValueAsLocalString(\"t_date\")==\"%\"?\"\":getDateBoxValueAsLocalString(\"t_date\");\r\n             const title_ =\"");
#nullable restore
#line 247 "E:\prog_\dot_\Mohaseb\Pages\Views\Reports\customer_details_list.cshtml"
                        // The chosen title is written raw between double quotes in the script, so
                        // it becomes a literal string there.
                        Write(Html.Raw(title_));

#line default
#line hidden
#nullable disable
// Label text is "title: account currency from to", using each selector's display text. bindGrid
// stops before the label update and the refresh when validateDates returns false, so an invalid
// range leaves the last grid data on screen.
WriteLiteral("\";\r\n             if (toolbarLabelInstance_cus) {\r\n                 toolbarLabelInstance_cus.text(`${title_}: ${cusText} ${currText} ${f_date_} ${t_date_}`);\r\n             }\r\n             clear_error();//remove diff msg\r\n         }\r\n\r\n                 function bindGrid(e) {\r\n                // alert(\"bindGrid\");\r\n                   if (!validateDates()) {\r\n                     return; // prevent binding if invalid\r\n                     }\r\n                updateToolbarLabel();\r\n                // alert(\"bindGrid_refresh\");\r\n                 // trigger refresh\r\n                 $(\"#gridContainer\").dxDataGrid(\"instance\").refresh();\r\n                 }\r\n             function getToolbarValues() {\r\n                // alert(\"getToolbarValues\");\r\n               // alert(($(\"#currSelector\").dxSelectBox(\"instance\")?.option(\"value\")==null?-1:$(\"#currSelector\").dxSelectBox(\"instance\")?.option(\"value\")));\r\n                var report_id=");
#nullable restore
#line 264 "E:\prog_\dot_\Mohaseb\Pages\Views\Reports\customer_details_list.cshtml"
                        Write(Json.Serialize(report_no));

#line default
#line hidden
#nullable disable
// Builds the filter object shared by the print URL and every grid load. No account gives 0 and a
// cleared currency gives -1. For report 3, f_date is sent as both bounds, so a single day is
// queried. The account's display name travels along as cus_name.
WriteLiteral(@";
                 return {
                     cus_details_id: $(""#cusSelector"").dxSelectBox(""instance"")?.option(""value"") || 0,
                     curr_id: ($(""#currSelector"").dxSelectBox(""instance"")?.option(""value"")==null?-1:$(""#currSelector"").dxSelectBox(""instance"")?.option(""value"")),
                     f_date: getDateBoxValueAsLocalString(""f_date""),
                             t_date:report_id!=3 ? getDateBoxValueAsLocalString(""t_date""):getDateBoxValueAsLocalString(""f_date""),
                             report_id:report_id,
                             cus_name: $(""#cusSelector"").dxSelectBox(""instance"")?.option(""text"") || """"
                 };
             }
                            //on page load
        
        var accountDataSource = new DevExpress.data.CustomStore({
                 key: ""id"", // your unique key field
                    load: function (loadOptions) {
        const extraParams = getToolbarValues(); // 🔁 call your dynamic filter function
        const paylo");
// Each load, including those started by refresh, reads the toolbar afresh. Because extraParams is
// spread after loadOptions, a toolbar key overrides any grid option with the same name. The merged
// object is posted as JSON, and the returned jqXHR promise serves as the load result.
WriteLiteral(@"ad = {
            ...loadOptions,     // ✅ includes filter, sort, skip, take, etc.
            ...extraParams    // ✅ your own custom filters
        };

        return $.ajax({
            url: ""/Reports/GetAccountDetails"",
            method: ""POST"",
            contentType: ""application/json"",
            data: JSON.stringify(payload)
        });
        }
        });
       // var cashBoxInitialized = false;
     function onCashReady_r3(e) {
             var report_id=");
#nullable restore
#line 290 "E:\prog_\dot_\Mohaseb\Pages\Views\Reports\customer_details_list.cshtml"
                      // Reads the report number again for the report-3 check below, which returns
                      // at once for other reports.
                      Write(Json.Serialize(report_no));

#line default
#line hidden
#nullable disable
WriteLiteral(@";
               // if(cashBoxInitialized)return;
             if (report_id!=3) return;
                    // e.component.option(""value"", -3);
                        console.log(e.component.option(""value""));
     }
               /*  load: function (loadOptions) {
                     const extraParams = getToolbarValues(); // 🔁 call your dynamic filter function
                   

                     return $.getJSON(""/Reports/GetAccountDetails"", {
                         ...loadOptions,
                         ...extraParams // merge dynamic values (e.g., cus_id, date range)
                     });
                 }
        });*/

        
        
    </script>

");
            }
            );
            __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If the head tag helper leaves its content untouched, the captured script body is
            // rendered as the content before the element is written out.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Ends the tag helper scope opened for the head element, so the markup that follows
            // goes to the page output again.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
WriteLiteral("\r\n<div class=\"container-fluid p-2\" dir=\"rtl\">\r\n");
WriteLiteral("    ");

            
            #line 371 "E:\prog_\dot_\Mohaseb\Pages\Views\Reports\customer_details_list.cshtml"
// The grid takes its data from the accountDataSource script variable. Remote grouping is off, so
// the currency grouping runs in the browser over the loaded rows, while virtual scrolling asks the
// store for further skip/take pages. Editing is form mode with add, update and delete all
// disabled, so the grid is read-only. OnToolbarPreparing builds the toolbar before the first
// render, and OnContentReady reruns updateToolbarLabel after each load.
Write(
     Html.DevExtreme().DataGrid<object>()
     .ID("gridContainer")
     .DataSource(new JS("accountDataSource"))

     .RemoteOperations(ro =>
    {
        ro.Grouping(false); // ✅ local grouping
        
    })
    .Height("75vh")
    .Scrolling(s => s.Mode(GridScrollingMode.Virtual))
    .ShowBorders(true)
    .ColumnAutoWidth(true)
    .ShowRowLines(true)
    
    .SearchPanel(sp => sp.Visible(true).Placeholder("بحث ..."))
    .Editing(edit => edit
        .Mode(GridEditMode.Form)
        .AllowAdding(false)
        .AllowDeleting(false)
        .AllowUpdating(false)
    )
    .Columns(columns =>
    {
        // Hidden fields stay in the row data for templates and keys without being shown.
        columns.Add().DataField("id").Visible(false);
        columns.Add().DataField("tr_type").Visible(false);
        columns.Add().DataField("cus_id").Visible(false);
        
        // GroupIndex(0) groups rows by currency name, so the rows and balances of each currency
        // appear under their own group.
        columns.Add().DataField("curr_name").Caption("العملة").GroupIndex(0);
        columns.Add().DataField("date_").Caption("التاريخ").Format("dd/MM/yyyy").DataType(GridColumnDataType.Date);
        // The extra column depends on the exact text of t: "1" adds the cost centre name, "2" adds
        // the account name, and any other value, such as "3", adds neither.
        if (report_id == "1")
        {
            columns.Add().DataField("cc_name").Caption("مركز التكلفة");
        }
        else if (report_id == "2")
        {
            columns.Add().DataField("f_name").Caption("الحساب");
        }

        // billNoTemplate and num_format are looked up by name in the browser at render time, so
        // renaming either client function breaks these cells.
        columns.Add().DataField("p_id").Caption("رقم المستند").CellTemplate(new JS("billNoTemplate"));
        columns.Add().DataField("doc_type").Caption("نوع المستند");
        columns.Add().DataField("org_remarks").Caption("التفاصيل");
        columns.Add().DataField("cr_r").Caption("مدين").DataType(GridColumnDataType.Number).CustomizeText("num_format");
        columns.Add().DataField("db_r").Caption("دائن").DataType(GridColumnDataType.Number).CustomizeText("num_format");
        columns.Add().DataField("bal_r").Caption("الرصيد").DataType(GridColumnDataType.Number).CustomizeText("num_format");
        
    }
    ).OnToolbarPreparing("onToolbarPreparing_cus")
    .OnContentReady("updateToolbarLabel")
);

#line default
#line hidden
#nullable disable
// set_def_values receives the raw query values as quoted strings and applies them to the toolbar.
WriteLiteral(@"
</div>
<script src=""/js/reload_partial.js""></script>
<script>
    function set_def_values() {
            const f_date = '");
#nullable restore
#line 472 "E:\prog_\dot_\Mohaseb\Pages\Views\Reports\customer_details_list.cshtml"
                       Write(f_date);

#line default
#line hidden
#nullable disable
WriteLiteral("\';\r\n            const t_date = \'");
#nullable restore
#line 473 "E:\prog_\dot_\Mohaseb\Pages\Views\Reports\customer_details_list.cshtml"
                       Write(t_date);

#line default
#line hidden
#nullable disable
WriteLiteral("\';\r\n            const cus_id = \'");
#nullable restore
#line 474 "E:\prog_\dot_\Mohaseb\Pages\Views\Reports\customer_details_list.cshtml"
                       Write(cus_id);

#line default
#line hidden
#nullable disable
WriteLiteral("\';\r\n            const curr_id = \'");
#nullable restore
#line 475 "E:\prog_\dot_\Mohaseb\Pages\Views\Reports\customer_details_list.cshtml"
                       Write(curr_id);

#line default
#line hidden
#nullable disable
WriteLiteral("\';\r\n             const report_id = \'");
#nullable restore
#line 476 "E:\prog_\dot_\Mohaseb\Pages\Views\Reports\customer_details_list.cshtml"
                           Write(report_id);

#line default
#line hidden
#nullable disable
// A value of "%" or an empty string counts as no value and is skipped. report_id is the string '3'
// here, and the loose == still matches 3. Report 3 then forces the account to -3 and the date to
// today, and hides the to-date box, before the label is redrawn and the grid reloads.
WriteLiteral(@"';
            
            //alert(report_id+':'+cus_id+':'+curr_id);

            if (f_date && f_date !== ""%"") $(""#f_date"").dxDateBox(""instance"").option(""value"",new Date(f_date));
            if (t_date && t_date !== ""%"") $(""#t_date"").dxDateBox(""instance"").option(""value"",new Date(t_date));
           
            if (cus_id && cus_id !== ""%"") $(""#cusSelector"").dxSelectBox(""instance"").option(""value"", parseInt(cus_id));
            if (curr_id!=null && curr_id !== ""%"") $(""#currSelector"").dxSelectBox(""instance"").option(""value"", parseInt(curr_id));
           
           if(report_id==3){
               $(""#cusSelector"").dxSelectBox(""instance"").option(""value"", -3);
                $(""#f_date"").dxDateBox(""instance"").option(""value"",new Date());
                 $(""#t_date"").dxDateBox(""instance"").option(""visible"",false);
                
           }
           
            updateToolbarLabel();
            $(""#gridContainer"").dxDataGrid(""instance"").refresh();
         }
      setTimeout(() => {
         //set_def_values();
     }, 0);
</script>
");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These properties are filled by the Razor activator before ExecuteAsync runs; Component,
        /// Json and Html are used while rendering the page above.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
