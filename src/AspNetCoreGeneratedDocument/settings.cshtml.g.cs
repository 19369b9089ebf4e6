#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
#line 1 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
using PrileRex;

#line default
#line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using DevExtreme.AspNet.Mvc;
    using global::PrileRex.Models_db;
    using DevExtreme.AspNet.Mvc.Builders;
    using PrileRex;
    #nullable restore
    #line 1 "C:\mohaseb\PrileRex\Views\_ViewImports.cshtml"
using System.Net.Http;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line 2 "C:\mohaseb\PrileRex\Views\_ViewImports.cshtml"
using PrileRex;

#line default
#line hidden
    #nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Users/settings.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Users_settings : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<Dictionary<int, string>>
    {
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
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
            WriteLiteral("\r\n");
            int[] settingIds = new int[] { 13, 14, 15, 16, 17, 18, 19, 21, 25 };
            string[] sys_conf_desc = new string[] { "", "", "", "", "", "", "", "", "", "", "", "", "", "البيع بأقل من سعر التكلفة", "عدم الصرف من الصندوق بدون رصيد", "تعديل سعر الصنف في الفاتورة", "إظهار المبلغ المدفوع(الكاش) في الفواتير النقدي", "نوع الفاتورة الافتراضي نقدا", "طباعة الفاتورة الالكترونية", "طباعة الفاتورة عند الحفظ", "", "اظهار مركز التكلفة في القيد اليومي", "", "", "", "اظهار تاريخ الإنتهاء في الفواتير" };
            DB.fun db = mohaseb.ControlBase.define_db2();
            bool ck_lisence = db.check_lisence();
            string actEndDate = DB.fun.act_end_date;
            string act_title = !ck_lisence ? "تفعيل الإشتراك" : actEndDate;
            string sys_18 = db.get_sys_conf("18");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("head", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "33efe13fe044d7f5b0afc26dcacd9faeecad499dbc95c3efb000d771a9c146035340", async() => {
                WriteLiteral(@"
    <script>
        function saveSettings() {
        const settingIds = [13, 14, 15, 16, 17, 18, 19, 21, 25];
        const modelData = {};

        settingIds.forEach(id => {
        const value = $(""#checkbox_"" + id).dxCheckBox(""instance"").option(""value"");
        modelData[id] = value ? ""1"" : ""0"";  // convert to string for consistency
        });

        // Add other settings
        modelData[10] = $(""#printerType"").dxSelectBox(""instance"").option(""value"").toString();
        modelData[9] = $(""#thermalPrinterName"").dxSelectBox(""instance"").option(""value"")|| """";
        modelData[8] = $(""#thermalRemarks"").dxTextBox(""instance"").option(""value"") || """";
        modelData[12] = $(""#accountRemarks"").dxTextBox(""instance"").option(""value"") || """";
        modelData[1] = $(""#cashAccount"").dxSelectBox(""instance"").option(""value"") || """";
        modelData[24] = $(""#bankAccount"").dxSelectBox(""instance"").option(""value"") || """";

        // ✅ Send to server
        $.ajax({
        ur");
                WriteLiteral(@"l: ""/Users/SaveSettings"", // update path if different
        method: ""POST"",
        contentType: ""application/json"",
        data: JSON.stringify(modelData),
        success: function () {
        // DevExpress.ui.notify(""تم حفظ الإعدادات"", ""success"", 2000);
        toast(""تم حفظ الإعدادات"", ""success"", 2000);
         var value_18 = $(""#checkbox_18"").dxCheckBox(""instance"").option(""value"");
        //alert(""""+"":""+(Number(value_18)!=");
#nullable restore
#line 31 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                            Write(sys_18);

#line default
#line hidden
#nullable disable
                WriteLiteral(")+\":\"+(");
#nullable restore
#line 31 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                                                  Write(sys_18);

#line default
#line hidden
#nullable disable
                WriteLiteral(")+\":\"+Number(value_18));\r\n        if(Number(value_18)!=");
#nullable restore
#line 32 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
        Write(sys_18);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"){
            location.reload();
        }
        },
        error: function () {
        //DevExpress.ui.notify(""حدث خطأ أثناء الحفظ"", ""error"", 2000);
        toast(""حدث خطأ أثناء الحفظ"", ""error"", 2000);
        }
        });
        }
        function actAppSettings(){
        window.open(`/users/activation`, '_blank');
        }
        function updateAppSettings() {
        // console.log(""updateAppSettings:start"");
        const btn = document.getElementById(""updateAppSettingsBtn"");
        check_update(btn);

        }
        async function check_update(btn) {
        const check_res = await $.ajax({
        url: ""/api/UpdateCheck/check"",
        method: ""GET"",
        dataType: ""json""
        });

        if (!check_res || check_res.isNewAvailable === false) {
        toast(check_res?.message ?? ""لا يوجد تحديث"", ""warning"", 2000);
        return;
        }

        btn.disabled = true;
        btn.innerHTML = `<i class=""fa fa-sync-alt fa-spin me-2""");
                WriteLiteral(@"></i> جاري التحديث...`;

        // 1) Start (returns fast)
        await $.ajax({ url: ""/api/DeployProxy/Start"", method: ""POST"" });

        // 2) Poll status
        const startedAt = Date.now();
        const timeoutMs = 10 * 60 * 1000; // 10 minutes

        const timer = setInterval(async () => {
        try {
        const st = await $.ajax({ url: ""/api/DeployProxy/Status"", method: ""GET"", dataType: ""json"" });

        const lines = st?.lastLines || [];
        const text = lines.join(""\n"");

        // finished success
        if (text.includes(""=== DEPLOY END (ok=True"") || text.includes(""=== DEPLOY END (ok=true"")) {
        clearInterval(timer);
        btn.disabled = false;
        btn.innerHTML = `<i class=""fa fa-sync-alt me-2""></i>[${check_res.newVersion}] تحديث البرنامج`;
        toast(""تم التحديث بنجاح ✅"", ""success"", 3000);

        // optional: reload the page to load new version
        setTimeout(() => {
        // force server navigation (not cached reload)
        sessionStorage.removeItem(""lastSpaUrl"");
        window.location.replace(""/Account/Log");
                WriteLiteral(@"in"");
        }, 3000);
        }

        // finished with error
        if (text.includes(""EXCEPTION:"")) {
        clearInterval(timer);
        btn.disabled = false;
        btn.innerHTML = `<i class=""fa fa-sync-alt me-2""></i> تحديث البرنامج`;
        toast(""فشل التحديث (راجع سجل التحديث)"", ""error"", 4000);
        }

        // timeout
        if (Date.now() - startedAt > timeoutMs) {
        clearInterval(timer);
        btn.disabled = false;
        btn.innerHTML = `<i class=""fa fa-sync-alt me-2""></i> تحديث البرنامج`;
        toast(""التحديث يأخذ وقتاً طويلاً... راجع الحالة"", ""warning"", 4000);
        }
        } catch (e) {
        // During stop/start your site may briefly be unavailable -> ignore and keep polling
        }
        }, 2000);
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
            WriteLiteral("\r\n<div>\r\n    ");
#nullable restore
#line 153 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
Write(await Component.InvokeAsync("Breadcrumb"));

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
</div>
<div class=""container-fluid w-100 h-100 p-0 m-0 px-2""  >

    <!-- 🖨️ Printer Settings -->
    <div class=""row w-100 h-100 p-0 m-0"">
        <div class=""col-6 p-1 m-0"">
            <div class=""card h-100"" dir=""rtl"">
                <div class=""card-header"">إعدادات الطباعة</div>
                <div class=""card-body"" >
                    <div class=""row"">
                        <div class=""col-6"">
                            <label class=""fw-bold"">نوع الطابعة</label>
                            ");
#nullable restore
#line 163 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                       Write(Html.DevExtreme().SelectBox()
                                .ID("printerType")
                                .DataSource(new[] {
                                    new { id = 0, name = "عادية" },
                                    new { id = 1, name = "حرارية" },
                                    new { id = 2, name = "كاشير" }
                                })
                                .Value(int.Parse(Model[10]))
                                .DisplayExpr("name")
                                .ValueExpr("id")
                                );

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                        </div>
                        <div class=""col-6"">
                            <label class=""fw-bold"">إسم الطابعة الحرارية</label>
                            ");
#nullable restore
#line 174 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                       Write(Html.DevExtreme().SelectBox()
                                .ID("thermalPrinterName")
                                .DataSource(ds => ds.Mvc()
                                        .LoadAction("LoadPrinters")
                                        .Controller("users")
                                        .Key("id"))
                                .ValueExpr("id")
                                .DisplayExpr("name")
                                .Value(Model[9])
                                .ShowClearButton(true)
                                );

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                        </div>
                        <div class=""col-12"">
                            <label class=""fw-bold"">ملاحظة أسفل كشف الفاتورة</label>
                            ");
#nullable restore
#line 188 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                       Write(Html.DevExtreme().TextBox()
                                    .ID("thermalRemarks")
                                    .Value(Model[8])
                                    .Placeholder("أدخل الملاحظة"));

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                        </div>
                        <div class=""col-12"">
                            <label class=""fw-bold"">ملاحظة أسفل كشف الحساب</label>
                            ");
#nullable restore
#line 193 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                       Write(Html.DevExtreme().TextBox()
                                    .ID("accountRemarks")
                                    .Value(Model[12])
                                    .Placeholder("أدخل الملاحظة"));

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                        </div>
                    </div>
                </div>
            </div>
        </div>

        <!-- 💰 Account Settings -->
        <div class=""col-6 p-1 m-0"">
            <div class=""card h-100 "" dir=""rtl"">
                <div class=""card-header"">إعدادات الحسابات</div>
                <div class=""card-body p-0 m-0"" >
                    <div class=""row p-0 m-0"">
                        <div class=""col"">
                            <label>حساب الصندوق الإفتراضي</label>
                            ");
#nullable restore
#line 206 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                       Write(Html.DevExtreme().SelectBox()
                               .ID("cashAccount")
                               .DataSource(d => d.Mvc()
                                       .LoadAction("LoadCustomers_Cash_only")
                                       .Controller("Users")
                                       .Key("id"))
                               .ValueExpr("id")
                               .DisplayExpr("name")
                               .Value(int.Parse(Model[1])));

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                        </div>
                        <div class=""col"">
                            <label>حساب البنك الإفتراضي</label>
                            ");
#nullable restore
#line 217 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                       Write(Html.DevExtreme().SelectBox()
                               .ID("bankAccount")
                               .DataSource(d => d.Mvc()
                                .LoadAction("LoadCustomers_Bank_only")
                                .Controller("Users")
                                .Key("id"))
                               .ValueExpr("id")
                               .DisplayExpr("name")
                               .Value(int.Parse(Model[24])));

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                        </div>
                    </div>
                </div>
            </div>
        </div>
    </div>

    <!-- 🧾 Invoice Settings -->
    <div class=""row w-100 h-100 p-0 m-0"">
        <div class=""col-12 p-1 m-0"">
            <div class=""card"" dir=""rtl"">
                <div class=""card-header"">إعدادات الفواتير</div>
                <div class=""card-body"" >
                    <div class=""row"">
");
#nullable restore
#line 233 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                         foreach(int i in settingIds) {

#line default
#line hidden
#nullable disable
            WriteLiteral("                            <div class=\"col-2\">\r\n                                ");
#nullable restore
#line 235 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                           Write(Html.DevExtreme().CheckBox()
                                   .ID("checkbox_" + i).Text(sys_conf_desc[i])
                                   .Value(Convert.ToBoolean(int.Parse(Model[i]))));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                            </div>\r\n");
#nullable restore
#line 238 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
                        }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"                    </div>
                </div>
            </div>
        </div>
    </div>

    <!-- 💾 Save Button -->
    <div class=""col-12 d-flex justify-content-center p-2"">

        
        <button id=""updateAppSettingsBtn"" class=""btn btn-info d-flex align-items-center px-4 mx-2""
        onclick=""updateAppSettings()"">
            تحديث البرنامج
        </button>
        <button id=""actSettingsBtn"" class=""btn btn-info d-flex align-items-center px-4 mx-2""");
            BeginWriteAttribute("disabled", "\r\n                disabled=", 12033, "", 12073, 1);
#nullable restore
#line 250 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
WriteAttributeValue("", 12060, ck_lisence, 12060, 13, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                onclick=\"actAppSettings()\">\r\n            ");
#nullable restore
#line 251 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
       Write(act_title);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n        </button>\r\n\r\n");
#nullable restore
#line 253 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
         if(ck_lisence&&sys_18=="1") {

#line default
#line hidden
#nullable disable
            WriteLiteral(@"            <button id=""btn_zatca"" class=""btn btn-info  d-flex align-items-center px-4 mx-2""
            
                    onclick=""spa_link('/zatcasettings/load');"">
                <i class=""fa fa-qrcode me-2""></i>
                إعدادات الفاتورة الإلكترونية
            </button>
");
#nullable restore
#line 261 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
        }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"       
        <button id=""saveSettingsBtn"" class=""btn btn-info d-flex align-items-center px-4 mx-2""
        onclick=""saveSettings()"">
            <i class=""fa fa-save me-2""></i> حفظ
        </button>
        
    </div>

    <!-- 💸 Tax Grid -->
    <div class=""col-12 d-flex justify-content-center pt-2"">
        <div class=""card w-100 p-0 m-0"" dir=""rtl"">
            <div class=""card-header"">إعدادات الضريبة</div>
            <div class=""card-body p-0 m-0 "" >
                ");
#nullable restore
#line 275 "C:\mohaseb\PrileRex\Views\Users\settings.cshtml"
           Write(Html.DevExtreme().DataGrid<tax>()
                    .ID("taxGrid")
                    .DataSource(ds => ds.Mvc()
                        .LoadAction("GetTax")
                        .Controller("Users")
                        .InsertAction("InsertTax")
                        .UpdateAction("UpdateTax")
                         .Key("id"))
                    .Editing(e => e
                        .Mode(GridEditMode.Row)
                        .AllowAdding(true)
                        .AllowUpdating(true))
                    .Columns(columns => {
                        columns.Add().DataField("name").Caption("إسم الضريبة");
                        columns.Add().DataField("tax_type_id").Caption("الضريبة من السعر")
                               .Lookup(lookup => lookup
                                   .DataSource(ds => ds.Mvc()
                                       .Controller("Users")
                                       .LoadAction("GetTaxTypes")
                                       .Key("id"))
                                   .ValueExpr("id")
                                   .DisplayExpr("name"))
                               .ValidationRules(v => v.AddRequired());

                        columns.Add().DataField("per").Caption("النسبة")
                               .DataType(GridColumnDataType.Number)
                               .CustomizeText("num_format")
                               .ValidationRules(v => {
                                   v.AddRequired();
                                   v.AddRange().Max(100).Message("النسبة يجب ألا تزيد عن 100");
                               });

                        columns.Add().DataField("is_active").Caption("مفعل")
                               .DataType(GridColumnDataType.Boolean);
                        columns.Add().DataField("is_default").Caption("إفتراضي")
                               .DataType(GridColumnDataType.Boolean);
                    })
                    .OnRowUpdating("onRowUpdating_all")
                    .OnEditorPreparing("onEditorPreparing_keyboard_form"))
                    ;

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
            </div>
            <br /><br />
        </div>
    </div>
</div>
<script src=""/js/reload_partial.js""></script>");
        }
        #pragma warning restore 1998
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Dictionary<int, string>> Html { get; private set; }
    }
}
#pragma warning restore 1591
