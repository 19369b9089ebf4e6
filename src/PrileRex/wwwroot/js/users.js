// The shell's client script for the users, roles, companies, settings and licence screens.

// A page permission cell (p1..p4 of Users/LoadPermissions): 1 granted, 0 not, -1 the page has no such privilege.
function priv_cell(container, options) {
    if (options.value === -1) return;
    $("<div>").dxCheckBox({ value: options.value === 1 || options.value === true, readOnly: true }).appendTo(container);
}

// Shared helpers the users screens call, until wwwroot/js/shared.js (the shell's) defines them.
if (typeof window.onRowUpdating_all !== "function") {
    // The Update actions read the whole row: send the old values with the changed ones.
    window.onRowUpdating_all = function (e) { e.newData = Object.assign({}, e.oldData, e.newData); };
}
if (typeof window.onEditorPreparing_keyboard_form !== "function") {
    window.onEditorPreparing_keyboard_form = function (e) { };
}
if (typeof window.toast !== "function") {
    window.toast = function (message, type, displayTime) {
        DevExpress.ui.notify({ message: message, type: type || "info", displayTime: displayTime || 2000 });
    };
}
if (typeof window.num_format !== "function") {
    window.num_format = function (cellInfo) {
        var v = cellInfo && typeof cellInfo === "object" ? cellInfo.value : cellInfo;
        return v == null || v === "" ? "" : Number(v).toLocaleString("en-US", { maximumFractionDigits: 5 });
    };
}
