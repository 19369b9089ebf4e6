// The shell's client script for the report screens.
(function () {
    function toNumber(v) {
        if (v && typeof v === "object") v = v.value;
        var n = typeof v === "number" ? v : parseFloat(String(v == null ? "" : v).replace(/,/g, ""));
        return isNaN(n) ? null : n;
    }
    function format(v, fixed) {
        var n = toNumber(v);
        if (n === null) return "";
        return n.toLocaleString("en-US", { minimumFractionDigits: fixed ? 2 : 0, maximumFractionDigits: 2 });
    }

    // Item balances: the quantity in red when it is below zero.
    window.balanceCellTemplate = function (container, options) {
        var n = toNumber(options.value);
        $("<span>").text(options.text != null ? options.text : format(n)).css("color", n !== null && n < 0 ? "red" : "")
            .appendTo(container);
    };

    // The dashboard checks under a report: items whose stock went below zero, and a stock account that differs from the
    // item balances (Reports/get_br_account_diff), with a link that repairs the branch accounts (add_click_confirm).
    window.checkAccounts = function (container) {
        if (!container) return;
        $.post("/Reports/Negative_items_balance_cnt").done(function (cnt) {
            if (parseInt(cnt, 10) > 0)
                $(container).append($("<div class='text-danger'>").text("أصناف رصيدها سالب في بعض الحركات : " + cnt));
        });
        $.post("/Reports/get_br_account_diff").done(function (diff) {
            var n = toNumber(diff);
            if (n !== null && Math.abs(n) >= 1)
                $(container).append($("<div class='text-danger'>").text("فرق بين حساب المخزون وأرصدة الأصناف : " + format(n, true) + " ")
                    .append($("<a href='javascript:void(0)' class='fix-br-accounts'>").text("إصلاح")));
        });
    };
    window.add_click_confirm = function (container, e) {
        if (!container) return;
        $(container).off("click.fix").on("click.fix", "a.fix-br-accounts", function () {
            DevExpress.ui.dialog.confirm("إصلاح حسابات المخزون للفروع؟", "تأكيد").done(function (ok) {
                if (!ok) return;
                $.get("/Reports/fix_br_accounts").done(function () {
                    $(container).empty();
                    if (e && e.component) e.component.refresh();
                }).fail(function (xhr) { display_error(xhr.responseText || xhr.statusText); });
            });
        });
    };

    // Moves a grid's search box to the front of its toolbar.
    window.change_search_location = function (e) {
        var items = e.toolbarOptions.items;
        var i = items.findIndex(function (x) { return x.name === "searchPanel"; });
        if (i >= 0) { var s = items.splice(i, 1)[0]; s.location = "before"; items.unshift(s); }
    };

    // bill_summary_combined serves every grid that names it: the other reports' sums of the selected rows (report 9) here, the
    // journal entry's items (masters.js) by their own names; diffSummary* are filled by onContentReady.
    var doc_summary_combined = window.bill_summary_combined;
    window.bill_summary_combined = function (options) {
        var field = { SelectedRowsSummary: "amount", SelectedRowsSummary_net: "net_total" }[options.name];
        if (!field) return doc_summary_combined && doc_summary_combined(options);
        if (options.summaryProcess === "start") options.totalValue = 0;
        else if (options.summaryProcess === "calculate") {
            var grid = options.component, sel = grid.getSelectedRowKeys();
            if (!sel.length || grid.isRowSelected(options.value)) options.totalValue += toNumber(options.value[field]) || 0;
        } else if (options.summaryProcess === "finalize") options.totalValue = format(options.totalValue, true);
    };

})();
