#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Linq;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.ModelBinding;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using DevExtreme.AspNet.Data;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Reports/others_reports.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Reports_others_reports : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("<!-- START: ASP.NET Core Razor version of GridView with DevExpress Core -->\r\n");
            WriteLiteral("\r\n");

            var report_id = Context.Request.Query["id"];

            WriteLiteral("\r\n\r\n<style>\r\n    html, body {\r\n        height: 100%;\r\n        overflow: hidden; /* prevent page scroll */\r\n    }\r\n    #reportAccordion {\r\n        max-height: 80vh;\r\n        overflow-y: auto;\r\n    }\r\n\r\n    #spa-content {\r\n        overflow: auto;\r\n        height: 100%;\r\n    }\r\n    .dx-accordion-item-title {\r\n        padding: 4px 8px !important; /* Reduce vertical padding */\r\n        margin: 0 !important;\r\n        text-align: center;\r\n    }\r\n\r\n    .active-accordion-item .dx-accordion-item-title {\r\n        background-color: #e0f7fa !important; /* Light teal or any color */\r\n        font-weight: bold;\r\n        border-right: 4px solid #00bcd4;\r\n    }\r\n</style>\r\n\r\n<!--\r\n<div id=\"breadcrumb-host\">\r\n    ");

            Write(await Component.InvokeAsync("Breadcrumb"));

            WriteLiteral(" \r\n</div>\r\n-->\r\n<div class=\"container-fluid p-0 m-0 w-100\" style=\"height: 100vh;\">\r\n    <div class=\"row w-100 h-100 p-0 m-0\" id=\"container\" dir=\"rtl\" style=\"height: 100%;\">\r\n        <div class=\"col-auto p-0 m-0\" dir=\"ltr\">\r\n            <div id=\"reportAccordion\"></div>\r\n        </div>\r\n\r\n        <div class=\"col p-0 m-0 d-flex flex-grow-1\" dir=\"rtl\" style=\"overflow-x: auto;\">\r\n            <div id=\"spa-content\" class=\"w-100 h-100 d-flex flex-grow-1\" style=\"overflow: auto;\"></div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n\r\n");
            WriteLiteral("    <script>\r\n        var reportItems = [\r\n            { id: 1,t:1, name: \"أرباح الأصناف\" },\r\n        { id: 14,t:1, name: \"المخزون المتبقي\" },\r\n        { id: 16,t:1, name: \"حركة الحسابات\" },\r\n        { id: 19,t:1, name: \"حركة مراكز التكلفة\" },\r\n        { id: 3,t:1, name: \"ارباح الأصناف على مستوى العميل\" },\r\n        { id: 4,t:1, name: \"رأس المال العامل\" },\r\n        { id: 5,t:1, name: \"فوارق أسعار العملات\" },\r\n            { id: 6, t: 2, name: \"المشتريات حسب الصنف\" },\r\n            { id: 6, t: 1, name: \"المبيعات حسب الصنف\" },\r\n            { id: 17, t: 2, name: \"المشتريات حسب المورد\" },\r\n            { id: 17, t: 1, name: \"المبيعات حسب العميل\" },\r\n            { id: 9, t: 1, name: \"فواتير البيع\" },\r\n            { id: 9, t: 2, name: \"فواتير الشراء\" },\r\n            { id: 10, t: 1, name: \"العمليات اليومية\" },\r\n            { id: 11, t: 1, name: \"القيود اليومية\" },\r\n            { id: 15, t: 1, name: \"تفاصيل حركة الأصناف\" },\r\n            { id: 12, t: 1, name: \"الأصناف حسب الإنتهاء\" },\r\n            { id: 22, t: 1, name: \"أنشطة المستخدم\" }\r\n        ];\r\n\r\n");
            WriteLiteral("            function getIndexFromUrl(url) {\r\n        const u = new URL(url, window.location.origin);\r\n\r\n        const id = u.searchParams.get(\"id\");\r\n        const t = u.searchParams.get(\"t\");\r\n\r\n        return reportItems.findIndex(x =>\r\n            String(x.id) === String(id) &&\r\n            String(x.t) === String(t)\r\n        );\r\n    }\r\n\r\n");
            WriteLiteral("            function buildAccordionItems() {\r\n        return reportItems.map((item, index) => ({\r\n            index: index,\r\n            title: item.name,\r\n            reportUrl: `/Reports/LoadReportPartial?id=${item.id}&name=${encodeURIComponent(item.name)}${item.t ? '&t=' + item.t : ''}`\r\n        }));\r\n    }\r\n");
            WriteLiteral("        window.addEventListener(\"popstate\", function (e) {\r\n\r\n            if (!document.getElementById(\"reportAccordion\")){\r\n             return;\r\n            }\r\n        if (!e.state || !e.state.url) {\r\n            return;\r\n        }\r\n         let index = e.state.index;\r\n\r\n        if (index == null || index < 0) {\r\n            index = getIndexFromUrl(e.state.url);\r\n        }\r\n\r\n        if (index < 0) {\r\n            index = 0;\r\n        }\r\n        //console.log(\"🔙 popstate event:\", index);\r\n        highlightSelectedItem(index);\r\n        loadPartialView(\r\n            e.state.url,\r\n            false,\r\n            index\r\n        );\r\n    });\r\n\r\n");
            WriteLiteral("        $(function () {\r\n           //  console.log(\"jQuery ready\");\r\n            const items = buildAccordionItems();\r\n            //alert(items.length);\r\n            $(\"#reportAccordion\").dxAccordion({\r\n            dataSource: items, // ✅ FLAT ARRAY,\r\n        \r\n                itemTitleTemplate: function (data) {\r\n                    return $(\"<div>\")\r\n                    .text(data.title)\r\n                    .css({\r\n                        cursor: \"pointer\",\r\n                        textAlign: \"center\",     // ✅ Center the text\r\n                        width: \"100%\"            // ✅ Ensure it stretches full width\r\n                    });\r\n                },\r\n       itemTemplate: () => null, // ✅ disables content section and collapsible area\r\n                collapsible: false,\r\n                selectedIndex: 0,\r\n                onItemTitleClick: function (e) {\r\n                    if (e.itemData.reportUrl) {\r\n                        highlightSelectedItem(e.itemData.index); // ✅ Add this line\r\n                        loadPartialView(e.itemData.reportUrl, true, e.itemData.index);\r\n                        //spa_link(e.itemData.reportUrl);\r\n                    }\r\n                }\r\n            });\r\n\r\n            // Load default report\r\n            if (items.length > 0) {\r\n                var report_id='");

            Write(report_id);

            WriteLiteral("';\r\n                let selectedIndex = 0;\r\n\r\n\r\n                if (report_id && report_id < items.length) {\r\n                     selectedIndex = Number(report_id);\r\n                }\r\n\r\n                highlightSelectedItem(selectedIndex);\r\n                loadPartialView(items[selectedIndex].reportUrl, false, selectedIndex);\r\n\r\n                history.replaceState(\r\n                    {\r\n                        spa: true,\r\n                        url: items[selectedIndex].reportUrl,\r\n                        index: selectedIndex\r\n                    },\r\n                    \"\",\r\n                    items[selectedIndex].reportUrl\r\n                );\r\n               \r\n            }\r\n        });\r\n\r\n");
            WriteLiteral("            function refreshBreadcrumbFromUrl(url) {\r\n        // Read query params from the SPA URL (id, name, t ...)\r\n        const u = new URL(url, window.location.origin);\r\n        const qs = u.searchParams.toString();\r\n\r\n        $.get(\"/Reports/BreadcrumbPartial?\" + qs)\r\n            .done(function (html) {\r\n                $(\"#breadcrumb-host\").html(html);\r\n            })\r\n            .fail(function () {\r\n                // optional\r\n                // $(\"#breadcrumb-host\").html(\"\");\r\n            });\r\n    }\r\n\r\n");
            WriteLiteral("           function loadPartialView(url, doPush = true, index = null) {\r\n\r\n        const container_ = document.getElementById(\"spa-content\");\r\n        const spa_ = container_ ? \"#spa-content\" : \"#spa-container\";\r\n\r\n        $.get(url)\r\n            .done(function (html) {\r\n                $(spa_).html(html);\r\n\r\n                if (index !== null) {\r\n                    highlightSelectedItem(index);\r\n                }\r\n\r\n                if (doPush) {\r\n                    history.pushState(\r\n                        {\r\n                            spa: true,\r\n                            url: url,\r\n                            index: index\r\n                        },\r\n                        \"\",\r\n                        url\r\n                    );\r\n                }\r\n            })\r\n            .fail(function () {\r\n                $(spa_).html(\"<div class='p-3 text-danger'>Failed to load content.</div>\");\r\n            });\r\n    }\r\n\r\n\r\n");
            WriteLiteral("         function highlightSelectedItem(index) {\r\n\r\n        const $items = $(\".dx-accordion-item\");\r\n\r\n        if (!$items.length)\r\n            return;\r\n\r\n        $items.removeClass(\"active-accordion-item\");\r\n\r\n        const $item = $items.eq(index);\r\n\r\n        if (!$item.length)\r\n            return;\r\n\r\n        $item.addClass(\"active-accordion-item\");\r\n\r\n        const container = document.getElementById(\"reportAccordion\");\r\n\r\n        if (!container)\r\n            return;\r\n\r\n        if (index === 0) {\r\n            container.scrollTo({\r\n                top: 0,\r\n                behavior: \"smooth\"\r\n            });\r\n            return;\r\n        }\r\n\r\n        $item[0].scrollIntoView({\r\n            behavior: \"smooth\",\r\n            block: \"nearest\"\r\n        });\r\n    }\r\n    </script>\r\n\r\n\r\n\r\n\r\n<script src=\"/js/reload_partial.js\"></script>\r\n");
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
