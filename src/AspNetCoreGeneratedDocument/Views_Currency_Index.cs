#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Localization;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using DevExtreme.AspNet.Mvc;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using PrileRex.Models_db;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using PrileRex.Services;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using Microsoft.AspNetCore.Http;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using Microsoft.Win32;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using PrileRex;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using PrileRex.Models;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using System.Threading.Tasks;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using Newtonsoft.Json;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using static PrileRex.Services.ExternalService;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line (1,2)-(6,1) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using PrileRex.Models_db;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line 1 "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
using Microsoft.AspNetCore.Razor.TagHelpers;

#line default
#line hidden
    #nullable disable
    /// <summary>
    /// Renders the currency list with a grid of prices nested in each expanded row. The hidden
    /// inputs written at the end of the page, hf_conf_* and hf_z_unit_id, are read by the inline
    /// script handlers.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Currency/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Currency_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models_db.currency>
    {
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use, then reused for every Begin and End pair on this page. It is bound
        /// to this page's writing-scope methods, so a tag helper body is buffered instead of going
        /// straight to the response.
        /// </summary>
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
        /// The head script is written before the grids, and the grids bind its functions by name. A
        /// handler renamed in the script must also be renamed in the grid setup.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (2,2)-(113,4) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"

    ExternalService.VerifyPermission(_permissionService, 0, 14);
    PrileRex.Models.UserInfoDto user = get_user_info();
    var z_unit_id = get_z_unit_id(_dbcontext, user.br_id);

#line default
#line hidden
#nullable disable

            // The outer grid clips sideways overflow while its edit form scrolls sideways on its
            // own, so a wide form does not widen the page.
            WriteLiteral(@"<style>
    #gridContainer {
        max-width: 100%;
        overflow-x: hidden;
    }

    .dx-datagrid .dx-form {
        max-width: 100% !important;
        overflow-x: auto;
    }

    .hide-expand-icon {
        display: none !important;
    }
</style>
<div>
    ");
#nullable restore
#line 134 "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
Write(await Component.InvokeAsync("Breadcrumb"));

#line default
#line hidden
#nullable disable

            WriteLiteral(@"
</div>
<h6 id=""title_"" style=""display:none;"">العملات وأسعار العملات</h6>
");
            // The script below becomes the body of the head element and is run through
            // HeadTagHelper.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "9832d4335f035a1253e79497cbac3c81833de78c25b287352b3ebffdbfb929695720", async() => {
                // onRowExpanding keeps one currency open at a time. When a different row expands,
                // the row recorded by onRowExpanded is collapsed. The row with key 0 may expand
                // only when hf_z_unit_id is not -1 and its code_name, trimmed and lower-cased, is
                // not "sar". For example, " SAR " stays closed. Row data is read from the visible
                // rows, so the key must be on the current page.
                WriteLiteral(@"
    <script>
                var previouslyExpandedRowKey = null;

        function onRowExpanding(e) {
            //console.log(e.key);
                
            const grid = e.component;
              // row index
        const rowIndex = grid.getRowIndexByKey(e.key);

        // row data
        const rowData = grid.getVisibleRows()[rowIndex].data;

        //console.log(rowData,rowData.code_name);
            if (e.key === 0) {
                e.cancel = true; // Prevent expand
            }
            //zatca{connected and default curr is not SAR}
            if(e.key===0 &&$(""#hf_z_unit_id"").val() != -1
            &&rowData.code_name.trim().toLowerCase()!=""sar""
            ){
             e.cancel = false; // Allow expand
            }
            
            // If a different row is expanding
            if (previouslyExpandedRowKey !== null && previouslyExpandedRowKey !== e.key) {
                grid.collapseRow(previouslyExpandedRowKey);
            }
           ");
                // onInitNewRow_currencyDetail takes curr_id from the current-master-id input of
                // the master-detail row that holds this detail grid. If that input is missing or
                // not a number, curr_id is left unset. f_date defaults to the first ten characters
                // of toISOString, which is the UTC date in yyyy-MM-dd form.
                WriteLiteral(@" 
        }

        function onRowExpanded(e) {
            previouslyExpandedRowKey = e.key;
          
        }
         


        function onInitNewRow_currencyDetail(e) {
           // Find the closest .current-master-id input (inside master-detail row)
             // e.component.element() returns a jQuery object, so we use [0] or .get(0)
                const container = e.component.element().closest("".dx-master-detail-row"")[0];

                if (container) {
                    const idInput = container.querySelector("".current-master-id"");
                    if (idInput) {
                      //  alert(idInput.value);
                        const masterId = parseInt(idInput.value);
                        if (!isNaN(masterId)) {
                            e.data.curr_id = masterId;
                        }
                    }
                }
            e.data.f_date= new Date().toISOString().slice(0, 10);
        }
                 function onGridContentReady_hideExpandIcons(e) {
            const rows = e.component.getVisibleRows();

            rows.forEach(row => {
                if (row.rowType === ""data"" &&");
                // onGridContentReady_hideExpandIcons runs on every content ready, because the grid
                // rebuilds its rows on each refresh. It hides only the closed-row icon of data
                // rows whose id is 0, and the expand cell itself stays. Id 0 is the same key that
                // onRowExpanding blocks by default.
                WriteLiteral(@" row.data?.id === 0) {
                    const rowIndex = e.component.getRowIndexByKey(row.key);
                    const rowElement = e.component.getRowElement(rowIndex)[0];

                    if (rowElement) {
                        // 🟢 Find the expand cell
                        const expandCell = rowElement.querySelector(""td.dx-command-expand"");

                        if (expandCell) {
                            // 🔍 Find the icon <div> inside and hide just it
                            const iconDiv = expandCell.querySelector(""div.dx-datagrid-group-closed"");
                            if (iconDiv) {
                                iconDiv.style.display = ""none""; // ✅ This hides icon only
                            }
                        }
                    }
                }
            });
        }


 ");
                // onContentReady_currency_price runs once per detail grid and reads code_name and
                // curr_id from the hidden inputs of its own master-detail row. price_sar, in both
                // the grid and the edit form, is shown only when hf_z_unit_id is not -1 and the
                // code is not "sar". When the id also compares loosely equal to 0, price is
                // hidden. For example, unit 3 with code "USD" and id "0" shows price_sar and hides
                // price, while code "SAR" leaves price_sar hidden. If no hidden inputs are found,
                // curr_id stays "", which also equals 0 loosely.
                WriteLiteral(@"               function onContentReady_currency_price(e) {

            //const show = shouldShowPriceSar(e.component);
            const grid=e.component;

            const z_unit_id = parseInt($(""#hf_z_unit_id"").val());

            const container = grid.element().closest("".dx-master-detail-row"")[0];

            let code_name = """";
            let curr_id = """";
            if (container) {
                const codeInput = container.querySelector("".current-code-name"");
                if (codeInput) {
                    code_name = codeInput.value;
                }
                const masterIdInput = container.querySelector("".current-master-id"");
                if (masterIdInput) {
                    curr_id = masterIdInput.value;
                }
            }
           // console.log(""Zatca Unit ID:"", z_unit_id, ""Code Name:"", code_name);

            const show= z_unit_id != -1 &&
                   code_name.trim().toLowerCase() !== ""sar"";
             const show_def=show&&curr_id==0;


            e.component.columnOption(""price_sar"", ""visible"", show);
            e.component.columnOption");
                // price is only ever hidden here and never shown again. Each expanded currency has
                // its own detail grid, so this affects only that currency's prices.
                WriteLiteral(@"(""price_sar"", ""formItem.visible"", show);
            //def currency
            if(show_def){
                e.component.columnOption(""price"", ""visible"", false);
                e.component.columnOption(""price"", ""formItem.visible"", false);
            }
        }
               
        
        

         

        
    </script>
");
            }
            );
            __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If the head tag helper leaves the content untouched, the buffered script is set as
            // the element's content before the element is written.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // End closes the scope opened by Begin. Every Begin on this page needs a matching End.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral(@"
<div class=""container-fluid p-0 m-0""
     style=""max-width: 100vw; overflow-x: hidden;""
     dir=""rtl"">


    <div id=""grid_div"" class=""px-2 w-100"">

        <div id=""gridContainer"" class=""bg-white p-2 shadow-sm rounded"">
            ");
#nullable restore
#line 279 "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
       // The key "id" is what e.key holds in the expand handlers and what the detail grid's
       // data.id refers to. Add, edit and delete go to the Currency actions named here.
       Write(Html.DevExtreme().DataGrid<PrileRex.Models_db.currency>()
                    .ID("gridContainer")
                    .ColumnAutoWidth(true)
                .DataSource(ds => ds.Mvc()
                        .Controller("Currency")
                        .LoadAction("GetItems")
                        .InsertAction("InsertCurrency")
                        .UpdateAction("UpdateCurrency")
                        .DeleteAction("DeleteCurrency")
                        .Key("id")
                   )
                .SearchPanel(p => p.Visible(true))
                .Columns(columns => {
                    // id stays the grid key while being hidden from the list and the edit form and
                    // never editable.
                    columns.AddFor(m => m.id).Visible(false).AllowEditing(false).FormItem(f => f.Visible(false)); ;
                    var curr_name = columns.AddFor(m => m.name).Caption("العملة");
                    var code_name = columns.AddFor(m => m.code_name).Caption("رمز العملة");
                    var fil_name = columns.AddFor(m => m.fils_name).Caption("الفكة");

                    ApplyRequired(curr_name, code_name, fil_name);
                })
                .Editing(editing => {
                    // Both grids read the same add, edit and delete flags from _permissionService,
                    // so a user has the same rights on currencies and on their prices.
                    editing.Mode(GridEditMode.Form)
                           .AllowAdding(_permissionService.GetResult().CanAdd)
                           .AllowUpdating(_permissionService.GetResult().CanEdit)
                           .AllowDeleting(_permissionService.GetResult().CanDelete);
                })
                .OnRowUpdating("onRowUpdating_all")
                .OnRowExpanding("onRowExpanding")
                .OnRowExpanded("onRowExpanded")
                .OnContentReady("onGridContentReady_hideExpandIcons")
                .OnToolbarPreparing("onToolbarPreparing_all")
                .OnEditorPreparing("onEditorPreparing_keyboard_form")
                .MasterDetail(md => md
                    .Enabled(true)
                    .Template(new DevExtreme.AspNet.Mvc.RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
                // The row template writes into its own writer. The PopWriter at the end of the
                // template must pair with this call, or later page output goes to the wrong
                // writer.
                PushWriter(__razor_template_writer);
                // The data.id and data.code_name placeholders are filled on the client for each
                // expanded row. The script looks up the class names current-master-id and
                // current-code-name, so they must match it.
                WriteLiteral("\r\n                <div style=\"overflow-x:auto; width: 100%;\">\r\n                    <input type=\"hidden\" class=\"current-master-id\"\r\n                           value=\"<%- data.id %>\" />\r\n                    \r\n                    <input type=\"hidden\"\r\n                           class=\"current-code-name\"\r\n                           value=\"<%- data.code_name %>\" />\r\n                    ");
                // This grid is built inside the row template, so each expanded currency gets its
                // own instance, loaded with curr_id set to that row's data.id. It has no fixed ID,
                // and the script reaches its master row through the DOM instead.
                Write(Html.DevExtreme().DataGrid<PrileRex.Models_db.currency_price>()

                 .ColumnAutoWidth(true)
                 .Width("100%")
                 .DataSource(ds => ds.Mvc()
                     .Controller("Currency")
                     .LoadAction("GetDetails")
                     .LoadParams(new { curr_id = new DevExtreme.AspNet.Mvc.JS("data.id") })
                     .InsertAction("InsertDetails")
                     .UpdateAction("UpdateDetails")
                     .DeleteAction("DeleteDetails")
                     .Key("id")

                 )
                 .ShowBorders(true)
                 .ColumnAutoWidth(true)
                 .Columns(columns => {


                     columns.AddFor(m => m.id).Visible(false).AllowEditing(false).FormItem(f => f.Visible(false)); ;


                     // curr_id is neither editable nor shown in the form. New rows get it from
                     // onInitNewRow_currencyDetail, and the lookup only turns the id into the
                     // currency name.
                     var curr_name = columns.AddFor(m => m.curr_id).Caption("العملة").AllowEditing(false)
                         .FormItem(f => f.Visible(false))
                         .Lookup(lookup => lookup
                         .DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadCurrency").Key("id"))
                         .ValueExpr("id")
                         .DisplayExpr("name")
                         );


                     var price = columns.AddFor(m => m.price).Caption("سعر العملة").CustomizeText("num_format");
                     // onContentReady_currency_price toggles columns by the data field names price
                     // and price_sar, so renaming either column breaks that toggle.
                     var price_sar = columns.AddFor(m => m.price_sar).Caption("سعر العملة -SAR")
                     .CustomizeText("num_format");

                     // Shown as yyyy-MM-dd, the same form that the new-row default writes.
                     var f_date = columns.AddFor(m => m.f_date).Caption("من تاريخ")
                     .DataType(GridColumnDataType.Date).Format("yyyy-MM-dd");
                     var t_date = columns.AddFor(m => m.t_date).Caption("إلى تاريخ")
                     .DataType(GridColumnDataType.Date).Format("yyyy-MM-dd");


                     // Only curr_id, price and f_date are required. price_sar and t_date may be
                     // left empty.
                     ApplyRequired(curr_name, price, f_date);





                 })
                 .Editing(editing => {
                     editing.Mode(GridEditMode.Form)
                            .AllowAdding(_permissionService.GetResult().CanAdd)
                            .AllowUpdating(_permissionService.GetResult().CanEdit)
                            .AllowDeleting(_permissionService.GetResult().CanDelete);
                 })
                 .OnRowUpdating("onRowUpdating_all")
                 .OnInitNewRow("onInitNewRow_currencyDetail")
                 .OnEditorPreparing("onEditorPreparing_keyboard_form")
                 .OnContentReady("onContentReady_currency_price")
          );
                WriteLiteral("\r\n                </div>\r\n            ");
                // Restores the page writer that was replaced when the template began.
                PopWriter();
            }
            )))
                )
        );

#line default
#line hidden
#nullable disable

            WriteLiteral(@"
        </div>
    </div>
    <!-- Hidden Fields Zatca -->
");
#nullable restore
#line 387 "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
     // ViewBag.sys_conf must hold an IDictionary<int, string>. A null value fails in the loop, and
     // any other type fails the cast. Each entry becomes a hidden input, so key 3 gives the id
     // hf_conf_3. Dictionary keys are unique, so the ids are too.
     foreach (var kv in (IDictionary<int, string>)ViewBag.sys_conf)
    {

#line default
#line hidden
#nullable disable

            WriteLiteral("        <input type=\"hidden\"");
            BeginWriteAttribute("id", " id=\"", 11235, "\"", 11257, 2);
            WriteAttributeValue("", 11240, "hf_conf_", 11240, 8, true);
#nullable restore
#line (391,42)-(391,50) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
WriteAttributeValue("", 11248, kv.Key, 11248, 9, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 11258, "\"", 11277, 1);
#nullable restore
#line (391,57)-(391,66) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
// Key and value both go through WriteAttributeValue, which HTML-encodes them.
WriteAttributeValue("", 11266, kv.Value, 11266, 11, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" />\r\n");
#nullable restore
#line 392 "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
    }

#line default
#line hidden
#nullable disable
            WriteLiteral("    <input type=\"hidden\" id=\"hf_z_unit_id\"");
            BeginWriteAttribute("value", " value=\"", 11332, "\"", 11358, 1);
#nullable restore
#line (393,87)-(393,100) "C:\Users\PC2\Mohasb_Evnenix_work\Evnenix_Suppx_5_new_publish\PrileRex\Views\Currency\Index.cshtml"
// The script compares this value with -1. Any other value shows price_sar and lets the row with
// key 0 expand when its code is not "sar".
WriteAttributeValue("", 11340, ViewBag.z_unit_id, 11340, 18, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" />\r\n</div>\r\n<script src=\"/js/reload_partial.js\"></script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view activator sets these injected properties before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Models_db.dbcontext _dbcontext { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Services.IPermissionService _permissionService { get; private set; }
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
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models_db.currency> Html { get; private set; }
    }
}
#pragma warning restore 1591
