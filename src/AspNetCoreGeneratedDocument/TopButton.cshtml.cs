/*
 * Renders the toolbar shown above a bill form. It writes a style block, a script of page-level
 * helpers, a div whose data attributes carry the bill's identifiers, and buttons chosen by the
 * model's Visible_* flags, tr_type and manu_status. show_Popup_Curr_Price reads the data
 * attributes, while refreshTopButton, openProductionOrder and loadBadgeCount read the #billForm
 * form data. These helpers fetch HTML fragments from the server, insert them into
 * #loadPopup_Container or #top-button-container, then open the popup the fragment contains. The
 * data attributes keep the values of the last render until refreshTopButton reloads the container
 * from the current form data.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,9)-(1,44) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
using System.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line (2,9)-(2,57) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
using Microsoft.Extensions.Configuration;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,9)-(3,48) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
using Microsoft.Extensions.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,9)-(4,35) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
using PrileRex.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,9)-(5,39) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
using PrileRex.Services;

#line default
#line hidden
#nullable disable

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Shared/Components/TopButton/TopButton.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Shared_Components_TopButton_TopButton : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PrileRex.Models.TopButtonComponentModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Each button's markup is written only when its flag is true. The bill ids, status and
        /// title are then placed around those buttons in the left, center and right columns.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            // t_url is captured once, when the script runs. applyTopBackButton shows #btn_back and
            // hides #btn_info, or the reverse, depending on whether the URL contains
            // LoadReportPartial or loadItems_Balance. It sets display with the "important"
            // priority so it replaces the inline `display:none !important` on btn_back. On first
            // page load the buttons come after this script, so the readyState check defers the
            // call to DOMContentLoaded. When the DOM is already parsed, the function runs at once.
            WriteLiteral(@"<style>
    button.btn my-1 py-1 {
        max-width: 100%;
        white-space: nowrap;
        text-overflow: ellipsis;
        overflow: hidden;
    }

    .ellipsis-btn my-1 py-1 .dx-button-text {
        display: inline-block;
        max-width: 120px; /* or 100% */
        white-space: nowrap;
        overflow: hidden;
        text-overflow: ellipsis;
        vertical-align: middle;
    }
