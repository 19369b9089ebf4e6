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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Users/activation.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    #nullable restore
    internal sealed class Views_Users_activation : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<
#nullable restore
#line (2,2)-(2,3) 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\Users\activation.cshtml"
dynamic

#line default
#line hidden
#nullable disable
    >
    #nullable disable
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            WriteLiteral("<script>\r\n    function hide_activation(){\r\n        $.get(\'/Users/HideActivation\', function (response) {\r\n\r\n        if (response.success) {\r\n\r\n            $(\'#label2\').text(response.imei);\r\n\r\n            $(\"#btnRequest\").dxButton(\"instance\").option(\"visible\", response.showRequestButton);\r\n            $(\"#btnRenew\").dxButton(\"instance\").option(\"visible\", response.showRenewButton);\r\n        }\r\n        else{\r\n         $(\"#btnRequest\").dxButton(\"instance\").option(\"visible\", false);\r\n            $(\"#btnRenew\").dxButton(\"instance\").option(\"visible\", false);\r\n        }\r\n    });\r\n    }\r\n    hide_activation();\r\n    function check_activation() {\r\n       $.post(\"/Users/ActivationCallback\", {\r\n        parameter: \"2\", // or \"2\" for activation\r\n        cus_name_add: \"\",\r\n        cus_gsm_add: \"\"\r\n    }, function (response) {\r\n        if (response.success) {\r\n            $(\"#label_error\").text(response.message).css(\"color\", response.color);\r\n            hide_activation();\r\n        } else {\r\n            alert(\"حدث خطأ\");\r\n      ");
            WriteLiteral(@"  }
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
                    00967700000001
                    <br />
                    00967700000002
                    <br />
                    أو عبر البريد الإلكتروني
                    <br />
                    support@contact.example

        </label>
        <br />
        <label id=""label2"" style=""font-weight: bold; font-size: medium; color: Highlight;""></label>
        
        <br /><br />
                <div class=""d-flex flex-column align-items-center gap-3"">

                    ");
#nullable restore
#line (109, 21) - (110, 131) 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\Users\activation.cshtml"
Write(Html.DevExtreme().Button()
                        .ID("btnRequest")
                        .Text("طلب الإشتراك")
                        .Icon("fas fa-thumbs-up")
                        .StylingMode(ButtonStylingMode.Text)
                        .Type(ButtonType.Success)
                        .ElementAttr("class", "px-4 py-2 shadow-sm rounded-3")
                        .Visible(true) 
                        .OnClick("function() { $('#popup_request_act').dxPopup('show'); }")
                    );

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n\r\n                    ");
#nullable restore
#line (112, 21) - (113, 125) 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\Users\activation.cshtml"
Write(Html.DevExtreme().Button()
                        .ID("btnRenew")
                        .Text("تجديد الإشتراك")
                        .Icon("fas fa-check")
                        .StylingMode(ButtonStylingMode.Text)
                        .Type(ButtonType.Default)
                        .ElementAttr("class", "px-4 py-2 shadow-sm rounded-3")
                        .Visible(true) 
                        .OnClick("function() { check_activation(); }")
                    );

#line default
#line hidden
#nullable disable
            WriteLiteral(@"

                </div>

</div>
");
#nullable restore
#line (116, 1) - (133, 4) 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\Users\activation.cshtml"
Write(
 Html.DevExtreme().Popup()
                            .ID("popup_request_act")
                            .Width(400)
                            .Height("auto")
                            .ShowTitle(true)
                            .Title("طلب الإشتراك")
                            .DragEnabled(true)
                            .CloseOnOutsideClick(true)
                                .ContentTemplate(new RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
        PushWriter(__razor_template_writer);
        WriteLiteral("\r\n        ");
        Write(Html.DevExtreme().Form()
                                .ID("requestForm")
                                .RtlEnabled(true) 
                                .FormData(new { name = "", phone = "" })
                                .ValidationGroup("entryGroup_act")
                                .Items(items => {
                                    items.AddGroup()
                                        .Items(groupItems => {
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

                                    items.AddGroup()
                                        .ColCount(2)
                                        .Items(buttons => {
                                            buttons.AddButton()
                                                .ButtonOptions(btn => btn.Text("إرسال").Type(ButtonType.Default).OnClick("send_activation"));
                                            buttons.AddButton()
                                                .ButtonOptions(btn => btn.Text("إلغاء").Type(ButtonType.Normal).OnClick("function() { $('#popup_request_act').dxPopup('hide'); }"));
                                        });
                                })
        );
        WriteLiteral("\r\n    ");
        PopWriter();
    })))

);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
        </div>
    </div>
</div>

<script src=""/js/reload_partial.js""></script>");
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
#line (2, 2)-(2, 3) 1 "C:\_Works\_dotnet10\_OBMETIA_APP-main\_OBMETIA_APP_src\_DevextremeDepo\PrileRex\Views\Users\activation.cshtml"
dynamic

#line default
#line hidden
#nullable disable
        > Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
