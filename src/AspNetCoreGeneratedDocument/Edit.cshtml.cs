/*
 * Builds the bill edit page for a BillViewModel. It first reads the transaction type from the
 * model, checks permission and works out labels and an edit flag. It then writes, in order, a head
 * script, the breadcrumb and top-button view components, and a posting form. The form holds a
 * DevExtreme Form bound to ViewBag.bill_hdr, a batch-editing DataGrid of bill lines, a summary
 * bar, an optional discount group and hidden inputs taken from ViewBag.sys_conf. The values
 * tr_type_, adj_id_ and allow_edit_ are computed once at the top and decide which fields, columns
 * and editing rights appear further down.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.Extensions.Localization;
    using DevExtreme.AspNet.Mvc;
    using PrileRex;
    using PrileRex.Models;
    using PrileRex.Models_db;
    using PrileRex.Controllers;
    using PrileRex.Services;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Http;

    /// <summary>
    /// Ties this page class to the view path /Views/Bills2/Edit.cshtml, which is how the Razor
    /// runtime finds it for that view.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Bills2/Edit.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Bills2_Edit : Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models.BillViewModel>
    {
        /// <summary>
        /// Shared by every render: gives the form element id="EditForm" as a plain HTML attribute,
        /// added to the form context in ExecuteAsync.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("id", new global::Microsoft.AspNetCore.Html.HtmlString("EditForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Supplies the value copied into FormTagHelper.Action, so the form posts to the Edit
        /// action of the current controller.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "Edit", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Supplies the value copied into FormTagHelper.Method; with "post" the form helper targets
        /// the Edit POST action.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);

        /// <summary>
        /// Holds the context of the tag helper element being rendered; each Begin replaces it and
        /// each matching End hands back the enclosing one.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs every tag helper added to the current execution context; one runner serves both the
        /// head and the form element.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Backing store for the scope manager, left null until the first element needs it.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Lazily creates the scope manager so it is bound to this page's
        /// StartTagHelperWritingScope and EndTagHelperWritingScope, which let the manager capture
        /// an element's body output.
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
        /// New instance per render from CreateTagHelper; handles the head element so its body, the
        /// inline script, passes through the tag helper pipeline.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper;
        /// <summary>
        /// New instance per render; produces the form element and receives Action and Method from
        /// the static attributes.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        /// <summary>
        /// Added next to the form helper so content queued for the end of the form is written just
        /// before the closing tag.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;

        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole page in one pass. Every label, visibility flag and editing right is
        /// worked out from the model before markup starts, so the branches below only read these
        /// locals.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Kept as object and passed unchanged to FormData, so the form's client-side data is
            // whatever the controller placed in ViewBag.bill_hdr.
            object bill_hdr = ViewBag.bill_hdr;

            BillViewModel billModel = Model;
            Layout = null;
            // A null tr_type becomes 0, which matches none of the type checks below, so only the
            // fields and columns shown for every type appear.
            int tr_type_ = billModel.tr_type.GetValueOrDefault();
            // Runs before any markup is written, with the bill type and 0 as arguments.
            ExternalService.VerifyPermission(PermissionService, tr_type_, 0);
            // Types 4, 11 and 2 label the price column "unit cost"; every other type gets "unit
            // price". For example, tr_type_ 11 gives the cost label and 1 gives the price label.
            string item_price_ = new[] { 4, 11, 2 }.Contains(tr_type_) ? "تكلفة الوحدة" : "سعر الوحدة";
            // Only type 3 labels the branch picker "from warehouse"; the "to warehouse" label is
            // used only by the to_br_id field shown for types 3 and 31.
            string f_br_name_ = tr_type_ == 3 ? "من المخزن" : "المخزن";
            string t_br_name_ = "إلى المخزن";
            // Types 1 and 2 first get the "customer" label and all others "account"; type 2 is
            // then changed to "supplier". Traced: 1 gives customer, 2 gives supplier, 4 gives
            // account.
            string account_name_ = tr_type_ != 1 && tr_type_ != 2 ? "الحساب" : "العميل";
            if (tr_type_ == 2)
            {
                account_name_ = "المورد";
            }
            // Null becomes 0; besides the edit check, this value decides whether the expiry-date
            // column is a lookup.
            int adj_id_ = billModel.adj_id.GetValueOrDefault();
            // The single edit flag for the page: it makes the form read-only, turns off adding,
            // deleting and updating grid rows, and picks the adjustment-type load action for type
            // 4.
            bool allow_edit_ = ExternalService.allow_edit_bill(tr_type_, adj_id_, billModel.status.GetValueOrDefault(), billModel.id, _dbcontext, null);
            // Type 7 gets the count-number title, type 71 is then changed to a plain "number", and
            // every other type uses the invoice-number title.
            string bill_no_title_ = tr_type_ == 7 ? "رقم الجرد" : "رقم الفاتورة";
            if (tr_type_ == 71)
            {
                bill_no_title_ = "رقم";
            }
            // Type 7 labels the remarks field "statement"; all other types use "notes".
            string remarks_title_ = tr_type_ == 7 ? "البيان" : "ملاحظات";

            // Opens the head element. The lambda is its body, which emits an inline script
            // defining onINVChanged, the handler used by the two count-number pickers of type 71.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "7426e22c300e2a895538058fb4ebf5946f57a41fb90cf347937b465c9704d25b8033", async() => {
                // The script reads formData from #billForm and returns unless both f_inv_no and
                // t_inv_no are set and non-zero. It only acts while the bill id is 0: it then
                // posts the ids and range to /Bills2/add_inv_post_items, writes the JSON reply
                // into the date_ editor and refreshes #grid. Errors only go to the console.
                WriteLiteral("\n    <script>\n\n        function onINVChanged(e){\n        //alert(\"onINVChanged\");\n        const form = $(\"#billForm\").dxForm(\"instance\");\n        const tran_status_ = form.option(\"formData\").tran_status;\n        const date_ = form.option(\"formData\").date_;\n        const br_id_ = form.option(\"formData\").br_id;\n        const f_inv_no = form.option(\"formData\").f_inv_no;\n        const t_inv_no = form.option(\"formData\").t_inv_no;\n        const tr_id_ = form.option(\"formData\").id;\n        const tr_type_ = form.option(\"formData\").tr_type;\n        if(!f_inv_no||!t_inv_no||f_inv_no==0||t_inv_no==0){return;}\n        if(tr_id_==0){\n        const grid = $(\"#grid\").dxDataGrid(\"instance\");\n        // grid.beginCustomLoading();\n        fetch('/Bills2/add_inv_post_items', {\n        method: 'POST',\n        headers: {\n        'Content-Type': 'application/json'\n        },\n        body: JSON.stringify({\n        tr_id: tr_id_,\n        tr_type: tr_type_,\n        br_id: br_id_,\n        f_inv_no: f_inv_no, t_inv_no: t_inv_no\n       ");
                WriteLiteral(" })\n        })\n        .then(response => response.json())\n        .then(result => {\n        // alert(result);\n        form.getEditor(\"date_\").option(\"value\", result);\n        //form.option(\"formData\").date_=new Date(result);\n        // grid.endCustomLoading();\n        $(\"#grid\").dxDataGrid(\"instance\").refresh();\n\n        })\n        .catch(error => {\n        //grid.endCustomLoading();\n        console.error(\"Error:\", error);\n        });\n        }\n        }\n    </script>\n\n");
            }
            );
            // The head helper must be created and added before RunAsync so the runner processes it
            // for this element.
            __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_HeadTagHelper);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the content, the body lambda is run here to fill it; without
            // this the script would not appear.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the head scope and returns the context that was active before it, so the next
            // Begin starts clean.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();

            WriteLiteral("\n<div >\n    ");
            // Renders the Breadcrumb view component in its own wrapper div above the form.
            Write(await Component.InvokeAsync("Breadcrumb"));
            WriteLiteral("\n</div>\n<div id=\"top-button-container\">\n    ");
            // The TopButton component gets a model built from the permission service, the bill and
            // the db context, so its buttons follow the same bill.
            Write(await Component.InvokeAsync("TopButton", ExternalService.get_top_button_model(PermissionService, billModel, _dbcontext)));
            WriteLiteral("\n</div>\n");

            // Opens the form element; everything up to the closing script tag in the lambda
            // becomes the form's body.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "7426e22c300e2a895538058fb4ebf5946f57a41fb90cf347937b465c9704d25b11335", async() => {
                WriteLiteral("\n\n    <div class=\"container-fluid p-0 m-0 h-100\">\n\n\n        <div class=\"row w-100 h-100 p-0 m-0\" id=\"container\" dir=\"rtl\">\n            <div class=\"col-12 form-demo w-100 m-0 p-0 px-2\">\n\n                <input type=\"hidden\" id=\"hf_tr_type_\"");
                // Writes a hidden input id hf_tr_type_ holding the bill type, so browser scripts
                // can read the type without the form data. The value goes through HTML encoding
                // because it is not a literal.
                BeginWriteAttribute("value", " value=\"", 3914, "\"", 3931, 1);
                WriteAttributeValue("", 3922, tr_type_, 3922, 9, false);
                EndWriteAttribute();
                WriteLiteral(" />\n\r\n\n\n                ");
                // The header form is bound to bill_hdr and is read-only when allow_edit_ is false.
                // Its validation group "entryGroup" groups the custom rules below, and onFormReady
                // runs once its content is ready.
                Write(Html.DevExtreme().Form()
                    .ID("billForm")
                    .FormData(bill_hdr)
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
                        // Hidden items register header fields that the page keeps in the form but
                        // never shows as editors.
                        items.AddSimple().DataField("id").Visible(false);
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
                        items.AddSimple().DataField("tran_status").Visible(false);
                        items.AddSimple().DataField("curr_price").Visible(false);

                        // Main header group of four columns. Items fill it left to right in the
                        // order added, so the AddEmpty calls below act as spacers that push later
                        // fields to the next cell.
                        items.AddGroup().ColCount(4).Items(main_group =>
                        {
                            // The bill number is checked twice: by the browser callback
                            // validateRequiredId and by ApplyRequired on the next line, together
                            // with the date item.
                            var bill_no2_item = main_group.AddSimple().DataField("bill_no2").Label(l => l.Text(bill_no_title_)).Editor(e => e.NumberBox()).ValidationRules(rules => rules.AddCustom().ValidationCallback("validateRequiredId").Message("*bill_no2"));
                            // The date is read-only for type 71, where onINVChanged fills it from
                            // the server reply.
                            var date_item = main_group.AddSimple().DataField("date_").Label(l => l.Text("التاريخ")).Editor(e => e.DateBox().DisplayFormat("yyyy-MM-dd").ReadOnly(tr_type_ == 71));
                            ExternalService.ApplyRequired(new[] { bill_no2_item, date_item });
                            // Only types 1 and 2 show the returned-bill checkbox; it is disabled,
                            // so it shows the stored value and cannot be changed.
                            if (new[] { 1, 2 }.Contains(tr_type_))
                            {
                                main_group.AddSimple().DataField("is_back").Label(l => l.Text("مرتجع")).Editor(e => e.CheckBox().RtlEnabled(false).Width("100%").Disabled(true));

                            }

                            if (new[] { 1, 2 }.Contains(tr_type_))
                            {
                                // Payment-type radio group for types 1 and 2, loaded from
                                // Bills/LoadBill_Type; a change calls onStatusChanged in the
                                // browser.
                                main_group.AddSimple().DataField("bill_type").Name("bill_type").Label(l => l.Text("الدفع")).Editor(
                                    e => e.RadioGroup()
                                        .DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadBill_Type").Key("id"))
                                        .ValueExpr("id")
                                        .DisplayExpr("name")
                                        .Layout(Orientation.Horizontal)
                                        .OnValueChanged("onStatusChanged")
                                );

                            }
                            // Spacer for types 3 and 31 so the to_br_id picker added later lines
                            // up with the branch picker.
                            if ((tr_type_ == 3) || (tr_type_ == 31))
                            {
                                main_group.AddEmpty();

                            }
                            if (new[] { 8, 9 }.Contains(tr_type_))
                            {
                                // Currency picker only for types 8 and 9, made required; a change
                                // calls onCurr_Bill_Changed.
                                var curr_item = main_group.AddSimple().DataField("curr_id").Label(l => l.Text("العملة")).Editor(e => e.SelectBox().DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadCurrency").Key("id")).ValueExpr("id").DisplayExpr("name").OnValueChanged("onCurr_Bill_Changed").RtlEnabled(true).DeferRendering(true));
                                ExternalService.ApplyRequired(new[] { curr_item });

                            }
                            // The branch picker is shown for every type and made required on the
                            // next line; its label comes from f_br_name_, and a change calls
                            // onBranchChanged.
                            var br_item = main_group.AddSimple().DataField("br_id").Label(l => l.Text(f_br_name_).Visible(true)).Editor(e =>

e.SelectBox()
 .DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadBranches").Key("id"))
 .ValueExpr("id")
 .DisplayExpr("name")

 .OnValueChanged("onBranchChanged")
 .Width("100%")
 .RtlEnabled(true)
 );
                            ExternalService.ApplyRequired(new[] { br_item });
                            // Spacer for type 7, which adds neither a destination branch nor an
                            // account picker.
                            if (tr_type_ == 7)
                            {
                                main_group.AddEmpty();

                            }

                            if ((tr_type_ == 3) || (tr_type_ == 31))
                            {
                                // Destination branch for types 3 and 31, with both a required rule
                                // and validateTo_br_id, whose message asks the user to choose a
                                // different warehouse.
                                main_group.AddSimple().DataField("to_br_id").Label(l => l.Text(t_br_name_).Visible(true)).Editor(e => e.SelectBox().DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadBranches").Key("id")).ValueExpr("id").DisplayExpr("name").Width("100%").RtlEnabled(true)
                                ).ValidationRules(rules =>
                                {
                                    rules.AddRequired().Message("*To_br_id");
                                    rules.AddCustom().ValidationCallback("validateTo_br_id").Message("الرجاء اختيار مخزن آخر");
                                });

                            }
                            else
                            {
                                // Passes only for types 1 and 2, since any type in that pair
                                // already differs from 11 and 21.
                                if ((tr_type_ != 11) && (tr_type_ != 21) && new[] { 1, 2 }.Contains(tr_type_))
                                {
                                    // Cash-box picker with a hidden label and a placeholder
                                    // instead; it has no clear button and is made required right
                                    // after.
                                    var cash_item = main_group.AddSimple().DataField("cash_id").Name("cash_item").Label(l => l.Text("").Visible(false)).Editor(e =>

                                    e.SelectBox()
                                    .DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadCustomers_Cash").Key("id"))
                                    .ValueExpr("id")
                                    .DisplayExpr("name")
                                    .ShowClearButton(false)
                                    .Placeholder("الصندوق")
                                    .RtlEnabled(true)
                                    .DeferRendering(true)
                                    .Width("75%")
                                    )
                                    ;
                                    ExternalService.ApplyRequired(new[] { cash_item });
                                }
                                // Type 4 shows an adjustment-type radio group instead of an
                                // account picker; the load action is Loadadj_Type when editable
                                // and Loadadj_TypeManu otherwise.
                                if (tr_type_ == 4)
                                {
                                    main_group.AddSimple().DataField("adj_id").Name("adj_id").Label(l => l.Text("نوع العملية")).Editor(e => e.RadioGroup()
                                        .DataSource(d => d.Mvc().Controller("Bills").LoadAction(allow_edit_ ? "Loadadj_Type" : "Loadadj_TypeManu").Key("id"))
                                        .ValueExpr("id")
                                        .DisplayExpr("name")
                                        .Layout(Orientation.Horizontal)

                                    ).ValidationRules(rules =>
                                        rules.AddCustom().ValidationCallback("validateAdjId").Message("الرجاء اختيار نوع التسوية")
     );

                                }
                                else if (tr_type_ != 7 && tr_type_ != 71)
                                {
                                    // Account picker for every type except 3, 31, 4, 7 and 71,
                                    // labelled with account_name_. It accepts typed values through
                                    // onCustomCreating and is checked by validateCusId.
                                    main_group.AddSimple().DataField("cus_id").Label(l => l.Text(account_name_)).Editor(e =>
                                    e.SelectBox()
                                    .DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadCustomers").Key("id"))
                                    .ValueExpr("id")
                                    .DisplayExpr("name")
                                    .ShowClearButton(true)
                                    .Placeholder(account_name_)
                                    .RtlEnabled(true)
                                    .DeferRendering(true)
                                    .AcceptCustomValue(true)
                                    .OnCustomItemCreating("onCustomCreating")
                                    .OnInitialized("onSelectBoxInit"))
                                    .ValidationRules(rules => rules.AddCustom().ValidationCallback("validateCusId").Message("الرجاء اختيار الحساب"));

                                }
                            }
                            // Type 71 only: after a spacer it adds the from and to count-number
                            // pickers, both loaded from Bills2/LoadInvNo and both calling
                            // onINVChanged on change.
                            if (tr_type_ == 71)
                            {
                                main_group.AddEmpty();

                                main_group.AddSimple().DataField("f_inv_no").Label(l => l.Text("من رقم الجرد")).Editor(
                                    e => e.SelectBox()
                                        .DataSource(d => d.Mvc().Controller("Bills2").LoadAction("LoadInvNo").Key("id"))
                                        .ValueExpr("id")
                                        .DisplayExpr("name")
                                        .Placeholder("من رقم الجرد")
                                        .RtlEnabled(true)
                                        .ShowClearButton(true)
                                        .OnValueChanged("onINVChanged")).ValidationRules(rules =>
                                               rules.AddCustom().ValidationCallback("validateRequiredId").Message("*f_inv_no")
                                   );
                                // The to picker also calls onINVChanged when its content is ready;
                                // the script still returns early unless both numbers are set and
                                // the bill is new.
                                main_group.AddSimple().DataField("t_inv_no").Label(l => l.Text("إلى رقم الجرد")).Editor(
                                     e => e.SelectBox()
                                         .DataSource(d => d.Mvc().Controller("Bills2").LoadAction("LoadInvNo").Key("id"))
                                         .ValueExpr("id")
                                         .DisplayExpr("name")
                                         .Placeholder("إلى رقم الجرد")
                                         .RtlEnabled(true)
                                         .ShowClearButton(true)
                                         .OnValueChanged("onINVChanged")
                                         .OnContentReady("onINVChanged")

                                 ).ValidationRules(rules =>
                                               rules.AddCustom().ValidationCallback("validateRequiredId").Message("*t_inv_no")
                                   );
                            }

                            // Remarks span 2 columns for type 71 and 3 otherwise. For 71 the first
                            // row is bill number, date, branch and spacer; the second row is from,
                            // to and remarks spanning 2, which fills all four columns.
                            main_group.AddSimple().DataField("remarks").Label(l => l.Text(remarks_title_)).Editor(e => e.TextBox()).IsRequired(false).ColSpan(tr_type_ == 71 ? 2 : 3);
                            main_group.AddSimple().DataField("p_id").Visible(false);
                        });

                        // Second group holding the line grid; its single item spans all four
                        // columns.
                        items.AddGroup().Caption("").ColCount(4).Items(grid_group =>
                        {
                            // The template writes through PushWriter so the grid markup lands in
                            // the form item's own writer; PopWriter at the end must follow, or
                            // later output would keep going into the template.
                            grid_group.AddSimple().ColSpan(4).Template(item => new HelperResult(async (__razor_template_writer) => {
                                PushWriter(__razor_template_writer);
                                WriteLiteral("\n                    ");
                                // Line grid fed by the browser object customItemStore. Its loading
                                // panel is enabled only for type 71, where rows come from the
                                // server call in onINVChanged. Row events, keyboard events and the
                                // custom summary bill_det_summary are all handled by browser
                                // functions passed by name.
                                Write(Html.DevExtreme().DataGrid()
                                    .ID("grid")
                                    .DataSource(new JS("customItemStore"))
                                    .LoadPanel(p => p.Enabled(tr_type_ == 71))
                                    .ShowBorders(true)
                                    .Width("100%")
                                    .Height("50vh")
                                    .ColumnAutoWidth(true)
                                    .ShowColumnLines(true)
                                    .ShowRowLines(true)
                                    .Editing(editing =>
                                    {
                                        // Batch mode keeps edits in the grid until saved. Adding
                                        // and deleting are off for types 7 and 71 and when not
                                        // editable; updating is off only for 71 and when not
                                        // editable, so type 7 can still change existing rows.
                                        editing.Mode(GridEditMode.Batch);
                                        editing.AllowAdding(tr_type_ != 71 && tr_type_ != 7 && allow_edit_);
                                        editing.AllowDeleting(tr_type_ != 71 && tr_type_ != 7 && allow_edit_);
                                        editing.AllowUpdating(tr_type_ != 71 && allow_edit_);
                                        editing.ConfirmDelete(false);
                                        editing.UseIcons(true);
                                        editing.NewRowPosition(GridNewRowPosition.ViewportBottom);
                                    })
                                    .KeyboardNavigation(nav => nav.EditOnKeyPress(true))
                                    .Columns(columns =>
                                    {
                                        // Narrow command column whose help button calls
                                        // onCustomHelpClick for the row's item.
                                        columns.Add().Type(GridCommandColumnType.Buttons).Width(20).Buttons(b => b.Add().Name("item_help").Text("معلومات الصنف").Icon("help").OnClick("onCustomHelpClick"));
                                        // Serial number shown as "#" and never edited in the grid.
                                        columns.Add().DataField("serial").Caption("#").Width(50).AllowEditing(false);
                                        columns.Add().DataField("no_").Caption("no_").Visible(false);
                                        // Barcode edits call onBarcodeChanged in the browser.
                                        columns.Add().DataField("barcode").Caption("الباركود").EditorOptions(new { onValueChanged = new JS("onBarcodeChanged") });
                                        // Item lookup from Bills/LoadItems that accepts typed
                                        // values. The editor input gets id and name "item_id", and
                                        // changes call onItemChanged.
                                        var item_column = columns.Add().DataField("item_id").Caption("الصنف").MinWidth(200)
                                            .Lookup(lookup => lookup.DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadItems").Key("id")).ValueExpr("id").DisplayExpr("name"))
                                            .EditorOptions(new
                                            {
                                                acceptCustomValue = true,
                                                onCustomItemCreating = new JS("onItemCreating"),
                                                onValueChanged = new JS("onItemChanged"),
                                                onInitialized = new JS("onSelectBoxInit"),
                                                inputAttr = new { id = "item_id", name = "item_id" }
                                            });
                                        // Unit choices come from the browser function
                                        // getUnitsByItem and not from a server load action; a
                                        // change calls onUnitChanged.
                                        columns.Add().DataField("unit_id").Caption("الوحدة")
                                            .Lookup(lookup => lookup.DataSource(new JS("getUnitsByItem")).ValueExpr("id").DisplayExpr("name"))
                                            .EditorOptions(new { onValueChanged = new JS("onUnitChanged") });
                                        // Quantity is hidden for type 71, which instead shows
                                        // three number columns: counted quantity, stock quantity
                                        // and their difference.
                                        var qty_column = columns.Add().DataField("qty").Caption("الكمية").DataType(GridColumnDataType.Number).CustomizeText("num_format").Visible(!(tr_type_ == 71));
                                        if (tr_type_ == 71)
                                        {
                                            columns.Add().DataField("param1").Caption("كمية الجرد").DataType(GridColumnDataType.Number).CustomizeText("num_format");
                                            columns.Add().DataField("param2").Caption("كمية المخزن").DataType(GridColumnDataType.Number).CustomizeText("num_format");
                                            columns.Add().DataField("param3").Caption("الفارق").DataType(GridColumnDataType.Number).CustomizeText("num_format");
                                        }
                                        // Price is hidden for types 3, 7 and 71; its caption is
                                        // the cost or price label chosen above.
                                        var price_column = columns.Add().DataField("item_price").Caption(item_price_).DataType(GridColumnDataType.Number).CustomizeText("num_format").Visible(!new[] { 3, 7, 71 }.Contains(tr_type_));
                                        // Type 8, or adjustment id 1 or 3, makes the expiry date a
                                        // lookup from getDatesByItem; all other cases get a plain
                                        // date column. For example, type 4 with adj_id_ 3 gets the
                                        // lookup, and type 4 with adj_id_ 2 gets the date column.
                                        // In both cases the column shows only when sys_conf entry
                                        // 25 equals "1".
                                        if (new[] { 8 }.Contains(tr_type_) || new[] { 1, 3 }.Contains(adj_id_))
                                        {
                                            columns.Add().DataField("item_date").Caption("تاريخ الإنتهاء")
                                                .Visible(ViewBag.sys_conf[25] == "1" ? true : false)
                                                .Lookup(lookup => lookup.DataSource(new JS("getDatesByItem")).ValueExpr("item_date").DisplayExpr("item_date"))
                                                .EditorOptions(new { onValueChanged = new JS("onItem_dateChanged"), onInitialized = new JS("onSelectBoxInit") });
                                        }
                                        else
                                        {
                                            columns.Add().DataField("item_date").Caption("تاريخ الإنتهاء").DataType(GridColumnDataType.Date).Format("yyyy-MM-dd")
                                                .Visible(ViewBag.sys_conf[25] == "1" ? true : false);
                                        }
                                        // Tax lookup from Bills/LoadTax, left out for types 3, 7
                                        // and 71.
                                        if (!new[] { 3, 7, 71 }.Contains(tr_type_))
                                        {
                                            columns.Add().DataField("tax_id").Caption("الضريبة")
                                                .Lookup(lookup => lookup.DataSource(ds => ds.Mvc().Controller("Bills").LoadAction("LoadTax").Key("id")).ValueExpr("id").DisplayExpr("name"));
                                        }
                                        // Discount and tax per line stay as hidden columns so the
                                        // row data still carries them.
                                        columns.Add().DataField("d_val").Caption("الخصم").DataType(GridColumnDataType.Number).CustomizeText("num_format").Visible(false);
                                        columns.Add().DataField("t_val").Caption("ضريبة").DataType(GridColumnDataType.Number).CustomizeText("num_format").Visible(false);
                                        // The total column does not HTML-encode its text, so
                                        // markup in the displayed value is rendered. It is hidden
                                        // for types 3, 7 and 71.
                                        var total_column = columns.Add().DataField("item_total").Caption("المجموع").DataType(GridColumnDataType.Number).CustomizeText("num_format").EncodeHtml(false).Visible(!new[] { 3, 7, 71 }.Contains(tr_type_));
                                        columns.Add().DataField("remark").Caption("ملاحظات").Visible(!(tr_type_ == 71));
                                        // Types 3, 7 and 71 require only item and quantity; all
                                        // other types also require price and total.
                                        if (new[] { 3, 7, 71 }.Contains(tr_type_))
                                        {
                                            ExternalService.ApplyRequired(new[] { item_column, qty_column });
                                        }
                                        else
                                        {
                                            ExternalService.ApplyRequired(new[] { item_column, qty_column, price_column, total_column });
                                        }
                                        // Trailing delete button calls onCustomDeleteClick; the
                                        // grid's own delete confirmation is turned off above.
                                        columns.Add().Type(GridCommandColumnType.Buttons).Width(50).Buttons(buttons => buttons.Add().Name("delete").OnClick("onCustomDeleteClick").Icon("trash").Text("Delete"));
                                    })
                                    .OnCellPrepared("onCellPrepared")
                                    .OnCellClick("onCellClick")
                                    .OnEditorPrepared("onEditorPrepared")
                                    .OnEditorPreparing("onEditorPreparing")
                                    .OnEditingStart("onEditingStart")
                                    .OnRowRemoving("onRowRemoving")
                                    .OnRowInserting("onRowInserting_grid")
                                    .OnRowUpdating("onRowUpdating_grid")
                                    .OnRowUpdated("discount_bill")
                                    .OnRowInserted("onRowInserted")
                                    .OnKeyDown("onKeyDown_edit")
                                    .Toolbar(toolbar => toolbar.Items(toolbarItems =>
                                    {
                                        // Places the grid's save and revert buttons on the right,
                                        // followed by an "Add Row" button that calls
                                        // addSingleNewRow.
                                        toolbarItems.Add().Name("saveButton").Location(ToolbarItemLocation.After);
                                        toolbarItems.Add().Name("revertButton").Location(ToolbarItemLocation.After);
                                        toolbarItems.Add().Widget(w => w.Button().Text("Add Row").Icon("add").OnClick("addSingleNewRow")).Name("addRowBtn").Location(ToolbarItemLocation.After);
                                    }))
                                    .Summary(s => s.TotalItems(totalItems => totalItems.Add().Name("SelectedRowsSummary").SummaryType(SummaryType.Custom)).CalculateCustomSummary("bill_det_summary")));
                                // Trailing whitespace before PopWriter hands output back to the
                                // page writer.
                                WriteLiteral("\n\n\n                ");
                                PopWriter();
                            }));
                        });

                        // Empty summary bar under the grid, filled by browser script; the template
                        // uses the same PushWriter and PopWriter pairing as the grid.
                        items.AddSimple().Template(item => new HelperResult(async (__razor_template_writer) => {
                            PushWriter(__razor_template_writer);
                            WriteLiteral("\r\n                        <div id=\"customSummaryBar\" class=\"p-0 m-0 mt-1 py-2 bg-light border text-center\" dir=\"rtl\">\r\n                            <!-- Summary will be inserted here via JS -->\r\n                        </div>\r\n                    ");
                            PopWriter();
                        }));

                        // Discount fields appear only for types 1, 2, 11, 21, 8 and 9.
                        if (new[] { 1, 2, 11, 21, 8, 9 }.Contains(tr_type_))
                        {
                            items.AddGroup().Caption("").ColCount(12).Items(discount_group =>
                            {
                                // The discount box takes 4 of the 12 columns and splits into two
                                // inner columns.
                                discount_group.AddGroup().ColSpan(4).ColCount(2).CssClass("border border-1 p-0 m-0").Items(group1 =>
                                {
                                    // The bill discount number box calls discount_bill on every
                                    // change, the same function the grid calls after a row update.
                                    group1.AddSimple().DataField("d_val").Label(l => l.Text("الخصم").Visible(true)).Editor(e => e.NumberBox().Placeholder("الخصم").OnValueChanged("function(e) { discount_bill(e); }").Format("#,##0.##")).ColSpan(1);
                                    // The discount-type radio group has a hidden label and also
                                    // calls discount_bill, so changing the type recalculates just
                                    // as changing the amount does.
                                    group1.AddSimple().DataField("discount_id").Label(l => l.Text("نوع الخصم").Visible(false)).Editor(e => e.RadioGroup()
                                        .DataSource(d => d.Mvc().Controller("Bills").LoadAction("LoadDiscount_type").Key("id"))
                                        .ValueExpr("id")
                                        .DisplayExpr("name")
                                        .Layout(Orientation.Horizontal)
                                        .OnValueChanged("function(e) { discount_bill(e); }")).ColSpan(3);
                                });
                            });
                        }
                    }));
                // Empty container for a transactions popup, followed by the hidden configuration
                // fields.
                WriteLiteral("\n\n                <div id=\"transactionsPopup\" ></div>\n            <!-- Hidden Fields -->\n");
                // Each sys_conf entry becomes a hidden input with id hf_conf_ plus its key and the
                // entry as value, both HTML-encoded. For example, key 25 with value "1" gives id
                // hf_conf_25 with value 1.
                foreach (var pair in (IDictionary<int, string>)ViewBag.sys_conf)
                {
                    WriteLiteral("                    <input type=\"hidden\"");
                    BeginWriteAttribute("id", " id=\"", 54108, "\"", 54130, 2);
                    WriteAttributeValue("", 54113, "hf_conf_", 54113, 8, true);
                    WriteAttributeValue("", 54121, pair.Key, 54121, 9, false);
                    EndWriteAttribute();
                    BeginWriteAttribute("value", " value=\"", 54131, "\"", 54150, 1);
                    WriteAttributeValue("", 54139, pair.Value, 54139, 11, false);
                    EndWriteAttribute();
                    WriteLiteral(" />\n");
                }
                // Closes the layout divs and loads reload_partial.js inside the form body.
                WriteLiteral("\n        </div>\n        \n    </div>\n</div>\n\n <script src=\"/js/reload_partial.js\"></script>\n         \n\n");
            }
            );
            // The form helper and the end-of-form helper must both be in the context before
            // RunAsync so they process the same form element.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // Plain HTML attribute, copied into the output as is rather than handled by a helper
            // property.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // Each value is set on the helper property and also recorded as a tag helper
            // attribute, so the context holds both the parsed value and the attribute list.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Action = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_2.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
            // Runs both form helpers, fills the body from the lambda if no helper replaced it,
            // writes the form and closes its scope.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Injected before rendering; passed to allow_edit_bill and to the top-button model
        /// builder.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Models_db.dbcontext _dbcontext { get; private set; }
        #nullable disable
        #nullable restore
        /// <summary>
        /// Injected before rendering; used for the permission check at the start and for the
        /// top-button model.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public PrileRex.Services.IPermissionService PermissionService { get; private set; }
        #nullable disable
        #nullable restore
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; }
        #nullable disable
        #nullable restore
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IStringLocalizer<Resource> Localizer { get; private set; }
        #nullable disable
        #nullable restore
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        #nullable disable
        #nullable restore
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        #nullable disable
        #nullable restore
        /// <summary>
        /// Runs the Breadcrumb and TopButton view components written above the form.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        #nullable disable
        #nullable restore
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        #nullable disable
        #nullable restore
        /// <summary>
        /// Typed to BillViewModel; the DevExtreme form and grid builders start from this helper.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<PrileRex.Models.BillViewModel> Html { get; private set; }
        #nullable disable
    }
}
#pragma warning restore 1591
