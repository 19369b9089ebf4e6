#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Linq;
    using DevExtreme.AspNet.Mvc;

    #nullable restore
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Shared/Components/Breadcrumb/Breadcrumb.cshtml")]
    #nullable disable
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Shared_Components_Breadcrumb_Breadcrumb : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<System.Collections.Generic.List<PrileRex.Models.SiteMapNode>>
    {
        #line hidden

        #nullable restore
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("<script>\r\n     function breadcrumbBack() {\r\n        history.back();\r\n    }\r\n\r\n    $(function () {\r\n\r\n        const canGoBack =\r\n            history.length > 1 &&\r\n            document.referrer;\r\n\r\n        if (canGoBack) {\r\n            $(\"#breadcrumbBackBtnContainer\")\r\n                .removeClass(\"d-none\");\r\n        }\r\n    });\r\n\r\n</script>\r\n<style>\r\n    .breadcrumb-separator {\r\n    font-size: 1.2rem;\r\n    line-height: 1;\r\n    color: #6c757d;\r\n    }\r\n\r\n    .breadcrumb a:hover {\r\n    text-decoration: underline;\r\n    }\r\n\r\n    .breadcrumb {\r\n      background-color: #f8f9fa !important; \r\n      \r\n    border-radius: 0.35rem;\r\n    direction: rtl;\r\n    }\r\n</style>\r\n\r\n\r\n");
            
            #nullable restore
            #line 31 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
 if (Model != null && Model.Any())
{

    
            
            #line default
            #line hidden
            #nullable disable
            WriteLiteral("    <div class=\"container-fluid px-3 m-0 py-0\" dir=\"rtl\">\r\n        <div class=\"row p-0 m-0\">\r\n            <div class=\"col-12 d-flex justify-content-between align-items-center p-0\">\r\n\r\n                <nav aria-label=\"breadcrumb\" class=\"flex-grow-1\">\r\n                    <ol class=\"breadcrumb rounded-2 px-3 py-2 shadow-sm mb-2 d-flex flex-wrap justify-content-start align-items-center\">\r\n\r\n");
            
            #nullable restore
            #line 39 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
                         for (int i = 0; i < Model.Count; i++)
                        {

    
            
            #line default
            #line hidden
            #nullable disable
            WriteLiteral("                            <li class=\"breadcrumb-item text-nowrap text-end d-flex align-items-center gap-1\">\r\n");
            
            #nullable restore
            #line 43 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
                                 if (i == 0)
                                {

    
            
            #line default
            #line hidden
            #nullable disable
            WriteLiteral("                                    <i class=\"fa fa-home text-secondary\"></i>\r\n");
            
            #nullable restore
            #line 47 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
                                }

    
            
            #line default
            #line hidden
            #nullable disable
            WriteLiteral("\r\n                                <a");
            BeginWriteAttribute("href", " href=\"", 1558, "\"", 1579, 1);
#nullable restore
#line 49 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
WriteAttributeValue("", 1565, Model[i].Url2, 1565, 14, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                   ");
#nullable restore
#line 50 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
Write(Model[i].Url2.ToLower().EndsWith("home") ? "" : "data-spa-link");

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                                   class=\"text-decoration-none fw-semibold text-primary\">\r\n                                    ");
#nullable restore
#line 52 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
                               Write(Model[i].Title);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                                </a>\r\n                            </li>\r\n");
            
            #nullable restore
            #line 55 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
                                  
                                    if (i < Model.Count - 1)
                                    {

    
            
            #line default
            #line hidden
            #nullable disable
            WriteLiteral("                                <li class=\"px-2 text-muted breadcrumb-separator\">←</li>\r\n");
            
            #nullable restore
            #line 59 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
                                    }

                                

#line default
#line hidden
#nullable disable

#nullable restore
#line 62 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
                        }

    
            
            #line default
            #line hidden
            #nullable disable
            WriteLiteral("\r\n                    </ol>\r\n                </nav>\r\n\r\n            <div id=\"breadcrumbBackBtnContainer\" class=\"ms-4 mb-1 d-none\">\r\n                ");
#nullable restore
#line 68 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
           Write(Html.DevExtreme().Button()
                .ID("breadcrumbBackBtn")
                .Text("رجوع")
                .Icon("back")
                .Type(ButtonType.Normal)
                .StylingMode(ButtonStylingMode.Outlined)
                .OnClick("breadcrumbBack"));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n            </div>\r\n\r\n            </div>\r\n        </div>\r\n    </div>\r\n");
            
            #nullable restore
            #line 77 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"

}

#line default
#line hidden
#nullable disable
        }
        #pragma warning restore 1998
        #nullable restore
        #line 9 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
         [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.Extensions.Configuration.IConfiguration _configuration { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 10 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
         [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.Extensions.Localization.IStringLocalizer<Resource> Localizer { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 11 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
         [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 12 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
         [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 13 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
         [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 14 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
         [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }

        #line default
        #line hidden
        #nullable disable

        #nullable restore
        #line 15 "E:\Mohaseb2025\Mohaseb.net8\PrileRex\PrileRex\Views\Shared\Components\Breadcrumb\Breadcrumb.cshtml"
         [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<System.Collections.Generic.List<PrileRex.Models.SiteMapNode>> Html { get; private set; }

        #line default
        #line hidden
        #nullable disable
    }
}
#pragma warning restore 1591
