/*
 * Renders the document edit page as one HTML fragment: a breadcrumb, a top button bar, a head
 * script, and a POST form that targets the Edit action. Inside the form is a DevExtreme form bound
 * to ViewBag.bill_hdr, a batch-editing line grid, and hidden inputs for each configuration and
 * currency entry. ExecuteAsync first derives tr_type_ from the model, checks the permission for
 * that type, and picks the label texts. It then writes the markup top to bottom. The value of
 * tr_type_ decides which header fields, grid columns, required rules, summaries and discount
 * controls appear. Client behaviour is attached only by JavaScript handler names given as strings,
 * so each string must match a script function of the same name.
 */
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
    #line default
    #line hidden
    #nullable restore
    #nullable disable
    #nullable restore
    #line 1 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/_ViewImports.cshtml"
    using PrileRex;
    using DevExtreme.AspNet.Mvc;

    #line default
    #line hidden
    #nullable disable
    /// <summary>
    /// Ties this page class to the view path "/Views/Docs/Edit.cshtml", which is the key the view
    /// engine resolves it by. The second attribute makes a metadata update (hot reload) create a
    /// new type instead of patching this one.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Docs/Edit.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Docs_Edit : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models.DocViewModel>
    {
        /// <summary>
        /// These static attributes are shared by every render of the page. They give the form
        /// element its id "EditForm", its asp-action "Edit" and its method "post". All three are
        /// attached when the form tag helpers run near the end of ExecuteAsync.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("id", new global::Microsoft.AspNetCore.Html.HtmlString("EditForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "Edit", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0649
        /// <summary>
        /// Holds the context of the tag-helper element currently being rendered. Begin replaces it
        /// and End restores the enclosing one. The head and form elements are not nested, so each
        /// is begun and ended before the next starts.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        /// <summary>
        /// Runs every tag helper that has been added to the current execution context, in one pass
        /// per element.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Backing store for the lazily created scope manager. It stays null until the first Begin
        /// call needs it.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first use from the page's StartTagHelperWritingScope and
        /// EndTagHelperWritingScope. The child content of head and form is therefore captured into
        /// a buffer instead of going straight to the response. Every later access returns the same
        /// instance, so Begin and End calls pair on one stack.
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
        /// A fresh helper instance is created with CreateTagHelper each time its element is
        /// rendered, and is added to that element's context before the runner executes.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Produces the whole page in one pass. It writes the preamble components, then the head
        /// element with its script, then the form element with the DevExtreme form, the grid and
        /// the hidden inputs. Each tag-helper element follows the same steps: Begin a scope with a
        /// body delegate, create and add helpers, run them, fill the body content only if no helper
        /// already changed it, write the output, and End the scope.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 4 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
  

    // Model must not be null, because bill_id is read from it right away when tr_type_ is derived.
    var billModel = Model;
    // The form's data object comes from ViewBag.bill_hdr rather than from Model. The editors
    // therefore show and edit whatever object the controller put there, while Model only drives
    // the layout choices.
    object formData = ViewBag.bill_hdr;

    bool isAjaxCall = Context.Request.Headers["X-Requested-With"] == "XMLHttpRequest";

    // With no layout, the response is only the markup written below, with no shared page shell
    // around it.
    Layout = null;

    // The type that drives the rest of the page. A bill_id of -2 forces -2 no matter what tr_type
    // holds; otherwise tr_type is used, with null becoming 0. Examples: bill_id -2 and tr_type 5
    // gives -2; bill_id 10 and tr_type null gives 0; bill_id 10 and tr_type 6 gives 6.
    var tr_type_ = billModel.bill_id == -2 ? -2 : billModel.tr_type ?? 0;

    // Runs before any markup is written, so whatever it does for a type the user may not use
    // happens before output begins. It receives the derived type, not the raw tr_type.
    PrileRex.Services.ExternalService.VerifyPermission(PermissionService, tr_type_);

    // Type -2 gets the entry-number label and every other type gets the voucher-number label. The
    // chosen text is used as the label of the p_ref_no field.
    string bill_no_title_ = tr_type_ == -2 ? "رقم القيد" : "رقم السند";
    string remarks_title_ = "البيان";
    string acc_title_ = "";

    if (tr_type_ == 5)
    {
        acc_title_ = "من حسابات:";
    }
    else if (tr_type_ == 6)
    {
        acc_title_ = "إلى حسابات:";
    }
    // A null pay_id counts as 0. Only 0 selects the cash-box label; every other value, including 1
    // and 2, selects the bank label. The cheque columns further down need pay_id_ to be exactly 1,
    // so pay_id 2 shows the bank label without cheque columns. All of this is fixed at render time
    // from the model.
    int pay_id_ = billModel.pay_id ?? 0;
    string cash_title_ = "";
    if (pay_id_ == 0)
    {
        cash_title_ = "حساب الصندوق";
    }
    else
    {
        cash_title_ = "حساب البنك";
    }


#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
            WriteLiteral("\n<div>\n    ");
            // The two view components are awaited in order and written before the head element.
            // The breadcrumb and the button bar therefore come first in the fragment.
            Write(await Component.InvokeAsync("Breadcrumb"));
            WriteLiteral("\n</div>\n<div id=\"top-button-container\">\n    ");
            // The button model is built from the permission service and the bill model, so the
            // buttons shown can depend on both.
            Write(await Component.InvokeAsync("TopButton", PrileRex.Services.ExternalService.get_top_button_model(PermissionService, billModel)));
            WriteLiteral("\n</div>\n");
            // Starts the head element. The delegate writes its body only when the content is
            // requested after the helpers run. The script defines onRowValidating_doc, which the
            // grid uses only when tr_type_ is -2. It merges oldData with newData so that an
            // unchanged side of the row still counts. The row is rejected when both cr_amount and
            // db_amount are truthy. Example: stored credit 100 with a newly typed debit 50 fails,
            // while credit 0 with debit 50 passes, because 0 is falsy.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "fcfc7803adb5e0cfdaf6c1b022fd6fd3c36996910348676eaf2559b309c6895f8270", async() => {
                WriteLiteral(@"
    <script>


        function onRowValidating_doc(e) {
        const data = Object.assign({}, e.oldData, e.newData);

        const credit = data.cr_amount;
        const debit = data.db_amount;

        if (credit && debit) {
        e.isValid = false;
        e.errorText = ""Only one of Credit or Debit can be entered."";
        }
        }

    </script>

");
            }
            );
            // Attaches HeadTagHelper to the head element before the runner executes, so it can
            // process the element's output.
            __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the content, the body delegate is run now so the script ends
            // up inside the written head element.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Ends the head scope and restores the enclosing context before the form element
            // begins.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n");
            // Starts the form element. Everything written up to the closing markup, including the
            // DevExtreme form, the grid templates and the hidden inputs, goes into this body
            // delegate's buffer.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "fcfc7803adb5e0cfdaf6c1b022fd6fd3c36996910348676eaf2559b309c6895f9596", async() => {
                WriteLiteral(@"

    <div class=""container-fluid p-0 m-0 h-100"">


        <div class=""row w-100 h-100 p-0 m-0"" id=""container"" dir=""rtl"">
            <div class=""col-12 form-demo w-100 m-0 p-0 px-2"">

                <input type=""hidden"" id=""hf_tr_type_""");
                // Writes the derived tr_type_, not the model's raw tr_type, into the hidden field
                // hf_tr_type_. Client script therefore sees -2 whenever bill_id is -2. The final
                // argument 1 means the attribute has a single value part.
                BeginWriteAttribute("value", " value=\"", 2358, "\"", 2375, 1);
#nullable restore
#line 81 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
// The false flag marks the value as non-literal, so it is HTML-encoded when written.
WriteAttributeValue("", 2366, tr_type_, 2366, 9, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" />\n\n\n\n                ");
#nullable restore
#line 84 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
           // The DevExtreme form with client ID billForm is bound to formData and uses the
           // validation group entryGroup. The callback onFormReady runs after its content renders.
           // Labels sit on the left and are aligned across all groups, and a single outer column
           // stacks the groups vertically.
           Write(Html.DevExtreme().Form()
                .ID("billForm")
                .FormData(formData)
                .ValidationGroup("entryGroup")
                .ElementAttr(new { @class = "no-padding-form text-center" })
                .ColCount(1)
                .OnContentReady("onFormReady")
                .LabelLocation(DevExtreme.AspNet.Mvc.FormLabelLocation.Left)
                .AlignItemLabels(true)
                .AlignItemLabelsInAllGroups(true)
                .Items(items =>
                {
                    // Hide unwanted fields
                    items.AddSimple().DataField("p_id").Visible(false);
                    // Hidden simple items keep these fields in the form's data without showing an
                    // editor for them.
                    items.AddSimple().DataField("p_curr_price").Visible(false);
                    items.AddSimple().DataField("comp_id").Visible(false);
                    items.AddSimple().DataField("user_id").Visible(false);
                    items.AddSimple().DataField("r_user_id").Visible(false);
                    items.AddSimple().DataField("in").Visible(false);
                    items.AddSimple().DataField("tr_type").Visible(false);
                    items.AddSimple().DataField("p_amount").Visible(false);
                    items.AddSimple().DataField("p_amount2").Visible(false);
                    items.AddSimple().DataField("t_cus_id").Visible(false);
                    items.AddSimple().DataField("bill_id").Visible(false);
                    items.AddSimple().DataField("cash_id").Visible(false);
                    items.AddSimple().DataField("fund_id").Visible(false);
                    items.AddSimple().DataField("curr_mod").Visible(false);

                    // Group 1: 3 columns per row
                    items.AddGroup().ColCount(3).Items(groupItems =>
                    {


                        // The reference number uses a NumberBox. The custom validator
                        // validateRequiredId shows "*" when it fails, and ApplyRequired is applied
                        // to it as well.
                        var ref_no_item_ = groupItems.AddSimple()
                            .DataField("p_ref_no")
                            .Label(l => l.Text(bill_no_title_))
                            .Editor(e => e.NumberBox())
                            .ValidationRules(rules =>
                            {
                                rules.AddCustom().ValidationCallback("validateRequiredId").Message("*");
                            });

                        // The date shares the change handler onCurr_DateChanged with the currency
                        // selector below, so changing either one runs the same client logic.
                        var date_item_ = groupItems.AddSimple()
                            .DataField("p_date")
                            .Label(l => l.Text("التاريخ"))
                            .Editor(e => e
                                .DateBox()
                                .DisplayFormat("yyyy-MM-dd")
                                .OnValueChanged("onCurr_DateChanged")
                            );

                        // ApplyRequired is applied to the reference number and date items together
                        // as one array.
                        PrileRex.Services.ExternalService.ApplyRequired(new[] { ref_no_item_, date_item_ });


                        // The cash account and document type selectors exist only for types 5 and
                        // 6. For -2, 0 and the other types these items are never added to the
                        // form.
                        if (tr_type_ == 5 || tr_type_ == 6)
                        {
                            // Loads its options from the Bills LoadCustomers_Cash action, keyed by
                            // id. The label and placeholder use cash_title_, which was chosen from
                            // pay_id_ at render time. The clear button is off, so the value cannot
                            // be emptied from the box itself.
                            var cash_item_ = groupItems.AddSimple()
                                .DataField("cash_id")
                                .Name("cash_item")
                                .Label(l => l.Text(cash_title_).Visible(true))
                                .Editor(e => e
                                    .SelectBox()
                                    .DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadCustomers_Cash")
                                        .Key("id"))
                                        .ValueExpr("id")
                                    .DisplayExpr("name")
                                    .ShowClearButton(false)
                                    .Placeholder(cash_title_)
                                    .RtlEnabled(true)
                                    .DeferRendering(true)
                                    .OnValueChanged("onDocCashChanged")
                                );

                            // Bound to the tr_type field, this lets the user switch the document
                            // type on the client through onDocTypeChanged. The grid columns,
                            // however, were already chosen on the server from tr_type_.
                            var doc_type_item_ = groupItems.AddSimple()
                                .DataField("tr_type")
                                .Name("doc_type")
                                .Label(l => l.Text("نوع السند"))
                                .Editor(e => e
                                    .RadioGroup()
                                    .DataSource(d => d.Mvc().Controller("Docs").LoadAction("LoadDoc_Type").Key("id"))
                                    .ValueExpr("id")
                                    .DisplayExpr("name")
                                    .Layout(DevExtreme.AspNet.Mvc.Orientation.Horizontal)
                                    .OnValueChanged("onDocTypeChanged")
                                );

                            PrileRex.Services.ExternalService.ApplyRequired(new[] { cash_item_, doc_type_item_ });
                        }

                        // The header currency loads from the Bills LoadCurrency action. Its change
                        // handler is the same one the date uses.
                        var curr_item_ = groupItems.AddSimple()
                            .DataField("p_curr_id")
                            .Name("p_curr_id")
                            .Label(l => l.Text("العملة"))
                            .Editor(e => e
                                .SelectBox()
                                .DataSource(d => d.Mvc()
                                    .Controller("Bills")
                                    .LoadAction("LoadCurrency")
                                    .Key("id"))
                                    .ValueExpr("id")
                                .DisplayExpr("name")
                                .OnValueChanged("onCurr_DateChanged")
                                .RtlEnabled(true)
                                .DeferRendering(true)
                            );

                        // The currency is made required for every type, unlike the cash and type
                        // selectors.
                        PrileRex.Services.ExternalService.ApplyRequired(new[] { curr_item_ });

                                            if (tr_type_ == 5 || tr_type_ == 6)
                                            {
                                                // The payment-type radio group exists only for types
                                                // 5 and 6. It fails validateRequiredId with its own
                                                // message when nothing is picked, and onPayChanged
                                                // runs on change.
                                                groupItems.AddSimple()
                                                    .DataField("pay_id")
                                                    .Name("pay_id")
                                                    .Label(l => l.Text("نوع الدفع"))
                                                    .ValidationRules(rules =>
                                                    {
                                                        rules.AddCustom().ValidationCallback("validateRequiredId").Message("الرجاء اختيار نوع الدفع");
                                                    })
                                                    .Editor(e => e
                                                        .RadioGroup()
                                                        .DataSource(d => d.Mvc().Controller("Docs").LoadAction("LoadPay_Type").Key("id"))
                                                        .ValueExpr("id")
                                                        .DisplayExpr("name")
                                                        .Layout(DevExtreme.AspNet.Mvc.Orientation.Horizontal)
                                                        .OnValueChanged("onPayChanged")
                                                    );
                                            }



                                        // Remarks take two of the group's three columns and are
                                        // explicitly not required.
                                        groupItems.AddSimple()
                                            .DataField("p_remarks")
                                            .Label(l => l.Text(remarks_title_))
                                            .Editor(e => e.TextBox())
                                .IsRequired(false)
                                            .ColSpan(2);

                        if (tr_type_ == 5 || tr_type_ == 6)
                        {
                            // The header cost-center selector is added only for types 5 and 6.
                            // Unlike the cash selector it has a clear button, so it may be left
                            // empty.
                            groupItems.AddSimple()
                                     .DataField("p_cc_cus_id")
                                     .Label(l => l.Text("مركز التكلفة").Visible(true))
                                     .Editor(e => e
                                         .SelectBox()
                                         .DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadCC_Customers")
                                             .Key("id"))
                                         .ValueExpr("id")
                                         .DisplayExpr("name")
                                         .ShowClearButton(true)
                                         .Placeholder("مركز التكلفة")
                                         .RtlEnabled(true)
                                         .DeferRendering(true)
                                         .OnInitialized("onSelectBoxInit")
                                     );
                        }
                        // The price fields are kept as hidden items so their values stay in the
                        // form's data.
                        groupItems.AddSimple()
                            .DataField("curr_price")
                            .Visible(false);

                        groupItems.AddSimple()
                        .DataField("curr_price2")
                        .Visible(false);

                        groupItems.AddSimple()
                        .DataField("cr_curr_price")
                        .Visible(false);
                        groupItems.AddSimple()
                        .DataField("db_curr_price")
                        .Visible(false);
                        groupItems.AddSimple()
                        .DataField("bill_id")
                        .Visible(false);
                    })
;

                    // Group 2: group containing the grid
                    items.AddGroup().ColCount(4).Items(subGroup =>
                    {
                        // The template spans all four columns and renders the grid. PushWriter
                        // sends everything written inside to the template's writer, and the
                        // matching PopWriter must run before the template returns, or later output
                        // would go to the wrong writer.
                        subGroup.AddSimple().ColSpan(4).Template(new RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async(__razor_template_writer) => {
                            PushWriter(__razor_template_writer);
                            WriteLiteral("\n");

                            // The data source is the client expression customTranStore rather than
                            // a server URL, so loading and saving lines goes through that script
                            // object.
                            var grid_ = Html.DevExtreme().DataGrid()
                                .ID("grid")
                                .DataSource(new JS("customTranStore"))
                                .LoadPanel(p => p.Enabled(false))
                                .ShowBorders(true)
                                .Width("100%")
                                .ColumnAutoWidth(true)
                                .ShowColumnLines(true)
                                .ShowRowLines(true)
                                .Editing(editing =>
                                {
                                    // In batch mode, edits stay on the client until the save
                                    // button is pressed. Deleting a row asks for no confirmation.
                                    editing.Mode(DevExtreme.AspNet.Mvc.GridEditMode.Batch);
                                    editing.AllowAdding(true);
                                    editing.AllowDeleting(true);
                                    editing.AllowUpdating(true);
                                    editing.ConfirmDelete(false);
                                    editing.UseIcons(true);
                                    editing.NewRowPosition(DevExtreme.AspNet.Mvc.GridNewRowPosition.ViewportBottom);
                                })
                                .Columns(columns =>
                                {
                                    // The row number column cannot be edited; no_ is kept as a
                                    // hidden column.
                                    columns.Add().DataField("r_num").Caption("#").Width(50).AllowEditing(false);
                                    columns.Add().DataField("no_").Caption("id").Visible(false);

                                    // Account options load from the Bills LoadCustomersByType
                                    // action with tr_type_ passed as a parameter, so the list
                                    // depends on the derived type. acceptCustomValue lets typed
                                    // text become a value through onCustomCreating. inputAttr
                                    // gives the editor input the id and name cus_id.
                                    var col_cus_ = columns.Add().DataField("cus_id").Caption("إسم الحساب").MinWidth(200)
                                        .Lookup(lookup => lookup
                                            .DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadCustomersByType").LoadParams(new { tr_type = tr_type_ }).Key("id"))
                                            .ValueExpr("id")
                                            .DisplayExpr("name"))
                                        .EditorOptions(new
                                        {
                                            acceptCustomValue = true,
                                            onCustomItemCreating = new JS("onCustomCreating"),
                                            onInitialized = new JS("onSelectBoxInit"),
                                            inputAttr = new { id = "cus_id", name = "cus_id" }
                                        });

                                    // The single amount column is visible only for types 5 and 6.
                                    // The cr_amount and db_amount columns below use the opposite
                                    // test. Example: tr_type_ -2 or 0 shows the two amount columns
                                    // and hides this one.
                                    var col_amount_ = columns.Add().DataField("amount").Caption("المبلغ")
                                        .DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Number)
                                        .CustomizeText("num_format")
                                        .Visible(new[] { 5, 6 }.Contains(tr_type_));

                                    var col_cr_ = columns.Add().DataField("cr_amount").Caption("مدين")
                                        .DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Number)
                                        .CustomizeText("num_format")
                                        .Visible(!new[] { 5, 6 }.Contains(tr_type_));

                                    var col_db_ = columns.Add().DataField("db_amount").Caption("دائن")
                                        .DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Number)
                                        .CustomizeText("num_format")
                                        .Visible(!new[] { 5, 6 }.Contains(tr_type_));

                                    // Each line has its own currency, loaded from the same action
                                    // as the header currency.
                                    var col_curr_ = columns.Add().DataField("curr_id").Caption("العملة")
                                        .Lookup(lookup => lookup
                                            .DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadCurrency").Key("id"))
                                            .ValueExpr("id")
                                            .DisplayExpr("name"))
                                        .EditorOptions(new { });

                                    // The cost-center column is shown only when the
                                    // ViewBag.sys_conf entry with key 21 equals the string "1".
                                    // Any other value hides it.
                                    columns.Add().DataField("cc_cus_id").Caption("مركز التكلفة")
                                        .Visible(ViewBag.sys_conf[21] == "1" ? true : false)
                                        .Lookup(lookup => lookup
                                            .DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadCC_Customers").Key("id"))
                                            .ValueExpr("id")
                                            .DisplayExpr("name"))
                                        .EditorOptions(new { onInitialized = new JS("onSelectBoxInit") });

                                    // The cheque number and cheque date columns need type 5 or 6
                                    // and a pay_id_ of exactly 1 at render time.
                                    columns.Add().DataField("cheque_no").Caption("رقم الشيك")
                                        .Visible(new[] { 5, 6 }.Contains(tr_type_) && pay_id_ == 1);

                                    columns.Add().DataField("cheque_date").Caption("تاريخ الشيك")
                                        .DataType(DevExtreme.AspNet.Mvc.GridColumnDataType.Date)
                                        .Format("yyyy-MM-dd")
                                        .Visible(new[] { 5, 6 }.Contains(tr_type_) && pay_id_ == 1);

                                    columns.Add().DataField("remarks").Caption("التفاصيل");

                                    // Required columns depend on the type. Types 5 and 6 require
                                    // the account, amount and currency. Type -2 requires the
                                    // account, both amount columns and the currency. Every other
                                    // type, 0 included, gets no required column here.
                                    if (tr_type_ == 5 || tr_type_ == 6)
                                    {
                                        PrileRex.Services.ExternalService.ApplyRequired(new[] { col_cus_, col_amount_, col_curr_ });
                                    }
                                    else if (tr_type_ == -2)
                                    {
                                        PrileRex.Services.ExternalService.ApplyRequired(new[] { col_cus_, col_cr_, col_db_, col_curr_ });
                                    }

                                    // The command column has a single delete button, and its click
                                    // goes to onCustomDeleteClick instead of the grid's built-in
                                    // delete action.
                                    columns.Add().Type(DevExtreme.AspNet.Mvc.GridCommandColumnType.Buttons).Width(50)
                                        .Buttons(buttons =>
                                        {
                                            buttons.Add().Name("delete").OnClick("onCustomDeleteClick").Icon("trash").Text("Delete");
                                        });
                                })
                                .OnCellPrepared("onCellPrepared")
                                .OnCellClick("onCellClick")
                                .OnRowRemoving("onRowRemoving")
                                .OnRowInserting("onRowInserting_doc")
                                .OnRowUpdating("onRowUpdating_doc")
                                .OnRowInserted("onRowInserted_grid")
                                .OnRowUpdated("onRowUpdated_grid")
                                .OnKeyDown("onKeyDown_edit")
                                .OnInitNewRow("onInitNewRow_doc")
                                .Toolbar(toolbar =>
                                {
                                    // saveButton and revertButton are the grid's built-in batch
                                    // toolbar items, placed after the other items. addRowBtn is an
                                    // extra button that calls addSingleNewRow.
                                    toolbar.Items(items =>
                                    {
                                        items.Add().Name("saveButton").Location(DevExtreme.AspNet.Mvc.ToolbarItemLocation.After);
                                        items.Add().Name("revertButton").Location(DevExtreme.AspNet.Mvc.ToolbarItemLocation.After);
                                        items.Add()
                                            .Widget(w => w.Button().Text("Add Row").Icon("add").OnClick("addSingleNewRow"))
                                            .Name("addRowBtn")
                                            .Location(DevExtreme.AspNet.Mvc.ToolbarItemLocation.After);
                                    });
                                });

                            // Types 5 and 6 get one custom total item, computed by
                            // bill_det_summary_doc. Any type other than 5, 6 and -2 gets no
                            // editor-preparing handler and no summary.
                            if (tr_type_ == 5 || tr_type_ == 6)
                            {
                                grid_.OnEditorPreparing("onEditorPreparing_doc");
                                grid_.Summary(s => s
                                    .TotalItems(items =>
                                    {
                                        items.Add().Name("SelectedRowsSummary").CssClass("summary-center").SummaryType(DevExtreme.AspNet.Mvc.SummaryType.Custom);
                                    })
                                    .CalculateCustomSummary("bill_det_summary_doc"));
                            }
                            else if (tr_type_ == -2)
                            {
                                // Type -2 adds the head script's row validator and four custom
                                // totals, all computed by one function, bill_summary_combined.
                                // That function can only tell them apart by their Name values, so
                                // renaming an item requires changing the script as well. The net
                                // total is shown in the currency column.
                                grid_.OnEditorPreparing("onEditorPreparing_doc");
                                grid_.OnRowValidating("onRowValidating_doc");
                                grid_.Summary(s => s
                                    .TotalItems(items =>
                                    {
                                        items.Add().Name("SelectedRowsSummary_cr").ShowInColumn("cr_amount").CssClass("summary-center").DisplayFormat("{0}").SummaryType(DevExtreme.AspNet.Mvc.SummaryType.Custom);
                                        items.Add().Name("SelectedRowsSummary_db").ShowInColumn("db_amount").CssClass("summary-center").DisplayFormat("{0}").SummaryType(DevExtreme.AspNet.Mvc.SummaryType.Custom);
                                        items.Add().Name("SelectedRowsSummary_doc_net").ShowInColumn("curr_id").CssClass("red-total").DisplayFormat("{0}").SummaryType(DevExtreme.AspNet.Mvc.SummaryType.Custom);
                                        items.Add().Name("SelectedRowsSummary_curr").CssClass("summary-center").SummaryType(DevExtreme.AspNet.Mvc.SummaryType.Custom);
                                    })
                                    .CalculateCustomSummary("bill_summary_combined"));
                            }

                            WriteLiteral("\n\n                    ");
                            // Writing the configured grid into the template's writer is what emits
                            // its markup and startup script.
                            Write(grid_);
                            WriteLiteral("\n                ");
                            PopWriter();
                        }
                        )));
                    }
                );

                    // An empty summary bar is added as a form item for client script to fill after
                    // it is rendered.
                    items.AddSimple().Template(new RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async(__razor_template_writer) => {
                        PushWriter(__razor_template_writer);
                        WriteLiteral("\n                    <div id=\"customSummaryBar\" class=\"mt-2 p-2 bg-light border text-center\" dir=\"rtl\">\n                        <!-- Summary will be inserted here via JS -->\n                    </div>\n                ");
                        PopWriter();
                    }
                    )));

                    // The discount group appears only for types 1, 2, 11, 21, 8 and 9. Types 5, 6,
                    // -2 and 0 never show it.
                    if (new[] { 1, 2, 11, 21, 8, 9 }.Contains(tr_type_))
                    {
                        items.AddGroup().Caption("").ColCount(12).Items(main_group =>
                        {
                            // The discount group occupies 4 of the 12 columns and lays its two
                            // editors out in two columns.
                            main_group.AddGroup()
                                .Caption("الخصم")
                                .ColSpan(4)
                                .ColCount(2) // <-- 2 columns per row in this row
                                                         .CssClass("border border-1")
                                .Items(group1 =>
                                {
                                    // The discount value and discount type both call discount_bill
                                    // on change. Their labels are hidden, so the placeholder is
                                    // the only visible hint for the value box.
                                    group1.AddSimple()
                                        .DataField("d_val")
                                        .Label(l => l.Text("مبلغ الخصم").Visible(false))
                                        .Editor(e => e.NumberBox().Placeholder("الخصم").OnValueChanged("function(e) { discount_bill(e); }").Format("#,##0.##"))
                                        .ColSpan(1);

                                    group1.AddSimple()
                                        .DataField("discount_id")
                                        .Label(l => l.Text("نوع الخصم").Visible(false))
                                        .Editor(e => e.RadioGroup().DataSource(d => d.Mvc().Controller("Bills")
                                                        .LoadAction("LoadDiscount_type")
                                                        .Key("id")).ValueExpr("id").DisplayExpr("name")
                                                     .Layout(DevExtreme.AspNet.Mvc.Orientation.Horizontal)
                                                     .OnValueChanged("function(e) { discount_bill(e); }"))
                                        .ColSpan(3);
                                });

                        });
                    }
                })
);

#line default
#line hidden
#nullable disable
                // transactionsPopup is an empty container written into the page right after the
                // DevExtreme form.
                WriteLiteral("\n\n                <div id=\"transactionsPopup\"></div>\n\n                <!-- Hidden Fields -->\n");
#nullable restore
#line 236 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
                 // Each configuration entry becomes a hidden input with id hf_conf_ followed by
                 // its key and the entry's value. ViewBag.sys_conf must be an IDictionary<int,
                 // string>, or the cast throws. When it is null, no inputs are written.
                 if (ViewBag.sys_conf != null)
                {
                    foreach (var item in (IDictionary<int, string>)ViewBag.sys_conf)
                    {

#line default
#line hidden
#nullable disable
                WriteLiteral("                            <input type=\"hidden\"");
                // The count 2 covers the two value parts of the id: the literal prefix and the
                // key.
                BeginWriteAttribute("id", " id=\"", 29010, "\"", 29032, 2);
                WriteAttributeValue("", 29015, "hf_conf_", 29015, 8, true);
#nullable restore
#line 238 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
WriteAttributeValue("", 29023, item.Key, 29023, 9, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                BeginWriteAttribute("value", " value=\"", 29033, "\"", 29052, 1);
#nullable restore
#line 238 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
WriteAttributeValue("", 29041, item.Value, 29041, 11, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" />\n");
#nullable restore
#line 239 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
                    }
                }

#line default
#line hidden
#nullable disable
#nullable restore
#line 242 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
                 // Each currency entry becomes a hidden input with id hf_curr_ followed by its
                 // key, built the same way as the configuration inputs. It is skipped when the
                 // list is null.
                 if (ViewBag.curr_list != null)
                {
                    foreach (var item in (IDictionary<int, string>)ViewBag.curr_list)
                    {

#line default
#line hidden
#nullable disable
                WriteLiteral("                            <input type=\"hidden\"");
                BeginWriteAttribute("id", " id=\"", 29342, "\"", 29364, 2);
                WriteAttributeValue("", 29347, "hf_curr_", 29347, 8, true);
#nullable restore
#line 244 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
WriteAttributeValue("", 29355, item.Key, 29355, 9, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                BeginWriteAttribute("value", " value=\"", 29365, "\"", 29384, 1);
#nullable restore
#line 244 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
WriteAttributeValue("", 29373, item.Value, 29373, 11, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" />\n");
#nullable restore
#line 245 "C:/VS/Mohaseb_New/PrileRex/PrileRex/PrileRex/Views/Docs/Edit.cshtml"
                    }
                }

#line default
#line hidden
#nullable disable
                // Closes the layout divs and loads reload_partial.js inside the form. The script
                // tag therefore sits within the fragment rather than in a layout.
                WriteLiteral("                \n\n            </div>\n\n        </div>\n    </div>\n\n    <script src=\"/js/reload_partial.js\"></script>\n       \n\n    <br />\n\n");
            }
            );
            // FormTagHelper builds the form's action URL from asp-action "Edit" and its method.
            // RenderAtEndOfFormTagHelper writes the content queued for the end of the form, such
            // as the antiforgery token a post form includes by default.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The id is added as a plain HTML attribute, while action and method are set on the
            // helper and also recorded as tag-helper attributes.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Action = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_2.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Ends the form scope, so the form's output is written once, after all of its buffered
            // body.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// These properties are filled in by the view activator before ExecuteAsync runs.
        /// PermissionService is used by both the permission check and the top button model, and
        /// Component and Html are used for the view components and the DevExtreme builders.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Services.IPermissionService PermissionService { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models.DocViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
