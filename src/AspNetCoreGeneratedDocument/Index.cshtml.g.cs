#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Mvc.Localization;
    using global::Microsoft.Extensions.Configuration;
    using global::DevExtreme.AspNet.Data;
    using global::DevExtreme.AspNet.Mvc;
    using global::System.Text;
#nullable restore
#line 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using Microsoft.Extensions.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using System.Threading.Tasks;

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using System.Dynamic;

#line default
#line hidden
#nullable disable
#nullable restore
#line 9 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using Newtonsoft.Json.Linq;

#line default
#line hidden
#nullable disable
#nullable restore
#line 10 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering;

#line default
#line hidden
#nullable disable
#nullable restore
#line 11 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using PrileRex.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line 12 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using PrileRex.Controllers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 13 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 14 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Razor;

#line default
#line hidden
#nullable disable
#nullable restore
#line 15 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;

#line default
#line hidden
#nullable disable
#nullable restore
#line 16 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Http;

#line default
#line hidden
#nullable disable
#nullable restore
#line 17 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc;

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Users/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    #nullable restore
    internal sealed class Views_Users_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<
#nullable restore
#line (2, 2)-(2, 3) 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\Users\Index.cshtml"
dynamic

#line default
#line hidden
#nullable disable
    >
    #nullable disable
    {
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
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
            WriteLiteral("<div>\r\n    ");
#nullable restore
#line (2, 5) - (2, 93) 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\Users\Index.cshtml"
Write(await Component.InvokeAsync("Breadcrumb"));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n</div>\r\n");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "b1865a9612a23e4f0f5bde9871e27197f9bf93141745c841ce3591ccc569b15e4702", async() => {
                WriteLiteral("\r\n    <script>\r\n\r\n           \r\n         var selectedRoleId = -1;\r\n             function onRolesGridReady(e) {\r\n            const grid = e.component;\r\n            const data = grid.getDataSource().items();\r\n\r\n            if (data.length > 0) {\r\n                grid.selectRowsByIndexes([0]); // 👈 Select the first row\r\n                \r\n            }\r\n        }\r\n\r\n        function onRoleSelected(e) {\r\n            const selectedRow = e.selectedRowsData[0];\r\n            if (selectedRow) {\r\n                selectedRoleId = selectedRow.id;\r\n                \r\n                //alert(selectedRoleId+\':1\');\r\n                     setTimeout(() => {\r\n                        const grid = $(\"#permissionsGrid\").dxDataGrid(\"instance\");\r\n                        grid.getDataSource().reload();\r\n                        grid.refresh();\r\n                         $(\"#grid_title\").text(`صلاحيات المجموعة : ${selectedRow.name}`);\r\n                      }, 100);\r\n            }\r\n        }\r\n        function getRoleId() {\r\n            //a");
                WriteLiteral(@"lert(selectedRoleId+':2222');
            return selectedRoleId;
        }
            function onEditorPreparing_role(e) {
            if (
                e.row?.rowType === ""data"" &&
                [""p1"", ""p2"", ""p3"", ""p4""].includes(e.dataField) &&
                e.row.data[e.dataField] === -1
            ) {
                e.cancel = true; // Prevent the editor from rendering
            }
        }

         function handleImageUpload(e) {
            const file = e.target.files[0];
            if (!file) return;

            const reader = new FileReader();
            reader.onload = function (event) {
                const base64String = event.target.result.split(',')[1]; // strip `data:image/jpeg;base64,`
                document.getElementById(""UploadedImage"").value = base64String;

                     // Manually trigger grid save since only hidden field is changed
            const grid = $(""#companiesGrid"").dxDataGrid(""instance"");
                const editRowKey = grid");
                WriteLiteral(".option(\'editing.editRowKey\');\r\n            const visibleRows = grid.getVisibleRows();\r\n            const editRowIndex = visibleRows.findIndex(row => row.key === editRowKey);\r\n\r\n            if (editRowIndex === -1) return; // no row being edited\r\n\r\n            const isNewRow = visibleRows[editRowIndex].isNewRow;\r\n\r\n            if (!isNewRow) {\r\n                // Inject only if it\'s NOT a new row (i.e., update)\r\n                grid.option(\'editing.changes\', [{\r\n                    type: \'update\',\r\n                    key: editRowKey,\r\n                    data: {\r\n                            UploadedImage: base64String\r\n                    }\r\n                }]);\r\n\r\n                grid.saveEditData();\r\n            }\r\n\r\n                };\r\n            reader.readAsDataURL(file);\r\n        }\r\n\r\n    function onRowUpdating_comp(e) {\r\n           // alert(\"onRowUpdating_comp\");\r\n            if (!e.newData) {\r\n                e.newData = {};\r\n            }\r\n             const img_upload=document.getElementById(\"Uplo");
                WriteLiteral(@"adedImage"")?.value
              
                 if(img_upload){
                         e.newData.UploadedImage=img_upload;
                 }

            // Merge old + new data and send to CustomStore.update()
            e.newData = Object.assign({}, e.oldData, e.newData);
           
        }

    function onRowInserting_comp(e) {
                const img_upload=document.getElementById(""UploadedImage"")?.value

                     if(img_upload){
                             e.data.UploadedImage=img_upload;
                     }
        }

            var previouslyExpandedRowKey = null;
            function onRowExpanding(e) {
                const grid = e.component;
                

                // If a different row is expanding
                if (previouslyExpandedRowKey !== null && previouslyExpandedRowKey !== e.key) {
                    grid.collapseRow(previouslyExpandedRowKey);
                }
                const rowData = grid.getDataSource().items()");
                WriteLiteral(@".find(item => item.id === e.key); // assuming ""id"" is the key
                if(rowData){
                         $(""#grid_title"").text(`فروع شركة : ${rowData.name}`);
                }    


            }

            function onRowExpanded(e) {
                previouslyExpandedRowKey = e.key;
            }
            function onInitNewRow_branch(e) {
               // Find the closest .current-master-id input (inside master-detail row)
                 // e.component.element() returns a jQuery object, so we use [0] or .get(0)
                    const container = e.component.element().closest("".dx-master-detail-row"")[0];

                    if (container) {
                        const idInput = container.querySelector("".current-master-id"");
                        if (idInput) {
                          //  alert(idInput.value);
                            const masterId = parseInt(idInput.value);
                            if (!isNaN(masterId)) {
                             ");
                WriteLiteral(@"   e.data.comp_id = masterId;
                            }
                        }
                    }
            }

                function onCompChanged_user(e) {
                const compId=e.value;

                     const grid = $(""#usersGrid"").dxDataGrid(""instance"");
            const rowIndex = e.element.closest("".dx-row"").index();
            grid.cellValue(rowIndex, ""comp_id"", compId); // set comp_id
                setTimeout(() => {

                // Step 1: Fetch branches first
                    $.get(""/Users/LoadBranches"", {comp_id: compId }).done(function (data) {
                       // alert(data.length);
                    if (data && data.length > 0) {
                        const firstUnitId = data[0].id;

                        // Step 2: Set the new lookup dataSource
                        grid.columnOption(""br_id"", ""lookup.dataSource"", new DevExpress.data.CustomStore({
                            load: () => $.Deferred().resolve(data),
        ");
                WriteLiteral(@"                    byKey: (key) => $.get(""/Users/LoadBranchById"", { id: key })
                        }));

                        // Step 3: Set the br_id field for the current row
                        grid.cellValue(rowIndex, ""br_id"", firstUnitId);


                    }
                });

            }, 100);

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
            WriteLiteral(@"
<div class=""container-fluid bg-white rounded shadow-sm p-0 mt-0"" 
id=""container_out""
style=""min-height: 50vh;"" dir=""rtl"">
    
    <div id=""grid_out"">
        ");
#nullable restore
#line (144, 9) - (172, 11) 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\Users\Index.cshtml"
Write(
        Html.DevExtreme().TabPanel()
            .ID("mainTabs")
            .Width("100%")
            .SelectedIndex(0)
            .SwipeEnabled(true)
            .AnimationEnabled(true)
            .ShowNavButtons(true)
            .Loop(false)
           .Items(items => {
    items.Add()
                 .Title("👤 المستخدمين")
                        .Template(new RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
            PushWriter(__razor_template_writer);
            WriteLiteral("\r\n            <div class=\"tab-pane-content p-0 px-2 bg-white rounded shadow-sm border h-100 overflow-auto\">\r\n                ");
            Write(await Html.PartialAsync("~/Views/Shared/Partial/_UsersPartial.cshtml"));
            WriteLiteral("\r\n            </div>\r\n        ");
            PopWriter();
        })));

    items.Add()
                 .Title("🔒 الصلاحيات")
                        .Template(new RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
            PushWriter(__razor_template_writer);
            WriteLiteral("\r\n            <div class=\"tab-pane-content p-0 px-2 bg-white rounded shadow-sm border h-100 overflow-auto\">\r\n                ");
            Write(await Html.PartialAsync("~/Views/Shared/Partial/_RolesPartial.cshtml"));
            WriteLiteral("\r\n            </div>\r\n        ");
            PopWriter();
        })));

    items.Add()
                 .Title("🏢 الشركات والفروع")
                        .Template(new RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
            PushWriter(__razor_template_writer);
            WriteLiteral("\r\n            <div class=\"tab-pane-content p-0 px-2 bg-white rounded shadow-sm border h-100 overflow-auto\">\r\n                ");
            Write(await Html.PartialAsync("~/Views/Shared/Partial/_CompBranchPartial.cshtml"));
            WriteLiteral("\r\n            </div>\r\n        ");
            PopWriter();
        })));
})

    );

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n    </div>\r\n</div>\r\n\r\n\r\n<script src=\"/js/reload_partial.js\"></script>");
        }
        #pragma warning restore 1998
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<
#nullable restore
#line (2, 2)-(2, 3) 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\Users\Index.cshtml"
dynamic

#line default
#line hidden
#nullable disable
        > Html { get; private set; } = default!;
        #nullable disable
        #nullable restore
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
    }
}
#pragma warning restore 1591
