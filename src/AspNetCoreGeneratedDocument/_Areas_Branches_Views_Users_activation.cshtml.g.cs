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

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Users/activation.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Users_activation : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            WriteLiteral(@"<script>
    function hide_activation(){
        $.get('/Users/HideActivation', function (response) {

        if (response.success) {

            $('#label2').text(response.imei);

            $(""#btnRequest"").dxButton(""instance"").option(""visible"", response.showRequestButton);
            $(""#btnRenew"").dxButton(""instance"").option(""visible"", response.showRenewButton);
        }
        else{
         $(""#btnRequest"").dxButton(""instance"").option(""visible"", false);
            $(""#btnRenew"").dxButton(""instance"").option(""visible"", false);
        }
    });
    }
    hide_activation();
    function check_activation() {
       $.post(""/Users/ActivationCallback"", {
        parameter: ""2"", // or ""2"" for activation
        cus_name_add: """",
        cus_gsm_add: """"
    }, function (response) {
        if (response.success) {
            $(""#label_error"").text(response.message).css(""color"", response.color);
            hide_activation();
        } else {
            alert(""حدث خطأ"");
        }
    });
    }
    function send_activation(e){
     const form = $(""#requestForm"").dxForm(""instance"");


    // Validate first
    if (!form.validate().isValid) return;

    const values = form.option(""formData"");

    $.post(""/Users/ActivationCallback"", {
        parameter: ""1"", // or ""2"" for activation
        cus_name_add: values.cus_name_add,
        cus_gsm_add: values.cus_gsm_add
    }, function (response) {
        if (response.success) {
            $(""#label_error"").text(response.message).css(""color"", response.color);
        } else {
            alert(""حدث خطأ"");
        }
        $('#popup_request_act').dxPopup('hide');
    });


    // TODO: perform your AJAX or action with `name` and `phone`
    }
</script>
<div class=""container-fluid"" id=""container_act"">
    <div class=""row w-100 h-100"" id=""container_act_outer"">
        <div class=""col w-100 m-0 p-0"" id=""error_div_outer"" dir=""rtl"">

<div class=""p-0 m-0 pt-2"" id=""error_div"" align=""center"" >
    
        <label id=""label_error"" style=""color: red; font-weight: bold;""></label>
        <br />
        <label id=""label1"" style=""font-weight: bold;"">


                    يمكنك التواصل ((واتساب)) مع الإرقام التالية:-
                    <br />
                    00100000000001
                    <br />
                    00100000000002
                    <br />
                    أو عبر البريد الإلكتروني
                    <br />
                    support@mail.example

        </label>
        <br />
        <label id=""label2"" style=""font-weight: bold; font-size: medium; color: Highlight;""></label>
        
        <br /><br />
                <div class=""d-flex flex-column align-items-center gap-3"">

                    ");
               Write(Html.DevExtreme().Button()
                                .ID("btnRequest")
                                .Text("طلب الإشتراك")
                                .Icon("fas fa-thumbs-up")
                                .StylingMode(DevExtreme.AspNet.Mvc.ButtonStylingMode.Text)
                                .Type(DevExtreme.AspNet.Mvc.ButtonType.Normal)
                                .ElementAttr("class", "px-4 py-2 shadow-sm rounded-3")
                                .Visible(true)
                                .OnClick("function() { $('#popup_request_act').dxPopup('show'); }")
                            );
            WriteLiteral("\r\n\r\n                    ");
               Write(Html.DevExtreme().Button()
                                .ID("btnRenew")
                                .Text("تجديد الإشتراك")
                                .Icon("fas fa-check")
                                .StylingMode(DevExtreme.AspNet.Mvc.ButtonStylingMode.Text)
                                .Type(DevExtreme.AspNet.Mvc.ButtonType.Danger)
                                .ElementAttr("class", "px-4 py-2 shadow-sm rounded-3")
                                .Visible(true)
                                .OnClick("function() { check_activation(); }")
                            );
            WriteLiteral("\r\n\r\n                </div>\r\n\r\n</div>\r\n");
Write(Html.DevExtreme().Popup()
    .ID("popup_request_act")
    .Width(400)
    .Height("auto")
    .ShowTitle(true)
    .Title("طلب الإشتراك")
    .DragEnabled(true)
    .CloseOnOutsideClick(true)
    .ContentTemplate(new DevExtreme.AspNet.Mvc.RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async __razor_template_writer =>
    {
        PushWriter(__razor_template_writer);
        WriteLiteral("\r\n        ");
        Write(
    Html.DevExtreme().Form()
        .ID("requestForm")
        .RtlEnabled(true)
        .FormData(new { cus_name_add = "", cus_gsm_add = "" })
        .ValidationGroup("entryGroup_act")
        .Items(items =>
        {
            items.AddGroup()
                .Items(groupItems =>
                {
                    groupItems.AddSimple()
                        .DataField("cus_name_add")
                        .Label(l => l.Text("الإسم"))
                        .Editor(e => e.TextBox().Placeholder("الإسم"))
                        .IsRequired(true);

                    groupItems.AddSimple()
                        .DataField("cus_gsm_add") 
                        .Label(l => l.Text("رقم التلفون"))
                        .Editor(e => e.TextBox().Placeholder("رقم التلفون"))
                        .IsRequired(true);
                });

            items.AddGroup().ColCount(2)
                .Items(buttons =>
                {
                    buttons.AddButton().ButtonOptions(btn => btn
                        .Text("إرسال")
                        .Type(DevExtreme.AspNet.Mvc.ButtonType.Danger)
                        .OnClick("send_activation")
                    );

                    buttons.AddButton().ButtonOptions(btn => btn
                        .Text("إلغاء")
                        .Type(DevExtreme.AspNet.Mvc.ButtonType.Default)
                        .OnClick("function() { $('#popup_request_act').dxPopup('hide'); }")
                    );
                });
        })
);
        WriteLiteral("\r\n    ");
        PopWriter();
    })))
);
            WriteLiteral("\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n<script src=\"/js/reload_partial.js\"></script>");
        }
        #pragma warning restore 1998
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
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
