#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Abstractions;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Localization;
    using Microsoft.Extensions.Logging;
    using DevExtreme.AspNet.Mvc;
    #line default
    #line hidden
    #nullable restore
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Items/_ItemsGrid.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Items__ItemsGrid : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models.CompRequestViewModel>
    #nullable disable
    {
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral("\r\n");

    DB.fun fun_50_db = mohaseb.ControlBase.define_db2();

    string sys_18 = fun_50_db.get_sys_conf("18");

WriteLiteral("\r\n\r\n    \r\n<script>\r\n\r\n        let openedEditRow = false;\r\n\r\n    function onGridContentReady_items(e) {\r\n        clear_error();\r\n        if (openedEditRow) return;\r\n\r\n        const params = new URLSearchParams(window.location.search);\r\n        const rowId = Number(params.get(\"editRowId\"));\r\n\r\n        if (!rowId) return;\r\n\r\n        openedEditRow = true;\r\n\r\n        setTimeout(function () {\r\n            const grid = e.component;\r\n\r\n            grid.navigateToRow(rowId);\r\n\r\n            setTimeout(function () {\r\n                const rowIndex = grid.getRowIndexByKey(rowId);\r\n\r\n                if (rowIndex >= 0) {\r\n                    grid.editRow(rowIndex);\r\n                } else {\r\n                    console.log(\"Row not found:\", rowId);\r\n                }\r\n            }, 300);\r\n\r\n        }, 100);\r\n    }\r\n\r\n</script>\r\n\r\n\r\n");
#nullable restore
Write((object)(Html.DevExtreme().DataGrid().ID("gridContainer")
    .DataSource(ds => ds.Mvc().Controller("Items").LoadAction("GetItems")
        .LoadParams(new { comp_id = Model.comp_id })
        .UpdateAction("UpdateItem")
        .InsertAction("InsertItem")
        .DeleteAction("DeleteItem")
        .Key("id"))
    .Width("100%")
    .Height("75vh")
    .SearchPanel(s => s.Visible(true))

    .Columns(columns => {

        columns.Add().DataField("id")
            .Caption("الرقم").Visible(true).AllowEditing(false).FormItem(x => x.Visible(false));



        columns.Add().DataField("comp_id").Visible(false).AllowEditing(false).FormItem(x => x.Visible(false));

        var nameCol = columns.Add().DataField("name").Caption("الإسم");

        var itemTypeCol = columns.Add()
            .DataField("item_type_id").Caption("مجموعة الصنف")
            .Lookup(lookup => lookup
                .DataSource(ds => ds.Mvc()
                    .Controller("Items").LoadAction("GetItemType")
                    .LoadParams(new { comp_id = Model.comp_id }).Key("id"))
                .ValueExpr("id").DisplayExpr("name")
            );


        var brCol = columns.Add().DataField("o_br_id").Caption("المخزن")
                .Lookup(lookup => lookup.DataSource(ds => ds.Mvc().Controller("Items").LoadAction("GetBranches").LoadParams(new { comp_id = Model.comp_id }).Key("id")).ValueExpr("id").DisplayExpr("name"));

        columns.Add().DataField("is_active").Caption("مفعل").DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Boolean);


        columns.Add().DataField("o_qty").Caption("كمية افتتاحية").DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Number).CustomizeText("num_format");
        columns.Add().DataField("o_cost").Caption("تكلفة الوحدة").DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Number).CustomizeText("num_format");

        columns.Add().DataField("o_date").Caption("التاريخ").DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Date).Format("yyyy-MM-dd");
        columns.Add().DataField("remarks").Caption("ملاحظات");

        var unitCol = columns.Add().DataField("unit_id")
            .Caption("وحدة أساسية")
            .Lookup(lookup => lookup
                .DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadUnits").Key("id"))
                .ValueExpr("id").DisplayExpr("name")
            );

        columns.Add()
            .DataField("unit_item_id")
            .Caption("الفرعية")
            .Lookup(lookup => lookup
                .DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadUnits").Key("id"))
                .ValueExpr("id").DisplayExpr("name")
            );

        columns.Add().DataField("u_val").Caption("العبوة").DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Number).CustomizeText("num_format");


        columns.Add().Name("other_units").Caption("وحدات أخرى").CellTemplate(new DevExtreme.AspNet.Mvc.JS("ItemUnitsTemplate")).FormItem(u => u.Visible(false));

        columns.Add().DataField("barcode").Caption("باركود");

        columns.Add().DataField("e_date").Caption("الإنتهاء").DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Date).Format("yyyy-MM-dd");

        var taxCol = columns.Add().DataField("tax_cat_id").Caption("الضريبة")
            .Lookup(lookup => lookup
                .DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadTaxCategory").Key("id"))
                .ValueExpr("id").DisplayExpr("name")
            ).Visible(sys_18 == "1");

        PrileRex.Services.ExternalService.ApplyRequired(new[]{
            nameCol,itemTypeCol,brCol
        });

    })


    .Editing(editing =>
    {
        editing.Mode(DevExtreme.AspNet.Mvc.GridEditMode.Popup)
            .AllowUpdating(PermissionService.GetResult().CanEdit)
            .AllowDeleting(PermissionService.GetResult().CanDelete)
            .AllowAdding(PermissionService.GetResult().CanAdd).Form(form => { form.ColCount(5); }).UseIcons(true);
    })

    .OnInitNewRow("onInitNewRow_item")
    .OnToolbarPreparing("onToolbarPreparing_popup_item_type")
    .OnRowUpdating("onRowUpdating_all")
    .OnContentReady("onGridContentReady_items").OnEditorPreparing("onEditorPreparing_keyboard_form")


));

#line default
#line hidden
#nullable disable
WriteLiteral("\r\n\r\n");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::PrileRex.Services.IPermissionService PermissionService { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<global::Resource> Localizer { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models.CompRequestViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
