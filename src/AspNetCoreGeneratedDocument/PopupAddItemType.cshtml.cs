/*
 * Renders a hidden DevExtreme popup that asks for one value and posts it as JSON to the
 * AddItemType action of the controller named in the model. The value is usually an item type name,
 * or a quantity when input_type is number. ExecuteAsync copies model fields into locals, then
 * writes markup and a script with those values inlined. Each model string passes through JsString,
 * or through JsAttribute when it lands inside the HTML template. The script defines
 * show_Popup_AddItemTypeX, hidePopup and saveItemType for the host page, and the popup's content
 * template builds the input, wires the save button and loads the item type grid only when the
 * model asks for it.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,9)-(1,44) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
using System.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line (2,9)-(2,57) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
using Microsoft.Extensions.Configuration;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,9)-(3,48) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
using Microsoft.Extensions.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,9)-(4,35) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
using PrileRex.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,9)-(5,39) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
using PrileRex.Services;

#line default
#line hidden
#nullable disable

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Shared_Components_PopupAddItemType_PopupAddItemType : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models.PopupAddItemTypeComponentModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// The response is written in one sequential pass, so the order of WriteLiteral and Write
        /// calls is the order of characters in the page. The script only parses if every fragment
        /// stays in sequence: for example, the literal ending in `title: "` must be followed by the
        /// encoded title and then by the literal starting with `",`.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
#nullable restore
#line (7,5)-(28,1) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"

    
  // Written without quotes after `const showItemTypeGrid =`, so the text "true" or "false" becomes
  // a JavaScript boolean that the content template tests before loading the grid.
  string showItemTypeGrid = Model.Visible_grid ?  "true" :  "false" ;
  // Written with Write, unquoted, as the right side of `const max_qty_=` in saveItemType, so its
  // text must form a JavaScript expression. Write HTML-encodes the value but adds no quotes.
  var  max_qty_ = Model.max_qty;
    
var  add_title = Model.add_title;
var popup_title=Model.popup_title;
var input_type=Model.input_type;
var add_error=Model.add_error;
var popup_placeholder=Model.popup_placeholder;
// Strips thousands separators so a formatted default such as "1,250.5" becomes "1250.5" before it
// is used as the input's value. The null-conditional keeps def_input null when the model has none,
// and JsAttribute then turns null into an empty string.
var def_input = Model.def_input?.Replace(",", "");


#line default
#line hidden
#nullable disable

            // The empty div is the mount point for dxPopup. Wrapping the setup in `$(function
            // ...)` delays popup creation until the DOM is ready and #popup_add_item_type exists.
            WriteLiteral("\r\n<div id=\"popup_add_item_type\"></div>\r\n\r\n<script>\r\n    $(function () {\r\n" +
                "        const showItemTypeGrid = ");
#nullable restore
#line (29,34)-(29,52) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
Write(showItemTypeGrid);

#line default
#line hidden
#nullable disable

            WriteLiteral(";\r\n    $(\"#popup_add_item_type\").dxPopup({\r\n    title: \"");
#nullable restore
#line (51,24)-(51,42) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
// JsString escapes quotes, backslashes and similar characters for a double-quoted JS string.
// Html.Raw stops the encoded text from being HTML-encoded a second time.
Write(Html.Raw(JsString(popup_title)));

#line default
#line hidden
#nullable disable

            // contentTemplate builds the popup body from a backtick template literal, then parses
            // it through a template element. Values written into this literal sit inside a JS
            // template string and an HTML attribute at once.
            WriteLiteral(@""",
    width: 500,
    height: ""auto"",
    visible: false,
    showCloseButton: true,
    dragEnabled: true,
    closeOnOutsideClick: true,
   
    contentTemplate: function (contentElement) {
    const html = `
    <div id=""item_type_grid""></div>

    <div class=""p-2"">
    <input id=""item_type_name"" class=""form-control mb-2""
    placeholder=""");
#nullable restore
#line (60,24)-(60,47) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
// JsAttribute is used instead of JsString because the browser reads this text twice: first as part
// of the JS template literal, then as an attribute value when the template's innerHTML is parsed.
Write(Html.Raw(JsAttribute(popup_placeholder)));

#line default
#line hidden
#nullable disable

            WriteLiteral("\"");
            WriteLiteral("\r\n    type=\"");
#nullable restore
#line (61,15)-(61,33) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
// Sets the input's type attribute, e.g. "number", so the same popup can take either a text name or
// a quantity.
Write(Html.Raw(JsAttribute(input_type)));

#line default
#line hidden
#nullable disable

            WriteLiteral("\"");
            WriteLiteral("\r\n     value=\"");
#nullable restore
#line (62,15)-(62,41) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
// A prefilled value makes the template's first check enable the save button at once. Without it
// the button stays disabled until the user types.
Write(Html.Raw(JsAttribute(def_input)));

#line default
#line hidden
#nullable disable

            // The save button is disabled whenever the trimmed input is empty, both on creation
            // and after each input event. hidePopup also calls the global clear_error.
            // saveItemType reads the same #item_type_name input that the template created.
            WriteLiteral(@""" required  />

    <div class=""mt-2 d-flex justify-content-end"">
    <button class=""btn btn-secondary me-2"" onclick=""hidePopup()"">إلغاء</button>
    <button id=""submitBtn"" class=""btn btn-primary"" onclick=""saveItemType()"" disabled>حفظ</button>
    </div>
    </div>`;
    const template = document.createElement(""template"");
    template.innerHTML = html.trim();
    contentElement.append(template.content);
    const input = document.getElementById(""item_type_name"");
    const button = document.getElementById(""submitBtn"");
    button.disabled = input.value.trim() === """";//if input already has value

    // Listen for input changes
    input.addEventListener(""input"", function () {
        button.disabled = input.value.trim() === """";
    });
    if (showItemTypeGrid==true)
    {
        loadItemTypeGrid();
    }
    
            }
        });
    });

    function show_Popup_AddItemTypeX() {
        $(""#popup_add_item_type"").dxPopup(""instance"").show();

    }

    function hidePopup() {

        $(""#popup_add_item_type"").dxPopup(""instance"").hide();
         clear_error();
    }

    function saveItemType() {
        const name = $(""#item_type_name"").val();
        const input = document.getElementById(""item_type_name"");
        const max_qty_=");
#nullable restore
#line (110,24)-(110,35) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
// Emitted as the numeric ceiling that saveItemType compares the entered value against.
Write(max_qty_);

#line default
#line hidden
#nullable disable

            WriteLiteral(";\r\n        if (!name) {\r\n           // DevExpress.ui.notify(\"");
#nullable restore
#line (112,35)-(112,58) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
 // This value lands inside a JavaScript line comment. JsString still encodes it, so a line break
 // in the text cannot end the comment and spill into live code.
 Write(Html.Raw(JsString(add_title)));

#line default
#line hidden
#nullable disable

            // An empty name marks the input invalid, focuses it and stops. Otherwise the value is
            // compared with max_qty_ using `>`, which JavaScript performs numerically when
            // max_qty_ is a number: e.g. "12" > 10 is true, so the add_error notice shows and
            // nothing is posted.
            WriteLiteral("\", \"error\", 2000);\r\n            input.classList.add(\"is-invalid\");\r\n     " +
                @"       input.focus();
            return;
        }
        if(name>max_qty_){
            DevExpress.ui.notify(""");
#nullable restore
#line (117,36)-(117,59) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
 Write(Html.Raw(JsString(add_error)));

#line default
#line hidden
#nullable disable

            // The invalid mark is cleared only after both checks pass.
            WriteLiteral("\", \"error\", 2000);\r\n            return;\r\n        }\r\n         input.classList" +
                ".remove(\"is-invalid\");\r\n        //alert(\"");
#nullable restore
#line (120,36)-(120,62) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
Write(Html.Raw(JsString(Model.controller)));

#line default
#line hidden
#nullable disable

            WriteLiteral(@""");
        
        /*$.post(""/");
#nullable restore
#line (122,19)-(122,46) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
Write(Html.Raw(JsString(Model.controller)));

#line default
#line hidden
#nullable disable

            WriteLiteral(@"/AddItemType"", { name }, function () {
            DevExpress.ui.notify(""تم الحفظ بنجاح"", ""success"", 2000);
           // $(""#item_type_grid"").dxDataGrid(""instance"").refresh();
            hidePopup();
        });*/
        var tr_type=""");
#nullable restore
#line (127,23)-(127,46) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
 // tr_type, id and comp_id are emitted as quoted JS strings, so the JSON body carries them as
 // strings even when the model holds numbers.
 Write(Html.Raw(JsString(Model.tr_type)));

#line default
#line hidden
#nullable disable

            WriteLiteral("\";\r\n        var id=\"");
#nullable restore
#line (128,17)-(128,35) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
Write(Html.Raw(JsString(Model.id)));

#line default
#line hidden
#nullable disable

            WriteLiteral("\";\r\n        var comp_id=\"");
#nullable restore
#line (129,22)-(129,45) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
Write(Html.Raw(JsString(Model.comp_id)));

#line default
#line hidden
#nullable disable

            WriteLiteral("\";\r\n        var controller=\"");
#nullable restore
#line (130,26)-(130,54) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
Write(Html.Raw(JsString(Model.controller)));

#line default
#line hidden
#nullable disable

            // When a #companyBox select box exists on the page, its current value replaces the
            // model's comp_id. The save then targets the company selected at click time.
            WriteLiteral(@""";
        if($(""#companyBox"").dxSelectBox(""instance"")){
        comp_id=$(""#companyBox"").dxSelectBox(""instance"").option(""value"");
        }
        
    fetch('/");
#nullable restore
#line (135,13)-(135,41) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
// The controller name becomes the first path segment, e.g. "bills3" gives /bills3/AddItemType.
Write(Html.Raw(JsString(Model.controller)));

#line default
#line hidden
#nullable disable

            // A non-2xx response is read as text and thrown, so catch passes the server's message
            // to display_error. On success the input is cleared and the popup closed. The bills3
            // controller then navigates to the bill editor with t=42, while any other controller
            // refreshes the grid, but only if one was created.
            WriteLiteral(@"/AddItemType', {
        method: 'POST',
        headers: {
            'Content-Type': 'application/json'
        },
        body: JSON.stringify({
            tr_type: tr_type,
            id: id,
            comp_id: comp_id,
            name: name
        })
    })
           .then(async response => {
        if (!response.ok) {
            // Server returned 4xx/5xx — try to read as text first
            const text = await response.text();
            throw new Error(text); // Pass to catch()
        }
        // OK → parse as JSON
        return response.json();
    })
    .then(result => {
        // ✅ Success
        $(""#item_type_name"").val("""");
       
        hidePopup();

        if (controller == ""bills3"") {
            spa_link(`/Bills3/Edit/${id}?t=42`);
        } else if ($(""#item_type_grid"").data(""dxDataGrid"")) {
            $(""#item_type_grid"").dxDataGrid(""instance"").refresh();
        }
    })
    .catch(error => {
        // ✅ Now you see the server's error message here
        console.error(""Error");
            // loadItemTypeGrid needs a #companyBox select box, since it reads comp_id from it
            // directly. The grid loads from /Items/LoadItemType_comp with comp_id as an extra load
            // parameter, and saves row edits to /Items/UpdateItemType keyed by id.
            WriteLiteral(":\", error.message);\r\n        display_error(error.message); // show in UI\r\n" +
                "    });\r\n    }\r\n\r\n    function loadItemTypeGrid() {\r\n    \r\n        const comp_id" +
                "=$(\"#companyBox\").dxSelectBox(\"instance\").option(\"value\");\r\n        $(\"#item_type_" +
                "grid\").dxDataGrid({\r\n            dataSource: DevExpress.data.AspNet.createStore({" +
                "\r\n                key: \"id\",\r\n                loadUrl: \"/Items/LoadItemType_comp\"," +
                "\r\n                updateUrl: \"/Items/UpdateItemType\",\r\n               // deleteUrl" +
                ": \"/Items/DeleteItemType\",\r\n                // ✅ Pass additional parameters to the " +
                "load request\r\n        loadParams: {\r\n            comp_id: comp_id\r\n        }\r\n  " +
                "          }),\r\n            editing: {\r\n                mode: \"row\",\r\n           " +
                "     allowUpdating: true\r\n            },\r\n            columns: [\r\n                { d" +
                "ataField: \"name\", caption: \"");
#nullable restore
#line (203,48)-(203,66) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml"
Write(Html.Raw(JsString(Model.col_caption)));

#line default
#line hidden
#nullable disable

            // Shows five rows per page; the scrolling setting overrides the page's global grid
            // default.
            WriteLiteral(@""" }
                ,{ dataField: ""id"", caption: ""id"" ,visible :false }
            ],
            paging: { pageSize: 5 },
            scrolling: {
        mode: ""standard""  // ✅ override the global default
    },
             pager: {
        showInfo: true,
        visible: true
    },
        });
    }
</script>
");
        }
        #pragma warning restore 1998
        private static string JsString(object value)
        {
            return JavaScriptEncoder.Default.Encode(Convert.ToString(value) ?? string.Empty)
                .Replace("$", "\\u0024")
                .Replace("*", "\\u002A");
        }
        private static string JsAttribute(object value)
        {
            return JsString(HtmlEncoder.Default.Encode(Convert.ToString(value) ?? string.Empty));
        }
        /// <summary>
        /// These properties are filled by the view activator before ExecuteAsync runs. Of them,
        /// this view uses only Html.
        /// </summary>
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
        /// <summary>
        /// Html.Raw is what lets the already encoded JS strings pass into the page unchanged.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models.PopupAddItemTypeComponentModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
