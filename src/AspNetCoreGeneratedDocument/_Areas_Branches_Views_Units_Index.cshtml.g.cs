#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.Hosting;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using DevExtreme.AspNet.Mvc;
    using PrileRex;
    using Kendo.Mvc.UI;
    using DevExtras.MVC.Controls;
    using Microsoft.AspNetCore.Http;
    using PrileRex.Models_db;
    using PrileRex.Models;
    using PrileRex.Models.bills;
    using PrileRex.Services;
    using PrileRex.Controllers;
    using PrileRex.Models_db.main;
    using PrileRex.Models.bills.reports;
    using PrileRex.Models.outbox;
    using PrileRex.Models.notifications;
    using PrileRex.Models.admin_service;
    using PrileRex.Models.zatca;
    using PrileRex.Models.ksadev.admin_service;
    using Newtonsoft.Json;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Units/Index.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Units_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<currency>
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
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            PrileRex.Services.ExternalService.VerifyPermission(_permissionService,0,11);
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
            Write(await Component.InvokeAsync("Breadcrumb"));
            WriteLiteral("\r\n</div>\r\n<h6 id=\"title_\" style=\"display:none;\">الوحدات المخزنية</h6>\r\n");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "045f929352e037c80fe872fcc5166ff62a89dfce04993de007048dac50926edd5530", async() => {
                WriteLiteral(@"
    <script>
                var previouslyExpandedRowKey = null;

        function onRowExpanding(e) {
            const grid = e.component;
            if (e.key === 0) {
               // e.cancel = true; // Prevent expand
            }
            
            // If a different row is expanding
            if (previouslyExpandedRowKey !== null && previouslyExpandedRowKey !== e.key) {
                grid.collapseRow(previouslyExpandedRowKey);
            }
            
        }

        function onRowExpanded(e) {
            previouslyExpandedRowKey = e.key;
          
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
            WriteLiteral("\r\n<div class=\"container-fluid p-0 m-0\"\r\n     style=\"max-width: 100vw; overflow-x: hidden;\"\r\n     dir=\"rtl\">\r\n\r\n\r\n    <div id=\"grid_div\" class=\"px-2 w-100\">\r\n\r\n        <div id=\"gridContainer\" class=\"bg-white p-2 shadow-sm rounded\">\r\n            ");
            Write(Html.DevExtreme().DataGrid<PrileRex.Models_db.unit>()
                            .ID("gridContainer")

                            .ColumnAutoWidth(true)

                            .DataSource(ds => ds.Mvc()
                            .Controller("Units")
                            .LoadAction("GetItems")
                            .InsertAction("InsertUnit")
                            .UpdateAction("UpdateUnit")
                            .DeleteAction("DeleteUnit")
                                  .Key("id")
                            )
                            .SearchPanel(p => p.Visible(true))
                            .Height("80vh")
                                .Columns(columns =>
                                {
                                    columns.AddFor(m => m.id)
                                    .Visible(false)
                                 .AllowEditing(false)
                                  .FormItem(f => f.Visible(false));

                                    var name = columns.AddFor(m => m.name)
                                    .Caption("الوحدة");

                                    var code = columns.AddFor(m => m.code)
                                    .Caption("كود الوحدة");

                                    ExternalService.ApplyRequired(name, code);
                                }

                                )
                                

        .Editing(editing => editing
            .Mode(DevExtreme.AspNet.Mvc.GridEditMode.Popup) 
            .AllowAdding(_permissionService.GetResult().CanAdd)
            .AllowUpdating(_permissionService.GetResult().CanEdit)
            .AllowDeleting(_permissionService.GetResult().CanDelete)
        )
        .OnRowUpdating("onRowUpdating_all")
        .OnRowExpanding("onRowExpanding")
            .OnRowExpanded("onRowExpanded")
            .OnToolbarPreparing("onToolbarPreparing_all")
        .MasterDetail(md => md
            .Enabled(true)
            .Template(new DevExtreme.AspNet.Mvc.RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async __razor_template_writer =>
            {
                PushWriter(__razor_template_writer);
                WriteLiteral("\r\n                <div style=\"overflow-x:auto; width: 100%;\">\r\n                    <input type=\"hidden\" class=\"current-master-id\"\r\n                           value=\"<%- data.id %>\" />\r\n                    ");
                Write(Html.DevExtreme().DataGrid<PrileRex.Models_db.unit_item>()

               .ColumnAutoWidth(true)
                .Width("100%")
                   
                            .DataSource(ds => ds.Mvc()
                            .Controller("Units")
                            .LoadAction("GetDetails")
                                .LoadParams(new { masterId = new DevExtreme.AspNet.Mvc.JS("data.id") })
                                 .Key("id")
                            )
                        .ShowBorders(true)
                       .ShowColumnLines(true)
                       .ShowRowLines(true)
                       .ColumnAutoWidth(true)
                       .Paging(paging => paging
                           .PageSize(5) 
                       )
                                .Scrolling(s => s
                                                .Mode(DevExtreme.AspNet.Mvc.GridScrollingMode.Standard)
                                            )
                        .Columns(columns =>
                        {
                            columns.AddFor(m => m.id)
                           .Visible(false)
                           .AllowEditing(false)
                           .FormItem(f => f.Visible(false));

                     var item_inst = columns.AddFor(m => m.item_id)
                        .Caption("الصنف")
                        .AllowEditing(false)
                           .FormItem(f => f.Visible(false))
                         .Lookup(lookup => lookup
                                .DataSource(ds =>
                                {
                                    return ds.Mvc().Controller("Bills")
                                    .LoadAction("LoadItems")
                                    .Key("id");
                                })
                                .ValueExpr("id")
                                .DisplayExpr("name")
                            );

                            var unit_id_inst = columns.AddFor(m => m.unit_id)
                                 .Caption("الوحدة")
                                                .Visible(true)
                                  .AllowEditing(false)
                                  .FormItem(f => f.Visible(false))
                                 .Lookup(lookup => lookup
                                        .DataSource(ds =>
                                        {
                                            return ds.Mvc().Controller("Bills")
                                            .LoadAction("LoadUnits")
                                            .Key("id");
                                        })
                                        .ValueExpr("id")
                                        .DisplayExpr("name")
                                    );
                                var u_val_inst = columns.AddFor(m => m.u_val)
                                .Caption("العبوة")
                                .CustomizeText("num_format");


                            ExternalService.ApplyRequired(item_inst, unit_id_inst, u_val_inst);
                        }

                        )
                        .OnRowUpdating("onRowUpdating_all")
                       
                        .OnEditorPreparing("onEditorPreparing_keyboard_form")
                );
                WriteLiteral("\r\n                </div>\r\n            ");
                PopWriter();
            })))
        )
);
            WriteLiteral("\r\n        </div>\r\n    </div>\r\n</div>\r\n<script src=\"/js/reload_partial.js\"></script>");
        }
        #pragma warning restore 1998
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
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
    }
}
#pragma warning restore 1591
