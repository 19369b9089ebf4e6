/*
 * Renders the connection settings page that links a branch and a connection type to a device
 * record. On the server side it reads the user's branch, a default environment type and the
 * session email, then writes a script block, a filter form, a device card and a registration form.
 * In the browser, the filter boxes call onFilterChanged, which asks /ZatcaSettings/GetDevice for
 * the chosen pair and shows either the device card or the registration form. Every save, renew and
 * stop request calls onFilterChanged again when it finishes, so the view is redrawn from server
 * state. The script functions share currentDeviceId: showDeviceCard sets it, while hideAll and
 * showRegistrationForm clear it, so device actions only run while a card is shown.
 */
namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Localization;
    using global::DevExtreme.AspNet.Mvc;
    using global::PrileRex;
    using global::PrileRex.Controllers;
    using global::PrileRex.Models;

    #line hidden
    /// <summary>
    /// The identifier ties this page class to the view path that the MVC view engine looks up.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ZatcaSettings/index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_ZatcaSettings_index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models.ZatcaConnectionConfigVm>
    {
        #line hidden
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Creates the scope manager lazily on first access and binds it to this page's
        /// StartTagHelperWritingScope and EndTagHelperWritingScope, so every later read returns the
        /// same instance.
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
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page strictly in order. The script block comes before both forms, so the
        /// functions that the editors name as handlers, such as onFilterChanged, are defined by the
        /// time the widgets they are attached to are set up.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n\r\n");

            // Only two calls on this object are used below: check_lisence decides the renewal
            // label, and get_def_env_type supplies the initial connection type.
            DB.fun funClsClient = mohaseb.ControlBase.define_db2();
            bool check_lisence = funClsClient.check_lisence();

            // Read through the type name, so this is a static member; it is read after
            // check_lisence has run on the instance above.
            var act_end_date_ = DB.fun.act_end_date;
            // When check_lisence returns false, this fixed Arabic label takes the place of the end
            // date.
            var renewal_activation_formatted = check_lisence ? act_end_date_ : "تفعيل الإشتراك";
            // Both the default environment lookup and the branch select box's initial value use
            // this user's br_id.
            var user_ = PrileRex.Services.ExternalService.get_user_info();
            // Converted to a string at the environment select box so that it can match the ids "1"
            // and "2", which are strings.
            int def_env_type = funClsClient.get_def_env_type(user_.br_id);
            // A null email becomes an empty string. JavaScriptEncoder escapes quotes, backslashes
            // and HTML-sensitive characters so the value can sit inside a double-quoted script
            // string. It is written through Html.Raw because normal HTML encoding would turn those
            // escapes into entities inside the script. An empty value makes onFilterChanged
            // redirect to /ZatcaSettings/GoogleLogin.
            string email_ = JavaScriptEncoder.Default.Encode(PrileRex.App_Code.Auth.DeviceHelper.GetEmail(PrileRex.Services.SessionHelper._httpContextAccessor.HttpContext) ?? string.Empty);

            WriteLiteral("<div>\r\n    ");
            // Awaits the Breadcrumb view component and writes its HTML at the top of the page.
            Write(await Component.InvokeAsync("Breadcrumb"));

            // onBranchChanged_item replaces #gridContainer_outer with HTML loaded for the branch.
            // onBranchBoxReady picks the first loaded item only while the box has no value; the
            // brBoxInitialized flag stops the selection from starting another ready and load
            // round. getSelectedBranchId returns null when the select box has no widget instance.
            WriteLiteral("\r\n</div>\r\n\r\n<script>\r\n\r\n    function onBranchChanged_item(e) {\r\n    const brId = e.value;\r\n    $.get(\"/users/LoadZatcaGrid\", { br_id: brId }, function (html) {\r\n    //console.log(\"🔍 LoadGrid result:\\n\", html); // Add this line\r\n    $(\"#gridContainer_outer\").html(html);\r\n    });\r\n    }\r\n    var brBoxInitialized = false;\r\n    function onBranchBoxReady(e) {\r\n    if (brBoxInitialized) return;\r\n    const ds = e.component.getDataSource();\r\n    ds.load().done(function (data) {\r\n    if (data.length > 0&&e.component.option(\"value\")==null) {\r\n    brBoxInitialized = true; // ✅ Prevent infinite loop\r\n    e.component.option(\"value\", data[0].id);\r\n    }\r\n    });\r\n    }\r\n\r\n\r\n    var currentDeviceId = null;\r\n\r\n    function getSelectedBranchId() {\r\n    const box = $(\"#branchSelect\").dxSelectBox(\"instance\");\r\n    return box ? box.option(\"value\") : null;\r\n    }\r\n\r\n    /*function getSelectedUserId() {\r\n    const box = $(\"#userSelect\").dxSelectBox(\"instance\");\r\n    return box ? box.option(\"value\") : null;\r\n    }*/\r\n\r\n    functio");
            // onFilterChanged needs both a branch and an environment. If either is null it hides
            // every panel and stops, and the email check only runs after that. So with both
            // selected and no email, the browser leaves the page instead of querying the device.
            WriteLiteral("n getSelectedEnvironment() {\r\n    const box = $(\"#environmentSelect\").dxSelectBox(\"instance\");\r\n    return box ? box.option(\"value\") : null;\r\n    }\r\n\r\n    function onFilterChanged() {\r\n    const branchId = getSelectedBranchId();\r\n   // const userId = getSelectedUserId();\r\n    const environment_type = getSelectedEnvironment();\r\n    //console.log(branchId,environment_type);\r\n    if (branchId==null || environment_type==null) {\r\n\r\n    hideAll();\r\n    return;\r\n    }\r\n     const email_=\"");
            Write(Html.Raw(email_));

            // GetDevice must answer with exists and, when true, device. Because hideAll clears
            // currentDeviceId, the renew, stop and auto-send actions do nothing until a device
            // card is shown again.
            WriteLiteral("\";\r\n     if(email_.length==0){\r\n\r\n           window.location.href =\"/ZatcaSettings/GoogleLogin\";\r\n     \r\n         return;\r\n     }\r\n    $.get(\"/ZatcaSettings/GetDevice\", {\r\n    branchId: branchId,\r\n   // userId: userId,\r\n    environment_type: environment_type\r\n    }).done(function (res) {\r\n    if (res.exists) {\r\n    showDeviceCard(res.device);\r\n    } else {\r\n    showRegistrationForm();\r\n    }\r\n    });\r\n    }\r\n\r\n    function hideAll() {\r\n    $(\"#deviceCard\").addClass(\"d-none\");\r\n    $(\"#registrationFormContainer\").addClass(\"d-none\");\r\n     $(\"#registrationFormButton\").addClass(\"d-none\");\r\n    currentDeviceId = null;\r\n    }\r\n\r\n    function showDeviceCard(device) {\r\n    currentDeviceId = device.id;\r\n     const email_=\"");
            // A second copy of the encoded email, used only to fill the email span on the device
            // card.
            Write(Html.Raw(email_));

            // Missing device fields show as empty text, except icv, which shows "0". The
            // environment label comes from the select box's display text, not from the device. The
            // checkbox counts either true or 1 as checked, and it is built again on every
            // showDeviceCard call.
            WriteLiteral("\";\r\n\r\n    $(\"#deviceName\").text(device.unit_name ?? \"\");\r\n    $(\"#deviceOrgName\").text(device.org_name ?? \"\");\r\n    $(\"#deviceTaxNo\").text(device.tax_no ?? \"\");\r\n    $(\"#deviceCrNo\").text(device.cr_no ?? \"\");\r\n    env_type_ = $(\"#environmentSelect\").dxSelectBox(\"instance\").option(\"text\");\r\n   // user_ = $(\"#userSelect\").dxSelectBox(\"instance\").option(\"text\");\r\n   \r\n    $(\"#deviceEnvironment\").text(env_type_ ?? \"\");\r\n   // $(\"#deviceUser\").text(user_ ?? \"\");\r\n    $(\"#deviceAddress\").text(device.z_address?? \"\");\r\n    $(\"#deviceIcv\").text(device.icv ?? \"0\");\r\n     $(\"#deviceEmail\").text(email_);\r\n        $(\"#autoSendZatcaCheck\").dxCheckBox({\r\n        text: \"إرسال الفواتير الإلكترونية تلقائيا عند الحفظ\",\r\n        value: device.auto_ === true || device.auto_ === 1,\r\n        onValueChanged: function (e) {\r\n            saveAutoSendToZatca(e.value);\r\n        }\r\n    });\r\n\r\n    $(\"#registrationFormContainer\").addClass(\"d-none\");\r\n     $(\"#registrationFormButton\").addClass(\"d-none\");\r\n    $(\"#deviceCard\").removeClass(\"d");
            // On both success and failure, the code calls onFilterChanged again. On failure, this
            // reloads the device so the checkbox goes back to the value stored on the server.
            // showRegistrationForm shows the form and its button as soon as it is called, before
            // any data arrives.
            WriteLiteral("-none\");\r\n    }\r\n\r\n        function saveAutoSendToZatca(value) {\r\n        if (!currentDeviceId) return;\r\n\r\n        $.ajax({\r\n            url: \"/ZatcaSettings/UpdateAutoSendToZatca\",\r\n            method: \"POST\",\r\n            contentType: \"application/json\",\r\n            data: JSON.stringify({\r\n                unitId: currentDeviceId,\r\n                autoSendToZatca: value\r\n            })\r\n        })\r\n        .done(function () {\r\n            DevExpress.ui.notify(\"Auto Send to Zatca saved\", \"success\", 2000);\r\n            onFilterChanged(); // refresh device model\r\n        })\r\n        .fail(function (xhr) {\r\n            let msg = xhr.responseJSON?.message || xhr.responseText || \"Save failed\";\r\n            DevExpress.ui.notify(msg, \"error\", 4000);\r\n            onFilterChanged(); // restore old value\r\n        });\r\n    }\r\n\r\n\r\n        async function showRegistrationForm() {\r\n\r\n        currentDeviceId = null;\r\n\r\n        $(\"#deviceCard\").addClass(\"d-none\");\r\n        $(\"#registrationFormContainer\").removeClass(\"d-none\"");
            // The guard stops for null, undefined or an empty string but lets 0 through: for
            // branchId 0, !0 is true and 0!=0 is false, so the request still goes out. The form
            // data is reset to an empty object first, so values from a previously chosen branch
            // never carry over. CountryCode is then set to "SA".
            WriteLiteral(");\r\n        $(\"#registrationFormButton\").removeClass(\"d-none\");\r\n\r\n        const branchId = getSelectedBranchId();\r\n\r\n        if (!branchId && branchId!=0)\r\n            return;\r\n\r\n        try {\r\n\r\n            const res = await $.get(\"/ZatcaSettings/GetBranchRegistrationData\", {\r\n                branchId: branchId\r\n            });\r\n\r\n            const form = $(\"#registrationForm\").dxForm(\"instance\");\r\n            form.option(\"formData\", {});//reset\r\n            let formData = form.option(\"formData\") || {};\r\n             formData.CountryCode = \"SA\";\r\n\r\n             if(res.vatNumber!=\"\"){\r\n            formData.VatNumber = res.vatNumber || \"\";\r\n            }\r\n            if(res.crNumber!=\"\"){\r\n            formData.CrNumber = res.crNumber || \"\";\r\n            }\r\n            if(res.organizationName!=\"\"){\r\n            formData.OrganizationName = res.organizationName || \"\";\r\n            }\r\n            if(res.commonName!=\"\"){\r\n            formData.CommonName = res.commonName || \"\";\r\n            }\r\n            if(res.br");
            // Only non-empty server values overwrite the fresh data. The address is used only when
            // a comma split gives exactly five pieces, taken in order as building, street,
            // district, postal code and city; any other count leaves the address fields empty. Any
            // exception, including one from the request, is logged and leaves the reset form in
            // place.
            WriteLiteral("anchName!=\"\"){\r\n            formData.BrName = res.branchName || \"\";\r\n            }\r\n            \r\n            if(res.businessCategory!=\"\"){\r\n            formData.BusinessCategory = res.businessCategory || \"\";\r\n            }\r\n            if(res.z_address!=\"\"){\r\n                  let parts = res.z_address.split(\",\");\r\n                    if (parts.length == 5){\r\n                           formData.address_parts = formData.address_parts || {};\r\n                           formData.address_parts.BuildingNumber = parts[0];\r\n                            formData.address_parts.StreetName = parts[1];\r\n                            formData.address_parts.District = parts[2];\r\n                            formData.address_parts.PostalCode = parts[3];\r\n                             formData.address_parts.City = parts[4];\r\n                        }\r\n            }\r\n            \r\n            //console.log(\"formData\", formData);\r\n            form.option(\"formData\", formData);\r\n\r\n        }\r\n        catch (e) {\r\n            console");
            // Validation runs first and fails silently, without a message. branchId and
            // environment_type are added straight onto the form's own data object. The save button
            // stays disabled until the request either succeeds or fails.
            WriteLiteral(".error(e);\r\n        }\r\n    }\r\n\r\n    function registerDevice() {\r\n    \r\n    const form = $(\"#registrationForm\").dxForm(\"instance\");\r\n    const data = form.option(\"formData\");\r\n\r\n    const validation = form.validate();\r\n\r\n    if (!validation.isValid) {\r\n        //DevExpress.ui.notify(\"Please fill required fields\", \"warning\", 3000);\r\n        return;\r\n    }\r\n\r\n    data.branchId = getSelectedBranchId();\r\n    //data.userId = getSelectedUserId();\r\n    data.environment_type = getSelectedEnvironment();\r\n     const btn = document.querySelector(`[id=\"btn_save\"]`);\r\n      btn.disabled = true;\r\n\r\n    $.ajax({\r\n    url: \"/ZatcaSettings/RegisterDevice\",\r\n    method: \"POST\",\r\n    contentType: \"application/json\",\r\n    data: JSON.stringify(data)\r\n    })\r\n    .done(function () {\r\n    DevExpress.ui.notify(\"Device registered successfully\", \"success\", 3000);\r\n    onFilterChanged();\r\n     btn.disabled = false;\r\n    })\r\n        .fail(function (xhr) {\r\n        let msg = \"Registration failed\";\r\n\r\n        if (xhr.responseJSON && xhr.re");
            // The error text is chosen in order: the JSON message, then the raw response text,
            // then a fixed fallback. renewOtp copies the id into pendingRenewUnitId when it opens
            // the popup, so submitRenewOtp still targets that unit even if the card changes while
            // the popup is open.
            WriteLiteral("sponseJSON.message) {\r\n            msg = xhr.responseJSON.message;\r\n        } else if (xhr.responseText) {\r\n            msg = xhr.responseText;\r\n        }\r\n\r\n        DevExpress.ui.notify(msg, \"error\", 4000);\r\n        btn.disabled = false;\r\n    });\r\n    }\r\n\r\n        var pendingRenewUnitId = null;\r\n\r\n    \r\n\r\n    function renewOtp() {\r\n        if (!currentDeviceId) return;\r\n\r\n        pendingRenewUnitId = currentDeviceId;\r\n\r\n        $(\"#otpPopup\").dxPopup(\"instance\").show();\r\n    }\r\n\r\n    function submitRenewOtp() {\r\n        const otp = $(\"#otpTextBox\").dxTextBox(\"instance\").option(\"value\");\r\n\r\n        if (!otp) {\r\n            DevExpress.ui.notify(\"OTP is required\", \"warning\", 3000);\r\n            return;\r\n        }\r\n         const btn = document.querySelector(`[id=\"btn_renew\"]`);\r\n      btn.disabled = true;\r\n\r\n        $.ajax({\r\n            url: \"/ZatcaSettings/RenewOtp\",\r\n            method: \"POST\",\r\n            contentType: \"application/json\",\r\n            data: JSON.stringify({\r\n                unitId: pendingR");
            // An empty OTP is refused before any request. On success the popup closes and the card
            // reloads. stopOtp sends its unit id form-encoded through $.post, unlike the JSON
            // bodies used by the other actions.
            WriteLiteral("enewUnitId,\r\n                otp: otp\r\n            })\r\n        }).done(function () {\r\n            DevExpress.ui.notify(\"OTP renewed successfully\", \"success\", 3000);\r\n            $(\"#otpPopup\").dxPopup(\"instance\").hide();\r\n            onFilterChanged();\r\n             btn.disabled = false;\r\n        }).fail(function (xhr) {\r\n            console.log(xhr);\r\n            let msg = xhr.responseJSON?.message || xhr.responseText || \"Renew failed\";\r\n            DevExpress.ui.notify(msg, \"error\", 4000);\r\n             btn.disabled = false;\r\n        });\r\n    }\r\n    \r\n    function stopOtp() {\r\n    if (!currentDeviceId) return;\r\n    \r\n      const btn = document.querySelector(`[id=\"btn_stop\"]`);\r\n      btn.disabled = true;\r\n\r\n    $.post(\"/ZatcaSettings/StopOtp\", {\r\n    unitId: currentDeviceId\r\n    }).done(function () {\r\n    DevExpress.ui.notify(\"OTP stopped successfully\", \"success\", 3000);\r\n    onFilterChanged();\r\n    btn.disabled = false;\r\n    })\r\n    .fail(function (xhr) {\r\n            console.log(xhr);\r\n            let msg");
            // allowNumbersOnly lets Ctrl+V, Backspace, Tab, the left and right arrows and Delete
            // through, and blocks any other key that is not a single digit. Pasted text is fixed
            // up afterwards by numbersOnlyClean: "12a3" becomes "123". Setting the cleaned value
            // fires the change handler again, but the value is then already clean, so the loop
            // ends.
            WriteLiteral(" = xhr.responseJSON?.message || xhr.responseText || \"Renew failed\";\r\n            DevExpress.ui.notify(msg, \"error\", 4000);\r\n            btn.disabled = false;\r\n        });\r\n    }\r\n\r\n        function preventSpaces(e) {\r\n        if (e.event.key === \" \") {\r\n            e.event.preventDefault();\r\n        }\r\n    }\r\n\r\n    function allowNumbersOnly(e) {\r\n        const key = e.event.key;\r\n        //console.log(key.toLowerCase());\r\n        // السماح باللصق\r\n    if (e.event.ctrlKey && key.toLowerCase() === \"v\") return;\r\n        // السماح بمفاتيح التحكم\r\n        if ([\"Backspace\", \"Tab\", \"ArrowLeft\", \"ArrowRight\", \"Delete\"].includes(key))\r\n            return;\r\n\r\n        if (!/^[0-9]$/.test(key)) {\r\n            e.event.preventDefault();\r\n        }\r\n    }\r\n\r\n        function numbersOnlyClean(e) {\r\n        let val = e.value || \"\";\r\n        let clean = val.replace(/\\D/g, \"\"); // remove anything not digit\r\n\r\n        if (val !== clean) {\r\n            e.component.option(\"value\", clean);\r\n        }\r\n    }\r\n       \r\n    function n");
            // normalizeNationalAddress collapses runs of whitespace and makes every comma read ",
            // ": "12 ,  Main   St" becomes "12, Main St". validateAddressParts accepts only five
            // comma-separated parts, with a four-digit building number first and a five-digit
            // postal code fourth. applyRequiredToAll adds a required rule only to top-level items
            // that have no rules yet, so items inside the address group are not visited.
            WriteLiteral("ormalizeNationalAddress(e) {\r\n        let val = e.value || \"\";\r\n\r\n        let clean = val.replace(/\\s+/g, \" \").trim();\r\n        clean = clean.replace(/\\s*,\\s*/g, \", \");\r\n\r\n        if (val !== clean) {\r\n            e.component.option(\"value\", clean);\r\n        }\r\n    }\r\n        function validateAddressParts(e) {\r\n        if (!e.value) return false;\r\n\r\n        let parts = e.value.split(\",\");\r\n\r\n        if (parts.length !== 5) return false;\r\n\r\n        let building = parts[0].trim();\r\n        let postal = parts[3].trim();\r\n\r\n        if (!/^\\d{4}$/.test(building)) return false;\r\n        if (!/^\\d{5}$/.test(postal)) return false;\r\n\r\n        return true;\r\n    }\r\n\r\n        function applyRequiredToAll() {\r\n        const form = $(\"#registrationForm\").dxForm(\"instance\");\r\n        const items = form.option(\"items\");\r\n\r\n        items.forEach(i => {\r\n            if (!i.validationRules) {\r\n                i.validationRules = [{ type: \"required\" }];\r\n            }\r\n        });\r\n\r\n        form.option(\"items\", items);\r\n    }\r\n\r");
            // onBranchChanged clears and reloads a user select box only if one exists, then
            // refreshes the view. The OTP popup is created once at document ready. Its text box is
            // built inside the content template and limited to 10 characters.
            WriteLiteral("\n        function getSelectedBranchIdForUsers() {\r\n        const box = $(\"#branchSelect\").dxSelectBox(\"instance\");\r\n        return box ? box.option(\"value\") : null;\r\n    }\r\n\r\n    function onBranchChanged(e) {\r\n        const userBox = $(\"#userSelect\").dxSelectBox(\"instance\");\r\n\r\n        if (userBox) {\r\n            userBox.option(\"value\", null);\r\n            userBox.getDataSource().reload();\r\n        }\r\n\r\n        onFilterChanged();\r\n    }\r\n\r\n     $(function () {\r\n          applyRequiredToAll();\r\n         $(\"#otpPopup\").dxPopup({\r\n             title: \"Renew OTP\",\r\n             width: 350,\r\n             height: \"auto\",\r\n             visible: false,\r\n             showCloseButton: true,\r\n             contentTemplate: function (content) {\r\n                 content.append(`\r\n                     <div class=\"p-3\">\r\n                         <div id=\"otpTextBox\"></div>\r\n                         <div class=\"mt-3 text-end\">\r\n                             <button class=\"btn btn-primary\" onclick=\"submitRenewOtp()\">تجديد</but");
            // #otpPopup is the element that the ready handler turns into the OTP popup.
            WriteLiteral("ton>\r\n                         </div>\r\n                     </div>\r\n                 `);\r\n\r\n                 $(\"#otpTextBox\").dxTextBox({\r\n                     placeholder: \"Enter OTP\",\r\n                     mode: \"text\",\r\n                     maxLength: 10\r\n                 });\r\n             }\r\n         });\r\n     });\r\n\r\n       \r\n\r\n</script>\r\n\r\n<style>\r\n  \r\n\r\n    #registrationForm .dx-field-item-label-text {\r\n        font-weight: bold;\r\n    }\r\n\r\n\r\n\r\n</style>\r\n\r\n<div class=\"container-fluid p-0 m-0 px-2\" >\r\n    <div id=\"otpPopup\"></div>\r\n    <div class=\"row w-100 d-flex justify-content-center\" >\r\n\r\n        <div class=\"col-9 m-0 p-0\" dir=\"rtl\">\r\n          \r\n            ");
            // The filter form shows branch and connection type side by side. Changes to either box
            // drive onFilterChanged.
            Write(Html.DevExtreme().Form<PrileRex.Models.ZatcaConnectionConfigVm>().ID("filterForm")
        .ColCount(3)
        .LabelLocation(FormLabelLocation.Left)
        .LabelMode(FormLabelMode.Static)
        .Items(items =>{


            // Branches are loaded from ZatcaSettings/GetBranches and keyed by id, with the user's
            // own branch preselected. OnContentReady runs onFilterChanged, so the first device
            // lookup happens without any user action, and a change goes through onBranchChanged.
            items.AddSimpleFor(m => m.BranchId).Label(l => l.Text("الفرع")).Editor(e => e.SelectBox().ID("branchSelect")
                .DataSource(ds => ds.Mvc().Controller("ZatcaSettings").LoadAction("GetBranches").Key("id")).DisplayExpr("name").ValueExpr("id")
            .SearchEnabled(true)
            .Value(user_.br_id).OnContentReady("onFilterChanged").OnValueChanged("onBranchChanged"));


            // The ids are fixed strings, "2" and "1", which are sent as environment_type. Both the
            // ready event and the change event run onFilterChanged.
            items.AddSimpleFor(m => m.Environment_Type).Label(l => l.Text("نوع الربط")).Editor(e => e.SelectBox().ID("environmentSelect")
                .DataSource(new[] {
     new { id = "2", name = "Compliance" },
     new { id = "1", name = "Simulation" }
})
        .DisplayExpr("name")
        .ValueExpr("id").Value(def_env_type.ToString()).OnContentReady("onFilterChanged")
           .OnValueChanged("onFilterChanged"));

        })
    );
            // showDeviceCard fills the span ids here. The card starts hidden with d-none, and only
            // the script shows it.
            WriteLiteral(@"
        </div></div>
    <div class=""row w-100 d-flex justify-content-center"" >
        <div class=""col-9 m-0 p-0"" dir=""rtl"">
            <div id=""deviceCard"" class=""card d-none"">
                <div class=""card-header fw-bold"">
                    Existing ZATCA Device
                </div>
                <div class=""card-body"">
                     <div class=""row mb-2"">
                        <div class=""col-md-4"">
                            <strong>إسم الشركة:</strong>
                            <span id=""deviceOrgName""></span>
                        </div>
                       
                        <div class=""col-md-4"">
                            <strong>الرقم الضريبي:</strong>
                            <span id=""deviceTaxNo""></span>
                        </div>
                        <div class=""col-md-4"">
                            <strong>السجل التجاري :</strong>
                            <span id=""deviceCrNo""></span>
                        </div>
       ");
            WriteLiteral(@"             </div>

                    <div class=""row mb-2"">
                        <div class=""col-md-4"">
                            <strong>إسم الفرع:</strong>
                            <span id=""deviceName""></span>
                        </div>
                       
                        <div class=""col-md-4"">
                            <strong>نوع الربط:</strong>
                            <span id=""deviceEnvironment""></span>
                        </div>
                        <div class=""col-md-4"">
                            <strong>العنوان :</strong>
                            <span id=""deviceAddress""></span>
                        </div>
                    </div>

                    <div class=""row mb-3"">
                        <div class=""col-md-4"">
                            <strong>عدد الفواتير:</strong>
                            <span id=""deviceIcv""></span>
                        </div>
                        <div class=""col-md-4"">
               ");
            // submitRenewOtp and stopOtp look up btn_renew and btn_stop by id to disable them
            // during requests. The registration container also starts hidden.
            WriteLiteral(@"             <strong>الإيميل:</strong>
                            <span id=""deviceEmail""></span>
                        </div>
                        <div class=""col-md-4"">
                            <div id=""autoSendZatcaCheck""></div>
                        </div>
                    </div>

                    <button id=""btn_renew"" class=""btn btn-primary"" onclick=""renewOtp()"">تجديد الرمز</button>
                    <button id=""btn_stop"" class=""btn btn-danger"" onclick=""stopOtp()"">إيقاف الرمز</button>
                </div>
            </div>
        </div></div>
    <div class=""row w-100 d-flex justify-content-center"" >
        <div class=""col-12 m-0 p-0 ps-2 ms-2"" dir=""rtl"">
            <div id=""registrationFormContainer"" class=""card d-none"">
                <div class=""card-header fw-bold"">
                    تسجيل بيانات الربط
                </div>
                <div class=""card-body"">
                    ");
            // The field names here become the keys of formData, which registerDevice sends as JSON
            // after adding branchId and environment_type. showRegistrationForm fills the same
            // keys.
            Write(Html.DevExtreme().Form<PrileRex.Models.ZatcaConnectionConfigVm>().ID("registrationForm").ShowRequiredMark(true)
        .ColCount(3)
        .LabelMode(FormLabelMode.Static)
        .LabelLocation(FormLabelLocation.Left)
        .Items(items =>
        {


            // The maximum length stops typing after 15 characters, and the pattern also rejects
            // shorter values: 14 digits fails with the "15 digits" message.
            items.AddSimpleFor(m => m.VatNumber).Label(l => l.Text("الرقم الضريبي"))
               .Editor(e => e.TextBox()
               .MaxLength(15)
            .Mode(TextBoxMode.Text)
               .OnKeyDown("allowNumbersOnly")
            .OnValueChanged("numbersOnlyClean"))
               .ValidationRules(r =>
               r.AddPattern()
               .Pattern(@"^\d{15}$")
           .Message("15 رقم"));


            // The same scheme as the VAT field, with exactly 10 digits required.
            items.AddSimpleFor(m => m.CrNumber).Label(l => l.Text("السجل التجاري")).Editor(e => e.TextBox().MaxLength(10)
            .Mode(TextBoxMode.Text)
            .OnKeyDown("allowNumbersOnly")
            .OnValueChanged("numbersOnlyClean"))
                .ValidationRules(r =>
            r.AddPattern()
            .Pattern(@"^\d{10}$")
            .Message("10 ارقام"));

            // This field, the organization name and the branch name have no rules of their own, so
            // applyRequiredToAll makes each of them required.
            items.AddSimpleFor(m => m.CommonName).Label(l => l.Text("الإسم التجاري")).Editor(e => e.TextBox())
                ;

            items.AddSimpleFor(m => m.OrganizationName).Label(l => l.Text("إسم المؤسسة")).Editor(e => e.TextBox())
                ;

            items.AddSimpleFor(m => m.BrName).Label(l => l.Text("إسم الفرع")).Editor(e => e.TextBox())
                ;

             // The default "SA" here is lost when showRegistrationForm resets the form data, which
             // is why that function sets CountryCode again. Space keys are blocked.
             items.AddSimpleFor(m => m.CountryCode).Label(l => l.Text("رمز الدولة"))
               .Editor(e => e.TextBox()
               .Value("SA")
               .MaxLength(2)
               .OnKeyDown("preventSpaces"));

            // The address group spans all three form columns and shows its five parts in one row.
            // The nested address_parts keys match the ones that showRegistrationForm fills from
            // the split address.
            items.AddGroup().Caption("العنوان الوطني")
                .CssClass("card-header")
            .ColSpan(3).ColCount(5).Items(g =>
                {


                    g.AddSimpleFor(m => m.address_parts.BuildingNumber).Label(l => l.Text("رقم المبنى")).Editor(e => e.TextBox().MaxLength(4)
            .OnKeyDown("allowNumbersOnly")
            .OnValueChanged("numbersOnlyClean"))
                .ValidationRules(r =>
            {
            // The required rule is the one that rejects an empty value; the pattern below checks
            // the format of any value that is entered.
            r.AddRequired();
            // Exactly four digits, matching the building check in validateAddressParts.
            r.AddPattern()
            .Pattern(@"^\d{4}$")
            .Message("4 أرقام");
            });

                    g.AddSimpleFor(m => m.address_parts.StreetName).Label(l => l.Text("الشارع")).Editor(e => e.TextBox())
                        .ValidationRules(r =>
            r.AddRequired());
                    g.AddSimpleFor(m => m.address_parts.District).Label(l => l.Text("الحي")).Editor(e => e.TextBox())
                       .ValidationRules(r =>
            r.AddRequired());

                    // The postal code needs exactly five digits, matching the fourth part in
                    // validateAddressParts.
                    g.AddSimpleFor(m => m.address_parts.PostalCode).Label(l => l.Text("الرمز البريدي")).Editor(e => e.TextBox().MaxLength(5)
            .OnKeyDown("allowNumbersOnly")
            .OnValueChanged("numbersOnlyClean"))

                .ValidationRules(r =>
            {
            r.AddRequired();
            r.AddPattern()
            .Pattern(@"^\d{5}$")
            .Message("5 أرقام");
            });
                    g.AddSimpleFor(m => m.address_parts.City).Label(l => l.Text("المدينة")).Editor(e => e.TextBox())
                       .ValidationRules(r =>
            r.AddRequired());
                });

            // Only typed spaces are blocked; spaces pasted into the field are kept.
            items.AddSimpleFor(m => m.BusinessCategory).Label(l => l.Text("فئة النشاط"))
               .Editor(e => e.TextBox()
               .OnKeyDown("preventSpaces")
               );

            // The pattern allows any number of digits, and this field has no maximum length,
            // unlike the 10-character popup box. Because it already has a rule, applyRequiredToAll
            // does not touch it.
            items.AddSimpleFor(m => m.Otp).Label(l => l.Text("OTP")).Editor(e => e.TextBox()

           .OnKeyDown("allowNumbersOnly")
            .OnValueChanged("numbersOnlyClean"))
               .ValidationRules(r =>
               r.AddPattern()
               .Pattern(@"^\d+$")           // allow ONLY digits
               .Message("Only numbers are allowed"));

            

            

        })
    );
            // btn_save runs registerDevice. The #registrationFormButton wrapper is shown and
            // hidden together with the form container.
            WriteLiteral("\r\n\r\n           \r\n        </div>\r\n    </div>\r\n    </div></div>\r\n    <div id=\"registrationFormButton\" class=\"row w-100 d-flex justify-content-center\">\r\n        <div  class=\"col-auto m-0 p-0 ps-2 ms-2\" >\r\n            <button id=\"btn_save\" class=\"btn btn-success mt-3\" onclick=\"registerDevice()\">\r\n                حفظ الإعدادات\r\n            </button>\r\n\r\n            </div></div>\r\n</div>\r\n<script src=\"/js/reload_partial.js\"></script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These properties are filled by injection before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        /// <summary>
        /// Used at the top of ExecuteAsync to render the Breadcrumb component.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Typed to the page model, so the form lambdas bind to ZatcaConnectionConfigVm properties.
        /// Its Raw method writes the pre-encoded email without extra HTML encoding.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models.ZatcaConnectionConfigVm> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
