/*
 * Renders the edit page for a bill-like record whose layout changes with the model's tr_type: a
 * DevExtreme form bound to ViewBag.bill_hdr, a batch-editing data grid for detail rows, a summary
 * bar and a tr_type-specific costs group, all inside one posted form. ExecuteAsync first reads the
 * model and asks ExternalService to verify permission and decide whether editing is allowed; that
 * single allow_edit_ flag then drives the form's read-only state and the grid's add, update and
 * delete switches. Most behaviour is delegated to client-side JavaScript functions referenced by
 * name (data store, validation, change handlers, summary), so those names must match script loaded
 * with the page. The form body is captured as a lambda and only written when the form tag helpers
 * run at the end of ExecuteAsync.
 */
namespace AspNetCoreGeneratedDocument
{
    using PrileRex;
    using PrileRex.Models;
    using PrileRex.Models_db;
    using PrileRex.Services;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using DevExtreme.AspNet.Mvc;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Configuration;
    using Newtonsoft.Json;
    

    /// <summary>
    /// Razor page typed to BillViewModel and registered under /Views/Bills3/Edit.cshtml; Model
    /// supplies the switches (tr_type, adj_id, status, id), while the field values shown in the
    /// form come from ViewBag.bill_hdr.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Bills3/Edit.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Bills3_Edit : Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models.BillViewModel>
    {
        /// <summary>
        /// The three form attributes are static and immutable, so every render of this page shares
        /// them; the id goes out as plain HTML, while asp-action and method are fed to
        /// FormTagHelper in ExecuteAsync.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("id", new global::Microsoft.AspNetCore.Html.HtmlString("EditForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "Edit", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Points at the tag helper scope currently open; it is set by Begin when the form starts
        /// and restored by End after the form is written.
        /// </summary>
        private Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs the form and render-at-end tag helpers against the execution context once their
        /// properties are set.
        /// </summary>
        private Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        private Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created lazily on first use and then reused for the page instance, wiring in the page's
        /// own start and end writing-scope methods so that the form's child content is buffered
        /// instead of written directly.
        /// </summary>
        private Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (this.__backed__tagHelperScopeManager == null)
                {
                    this.__backed__tagHelperScopeManager = new Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return this.__backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Both tag helper fields are filled by CreateTagHelper inside ExecuteAsync for each
        /// render, after the form scope is begun and before RunAsync.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
#pragma warning disable 1998
        /// <summary>
        /// Writes the page top to bottom: computes the tr_type-driven values, emits breadcrumb and
        /// top buttons, then opens the form scope whose body builds the DevExtreme form, and
        /// finally runs the form tag helpers, which is when the body is actually written.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The form binds to this ViewBag object, not to Model, so field values come from
            // whatever the controller put in bill_hdr while Model only steers layout and
            // permissions.
            object formData = ViewBag.bill_hdr;

            BillViewModel billModel = Model;
            // With no layout page, only the markup written here is sent.
            Layout = null;

            // A null tr_type becomes 0, which matches none of the special values below, so it gets
            // the "unit price" caption, the currency box, no design-number field and the stricter
            // four-column required set in the grid.
            int tr_type_ = billModel.tr_type ?? 0;
    
            // Called before any markup is written, with the normalised tr_type_.
            ExternalService.VerifyPermission(PermissionService, tr_type_);

            // Caption of the item_price grid column: tr_type 4, 11 or 2 gives "unit cost" (تكلفة
            // الوحدة), any other value, including 0, gives "unit price" (سعر الوحدة).
            string item_price_ = new int[] { 4, 11, 2 }.Contains(tr_type_) ? "تكلفة الوحدة" : "سعر الوحدة";

            // A null adj_id is passed to allow_edit_bill as 0.
            int is_sys_ = billModel.adj_id ?? 0;

            // Computed once and reused: it sets the form's ReadOnly and the grid's AllowAdding,
            // AllowUpdating and (together with tr_type) AllowDeleting; a null status is passed as
            // 0.
            bool allow_edit_ = ExternalService.allow_edit_bill(tr_type_, is_sys_, billModel.status ?? 0, billModel.id, _dbcontext);

            // Label for the bill_no2 field: tr_type 41 shows "design number" (رقم التصميم), every
            // other value "production number" (رقم الإنتاج).
            string bill_no_title_ = tr_type_ == 41 ? "رقم التصميم" : "رقم الإنتاج";

            // Breadcrumb and top buttons are written directly, before and outside the form
            // element.
            WriteLiteral("\n<div>\n    ");
            Write(await Component.InvokeAsync("Breadcrumb"));
            WriteLiteral("\n</div>\n<div id=\"top-button-container\">\n    ");
            // The top-button view component gets a model built from the permission service, the
            // bill model and the database context.
            Write(await Component.InvokeAsync("TopButton", ExternalService.get_top_button_model(PermissionService, billModel, _dbcontext)));
            WriteLiteral("\n</div>\n");
            // Opens the form scope; the async lambda is the form's child content and does not run
            // here, but when the tag helpers or SetOutputContentAsync request that content further
            // down.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "fc373f18561194470e9141c20a7b6922251c0983b3e886737bb2f838703f25ac8563", async() => {
                WriteLiteral("\n\n    <div class=\"container-fluid p-0 m-0 h-100\">\n\n\n        <div class=\"row " +
"w-100 h-100 p-0 m-0\" id=\"container\" dir=\"rtl\">\n            <div class=\"col-12 form" +
"-demo w-100 m-0 p-0 px-2\">\n");

                // Puts the normalised tr_type_ into the markup as a hidden input with id
                // hf_tr_type_, so a null tr_type appears as value 0.
                WriteLiteral("\n                <input type=\"hidden\" id=\"hf_tr_type_\"");
                BeginWriteAttribute("value", " value=\"", 2291, "\"", 2308, 1);
                WriteAttributeValue("", 2299, tr_type_, 2299, 9, false);
                EndWriteAttribute();
                WriteLiteral(" />\n\n\n\n                ");
                // The whole form is read-only when allow_edit_ is false; all editors share the
                // validation group entryGroup, and onFormReady is called by the widget once its
                // content is ready.
                Write(Html.DevExtreme().Form()
                    .ID("billForm")
                    .FormData(formData)
                    .ReadOnly(!allow_edit_)
                    .ValidationGroup("entryGroup")
                    .ElementAttr(new { @class = "no-padding-form text-center" })
                    .ColCount(1)                                                             // base column count for the entire form
                    .OnContentReady("onFormReady")
                    .LabelLocation(FormLabelLocation.Left)                              // or Top/Right
                    .AlignItemLabels(true)
                    .AlignItemLabelsInAllGroups(true)

                    .Items(items =>
                    {

                        // These hidden items keep the corresponding bill_hdr fields inside the
                        // form's item set without showing them; cost1 to cost3 and cost_t also
                        // appear as visible editors further down for tr_type 41 or 42.
                        items.AddSimple().DataField("id").Visible(false);
                        items.AddSimple().DataField("b_tr_id").Visible(false);
                        items.AddSimple().DataField("comp_id").Visible(false);
                        items.AddSimple().DataField("user_id").Visible(false);
                        items.AddSimple().DataField("r_user_id").Visible(false);
                        items.AddSimple().DataField("tr_type").Visible(false);
                        items.AddSimple().DataField("br_id1").Visible(false);
                        items.AddSimple().DataField("br_id2").Visible(false);
                        items.AddSimple().DataField("br_id3").Visible(false);
                        items.AddSimple().DataField("cost1").Visible(false);
                        items.AddSimple().DataField("cost2").Visible(false);
                        items.AddSimple().DataField("cost3").Visible(false);
                        items.AddSimple().DataField("cost_t").Visible(false);
                        items.AddSimple().DataField("factor_qty").Visible(false);
                        items.AddSimple().DataField("qty_p").Visible(false);
                        items.AddSimple().DataField("qty_t").Visible(false);
                        items.AddSimple().DataField("status").Visible(false);
                        items.AddSimple().DataField("curr_price").Visible(false);

                        

                        // Header group of three columns; the items it contains depend on tr_type,
                        // so with 42 it holds more fields and wraps to more rows.
                        items.AddGroup().ColCount(3).Items(groupItems =>
                        {

                            // Required-ness is checked on the client by validateRequiredId rather
                            // than a built-in rule; the message shown on failure is just "*".
                            groupItems.AddSimple()
                                .DataField("bill_no2")
                                .Label(l => l.Text(bill_no_title_))
                                .Editor(e => e.NumberBox())

                                .ValidationRules(rules =>
                                {
                                    rules.AddCustom()
                                         .ValidationCallback("validateRequiredId")
                                         .Message("*");
                                });

                            // The date and the currency box share the onCurr_Bill_Changed handler,
                            // so a change to either one triggers the same client logic.
                            var d1 = groupItems.AddSimple()
                                .DataField("date_")
                                .Label(l => l.Text("التاريخ"))
                                .Editor(e => e.DateBox().DisplayFormat("yyyy-MM-dd").OnValueChanged("onCurr_Bill_Changed"));
                            // ExternalService.ApplyRequired receives the form item itself and is
                            // applied to both the date and the branch or currency item that
                            // follows.
                            ExternalService.ApplyRequired(d1);

                            // For tr_type 42 the third header slot is a branch picker (raw
                            // materials store) bound to br_id1 and loaded from
                            // Bills/LoadBranches_order; every other tr_type gets the currency
                            // picker, so 42 has no currency editor in the header.
                            if (tr_type_==42)
                            {
                                var d2 = groupItems.AddSimple()
                                .DataField("br_id1")
                                .Label(l => l.Text("مخزن المواد الأولية").Visible(true))
                                .Editor(e => e.SelectBox()
                                            .DataSource(d => d.Mvc()
                                                              .Controller("Bills")
                                                              .LoadAction("LoadBranches_order").Key("id"))
                                            .ValueExpr("id")
                                            .DisplayExpr("name")
                                            .OnValueChanged("onBranchChanged")
                                            .Width("100%")
                                            .RtlEnabled(true)
                                    );
                                ExternalService.ApplyRequired(d2);
                            }
                            else
                            {
                                // Currency picker loaded from Bills/LoadCurrency; DeferRendering
                                // delays building the drop-down content until it is needed.
                                var d2 = groupItems.AddSimple()
                                .DataField("curr_id")
                                .Label(l => l.Text("العملة"))
                                .Editor(e => e.SelectBox()
                                            .DataSource(d => d.Mvc()
                                                              .Controller("Bills")
                                                              .LoadAction("LoadCurrency").Key("id"))
                                            .ValueExpr("id")
                                            .DisplayExpr("name")
                                            .OnValueChanged("onCurr_Bill_Changed")
                                            .RtlEnabled(true)
                                            .DeferRendering(true)
                                    );
                                ExternalService.ApplyRequired(d2);
                            }


                            // Product picker whose source switches with tr_type: LoadItems42 for
                            // 42, LoadItems otherwise; Name gives the item a fixed name for lookup
                            // from script, and the clear button is hidden so a value cannot be
                            // blanked from the box.
                            groupItems.AddSimple()
                                .DataField("item_id")
                                .Name("item_id")
                                .Label(l => l.Text("المنتج").Visible(true))
                                .Editor(e => e.SelectBox()
                                                .DataSource(d => d.Mvc()
                                                                .Controller("Bills")
                                                                .LoadAction((tr_type_ == 42) ? "LoadItems42" : "LoadItems").Key("id"))
                                                .ValueExpr("id")
                                                .DisplayExpr("name")
                                                .ShowClearButton(false)
                                                .OnValueChanged("onItemChanged_form")
                                                .Placeholder("المنتج")
                                                .DeferRendering(true)
                                                .OnInitialized("onSelectBoxInit"))
                                .ValidationRules(rules =>
                                {
                                    rules.AddCustom()
                                        .ValidationCallback("validateRequiredId")
                                        .Message("*item");
                                });

                            // Header unit list comes from Bills/LoadUnits with no item filter,
                            // unlike the grid's unit column, which uses the client function
                            // getUnitsByItem.
                            groupItems.AddSimple()
                                .DataField("unit_id")
                                .Name("unit_id")
                                .Label(l => l.Text("الوحدة").Visible(true))
                                .Editor(e => e.SelectBox()
                                    .DataSource(d => d.Mvc()
                                        .Controller("Bills")
                                        .LoadAction("LoadUnits").Key("id"))
                                    .ValueExpr("id")
                                    .DisplayExpr("name")
                                    .ShowClearButton(false)
                                    .OnValueChanged("onUnitChanged_form")
                                    .Placeholder("الوحدة")
                                    .RtlEnabled(true)
                                    .DeferRendering(true)
                                )
                                .ValidationRules(rules =>
                                {
                                    rules.AddCustom()
                                         .ValidationCallback("validateRequiredId")
                                         .Message("*unit");
                                });

                            // Quantity also goes through validateRequiredId, with message "*qty"
                            // to tell it apart from the item and unit failures.
                            groupItems.AddSimple()
                                .DataField("qty")
                                .Label(l => l.Text("الكمية"))
                                .Editor(e => e.NumberBox().OnValueChanged("onQtyChanged_form"))

                                .ValidationRules(rules =>
                                {
                                    rules.AddCustom()
                                         .ValidationCallback("validateRequiredId")
                                         .Message("*qty");
                                });


                            // Only tr_type 42 gets a design picker bound to order_id, loaded from
                            // Bills/LoadDesigns and required through validateRequiredId with
                            // message "*d_no".
                            if (tr_type_ == 42)
                            {
                                groupItems.AddSimple()
                                .DataField("order_id")
                                .Name("order_id")
                                .Label(l => l.Text("رقم التصميم").Visible(true))
                                .Editor(e => e.SelectBox()
                                                .DataSource(d => d.Mvc()
                                                                .Controller("Bills")
                                                                .LoadAction("LoadDesigns").Key("id"))
                                                .ValueExpr("id")
                                                .DisplayExpr("name")
                                                .ShowClearButton(false)
                                                .OnValueChanged("onOrderChanged_form")
                                                .Placeholder("رقم التصميم")
                                                .RtlEnabled(true)
                                                .DeferRendering(true)
                                                )
                                                .ValidationRules(rules =>
                                                {
                                                    rules.AddCustom()
                                                         .ValidationCallback("validateRequiredId")
                                                         .Message("*d_no");
                                                });


                            }

                            // Remarks are optional and span two of the group's three columns.
                            groupItems.AddSimple()
                                .DataField("remarks")
                                .Label(l => l.Text("ملاحظات"))
                                .Editor(e => e.TextBox())
                                .IsRequired(false)
                                .ColSpan(2);



                            // Cost-centre picker appears only for tr_type 42; it has a clear
                            // button and no validation rule, so it may be left empty.
                            if (tr_type_ == 42)
                            {
                                groupItems.AddSimple()
                            .DataField("cc_cus_id")
                            .Label(l => l.Text("مركز التكلفة").Visible(true))
                            .Editor(e => e.SelectBox()
                                        .DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadCC_Customers").Key("id"))
                                        .ValueExpr("id")
                                        .DisplayExpr("name")
                                        .ShowClearButton(true)
                                        .Placeholder("مركز التكلفة")
                                        .RtlEnabled(true)
                                        .DeferRendering(true)
                                        .OnInitialized("onSelectBoxInit"));
                            }

                            // p_id is kept hidden inside the header group rather than in the
                            // top-level hidden list.
                            groupItems.AddSimple().DataField("p_id").Visible(false);

                        });


                        // A four-column group whose single item spans all four columns so the grid
                        // template gets the full width.
                        items.AddGroup().Caption("").ColCount(4).Items(items =>
                        {
                            // PushWriter sends the grid markup to the template's writer so it
                            // lands inside this form item; the PopWriter at the end of the block
                            // must pair with it, or later output would keep going to the template
                            // writer.
                            items.AddSimple().ColSpan(4).Template(new RazorBlock(item => new HelperResult(async __razor_template_writer =>
                            {
                                PushWriter(__razor_template_writer);
                                WriteLiteral("\n                    ");
                                // Rows come from the client-side store customItemStore instead of
                                // a server load action, which is why the grid's own load panel is
                                // disabled.
                                Write(Html.DevExtreme().DataGrid()
                    .ID("grid")
                    .DataSource(new JS("customItemStore"))
                    .LoadPanel(p => p.Enabled(false))
                    .ShowBorders(true)
                    .Width("100%")
                    .Height("45vh")
                    .ColumnAutoWidth(true)
                    .ShowColumnLines(true)
                    .ShowRowLines(true)
                    .Editing(editing =>
                    {
                        // In batch mode edits collect on the client until saved, which is why the
                        // Save and Revert toolbar buttons are listed below.
                        editing.Mode(GridEditMode.Batch);
                        editing.AllowAdding(allow_edit_);
                        // Built-in row deletion is off for tr_type 42 even when editing is
                        // allowed; the trash button column added at the end is present for every
                        // tr_type and acts through onCustomDeleteClick.
                        editing.AllowDeleting(tr_type_ != 42 && allow_edit_);
                        editing.AllowUpdating(allow_edit_);
                        // No confirmation prompt is shown before a row is removed.
                        editing.ConfirmDelete(false);
                        editing.UseIcons(true);
                        // New rows are placed at the bottom of the visible area.
                        editing.NewRowPosition(GridNewRowPosition.ViewportBottom);
                    })
                    .KeyboardNavigation(nav =>
                    {
                        // Typing in a focused cell starts editing it directly.
                        nav.EditOnKeyPress(true);
                    })
                    .Columns(columns =>
                    {
                        // Narrow command column with a single help button that calls
                        // onCustomHelpClick for the row.
                        columns.Add()
                               .Type(GridCommandColumnType.Buttons)
                               .Width(20)
                               .Buttons(b =>
                               {
                                   b.Add()
                                   .Name("item_help")
                                   .Text("معلومات الصنف")
                                   .Icon("help")
                                   .OnClick("onCustomHelpClick");
                               });


                        // The serial number column is display-only.
                        columns.Add().DataField("serial").Caption("#").Width(50).AllowEditing(false);
                        columns.Add().DataField("no_").Caption("no_").Visible(false);

                        // A barcode entered in a row is handed to onBarcodeChanged.
                        columns.Add()
                               .DataField("barcode")
                               .Caption("الباركود")
                               .EditorOptions(new
                               {
                                   onValueChanged = new JS("onBarcodeChanged"),
                               });




                        // Item select — lookup editor
                        var d1 = columns.Add()
                               .DataField("item_id")
                               .Caption("الصنف")
                               .MinWidth(200)

           .Lookup(lookup => lookup
               .DataSource(ds => ds.Mvc()
                                   .Controller("Bills")                 // Controller name
                                   .LoadAction("LoadItems")
                                   .Key("id")
                               )
                          .ValueExpr("id")
                          .DisplayExpr("name"))
                .EditorOptions(new
                {
                    showClearButton = true,
                    onItemCreating = new JS("onItemCreating"),
                    onValueChanged = new JS("onItemChanged"),
                    onInitialized = new JS("onSelectBoxInit"),
                    dataValueMap = new { unit_id = "item_id" }
                })
                               ;

                        // Unit select — lookup editor (filtered by selected item)
                        columns.Add()
                               .DataField("unit_id")
                               .Caption("الوحدة")

                              .Lookup(lookup => lookup
                                  .DataSource(new JS("getUnitsByItem"))
                                  .ValueExpr("id")
                                  .DisplayExpr("name"))
                                 .EditorOptions(new
                                 {
                                     onInitialized = new JS("onSelectBoxInit"),
                                     showClearButton = true,
                                     onValueChanged = new JS("onUnitChanged")
                                 });
                        ;

                        // qty
                        var d2 = columns.Add().DataField("qty").Caption("الكمية").DataType(GridColumnDataType.Number).CustomizeText("num_format")



                          ;


                        // Read-only in the grid, so the price or cost is only set by client code;
                        // its caption is item_price_ from the tr_type check at the top.
                        var d3 = columns.Add()
                        .DataField("item_price")
                        .Caption(item_price_)

                        .DataType(GridColumnDataType.Number)

                        .AllowEditing(false)
                        .CustomizeText("num_format")
                        .Visible(true)

                        ;

                        // For tr_type 42 the expiry-date column is always shown and its editor
                        // gains a clear button and a balqty data mapping; for other tr_types it is
                        // shown only when entry 25 of ViewBag.sys_conf equals "1".
                        if (tr_type_ == 42)
                        {
                            var d33 = columns.Add()
                        .DataField("item_date")
                        .Caption("تاريخ الإنتهاء")
.Lookup(lookup => lookup
                  .DataSource(new JS("getDatesByItem"))
                  .ValueExpr("item_date")
                  .DisplayExpr("item_date"))

                .EditorOptions(new
                {
                    onValueChanged = new JS("onItem_dateChanged"),
                    showClearButton = true,
                    onInitialized = new JS("onSelectBoxInit"),
                    dataValueMap = new { balqty = "balqty" }
                }); 
                            
                        }
                        else
                        {
                            var d3_1 = columns.Add()
                        .DataField("item_date")
                        .Caption("تاريخ الإنتهاء")
                        .Visible((bool)(ViewBag.sys_conf[25] == "1"))

.Lookup(lookup => lookup
                  .DataSource(new JS("getDatesByItem"))
                  .ValueExpr("item_date")
                  .DisplayExpr("item_date"))

                .EditorOptions(new
                {
                    onValueChanged = new JS("onItem_dateChanged"),
                    onInitialized = new JS("onSelectBoxInit"),
                });
                        }


                        // tax (lookup with codes)
                        columns.Add()
                               .DataField("tax_id")
                               .Caption("الضريبة")
                               .Lookup(lookup => lookup
                                   .DataSource(ds => ds.Mvc()
                                                       .Controller("Bills")                 // Controller name
                                                       .LoadAction("LoadTax")
                                                       .Key("id")
                                               )
                                                  .ValueExpr("id")
                                                  .DisplayExpr("name"))
                                 .Visible(false)
                                .EditorOptions(new
                                {
                                    onInitialized = new JS("onSelectBoxInit"),
                                    showClearButton = true,
                                    onValueChanged = new JS("onItemChanged")
                                });

                        // Discount, fee and tax amount columns are hidden but still part of the
                        // grid's column set.
                        var d4 = columns.Add().DataField("d_val").Caption("الخصم").DataType(GridColumnDataType.Number).CustomizeText("num_format").Visible(false);
                        var d5 = columns.Add().DataField("u_cost2").Caption("رسوم").DataType(GridColumnDataType.Number).CustomizeText("num_format").Visible(false);
                        var d6 = columns.Add().DataField("t_val").Caption("ضريبة").DataType(GridColumnDataType.Number).CustomizeText("num_format").Visible(false);
                        // EncodeHtml(false) means the text returned by num_format for the total is
                        // inserted as HTML rather than escaped.
                        var d7 = columns.Add().DataField("item_total").Caption("المجموع")
                        .DataType(GridColumnDataType.Number)
                        .AllowEditing(false)
                        .CustomizeText("num_format")
                        .EncodeHtml(false)
                        .Visible(true);

                        columns.Add().DataField("remark").Caption("ملاحظات");

                        // Required grid columns: tr_type 3 or 7 requires only the item and
                        // quantity columns (d1, d2); every other value, including 0, also requires
                        // item_price and item_total (d3, d7).
                        if (new int[] { 3, 7 }.Contains(tr_type_))
                        {
                            ExternalService.ApplyRequired(d1, d2);
                        }
                        else
                        {
                            ExternalService.ApplyRequired(d1, d2, d3, d7);
                        }


                        // Delete button column (trash)
                        columns.Add()
                               .Type(GridCommandColumnType.Buttons)
                               .Width(50)
                               .Buttons(buttons =>
                               {
                                   // Trash button column; deletion is handled by
                                   // onCustomDeleteClick, not by the grid's own delete action.
                                   buttons.Add()
                                          .Name("delete")
                                          .OnClick("onCustomDeleteClick")
                                          .Icon("trash").Text("Delete");
                               });
                    })
                    .OnCellPrepared("onCellPrepared")
                    .OnCellClick("onCellClick")
                    .OnRowPrepared("OnRowPrepared")
                    .OnEditorPrepared("onEditorPrepared")
                    .OnEditorPreparing("onEditorPreparing")
                    .OnEditingStart("onEditingStart")
                    .OnRowRemoving("onRowRemoving")
                    .OnRowInserting("onRowInserting_grid")
                    .OnRowUpdating("onRowUpdating_grid")
                    .OnRowInserted("onRowInserted")
                    .OnKeyDown("onKeyDown_edit")
                    .Toolbar(toolbar =>
                    {
                        toolbar.Items(items =>
                        {

                            // Save & Revert are default buttons; show them so user can verify
                            items.Add()
                                 .Name("saveButton")
                                 .Location(ToolbarItemLocation.After);

                            // Revert discards the pending batch changes; Save commits them.
                            items.Add()
                                 .Name("revertButton")
                                 .Location(ToolbarItemLocation.After);

                            // Extra toolbar button that adds a row through addSingleNewRow instead
                            // of the default add button.
                            items.Add()
                            .Widget(w => w.Button()
                            .Text("Add Row")
                            .Icon("add")
                            .OnClick("addSingleNewRow"))
                            .Name("addRowBtn")
                            .Location(ToolbarItemLocation.After);
                        });
                    })
                     .Summary(s => s
                .TotalItems(items =>
                {
                    // A single custom total item; its value is worked out by the client function
                    // bill_det_summary.
                    items.Add()
                    .Name("SelectedRowsSummary")
                        .SummaryType(SummaryType.Custom);
                })
                .CalculateCustomSummary("bill_det_summary")
            )
                );
                                WriteLiteral("\n\n\n                ");
                                // Restores the writer pushed at the start of the template.
                                PopWriter();
                            })));
                        });


                        // Adds an empty bar with id customSummaryBar under the grid for the
                        // summary text.
                        items.AddSimple().Template(new RazorBlock(item => new HelperResult(async __razor_template_writer =>
                        {
                            PushWriter(__razor_template_writer);
                            WriteLiteral("\n                    <div id=\"customSummaryBar\" class=\"p-0 m-0 mt-1 p-0 py-1 bg-light border text-center\" dir=\"rtl\">\n                        <!-- Summary will be inserted here via JS -->\n                    </div>\n                ");
                            PopWriter();
                        })));


                        // Costs group: tr_type 41 gets three editable cost fields, 42 gets a
                        // read-only operating-cost field, and any other tr_type leaves the group
                        // empty.
                        items.AddGroup().Caption("").ColCount(3).Items(items =>
                        {
                            if (new int[] { 41 }.Contains(tr_type_))
                            {
                                // Each of the three cost editors calls refresh_gv_41 on change, so
                                // editing any one of them refreshes the grid for tr_type 41.
                                items.AddSimple()
                                .DataField("cost1")
                                .Label(l => l.Text("تكاليف مباشرة"))
                                .Editor(e => e.NumberBox().OnValueChanged("function(e){ refresh_gv_41();}"));

                                items.AddSimple()
                                .DataField("cost2")
                                .Label(l => l.Text("تكاليف صناعية غ.م"))
                                .Editor(e => e.NumberBox().OnValueChanged("function(e){ refresh_gv_41();}"));

                                items.AddSimple()
                                .DataField("cost3")
                                .Label(l => l.Text("تكاليف أخرى"))
                                .Editor(e => e.NumberBox().OnValueChanged("function(e){ refresh_gv_41();}"));

                            }
                            else
                            if (new int[] { 42 }.Contains(tr_type_))
                            {
                                // For tr_type 42 cost_t can only be viewed here, never typed in.
                                items.AddSimple().DataField("cost_t").Name("cost_t")
                                .Label(l => l.Text("تكاليف تشغيلية"))
                                .Editor(e => e.NumberBox().ReadOnly(true))
                                .ColSpan(1);
                            }  

                        });

                    })
            );
                // Empty container with id transactionsPopup for a popup placed by script.
                WriteLiteral(@"

                <div id=""transactionsPopup""></div>
                <!-- Hidden Fields -->
");
                // Writes one hidden input per sys_conf entry, with the key in the id and the text
                // in the value; for example, key 25 with value "1" becomes an input with id
                // hf_conf_25 and value 1.
                foreach (var item in ((IDictionary<int, string>)ViewBag.sys_conf))
                {
                WriteLiteral("                     <input type=\"hidden\"");
                BeginWriteAttribute("id", " id=\"", 26976, "\"", 26998, 2);
                WriteAttributeValue("", 26981, "hf_conf_", 26981, 8, true);
                WriteAttributeValue("", 26989, item.Key, 26989, 9, false);
                EndWriteAttribute();
                BeginWriteAttribute("value", " value=\"", 26999, "\"", 27018, 1);
                WriteAttributeValue("", 27007, item.Value, 27007, 11, false);
                EndWriteAttribute();
                WriteLiteral(" />\n");
                }
                // Closes the layout divs and loads reload_partial.js as the last part of the
                // form's content.
                WriteLiteral("\n            </div>\n\n        </div>\n    </div>\n\n    <script src=\"/js/reload_partial.js\"></script>\n      \n\n\n   \n\n");
            }
            );
            // FormTagHelper builds the form element; RenderAtEndOfFormTagHelper lets content
            // queued during the form, such as an antiforgery field, be written just before the
            // closing tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The id goes out unchanged, while Action and Method are set on FormTagHelper so it
            // generates the action URL for Edit on the current controller and uses POST.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Action = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_2.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
            // If no tag helper set the content itself, SetOutputContentAsync runs the body lambda
            // to fill it; this is where the whole form body is actually written.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished form, then End closes the scope and restores the previous
            // execution context.
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Database context passed to allow_edit_bill and get_top_button_model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Models_db.dbcontext _dbcontext { get; private set; } = default!;
        /// <summary>
        /// Permission service used both by VerifyPermission and to build the top-button model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Services.IPermissionService PermissionService { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        /// <summary>
        /// View component helper that renders Breadcrumb and TopButton.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Typed HTML helper through which the DevExtreme form and grid builders are created.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models.BillViewModel> Html { get; private set; } = default!;
    }
}
