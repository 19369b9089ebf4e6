// The shell's client script for the e-invoicing settings screen.

// The bill toolbar's e-invoice button (TopButton): 1 reporting, 2 clearing, 0 the QR of a branch without a device.
// All three go through Bills/zatca_submit with the bill's id; the bill is then reloaded with its status and QR.
function zatca_action(kind) {
    const bill_id = $("#top-button-div").data("billId");
    const btn = document.getElementById("btn_zatca");
    if (btn) btn.disabled = true;
    $.ajax({
        url: "/Bills/zatca_submit",
        method: "POST",
        contentType: "application/json",
        data: JSON.stringify(bill_id)
    }).done(function (res) {
        DevExpress.ui.notify(kind == 0 ? "QR" : "ZATCA", "success", 2000);
        if (res && res.url) loadPartial(res.url);
    }).fail(function (xhr) {
        DevExpress.ui.notify(xhr.responseText || "ERROR", "error", 5000);
        if (btn) btn.disabled = false;
    });
}