</style>
<script>
    var t_url = document.URL ;
    function applyTopBackButton() {
     var btnBack = document.getElementById(""btn_back"");
      var btnInfo = document.getElementById(""btn_info"");
      if (btnBack) {
          var showBack = t_url.includes(""LoadReportPartial"") || t_url.includes(""loadItems_Balance"");
          btnBack.style.setProperty(""display"", showBack ? ""inline-flex"" : ""none"", ""important"");
          if (btnInfo) {
              btnInfo.style.setProperty(""display"", showBack ? ""none"" : ""inline-flex"", ""important"");
          }
      }
    }
    if (document.readyState === ""loading"") {
        document.addEventListener(""DOMContentLoaded"", applyTopBackButton);
    } else {
        applyTopBackButton();
    }


    function showInfoPopup() {
            $('#infoPopup').dxPopup('instance').show();
        }



        function show_Popup_Add_Cost() {
        const popup_title = ""توريد الكمية"";
        const popup_placeholder = ""توريد الكمية"";
        const  add_title = ""ادخل الكمية"";
        const   add_error = ""الكمية غير صحيحة"";
        const  input_type = ""number"";
        const  controller=""bills3"";
        const table =""bills3"";
        const tr_type=""");
#nullable restore
#line (67,23)-(67,49) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
 // show_Popup_Add_Cost combines fixed supply-popup settings with the model's tr_type, bill_id and
 // qty, each written raw into a double-quoted JS string.
 Write(Html.Raw(Model.tr_type));

#line default
#line hidden
#nullable disable

            WriteLiteral("\";\r\n        const Visible_grid=false;\r\n        const col_caption=\"\";\r\n        co" +
                "nst id=\"");
#nullable restore
#line (69,18)-(69,41) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
Write(Html.Raw(Model.bill_id));

#line default
#line hidden
#nullable disable

            WriteLiteral("\";\r\n        const  max_qty = \"");
#nullable restore
#line (70,28)-(70,48) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
// max_qty stays a quoted string in the request body. The server receives the quantity as text, and
// the popup's own max check works from whatever it renders back.
Write(Html.Raw(Model.qty));

#line default
#line hidden
#nullable disable

            WriteLiteral("\";\r\n        const  def_input =(\"");
#nullable restore
#line (71,28)-(71,48) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
// def_input becomes num_format2 of qty when qty compares above zero, and an empty string
// otherwise. For example, qty 0 gives "", so the supply popup opens with an empty input and a
// disabled save button.
Write(Html.Raw(Model.qty));

#line default
#line hidden
#nullable disable

            WriteLiteral("\" > 0 ? num_format2(\"");
#nullable restore
#line (71,61)-(71,81) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                            Write(Html.Raw(Model.qty));

#line default
#line hidden
#nullable disable

            // The returned HTML replaces #loadPopup_Container, and showing is deferred with
            // setTimeout 0 so the fragment's scripts have created the dxPopup on
            // #popup_add_item_type first. A missing instance is only logged. show_Popup_Curr_Price
            // reads the data-* attributes through jQuery .data, which maps data-tr-type to trType
            // and returns numeric-looking text as numbers.
            WriteLiteral("\") : \"\").trim();\r\n        $.ajax({\r\n        url: \"/bills3/LoadPopupContent\"," +
                "\r\n        method: \"POST\",\r\n        contentType: \"application/json\",\r\n        dat" +
                "a: JSON.stringify({ id,popup_title,popup_placeholder,add_title\r\n        ,add_error," +
                "input_type,controller,table,tr_type ,max_qty\r\n        ,def_input,Visible_grid,col_cap" +
                "tion})\r\n        })\r\n        .done(function (html) {\r\n        $(\"#loadPopup_Containe" +
                "r\").html(html);\r\n        // Delay to allow dxPopup initialization\r\n        setTimeout" +
                "(function () {\r\n        const popup = $(\"#popup_add_item_type\").dxPopup(\"instance\");\r" +
                "\n        if (popup) popup.show();\r\n        else console.error(\"Popup not initialize" +
                "d\");\r\n        }, 0);\r\n        });\r\n\r\n        }\r\n\r\n        function show_Popup_Curr" +
                "_Price() {\r\n\r\n        const tr_type=$(\"#top-button-div\").data(\"trType\");\r\n        c" +
                "onst bill_id=$(\"#top-button-div\").data(\"billId\");\r\n        const p_id=$(\"#top-button" +
                "-div\").data(\"pId\");\r\n        const user_id=\"");
#nullable restore
#line (98,49)-(98,75) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
 // user_id is the one script value here that goes through JsString before Html.Raw.
 Write(Html.Raw(JsString(Model.user_id)));

#line default
#line hidden
#nullable disable

            // A curr_price of undefined becomes 0. Any other value goes through parseFloat. $.get
            // sends the object as query parameters, and the same deferred-show pattern opens
            // #popup_curr_list from the returned fragment.
            WriteLiteral(@""";
        const date_= $(""#top-button-div"").data(""date"");
        const curr_id= $(""#top-button-div"").data(""currId"");
        var curr_price = $(""#top-button-div"").data(""currPrice"");
        //console.log({ curr_id, date_, bill_id, p_id, tr_type,curr_price });

    if (typeof curr_price === ""undefined"") {
        curr_price = 0;
    } else {
        curr_price = parseFloat(curr_price); // for safety
    }
       // alert(curr_id+"":""+date_);

         $.get(""/Bills/LoadCurrPriceGrid"", { tr_type,bill_id,user_id,p_id,date_,curr_id,curr_price }, function (html) {
                //console.log(""🔍 LoadGrid result:\n"", html); // Add this line
                $(""#loadPopup_Container"").html(html);
                setTimeout(function () {
                const popup = $(""#popup_curr_list"").dxPopup(""instance"");
                if (popup) popup.show();
                else console.error(""Popup not initialized"");
                }, 0);

            });



        }
            function refreshT");
            // refreshTopButton falls back between form fields: bill_id and p_id take data.id when
            // their own field is null or undefined (`== null` matches both), and curr_id prefers
            // p_curr_id. date_ uses `||`, so an empty p_date also falls back. Example: {id: 7,
            // bill_id: null} gives bill_id 7. The response replaces #top-button-container. The
            // literal then opens #top-button-div, whose data-* attributes are what
            // show_Popup_Curr_Price reads.
            WriteLiteral(@"opButton() {
                const form = $(""#billForm"").dxForm(""instance"");
                const data = form.option(""formData"");
    const bill_id = (data.bill_id == null) ? data.id : data.bill_id;
    const p_id = (data.p_id == null) ? data.id : data.p_id;
    const curr_id = (data.p_curr_id == null) ? data.curr_id : data.p_curr_id;
    const date_ = data.p_date|| data.date_;
    const tr_type = data.tr_type;
    const user_id = data.user_id;
    const comp_id = data.comp_id;
     const curr_price = data.curr_price;
    const url_=`/Bills/TopButtonPartial?bill_id=${bill_id}&p_id=${p_id}&curr_id=${curr_id}&date_=${date_}&tr_type=${tr_type}&user_id=${user_id}&comp_id=${comp_id}&curr_price=${curr_price}`;
    //alert(url_);
        $.get(url_
        , function (html) {
            $(""#top-button-container"").html(html);
        });
    }




</script>

<div class=""container-fluid p-0 m-0"" style=""overflow-x: hid" +
                "den; max-width: 100vw;\"\r\n    >\r\n\r\n\r\n    <div class=\"row g-2 align-items-cen" +
                "ter flex-wrap border-bottom shadow-sm bg-light px-2\" dir=\"rtl\">\r\n        <!-- Buttons" +
                " Left -->\r\n        <div class=\"col-md-5 d-flex flex-wrap align-items-center gap-2\" st" +
                "yle=\"min-width: 0; overflow-x: hidden;\"\r\n             id=\"top-button-div\" data-curr-id=" +
                "\"");
#nullable restore
#line (148,108)-(148,125) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                            // Write HTML-encodes each data attribute value. A null
                                            // value writes nothing and leaves an empty attribute.
                                            Write(Model.curr_id);

#line default
#line hidden
#nullable disable

            WriteLiteral("\" data-date=\"");
#nullable restore
#line (148,142)-(148,158) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                                              Write(Model.date_);

#line default
#line hidden
#nullable disable

            WriteLiteral("\" data-curr-price=\"");
#nullable restore
#line (148,173)-(148,194) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                                                           Write(Model.curr_price);

#line default
#line hidden
#nullable disable

            WriteLiteral("\"\r\n             data-bill-id=\"");
#nullable restore
#line (149,27)-(149,44) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                        Write(Model.bill_id);

#line default
#line hidden
#nullable disable

            WriteLiteral("\" data-p-id=\"");
#nullable restore
#line (149,56)-(149,69) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                              Write(Model.p_id);

#line default
#line hidden
#nullable disable

            WriteLiteral("\" data-tr-type=\"");
#nullable restore
#line (149,81)-(149,98) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                                            // The same tr_type also drives the server-side
                                                            // button choices below, so the data attribute and
                                                            // the rendered buttons describe one bill type.
                                                            Write(Model.tr_type);

#line default
#line hidden
#nullable disable

            WriteLiteral("\">\r\n            \r\n\r\n");
#nullable restore
#line (151,14)-(155,1) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
             // bill_save is awaited inside an async arrow that is invoked immediately, because an
             // onclick attribute body cannot use await on its own.
             if (Model.Visible_save)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <button id=\"btn_save\" class=\"btn my-1 py-1 btn-primary  d-fle" +
                "x align-items-center\"\r\n                        onclick=\"(async () => { await bil" +
                "l_save(); })()\">\r\n                    <i class=\"fa fa-save ms-1\"></i> حفظ\r\n         " +
                "       </button>\r\n");
#nullable restore
#line (157,14)-(161,1) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            }

            // At most one #btn_zatca is written. The first true flag among Visible_reporting,
            // Visible_clearing and Visible_qr wins, passing 1, 2 or 0 to zatca_action. Example:
            // reporting and qr both true gives only the button that passes 1.
            if (Model.Visible_reporting)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <button id=\"btn_zatca\" class=\"btn my-1 py-1 btn-success  d-fle" +
                "x align-items-center\"\r\n                        onclick=\"zatca_action(1)\">\r\n         " +
                "           <i class=\"fa fa-qrcode ms-1\"></i> إرسال\r\n                </button>\r\n");
#nullable restore
#line (163,14)-(169,1) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            }
            else if (Model.Visible_clearing)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <button id=\"btn_zatca\" class=\"btn my-1 py-1 btn-success  d-fle" +
                "x align-items-center\"\r\n                        onclick=\"zatca_action(2)\">\r\n         " +
                "           <i class=\"fa fa-qrcode ms-1\"></i> إعتماد\r\n                </button>\r\n");
#nullable restore
#line (171,14)-(177,1) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            }
            else if (Model.Visible_qr)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <button id=\"btn_zatca\" class=\"btn my-1 py-1 btn-success  d-fle" +
                "x align-items-center\"\r\n                        onclick=\"zatca_action(0)\">\r\n         " +
                "           <i class=\"fa fa-qrcode ms-1\"></i> إصدار QR\r\n                </button>\r\n");
#nullable restore
#line (179,14)-(184,1) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            }
             if (Model.Visible_delete)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <button id=\"btn_delete\" class=\"btn my-1 py-1 btn-danger d-fle" +
                "x align-items-center\" onclick=\"delete_bill()\">\r\n                    <i class=\"fa fa-" +
                "trash ms-1\"></i> حذف\r\n                </button>\r\n");
#nullable restore
#line (186,14)-(190,1) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            }

             // The return button is written with inline display:none, so it stays hidden until
             // some script changes its style.
             if (Model.Visible_return)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral(@"                <button class=""btn my-1 py-1 btn-warning d-flex align-items-center"" style=""display:none;""
                        onclick=""return_bill2()"">
                    <i class=""fa fa-undo ms-1""></i> مرتجع
                </button>
");
#nullable restore
#line (196,14)-(196,36) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            }

#line default
#line hidden
#nullable disable

#nullable restore
#line (197,13)-(201,14) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
             // A bill with tr_type 8 or 9 and bill_id above zero gets a second hidden button that
             // also calls return_bill2. A bill_id of 0 or less writes nothing here.
             if ((Model.tr_type==8 || Model.tr_type==9) && Model.bill_id>0)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral(@"                <button class=""btn my-1 py-1 btn-warning d-flex align-items-center"" style=""display:none;""
                        onclick=""return_bill2()"">
                    <i class=""fa fa-plus ms-1""></i> تحويل لفاتورة
                </button>
");
#nullable restore
#line (205,14)-(205,36) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            }

#line default
#line hidden
#nullable disable

#nullable restore
#line (206,13)-(207,14) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
             // Inside Visible_manu, manu_status picks the production step: 0 writes the start
             // button, 1 the finish button, and 2 the supply button. Any other value, such as 3,
             // writes only the HTML comment.
             if (Model.Visible_manu)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <!-- Start Production Button -->\r\n");
#nullable restore
#line (208,18)-(208,48) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                if (Model.manu_status==0)
                {

#line default
#line hidden
#nullable disable

            WriteLiteral("                    <button id=\"btn_start\"\r\n                            class" +
                "=\"btn my-1 py-1 btn-warning d-flex align-items-center\"\r\n                            " +
                "onclick=\"start_bill()\">\r\n                        <i class=\"fa fa-play ms-1\"></i> بدء" +
                " الإنتاج\r\n                    </button>\r\n");
#nullable restore
#line (216,18)-(216,52) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                 }

#line default
#line hidden
#nullable disable

#nullable restore
#line (217,18)-(217,55) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                if (Model.manu_status==1)
                {

#line default
#line hidden
#nullable disable

            WriteLiteral(@"                    <!-- Finish Production Button -->
                    <button id=""btn_finish""
                            class=""btn my-1 py-1 btn-primary d-flex align-items-center""
                            onclick=""finish_bill()"">
                        إنهاء الإنتاج
                        <i class=""fa fa-check ms-1""></i>
                    </button>
");
#nullable restore
#line (225,18)-(225,52) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                    }

#line default
#line hidden
#nullable disable

#nullable restore
#line (226,18)-(226,55) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                if (Model.manu_status==2)
                {

#line default
#line hidden
#nullable disable

            // An empty holder is written just before the supply button, which opens its popup
            // through show_Popup_Add_Cost and #loadPopup_Container.
            WriteLiteral(@"                    <div id=""popupContainer_add_cost"">
");
            WriteLiteral("                    </div>\r\n");
            WriteLiteral("                    <!-- Insert Supply Button -->\r\n     " +
                "               <button id=\"btn_insert\"\r\n                            class=\"btn m" +
                "y-1 py-1 btn-primary  d-flex align-items-center\"\r\n                            onc" +
                "lick=\"show_Popup_Add_Cost()\"\r\n                            title=\"توريد\">\r\n           " +
                "             <i class=\"fa fa-plus ms-1\"></i>\r\n                        توريد\r\n");
#nullable restore
#line (238,26)-(240,49) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                        // The quantity badge appears only for qty above zero and shows
                        // ExternalService.format_number output. The closing button tag is written
                        // after this block either way, so the button markup stays balanced.
                        if (Model.qty > 0)
                        {
                            string  bill_qty = ExternalService.format_number(Model.qty);

#line default
#line hidden
#nullable disable

            WriteLiteral("                            <span class=\"badge bg-info rounded-pill\">");
#nullable restore
#line (241,71)-(241,79) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                                                Write(bill_qty);

#line default
#line hidden
#nullable disable

            WriteLiteral("</span>\r\n");
#nullable restore
#line (242,26)-(242,33) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                        }

#line default
#line hidden
#nullable disable

            WriteLiteral("                    </button>\r\n");
#nullable restore
#line (244,18)-(244,24) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                }

#line default
#line hidden
#nullable disable

#nullable restore
#line (245,13)-(245,14) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            }

#line default
#line hidden
#nullable disable

#nullable restore
#line (246,13)-(247,14) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
             // Design mode adds the cost refresh button and the production order button. The
             // production order button's badge starts visible at 0.
             if (Model.Visible_design)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral(@"                <!-- Update Cost Button (Hidden by default) -->
                <button id=""btn_update_m""
                        class=""btn my-1 py-1 btn-info d-flex flex-row-reverse align-items-center position-relative px-2""
                        onclick=""refresh_cost()"">
                    التكلفة
                    <i class=""fa fa-refresh ms-1""></i>
                </button>
");
            WriteLiteral(@"                <!-- Add Production Order Button with Badge -->
                <button id=""btn_add_m""
                        class=""btn my-1 py-1 btn-primary d-flex flex-row-reverse align-items-center position-relative px-2""
                        onclick=""openProductionOrder()"">
                    <span id=""badge_add_m"" class=""badge bg-info rounded-pill"">
                        0
                    </span>
                    إضافة أمر إنتاج
                    <i class=""fa fa-plus ms-1""></i>

                </button>
");
            // openProductionOrder navigates to a new production order (Edit/0 with t=42) and
            // passes the design's form id as r. loadBadgeCount returns without a request when the
            // form has no id. Otherwise it shows the server count when it is above zero and hides
            // the badge when it is not.
            WriteLiteral(@"                <script>
                    function openProductionOrder() {
                        const form = $(""#billForm"").dxForm(""instance"");
                        const id_ = form.option(""formData"").id;
                        spa_link(""/Bills3/Edit/0?t=42&r=""+id_);
                        // spa_link(`/Bills3/Edit/0?t=42&r=${id_}`);
                    }

                    function loadBadgeCount() {
                        const form = $(""#billForm"").dxForm(""instance"");
                        const designNo = form.option(""formData"").id;
                        if (!designNo) return;

                        $.get(""/Bills3/GetProductionOrderCount"", { designNo: designNo }, function (data) {
                            if (data.count > 0) {
                                $(""#badge_add_m"").show().text(data.count);
                            } else {
                                $(""#badge_add_m"").hide();
                            }
                        });
            ");
            WriteLiteral(@"        }

                    // Optional: Load on page ready
                    // $(document).ready(loadBadgeCount);



                </script>
");
#nullable restore
#line (289,13)-(289,15) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            }

#line default
#line hidden
#nullable disable

#nullable restore
#line (290,6)-(296,9) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
             if (Model.Visible_print)
        {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <button class=\"btn my-1 py-1 btn-dark d-flex align-items-center\" o" +
                "nclick=\"print_bill()\">\r\n                    <i class=\"fa fa-print ms-1\"></i> طباعة\r\n   " +
                "             </button>\r\n");
#nullable restore
#line (298,6)-(301,9) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
        }

        if(Model.Visible_tran)
        {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <button class=\"btn my-1 py-1 btn-info d-flex align-items-center\" o" +
                "nclick=\"showBillTransactionsPopup()\">\r\n                    <i class=\"fa fa-book ms-1\"></i" +
                "> القيود\r\n                </button>\r\n");
#nullable restore
#line (305,6)-(310,9) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
        }
        // The braces in these onclick values are plain block statements. add_inv_items is called
        // with true.
        if(Model.Visible_inv_add_items)
        {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <button class=\"btn my-1 py-1 btn-info d-flex align-items-center\"\r\n   " +
                "                     onclick=\"{add_inv_items(true);}\">\r\n                    <i class=\"f" +
                "a fa-plus ms-1\"></i> إنزال الأصناف\r\n                </button>\r\n");
#nullable restore
#line (313,6)-(317,9) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
        }
        if(Model.Visible_post_inv)
        {

#line default
#line hidden
#nullable disable

            WriteLiteral(@"                <button id=""btn_post_inv"" class=""btn my-1 py-1 btn-primary d-flex align-items-center""
                        onclick=""{post_inv();}"">
                    <i class=""fa fa-check ms-1""></i> ترحيل فوارق العجز والوفر
                </button>
");
#nullable restore
#line (321,6)-(324,9) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
        }

#line default
#line hidden
#nullable disable

            // btn_back is always written, hidden with inline `display:none !important`.
            // applyTopBackButton is the code in this view that reveals it.
            WriteLiteral(@"            <button id=""btn_back"" class=""btn my-1 py-1 btn-outline-info d-flex align-items-center""
                    style=""display:none !important;""
                    onclick=""spa_back()"" aria-label=""Back"">
                <i class=""fa fa-arrow-left ms-1""></i> رجوع
            </button>
        </div>

        <!-- Center Title -->
        <div class=""col-md-3 text-center text-truncate"">
            <span class=""fw-bold fs-5 text-primary"" id=""bill_title"">");
#nullable restore
#line (332,72)-(332,89) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                                               // Write HTML-encodes the title before it goes into
                                                               // the span.
                                                               Write(Model.bill_title);

#line default
#line hidden
#nullable disable

            WriteLiteral("</span>\r\n");
#nullable restore
#line (333,13)-(343,13) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
             // The status span is written only for a non-empty bill_z_status, and z_status picks
             // its color. Negative values give text-danger, 3 or 4 give text-warning, 0 or null
             // give text-capitalize, and anything else (e.g. 1) gives text-info. A null z_status
             // fails the lifted `<` and `==` comparisons, then reaches GetValueOrDefault, which
             // yields 0.
             if (Model.bill_z_status!=null && Model.bill_z_status.Length>0)
            {
                



                    if(Model.z_status<0){

#line default
#line hidden
#nullable disable

            WriteLiteral("                    <span class=\"text-danger\" id=\"bill_z_status\">");
#nullable restore
#line (338,69)-(338,89) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                                                           Write(Model.bill_z_status);

#line default
#line hidden
#nullable disable

            WriteLiteral("</span>\r\n");
#nullable restore
#line (339,24)-(339,33) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                    }
                    else if(Model.z_status==3 ||Model.z_status==4 ){

#line default
#line hidden
#nullable disable

            WriteLiteral("                    <span class=\"text-warning\" id=\"bill_z_status\">");
#nullable restore
#line (340,70)-(340,90) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                                                            Write(Model.bill_z_status);

#line default
#line hidden
#nullable disable

            WriteLiteral("</span>\r\n");
#nullable restore
#line (341,24)-(341,33) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                    }
                    else if(Model.z_status.GetValueOrDefault()==0 ){

#line default
#line hidden
#nullable disable

            WriteLiteral("                    <span class=\"text-capitalize\" id=\"bill_z_status\">");
#nullable restore
#line (342,75)-(342,95) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                                                                Write(Model.bill_z_status);

#line default
#line hidden
#nullable disable

            WriteLiteral("</span>\r\n");
#nullable restore
#line (343,24)-(343,31) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                    
                    }
                    else{

#line default
#line hidden
#nullable disable

            WriteLiteral("                <span class=\"text-info\" id=\"bill_z_status\">");
#nullable restore
#line (345,64)-(345,84) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                                                                         Write(Model.bill_z_status);

#line default
#line hidden
#nullable disable

            WriteLiteral("</span>\r\n");
#nullable restore
#line (346,20)-(346,32) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
                    
                    }

            }


#line default
#line hidden
#nullable disable

            WriteLiteral(@"        </div>

        <!-- Buttons Right -->
        <div class=""col-md-4 d-flex justify-content-end flex-wrap ""
             style=""min-width: 0; overflow-x: hidden;"">
");
#nullable restore
#line (354,13)-(358,9) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
             // Opens the exchange rate popup, using the bill ids stored on #top-button-div.
             if (Model.Visible_curr_price)
        {

#line default
#line hidden
#nullable disable

            WriteLiteral(@"                <button class=""btn my-1 py-1 btn-success d-flex align-items-center""
                        
                        onclick=""show_Popup_Curr_Price()"">
                    <i class=""fa fa-dollar ms-1""></i> سعر الصرف
                </button>
");
#nullable restore
#line (360,13)-(369,5) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
        }
        // The info partial is written ahead of #btn_info, whose showInfoPopup expects a dxPopup on
        // #infoPopup. applyTopBackButton hides this button on report pages where the back button
        // shows.
        if(Model.Visible_info)
        {

#line default
#line hidden
#nullable disable

#nullable restore
#line (361,17)-(361,72) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
            Write(await Html.PartialAsync("Partial/_infoPopup1Partial"));

#line default
#line hidden
#nullable disable

            WriteLiteral(@"                <button id=""btn_info"" class=""btn my-1 py-1 d-flex align-items-center justify-content-center""
                      
                        onclick=""showInfoPopup()""
                        title=""More Information""
                        aria-label=""Info"">
                    <i class=""fa fa-info-circle fa-lg""></i>
                </button>
");
#nullable restore
#line (368,13)-(368,35) "/Users/privivo/Desktop/PrileRex/Views/Shared/Components/TopButton/TopButton.cshtml"
        }

#line default
#line hidden
#nullable disable

            WriteLiteral("            \r\n\r\n           \r\n        </div>\r\n    </div>\r\n \r\n</div>\r\n\r\n\r\n\r\n");
        }
        #pragma warning restore 1998
        private static string JsString(object value)
        {
            return JavaScriptEncoder.Default.Encode(Convert.ToString(value) ?? string.Empty)
                .Replace("$", "\\u0024")
                .Replace("*", "\\u002A");
        }
        /// <summary>
        /// These properties are filled by the view activator before ExecuteAsync runs. This view
        /// uses Html for Raw and PartialAsync.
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
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<PrileRex.Models.TopButtonComponentModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
