/*
 * Renders the bill edit screen as a fragment with no layout. It reads the BillViewModel and
 * ViewBag values, checks permission, and derives labels and flags from tr_type, bill_type, is_back
 * and the header amounts. It then writes the breadcrumb and top buttons, followed by a post form
 * aimed at the Edit action. The form holds a DevExtreme form and an item grid whose fields change
 * with tr_type, plus a discount/fees/payment footer and one hidden input per sys_conf entry.
 * Client behaviour lives in script functions that the markup names only as strings, so renaming
 * any of them breaks the page.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using PrileRex.Services;
#nullable restore
#line 1 "E:\PrileRex2\PrileRex\PrileRex\Views\Bills\Edit.cshtml"
using Newtonsoft.Json.Linq;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "E:\PrileRex2\PrileRex\PrileRex\Views\Bills\Edit.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "E:\PrileRex2\PrileRex\PrileRex\Views\Bills\Edit.cshtml"
using System.Drawing;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "E:\PrileRex2\PrileRex\PrileRex\Views\Bills\Edit.cshtml"
using Microsoft.Extensions.Configuration;

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "E:\PrileRex2\PrileRex\PrileRex\Views\Bills\Edit.cshtml"
using PrileRex.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "E:\PrileRex2\PrileRex\PrileRex\Views\Bills\Edit.cshtml"
using DevExtreme.AspNet.Mvc;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "E:\PrileRex2\PrileRex\PrileRex\Views\Bills\Edit.cshtml"
using Microsoft.AspNetCore.Mvc.Razor;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "E:\PrileRex2\PrileRex\PrileRex\Views\Bills\Edit.cshtml"
using Microsoft.CSharp.RuntimeBinder;

#line default
#line hidden
#nullable disable
    // Razor page typed to BillViewModel. Everything is written from ExecuteAsync, and the injected
    // properties at the bottom are set before that method runs. The static attribute fields and
    // the tag helper fields serve the single form element that wraps the page body.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Bills/Edit.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Bills_Edit : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models.BillViewModel>
    #nullable disable
    {
        /// <summary>
        /// Plain HTML id for the form element, added as an HTML attribute rather than a tag helper
        /// property, so it reaches the output as id="EditForm" and scripts can find the form by it.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("id", new global::Microsoft.AspNetCore.Html.HtmlString("EditForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Value handed to FormTagHelper.Action, so the form posts to the Edit action of the
        /// controller that served this view.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "Edit", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Value handed to FormTagHelper.Method. With "post", the form tag helper also adds the
        /// antiforgery token field, which it does by default for post forms.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0649
        /// <summary>
        /// Current tag helper context. It is set by Begin on the scope manager, and the tag helpers
        /// and attributes of the form are attached to it before it is run. It is then replaced by
        /// End when the form is done.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Runs the tag helpers attached to an execution context in order and fills in that
        /// context's output.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Backing store for the lazily built scope manager below. It is null until the first form
        /// scope begins.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first access with the page's writing scope delegates. The form body's Write
        /// calls then go into a buffer that the form tag helper can read, rather than straight to
        /// the response.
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
        /// <summary>
        /// Turns the asp-action and method values into the form's action URL and method attribute.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        /// <summary>
        /// Writes anything queued for the end of the form just before the closing form tag.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Builds the whole response. It first checks permission and computes every label and flag,
        /// and only then writes any markup. The form body is a lambda, so it runs only when the
        /// form tag helper's content is requested near the end of this method, not at the point
        /// where it appears.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
    // Form data for the DevExtreme form comes from ViewBag.bill_hdr rather than from Model. Model
    // is used only for flags and amounts that decide the layout.
    object formData = ViewBag.bill_hdr;
    PrileRex.Models.BillViewModel billModel = Model;

    bool isAjaxRequest = Context.Request.Headers["X-Requested-With"] == "XMLHttpRequest";
    // Null layout makes this a bare fragment. That is why reload_partial.js is included directly
    // at the end of the form body.
    Layout = null;
    // A null tr_type becomes 0. It then matches none of the listed type numbers, so the page falls
    // into every default branch: "سعر الوحدة" price caption, "المخزن" store label, "الحساب"
    // account label, and the footer group is skipped.
    int tr_type_ = billModel.tr_type.GetValueOrDefault();
    var bill_type = billModel.bill_type.GetValueOrDefault();
    // A null is_back counts as 0, so the store and account selectors stay enabled. Only the exact
    // value 1 disables them.
    int is_back_ = billModel.is_back.GetValueOrDefault();

    // The three header amounts default to zero when null. For tr_type 11 they decide whether the
    // tax column and the footer group appear.
    var tax_amount_ = billModel.tax_amount.GetValueOrDefault();
    var d_amount_ = billModel.d_amount.GetValueOrDefault();
    var cost2_ = billModel.cost2.GetValueOrDefault();

    // Called before any markup is written, with the page's permission service and the bill's
    // transaction type. Whatever it decides takes effect before the page emits anything.
    ExternalService.VerifyPermission(PermissionService, tr_type: tr_type_);

    // Price column caption. tr_type 4 or 11 gets "تكلفة الوحدة" (unit cost); every other value,
    // including 0 from a null, gets "سعر الوحدة" (unit price).
    string item_price_ = new int[] { 4, 11 }.Contains(tr_type_) ? "تكلفة الوحدة" : "سعر الوحدة";
    // Only tr_type 3 labels the first store selector "من المخزن" (from store); the destination
    // selector then uses t_br_name_.
    string f_br_name_ = tr_type_ == 3 ? "من المخزن" : "المخزن";
    string t_br_name_ = "إلى المخزن";
    // Paid amount label in the footer. bill_type 1 shows "الكاش", any other value (including a
    // null read as 0) shows "المدفوع".
    string paid_amount_hdr = bill_type == 1 ? "الكاش" : "المدفوع";
    // tr_type 1 gives "العميل", tr_type 2 is overwritten to "المورد" by the next statement, and
    // everything else gives "الحساب". The same text serves as both the label and the placeholder
    // of the cus_id selector.
    string account_name_ = (tr_type_ != 1 && tr_type_ != 2) ? "الحساب" : "العميل";
    if (tr_type_ == 2)
        account_name_ = "المورد";

    int adj_id_ = billModel.adj_id.GetValueOrDefault();
    // Edit right for this bill, computed from the type, adjustment id, status, id, database
    // context and the model itself. It sets the form's ReadOnly state and the grid's add, delete
    // and update permissions, and for tr_type 4 it picks which adjustment type list is loaded.
    bool allow_edit_ = ExternalService.allow_edit_bill(tr_type_, adj_id_, billModel.status.GetValueOrDefault(), billModel.id, _dbcontext, billModel);

            WriteLiteral("\n<div>\n    ");
            // Breadcrumb view component output, written before the top buttons and the form.
            Write(await Component.InvokeAsync("Breadcrumb"));
            WriteLiteral("\n</div>\n<div id=\"top-button-container\">\n    ");
            // Top button bar. Its model is built from the permission service, the bill and the
            // database context, and it is passed to the TopButton view component.
            Write(await Component.InvokeAsync("TopButton", ExternalService.get_top_button_model(PermissionService, billModel, _dbcontext)));
            WriteLiteral("\n</div>\n");
            // Opens the form scope. The lambda that follows is the form's child content: it is
            // stored now and executed later through SetOutputContentAsync. Anything written inside
            // it is therefore buffered into the form element's content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "83c2cf557cd1d2dc1e1a526ce7f8e8089ec9b708dc49a6a04d8cdf98b38f59c58823", async() => {
                WriteLiteral("\n\n    <div class=\"container-fluid p-0 m-0 h-100\">\n\n\n        <div class=\"row w-100 h-100 p-0 m-0\" id=\"container\" dir=\"rtl\">\n            <div class=\"col-12 form-demo w-100 m-0 p-0 px-2\">\n\n                <input type=\"hidden\" id=\"h_comp_id\"");
                // Writes an empty value attribute on the h_comp_id hidden input. The last argument
                // says no value parts follow before EndWriteAttribute closes the quote.
                BeginWriteAttribute("value", " value=\"", 2562, "\"", 2570, 0);
                EndWriteAttribute();
                WriteLiteral(" />\n\n\n\n                ");
                // The main form is bound to ViewBag.bill_hdr and is read-only when allow_edit_ is
                // false. Its validation group "entryGroup" ties its rules together on the client,
                // and onFormReady runs once its content is ready. Fields are laid out in one
                // column of groups.
                Write(Html.DevExtreme().Form()
                        .ID("billForm")
                        .FormData(formData)
                        .ReadOnly(!allow_edit_)
                        .ValidationGroup("entryGroup")
                        .ElementAttr(new { @class = "no-padding-form text-center" })
                        .ColCount(1)
                        .OnContentReady("onFormReady")
                        .LabelLocation(FormLabelLocation.Left)
                        .AlignItemLabels(true)
                        .AlignItemLabelsInAllGroups(true)
                        .Items(items =>
                        {
                            // ---------------------------------------------
                            // 1. Hidden Fields
                            // ---------------------------------------------
                            items.AddSimple().DataField("id").Visible(false);
                            // These items are registered with the form but hidden, so their values
                            // stay in the form data without showing an editor. adj_id is listed
                            // here and again later as a visible radio group for tr_type 4.
                            items.AddSimple().DataField("b_tr_id").Visible(false);
                            items.AddSimple().DataField("comp_id").Visible(false);
                            items.AddSimple().DataField("user_id").Visible(false);
                            items.AddSimple().DataField("r_user_id").Visible(false);
                            items.AddSimple().DataField("bill_no").Visible(false);
                            items.AddSimple().DataField("tr_type").Visible(false);
                            items.AddSimple().DataField("def_tax_id").Visible(false);
                            items.AddSimple().DataField("adj_id").Visible(false);
                            items.AddSimple().DataField("amount").Visible(false);
                            items.AddSimple().DataField("tax_amount").Visible(false);
                            items.AddSimple().DataField("d_amount").Visible(false);
                            items.AddSimple().DataField("cost2").Visible(false);
                            items.AddSimple().DataField("cus_name").Visible(false);
                            items.AddSimple().DataField("curr_price").Visible(false);
                            items.AddSimple().DataField("curr_mod").Visible(false);
                            items.AddSimple().DataField("confirm_flag").Visible(false);
                            items.AddSimple().DataField("param2").Visible(false);

                            // ---------------------------------------------
                            // Main Header Row (Bill No, Date, Type, etc.)
                            // ---------------------------------------------
                            items.AddGroup()
                                .ColCount(4)
                                .Items(groupItems =>
                                {
                                    // Bill number is edited through bill_no2 in a number box,
                                    // while bill_no itself is one of the hidden fields above. Its
                                    // custom rule calls the script function validateRequiredId.
                                    var bill_no_item = groupItems.AddSimple()
                                        .DataField("bill_no2")
                                        .Label(l => l.Text("رقم الفاتورة"))
                                        .Editor(e => e.NumberBox())
                                        .ValidationRules(rules => {
                                            rules.AddCustom()
                                                .ValidationCallback("validateRequiredId")
                                                .Message("*item");
                                        });

                                    // Date changes call onCurr_Bill_Changed, the same handler the
                                    // currency selector uses.
                                    var date_item = groupItems.AddSimple()
                                        .DataField("date_")
                                        .Label(l => l.Text("التاريخ"))
                                        .Editor(e => e.DateBox()
                                            .DisplayFormat("yyyy-MM-dd")
                                            .OnValueChanged("onCurr_Bill_Changed"));

                                    // Both items are handed to ExternalService.ApplyRequired
                                    // together after they are built, so they are added to the
                                    // group first and marked afterwards.
                                    ExternalService.ApplyRequired(bill_no_item, date_item);

                                    // Currency selector for every type except 3, 31 and 4. For
                                    // example, tr_type 3 gets no currency field, so the next
                                    // visible item moves into its cell.
                                    if (tr_type_ != 3 && tr_type_ != 31 && tr_type_ != 4)
                                    {
                                        // Currencies load from the LoadCurrency action and are
                                        // keyed and stored by id. DeferRendering delays building
                                        // the drop-down list until it is opened.
                                        var curr_item = groupItems.AddSimple().DataField("curr_id")
                                            .Label(l => l.Text("العملة"))
                                            .Editor(e => e.SelectBox()
                                                .DataSource(d => d.Mvc().LoadAction("LoadCurrency").Key("id"))
                                                .ValueExpr("id")
                                                .DisplayExpr("name")
                                                .OnValueChanged("onCurr_Bill_Changed")
                                                .RtlEnabled(true)
                                                .DeferRendering(true));

                                        ExternalService.ApplyRequired(curr_item);
                                    }

                                    // Return flag shown only for tr_type 1 or 2. The checkbox is
                                    // always disabled, so it only displays the stored is_back
                                    // value.
                                    if (tr_type_ == 1 || tr_type_ == 2)
                                    {
                                        groupItems.AddSimple()
                                            .DataField("is_back")
                                            .Label(l => l.Text("مرتجع"))
                                            .Editor(e => e.CheckBox().RtlEnabled(false)
                                                .Width("100%")
                                                .Disabled(true));
                                    }

                                    // Payment type radio buttons for tr_type 1 or 2 only. The
                                    // options come from LoadBill_Type, and a change calls
                                    // onStatusChanged. It uses the same test as the block above
                                    // but is kept separate so it comes after the return flag in
                                    // the layout.
                                    if (tr_type_ == 1 || tr_type_ == 2)
                                    {
                                        groupItems.AddSimple()
                                            .DataField("bill_type")
                                            .Name("bill_type")
                                            .Label(l => l.Text("الدفع"))
                                            .Editor(e => e.RadioGroup()
                                                .DataSource(d => d.Mvc().LoadAction("LoadBill_Type").Key("id"))
                                                .ValueExpr("id")
                                                .DisplayExpr("name")
                                                .Layout(Orientation.Horizontal)
                                                .OnValueChanged("onStatusChanged"));
                                    }

                                    // ---------------------------------------------
                                    // Store / Warehouse Row
                                    // ---------------------------------------------
                                    var br_item = groupItems.AddSimple()
                                        .DataField("br_id")
                                        .Label(l => l.Text(f_br_name_).Visible(true))
                                        .Editor(e => e.SelectBox()
                                            .DataSource(d => d.Mvc().LoadAction("LoadBranches").Key("id"))
                                            .ValueExpr("id")
                                            .DisplayExpr("name")
                                            .OnValueChanged("onBranchChanged")
                                            .Width("100%")
                                            .RtlEnabled(true)
                                            .Disabled(is_back_ == 1))
                                        .ValidationRules(rules => {
                                            // Custom rule run by the script function
                                            // validateTo_br_id. On failure it shows the message
                                            // "الرجاء اختيار مخزن آخر".
                                            rules.AddCustom()
                                                .ValidationCallback("validateTo_br_id")
                                                .Message("الرجاء اختيار مخزن آخر");
                                        });

                                    ExternalService.ApplyRequired(br_item);

                                    // tr_type 3 and 31 get a destination store selector in place
                                    // of the cash box and account fields. Those types therefore
                                    // show neither a cash box nor a customer.
                                    if (tr_type_ == 3 || tr_type_ == 31)
                                    {
                                        // This data source names the Bills controller explicitly,
                                        // whereas the other selectors leave the controller out of
                                        // their load settings.
                                        var to_br_item = groupItems.AddSimple()
                                            .DataField("to_br_id")
                                            .Label(l => l.Text(t_br_name_).Visible(true))
                                            .Editor(e => e.SelectBox()
                                                .DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadBranches").Key("id"))
                                                .ValueExpr("id")
                                                .DisplayExpr("name")
                                                .Width("100%")
                                                .RtlEnabled(true))
                                            .ValidationRules(rules => {
                                                rules.AddCustom()
                                                    .ValidationCallback("validateTo_br_id")
                                                    .Message("الرجاء اختيار مخزن آخر");
                                            });

                                        ExternalService.ApplyRequired(to_br_item);
                                    }
                                    else
                                    {
                                        // tr_type 11 and 21 add nothing in the cash slot. Every
                                        // other type gets the cash box (only 1 and 2) followed by
                                        // two empty cells.
                                        if (tr_type_ == 11 || tr_type_ == 21){
                                            // No Stores
                                        } else{
                                            if (tr_type_ == 1 || tr_type_ == 2){
                                                // Cash box selector, only for tr_type 1 or 2. It is
                                                // named cash_item so scripts can reach the item by
                                                // name, and it has no clear button, so a chosen
                                                // value can only be replaced.
                                                var cash_item = groupItems.AddSimple()
                                                    .DataField("cash_id")
                                                    .Name("cash_item")
                                                    .Label(l => l.Text("الصندوق").Visible(true))
                                                    .Editor(e => e.SelectBox()
                                                        .DataSource(d => d.Mvc().LoadAction("LoadCustomers_Cash").Key("id"))
                                                        .ValueExpr("id")
                                                        .DisplayExpr("name")
                                                        .ShowClearButton(false)
                                                        .Placeholder("الصندوق")
                                                        .RtlEnabled(true)
                                                        .DeferRendering(true)
                                                        .Width("100%"));

                                                ExternalService.ApplyRequired(cash_item);
                                            }

                                            // Two empty cells pad the four-column row. The first
                                            // is named cash_empty so it can be located by name.
                                            // For tr_type 4, for example, the row holds bill
                                            // number, date, store and these two blanks before the
                                            // adjustment type.
                                            groupItems.AddEmpty()
                                                .Name("cash_empty");

                                            groupItems.AddEmpty();
                                        }

                                        // ---------------------------------------------
                                        //  Adj_type / Customer (Optional)
                                        // ---------------------------------------------
                                        if (tr_type_ == 4)
                                        {
                                            // tr_type 4 replaces the account selector with an
                                            // adjustment type radio group on the same adj_id field
                                            // as the hidden item above. Its options come from
                                            // Loadadj_Type when the bill is editable and from
                                            // Loadadj_TypeManu when it is not.
                                            groupItems.AddSimple()
                                                .DataField("adj_id")
                                                .Name("adj_id")
                                                .Label(l => l.Text("نوع العملية").Visible(false))
                                                .CssClass("d-flex")
                                                .Editor(e =>
                                                    e.RadioGroup()
                                                        .DataSource(d => d.Mvc().LoadAction(allow_edit_ ? "Loadadj_Type" : "Loadadj_TypeManu").Key("id"))
                                                        .ValueExpr("id")
                                                        .DisplayExpr("name")
                                                        .Layout(Orientation.Horizontal)
                                                        .OnValueChanged("onAdjTypeChanged"))
                                                .ValidationRules(rules => {
                                                    rules.AddCustom()
                                                        .ValidationCallback("validateAdjId")
                                                        .Message("الرجاء اختيار نوع التسوية");
                                                });
                                        }
                                        else
                                        {
                                            // Account selector for every type not handled above.
                                            // The list comes from LoadCustomersByType, called with
                                            // the current tr_type as a parameter. Typed text not
                                            // found in the list is passed to onCustomCreating
                                            // because AcceptCustomValue is on.
                                            groupItems.AddSimple()
                                                .DataField("cus_id")
                                                .Label(l => l.Text(account_name_))
                                                .Editor(e => e.SelectBox()
                                                    .DataSource(d => d.Mvc()
                                                        .LoadAction("LoadCustomersByType")
                                                        .LoadParams(new { tr_type = tr_type_ })
                                                        .Key("id"))
                                                    .ValueExpr("id")
                                                    .DisplayExpr("name")
                                                    .Disabled(is_back_ == 1)
                                                    .ShowClearButton(true)
                                                    .Placeholder(account_name_)
                                                    .RtlEnabled(true)
                                                    .Buttons(b =>
                                                    {
                                                        // Default "Clear" button
                                                        b.Add().Name("clear");

                                                        // Default "Drop-Down" button
                                                        b.Add().Name("dropDown");

                                                        // Custom Button
                                                        b.Add()
                                                            .Name("account_btn")
                                                            .Location(TextEditorButtonLocation.Before)
                                                            .Widget(w => w
                                                                .Button()
                                                                .Icon("fa fa-file-text")
                                                                .FocusStateEnabled(false)
                                                                .ActiveStateEnabled(false)
                                                                .Visible(billModel.cus_id.HasValue ? true : false)
                                                                .StylingMode(ButtonStylingMode.Text)
                                                                .OnClick("onCustomAccountButtonClick")
                                                            );
                                                    })
                                                    .OnValueChanged("onSelectBoxValueChanged")
                                                    .AcceptCustomValue(true)
                                                    .OnCustomItemCreating("onCustomCreating")
                                                    .OnInitialized("onCusSelectInit"))
                                                .ValidationRules(rules => {
                                                    // Custom rule checked by the script function
                                                    // validateCusId. On failure it shows the message
                                                    // "الرجاء اختيار الحساب".
                                                    rules.AddCustom()
                                                        .ValidationCallback("validateCusId")
                                                        .Message("الرجاء اختيار الحساب");
                                                });
                                        }
                                    }

                                    // ---------------------------------------------
                                    // Remarks field
                                    // ---------------------------------------------
                                    groupItems.AddSimple()
                                        .DataField("remarks")
                                        .Label(l => l.Text("ملاحظات"))
                                        .Editor(e => e.TextBox())
                                        .IsRequired(false)
                                        .ValidationRules(rules => {
                                            rules.AddCustom()
                                                .ValidationCallback("function() { return true; }")
                                                .Message("");
                                        })
                                        .ColSpan(2);

                                    // ---------------------------------------------
                                    // cc_cus_id
                                    // ---------------------------------------------
                                    groupItems.AddSimple()
                                        .DataField("cc_cus_id")
                                         .Label(l => l.Text("مركز التكلفة").Visible(new int[] { 11, 21, 4, 1, 2, 211, 3, 31 }.Contains(tr_type_)? true:false ))
                                        .Editor(e => e.SelectBox()
                                            .DataSource(d => d.Mvc().LoadAction("LoadCC_Customers").Key("id"))
                                            .ValueExpr("id")
                                            .DisplayExpr("name")
                                            .Width(new int[] { 11, 21, 4, 1, 2, 211, 3, 31 }.Contains(tr_type_) ? "100%" : "75%")
                                            .ShowClearButton(true)
                                            .Placeholder("مركز التكلفة")
                                            .RtlEnabled(true)
                                            .DeferRendering(true)
                                            .OnInitialized("onSelectBoxInit"));

                                    // p_id is kept in the form data as a hidden item at the end of
                                    // the header group.
                                    groupItems.AddSimple().DataField("p_id").Visible(false);
                                });

                            // ---------------------------------------------
                            // Bill Items Grid or Container
                            // ---------------------------------------------
                            items.AddGroup()
                                .Caption("")
                                .ColCount(4)
                                .Items(gridItems =>
                                {
                                    gridItems.AddSimple()
                                        .ColSpan(4)
                                        .Name("bill_items_grid")
                                        .Template(new RazorBlock(item => new HelperResult(async __razor_template_writer =>
                                        {
                                            // Redirects Write calls to the template writer, so the
                                            // grid markup goes into the form item's template.
                                            // PopWriter at the end restores the previous writer;
                                            // without that pair the grid would be written into the
                                            // outer form body instead.
                                            PushWriter(__razor_template_writer);
                                            WriteLiteral("\n                    ");
                                            // Item grid over a client-side store returned by the
                                            // script function customItemStore. The grid's own
                                            // loading panel is turned off and its height is fixed
                                            // at 45vh.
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
                                                    // Batch mode keeps every edit on the client until
                                                    // the save button commits them. allow_edit_ switches
                                                    // adding, deleting and updating together, and
                                                    // deletes happen without a confirm prompt. New rows
                                                    // appear at the bottom of the visible area.
                                                    editing.Mode(GridEditMode.Batch);
                                                    editing.AllowAdding(allow_edit_);
                                                    editing.AllowDeleting(allow_edit_);
                                                    editing.AllowUpdating(allow_edit_);
                                                    editing.ConfirmDelete(false);
                                                    editing.UseIcons(true);
                                                    editing.NewRowPosition(GridNewRowPosition.ViewportBottom);
                                                })
                                                .Columns(columns =>
                                                {
                                                    // Command Column for "Additional Info" (help)
                                                    columns.Add()
                                                        .Type(GridCommandColumnType.Buttons)
                                                        .Width(20)
                                                        .Buttons(b =>
                                                        {
                                                            // Help button at the start of each row calls
                                                            // onCustomHelpClick. The column is 20 pixels wide,
                                                            // so only the icon shows.
                                                            b.Add()
                                                                .Name("item_help")
                                                                .Text("معلومات الصنف")
                                                                .Icon("help")
                                                                .OnClick("onCustomHelpClick");
                                                        });


                                                    // Row number column. The user cannot edit it, so its
                                                    // values are left to the grid's scripts.
                                                    columns.Add().DataField("serial").Caption("#").Width(50).AllowEditing(false);
                                                    // no_ and tax_type_id are kept as hidden columns, so
                                                    // their values stay on the rows without being shown.
                                                    columns.Add().DataField("no_").Caption("no_").Visible(false);

                                                    columns.Add().DataField("tax_type_id").Caption("tax_type_id").Visible(false);
                                                    // Pressing Enter in the barcode editor calls
                                                    // onBarcodeChanged.
                                                    columns.Add()
                                                        .DataField("barcode")
                                                        .Caption("الباركود")
                                                        .EditorOptions(new { onEnterKey = new JS("onBarcodeChanged") });

                                                    // Item Lookup
                                                    var c = columns.Add()
                                                        .DataField("item_id")
                                                        .Caption("الصنف")
                                                        .SetCellValue("setItemValue")
                                                        .MinWidth(200)
                                                        .Lookup(lookup =>
                                                        {
                                                            // The lookup's data source is a script function, not
                                                            // a fixed list, so the item choices come from client
                                                            // code at run time.
                                                            lookup.DataSource(new JS("getItemLookup"));
                                                            lookup.ValueExpr("id");
                                                            lookup.DisplayExpr("name");
                                                        })
                                                        .EditorOptions(new
                                                        {
                                                            // Enable the ability to type new items
                                                            acceptCustomValue = true,
                                                            onCustomItemCreating = new JS("onItemCreating"),
                                                            onValueChanged = new JS("onItemChanged"),
                                                            onInitialized = new JS("onSelectBoxInit"),
                                                            sorting = new
                                                            {
                                                                item_id = "item_id"
                                                            }
                                                        });

                                                    // Unit Lookup
                                                    var c_unit = columns.Add()
                                                        .DataField("unit_id")
                                                        .Caption("الوحدة")
                                                        .Lookup(lookup =>
                                                        {
                                                            lookup.DataSource(new JS("getUnitsByItem"));
                                                            lookup.ValueExpr("id");
                                                            lookup.DisplayExpr("name");
                                                        })
                                                        .EditorOptions(new { onValueChanged = new JS("onUnitChanged") });

                                                    // Qty
                                                    var c_qty = columns.Add()
                                                        .DataField("qty")
                                                        .Caption("الكمية")
                                                        .DataType(GridColumnDataType.Number)
                                                        .CustomizeText("num_format");


                                                    // Price
                                                    var c_curr_price = columns.Add()
                                                        .DataField("item_price")
                                                        .Caption(item_price_)
                                                        .DataType(GridColumnDataType.Number);

                                                    // Adds settings to the same price column, so c_price
                                                    // and c_curr_price name one column. The price is
                                                    // read-only only when tr_type is 1 or 11 and
                                                    // sys_conf entry 15 is "0"; for example, tr_type 11
                                                    // with entry 15 "1" stays editable. The column is
                                                    // hidden for tr_type 3.
                                                    var c_price = c_curr_price
                                                        .AllowEditing(((tr_type_ == 1 || tr_type_ == 11) && ViewBag.sys_conf[15] == "0") ? false : true)
                                                        .CustomizeText("num_format")
                                                        .Visible(!(tr_type_ == 3));

                                                    // Expiry date becomes a lookup fed by getDatesByItem
                                                    // when tr_type is 1, 11 or 3, or when adj_id is 1 or
                                                    // 3. For example, tr_type 4 with adj_id 3 gets the
                                                    // lookup, while tr_type 4 with adj_id 2 gets a plain
                                                    // date column.
                                                    if ((new int[] {1,11,3 }.Contains(tr_type_)) || (new int[] { 1, 3 }.Contains(adj_id_)))
                                                    {
                                                        // Expire Date
                                                        columns.Add()
                                                            .DataField("item_date")
                                                            .Caption("تاريخ الإنتهاء")
                                                            .Visible((ViewBag.sys_conf[25] == "1") ? true : false)
                                                            .Lookup(lookup =>
                                                            {
                                                                lookup.DataSource(new JS("getDatesByItem"));
                                                                lookup.ValueExpr("item_date");
                                                                lookup.DisplayExpr("item_date");
                                                            })
                                                            .EditorOptions(new { onValueChanged = new JS("onItem_dateChanged"), onInitialized = new JS("onSelectBoxInit") });
                                                    }
                                                    else
                                                    {
                                                        // Plain date column for every other case, formatted
                                                        // yyyy-MM-dd. Both variants are shown only when
                                                        // sys_conf entry 25 is "1".
                                                        columns.Add()
                                                            .DataField("item_date")
                                                            .Caption("تاريخ الإنتهاء")
                                                            .DataType(GridColumnDataType.Date)
                                                            .Format("yyyy-MM-dd")
                                                            .Visible((ViewBag.sys_conf[25] == "1") ? true : false);

                                                    }
                                                    // Tax
                                                    if (!new int[] { 3, 4, 11 }.Contains(tr_type_) || (tr_type_ ==11 && tax_amount_ !=0 ))
                                                    {
                                                        columns.Add()
                                                            .DataField("tax_id")
                                                            .Caption("الضريبة")
                                                            .Lookup(lookup =>
                                                            {
                                                                // Tax options load from the LoadTax action on the
                                                                // Bills controller and are keyed by id.
                                                                lookup.DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadTax").Key("id"));
                                                                lookup.ValueExpr("id");
                                                                lookup.DisplayExpr("name");
                                                            });
                                                    }


                                                    // "d_val" (Discount)
                                                    var c_discount = columns.Add()
                                                        .DataField("d_val")
                                                        .Caption("الخصم")
                                                        .DataType(GridColumnDataType.Number)
                                                        .CustomizeText("num_format")
                                                        .Visible(false);

                                                    // "cost2" (Additional fees)
                                                    var c_fees = columns.Add()
                                                        .DataField("u_cost2")
                                                        .Caption("رسوم")
                                                        .DataType(GridColumnDataType.Number)
                                                        .CustomizeText("num_format")
                                                        .Visible(false);

                                                    // "t_val" (Tax Amount) - typically read-only
                                                    var c_tax = columns.Add()
                                                        .DataField("t_val")
                                                        .Caption("ضريبة")
                                                        .DataType(GridColumnDataType.Number)
                                                        .CustomizeText("num_format")
                                                        .Visible(false);


                                                    // Total
                                                    var c_total = columns.Add()
                                                        .DataField("item_total")
                                                        .Caption("المجموع")
                                                        .DataType(GridColumnDataType.Number)
                                                        .AllowEditing(((tr_type_ == 1 || tr_type_ == 11) && ViewBag.sys_conf[15] == "0") ? false : true)
                                                        .CustomizeText("num_format")
                                                        .EncodeHtml(false)
                                                        .Visible(!(tr_type_ == 3));

                                                    // Free-text remark for each row; no validation is
                                                    // added.
                                                    columns.Add()
                                                        .DataField("remark")
                                                        .Caption("ملاحظات");
                                                    // Mark required columns
                                                    if (tr_type_ == 3)
                                                    {
                                                        // tr_type 3 hides price and total, so only the item
                                                        // and quantity columns are marked required.
                                                        ExternalService.ApplyRequired(c, c_qty);
                                                    }
                                                    else
                                                    {
                                                        // Every other type marks item, quantity, price and
                                                        // total as required. c_price stands for the price
                                                        // column.
                                                        ExternalService.ApplyRequired(c, c_qty, c_price, c_total);
                                                    }

                                                    // "Delete" command column
                                                    columns.Add()
                                                        .Type(GridCommandColumnType.Buttons)
                                                        .Width(50)
                                                        .Buttons(buttons =>
                                                        {
                                                            // Delete button calls onCustomDeleteClick, so row
                                                            // removal goes through that script.
                                                            buttons.Add()
                                                                .Name("delete")
                                                                .OnClick("onCustomDeleteClick")
                                                                .Icon("trash")
                                                                .Text("Delete");
                                                        });

                                                })
                                                .OnCellPrepared("onCellPrepared")
                                                .OnCellClick("onCellClick")
                                                .OnRowPrepared("OnRowPrepared")
                                                .OnEditorPrepared("onEditorPrepared")
                                                .OnEditorPreparing("onEditorPreparing")
                                                .OnRowRemoving("onRowRemoving")
                                                .OnKeyDown("onKeyDown_edit")
                                                .OnRowValidating("onBillItemRowValidating")
                                                .OnRowInserting("onRowInserting_grid")
                                                .OnRowUpdating("onRowUpdating_grid")
                                                .OnRowInserted("onRowInserted")
                                                .OnRowUpdated("discount_bill")
                                                .Toolbar(toolbar =>
                                                {
                                                    // Defining the toolbar items replaces the grid's
                                                    // default toolbar. The built-in save and revert
                                                    // buttons are listed again by name, and the default
                                                    // add button is replaced by addRowBtn, which calls
                                                    // addSingleNewRow.
                                                    toolbar.Items(toolbarItems =>
                                                    {
                                                        toolbarItems.Add().Name("saveButton").Location(ToolbarItemLocation.After);
                                                        toolbarItems.Add().Name("revertButton").Location(ToolbarItemLocation.After);

                                                        toolbarItems.Add().Widget(w => w.Button()
                                                            .Text("Add Row")
                                                            .Icon("add")
                                                            .OnClick("addSingleNewRow")
                                                            )
                                                        .Name("addRowBtn")
                                                        .Location(ToolbarItemLocation.After);

                                                    });

                                                })
                                                .Summary(s =>
                                                {
                                                    // One custom total item. Its value is worked out by
                                                    // the script function bill_det_summary, which the
                                                    // grid calls for custom summaries.
                                                    s.TotalItems(totalItems =>
                                                    {
                                                        totalItems.Add()
                                                            .Name("SelectedRowsSummary")
                                                            .SummaryType(SummaryType.Custom);

                                                    });
                                                    // Names the client function that computes every
                                                    // custom summary item on this grid.
                                                    s.CalculateCustomSummary("bill_det_summary");
                                                }));
                                            WriteLiteral("\n\n\n                ");
                                            PopWriter();
                                        })));
                                });

                            // Untitled item holding an empty customSummaryBar div. Scripts fill
                            // this div, as the markup's own note says.
                            items.AddSimple()
                                .Template(new RazorBlock(item => new HelperResult(async __razor_template_writer =>
                                {
                                    // Same writer swap as the grid template, so the div lands
                                    // inside this form item.
                                    PushWriter(__razor_template_writer);
                                    WriteLiteral("\n                    <div id=\"customSummaryBar\" class=\"p-0 m-0 mt-1 py-1 bg-light border text-center\" dir=\"rtl\">\n                        <!-- Summary will be inserted here via JS -->\n                    </div>\n                ");
                                    PopWriter();
                                })));

                            // ---------------------------------------------
                            // Summary / Paid Amount 
                            // ---------------------------------------------
                            if (new int[] { 1, 2, 21 }.Contains(tr_type_) || (tr_type_ == 11 && tax_amount_ + d_amount_ + cost2_ != 0))
                            {
                                // Discount, fees and payment footer. It appears for tr_type 1, 2
                                // and 21, and for tr_type 11 when tax plus discount plus fees is
                                // not zero. For example, 0 + 10 + 0 shows the footer, and 5 + (-5)
                                // + 0 sums to zero and hides it. Three groups of span 4 fill the
                                // 12 columns.
                                items.AddGroup()
                                    .CssClass("p-0 m-0")
                                    .ColCount(12)
                                    .Items(main_group =>
                                    {
                                        // Header discount value and discount type. A change to
                                        // either calls discount_bill, the same function the grid
                                        // calls after a row is updated.
                                        main_group.AddGroup()
                                            .ColSpan(4)
                                            .ColCount(2)
                                            .CssClass("border border-1 p-0 m-0")
                                            .Items(group1 =>
                                            {
                                                // Format #,##0.##### groups the thousands and shows
                                                // up to five decimal places; for example, 1234.5 is
                                                // shown as 1,234.5.
                                                group1.AddSimple()
                                                .DataField("d_val")
                                                .Label(l => l.Text("الخصم").Visible(true))
                                                .Editor(e => e.NumberBox()
                                                    .Placeholder("الخصم")
                                                    .OnValueChanged("function(e) { discount_bill(e); }")
                                                    .Format("#,##0.#####"))
                                                .ColSpan(1);

                                                // Discount type options come from LoadDiscount_type.
                                                // Its label is hidden, so the radio group sits next
                                                // to the value with no caption.
                                                group1.AddSimple()
                                                .DataField("discount_id")
                                                .Label(l => l.Text("نوع الخصم").Visible(false))
                                                .Editor(e => e.RadioGroup()
                                                    .DataSource(d => d.Mvc().LoadAction("LoadDiscount_type").Key("id"))
                                                    .ValueExpr("id")
                                                    .DisplayExpr("name")
                                                    .Layout(Orientation.Horizontal)
                                                    .OnValueChanged("function(e) { discount_bill(e); }"))
                                                .ColSpan(3);

                                            });
                                        // Other fees and the account that takes them. Changing the
                                        // amount also reruns discount_bill.
                                        main_group.AddGroup()
                                            .CssClass("border border-1 p-0 m-0")
                                            .ColSpan(4)
                                            .ColCount(2)
                                            .Items(group1 =>
                                            {

                                                group1.AddSimple()
                                                    .DataField("cost2")
                                                    .Label(l => l.Text("رسوم أخرى").Visible(true))
                                                    .Editor(e => e.NumberBox()
                                                        .Placeholder("رسوم")
                                                        .OnValueChanged("function(e) { discount_bill(e); }")
                                                        .Format("#,##0.#####"))
                                                    .ColSpan(1);

                                                // Fee account selector from LoadCustomers, hidden
                                                // for tr_type 3 and 4. Its custom rule uses
                                                // validateRequiredId, the same function as the bill
                                                // number.
                                                group1.AddSimple()
                                                    .DataField("cost_id")
                                                    .Label(l => l.Text("حساب الرسوم").Visible(false))
                                                    .Editor(e => e.SelectBox()
                                                        .DataSource(d => d.Mvc().LoadAction("LoadCustomers").Key("id"))
                                                        .ValueExpr("id")
                                                        .DisplayExpr("name")
                                                        .Placeholder("حساب الرسوم")
                                                        .RtlEnabled(true)
                                                        .DeferRendering(true))
                                                    .ColSpan(3)
                                                    .Visible(!new int[] { 3, 4 }.Contains(tr_type_))
                                                    .ValidationRules(rules =>
                                                    {
                                                        rules.AddCustom()
                                                            .ValidationCallback("validateRequiredId")
                                                            .Message("*cost_id");
                                                    });

                                            });

                                        // Paid amount group, named paid_group so scripts can reach
                                        // it as one unit.
                                        main_group.AddGroup()
                                            .Name("paid_group")
                                            .ColSpan(4)
                                            .ColCount(2)
                                            .CssClass("border border-1 p-0 m-0")
                                            .Items(group1 =>
                                            {
                                                // Paid amount, labelled by paid_amount_hdr. Each
                                                // change reruns discount_bill, and
                                                // validate_paid_amount checks it, showing "خطأ" on
                                                // failure.
                                                group1.AddSimple()
                                                .DataField("paid_amount")
                                                .Label(l =>
                                                {
                                                    l.Text(paid_amount_hdr);
                                                })
                                                .Editor(e => e.NumberBox()
                                                    .Format("#,##0.#####")
                                                    .OnValueChanged("function(e) { discount_bill(e); }"))
                                                .ValidationRules(rules => {
                                                    rules.AddCustom()
                                                        .ValidationCallback("validate_paid_amount")
                                                        .Message("خطأ");
                                                });

                                                // Empty remain_Container div beside the paid amount,
                                                // filled by scripts.
                                                group1.AddSimple()
                                                    .Template(new RazorBlock(item => new HelperResult(async __razor_template_writer =>
                                                    {
                                                        PushWriter(__razor_template_writer);
                                                        // Styled block whose text is centred, bold and
                                                        // right-to-left once scripts insert it.
                                                        WriteLiteral("\n                    <div id=\"remain_Container\" class=\"d-flex align-items-center justify-content-center text-primary text-center fw-bold\"\n                         style=\"min-height: 30px;\"\n                         dir=\"rtl\">\n                        <!-- Summary will be inserted here via JS -->\n                    </div>\n                ");
                                                        PopWriter();
                                                    })));
                                            });
                                    });
                            }
                        }));
                // Empty popup host placed after the DevExtreme form inside the form body.
                WriteLiteral("\n\n                <div id=\"transactionsPopup\"></div>\n\n                <!-- Hidden Fields -->\n");
                // Casts sys_conf to IDictionary<int, string>, which throws if it holds any other
                // type. Each entry is written as a hidden input with id hf_conf_ plus the key; for
                // example, key 25 becomes hf_conf_25, so scripts can read the same settings the
                // server used above.
                foreach (var kvp in (IDictionary<int, string>)ViewBag.sys_conf)
                {
                    WriteLiteral("                    <input type=\"hidden\"");
                    // The id is built from two parts: the literal prefix and the key.
                    BeginWriteAttribute("id", " id=\"", 33296, "\"", 33318, 2);
                    WriteAttributeValue("", 33301, "hf_conf_", 33301, 8, true);
                    WriteAttributeValue("", 33309, kvp.Key, 33309, 9, false);
                    EndWriteAttribute();
                    BeginWriteAttribute("value", " value=\"", 33319, "\"", 33338, 1);
                    // The value is passed as non-literal, so Razor HTML-encodes it before writing
                    // it into the attribute.
                    WriteAttributeValue("", 33327, kvp.Value, 33327, 11, false);
                    EndWriteAttribute();
                    WriteLiteral(" />\n");
                }
                // Closes the layout divs and loads reload_partial.js inside the form.
                WriteLiteral("\n            </div>\n\n        </div>\n    </div>\n\n    <script src=\"/js/reload_partial.js\"></script>\n\n\n\n");
            }
            );
            // The form's tag helpers are created and attached only after the body lambda is
            // defined. The body still has not run at this point.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The id is added before the tag helper properties are set.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // The Action and Method properties are set from the static attribute values, and the
            // same attributes are recorded on the context, which now carries them.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Action = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_2.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
            // Runs both tag helpers. The form tag helper builds the action URL and method, and the
            // end-of-form helper adds anything queued for the end of the form.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When no tag helper replaced the content, the stored body lambda runs here. This is
            // the point where the whole DevExtreme form and the hidden inputs are actually written
            // into the buffer.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished form element to the page output.
            Write(__tagHelperExecutionContext.Output);
            // Ends the form scope and hands back the enclosing context, which here is none because
            // the form is the only tag helper element.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by dependency injection before rendering. ExternalService receives this database
        /// context for the edit right check and the top button model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Models_db.dbcontext _dbcontext { get; private set; }
        /// <summary>
        /// Used for the permission check at the start and for building the top button model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Services.IPermissionService PermissionService { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        /// <summary>
        /// Invokes the Breadcrumb and TopButton view components at the top of the page.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Typed HTML helper; its DevExtreme() extension is the entry point for the form and grid
        /// builders.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models.BillViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
