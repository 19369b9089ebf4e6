// The shell's client script for the helpers the views share (number formats, grid defaults, validation, dates).
(function () {
    // Numbers: thousands separated, at most `digits` decimals, trailing zeros dropped (ExternalService.format_number;
    // the server rounds to at least 5 places, fun.get_web_conf2("round")).
    function to_number(v) {
        if (v === null || v === undefined || v === "") return null;
        var n = typeof v === "number" ? v : parseFloat(String(v).replace(/,/g, ""));
        return isNaN(n) ? null : n;
    }
    function fmt(v, min, max) {
        var n = to_number(v);
        if (n === null) return v === null || v === undefined ? "" : String(v);
        return n.toLocaleString("en-US", { minimumFractionDigits: min, maximumFractionDigits: max });
    }

    // Column CustomizeText: {value, valueText} → text.
    window.num_format = function (cellInfo) { return fmt(cellInfo ? cellInfo.value : null, 0, 5); };
    // Summary CustomizeText: the total alone, formatted as the cells are.
    window.num_format_sum = function (itemInfo) { return fmt(itemInfo ? itemInfo.value : null, 0, 5); };
    // Print_pdf.num_format2: two decimals, an exact ".00" dropped, zero as "".
    window.num_format2 = function (v) {
        var n = to_number(v);
        if (n === null) return "";
        var s = fmt(Math.round(n * 100) / 100, 2, 2).replace(".00", "");
        return s !== "0" ? s : "";
    };
    // Fixed two decimals (totals and differences of the accounting reports).
    window.num_format_fix_2 = function (v) { return fmt(v, 2, 2); };

    // Update actions read every field of the row from `values` (e.g. CurrencyController.UpdateCurrency reads id,
    // name, code_name, fils_name), while the grid sends only the changed ones: send the whole row.
    window.onRowUpdating_all = function (e) {
        e.newData = $.extend({}, e.oldData, e.newData);
    };

    // In the grids' edit forms Enter moves to the next field, and on the last field saves.
    window.onEditorPreparing_keyboard_form = function (e) {
        if (e.parentType !== "dataRow") return;
        var prev = e.editorOptions.onKeyDown;
        e.editorOptions.onKeyDown = function (args) {
            if (prev) prev(args);
            var ev = args.event;
            if (!ev || ev.key !== "Enter" || ev.isDefaultPrevented()) return;
            var form = $(ev.target).closest(".dx-form, .dx-datagrid-rowsview");
            var inputs = form.find("input:visible:not([readonly]):not([type=hidden]), textarea:visible:not([readonly])");
            var i = inputs.index(ev.target);
            ev.preventDefault();
            if (i >= 0 && i < inputs.length - 1) inputs.eq(i + 1).focus();
            else { ev.target.blur(); e.component.saveEditData(); }
        };
    };

    // The grids' common toolbar: PDF and Excel export titled by the screen's hidden #title_, and a refresh button.
    window.onToolbarPreparing_all = function (e) {
        var grid = e.component;
        var title = function () { return $.trim($("#title_").text()) || document.title; };
        e.toolbarOptions.items.unshift(
            { widget: "dxButton", location: "before", options: { text: "PDF", icon: "pdffile", stylingMode: "outlined", type: "danger", onClick: function () { exportDataGridToPdf(grid, title()); } } },
            { widget: "dxButton", location: "before", options: { text: "Excel", icon: "xlsxfile", stylingMode: "outlined", type: "success", onClick: function () { exportGridToExcelAndOpen(grid, title()); } } },
            { widget: "dxButton", location: "after", options: { icon: "refresh", hint: "تحديث", onClick: function () { grid.refresh(); } } }
        );
    };

    // Select boxes search their list (the store sends searchExpr/searchValue to the Load actions).
    // A query parameter of the page: of the shell's own URL, or of the screen loaded in it (?p=/Opening/Load?t=-1&r=…).
    window.getQueryParam = function (name) {
        var q = new URLSearchParams(window.location.search), inner = q.get("p");
        if (q.has(name) || !inner || inner.indexOf("?") < 0) return q.get(name);
        return new URLSearchParams(inner.substring(inner.indexOf("?") + 1)).get(name);
    };

    window.onSelectBoxInit = function (e) {
        var c = e.component;
        // A grid lookup's editor gets its displayExpr as a function, which a server filter cannot name.
        var d = c.option("displayExpr");
        c.option({ searchEnabled: true, searchExpr: typeof d === "string" ? d : "name", searchMode: "contains", searchTimeout: 300 });
    };

    // ExternalService.ApplyRequired on form items: a value must be chosen; 0 and negative ids are real ids
    // (the default currency is 0, the cash accounts are negative).
    window.validateRequiredId = function (e) {
        var v = e.value;
        return v !== null && v !== undefined && !(typeof v === "number" && isNaN(v)) && String(v).trim() !== "";
    };

    // The editor that opens a document, by its transaction type (the controllers' Edit actions accept these types).
    function edit_url(tr_type, id) {
        var t = parseInt(tr_type, 10);
        if ([1, 2, 11, 21, 211, 3, 31, 4].indexOf(t) >= 0) return "/Bills/Edit/" + id + "?t=" + t;
        if ([7, 8, 9, 71].indexOf(t) >= 0) return "/Bills2/Edit/" + id + "?t=" + t;
        if ([41, 42].indexOf(t) >= 0) return "/Bills3/Edit/" + id + "?t=" + t;
        if ([5, 6, -2].indexOf(t) >= 0) return "/Docs/Edit/" + id + "?t=" + t;
        return null;
    }
    // Report cell template: the document number as a link to the document (a bill by bill_id, a voucher or
    // journal by its header id org_p_id); other rows as plain text.
    function row_url(d) {
        var t = d.bill_tr_type != null && d.bill_tr_type !== 0 ? d.bill_tr_type : d.tr_type;
        var id = d.bill_id > 0 ? d.bill_id : d.org_p_id;
        return id != null && id !== 0 ? edit_url(t, id) : null;
    }
    window.billNoTemplate = function (container, options) {
        var text = options.displayValue != null ? options.displayValue : options.value;
        var url = text != null && text !== "" ? row_url(options.data || {}) : null;
        if (!url) { $(container).text(text == null ? "" : text); return; }
        $("<a>").attr("href", "javascript:void(0)").text(text).on("click", function () { spa_link(url); }).appendTo(container);
    };
    // A double-click on a movement row (item balances, other reports 2, 13 and 15) opens its document, as the number's link does.
    window.RowDblClick = function (e) { var url = e.rowType === "data" && row_url(e.data || {}); if (url) spa_link(url); };

    // The value of the date box whose element id is given, as a local yyyy-MM-dd, or "%" (no date) as the
    // report actions expect.
    window.getDateBoxValueAsLocalString = function (id) {
        var el = $("#" + id);
        var box = el.length && el.data("dxDateBox") ? el.dxDateBox("instance") : null;
        var v = box ? box.option("value") : null;
        if (v === null || v === undefined || v === "") return "%";
        var d = v instanceof Date ? v : new Date(v);
        if (isNaN(d.getTime())) return "%";
        var p = function (n) { return (n < 10 ? "0" : "") + n; };
        return d.getFullYear() + "-" + p(d.getMonth() + 1) + "-" + p(d.getDate());
    };

    // The report toolbars' period (#f_date, #t_date): the start may not come after the end.
    window.validateDates = function () {
        var f = getDateBoxValueAsLocalString("f_date"), t = getDateBoxValueAsLocalString("t_date");
        if (f !== "%" && t !== "%" && f > t) {
            display_error("تاريخ البداية بعد تاريخ النهاية");
            return false;
        }
        clear_error();
        return true;
    };

    // ExternalService.get_header: the report title with its period.
    window.get_header = function (name_, f_date_, t_date_) {
        var s = name_ || "";
        if (f_date_ && f_date_ !== "%") s += " من تاريخ " + f_date_;
        if (t_date_ && t_date_ !== "%") s += " إلى تاريخ " + t_date_;
        return s;
    };

    // A report's toolbar values (items [{id, type}] by element id), kept in sessionStorage for the screen's URL
    // so that going back to it shows the same choices; restore returns false when nothing was kept.
    function state_key(gridId, items) {
        return "toolbar:" + gridId + ":" + items.map(function (i) { return i.id; }).join(",") + ":" + location.search;
    }
    window.GridToolbarState = {
        save: function (gridId, items) {
            var state = {};
            items.forEach(function (i) {
                var el = $("#" + i.id);
                if (el.length && el.data(i.type)) state[i.id] = el[i.type]("instance").option("value");
            });
            sessionStorage.setItem(state_key(gridId, items), JSON.stringify(state));
        },
        restore: function (gridId, items) {
            var raw = sessionStorage.getItem(state_key(gridId, items));
            if (!raw) return false;
            var state = JSON.parse(raw);
            items.forEach(function (i) {
                var el = $("#" + i.id);
                if (!(i.id in state) || !el.length || !el.data(i.type)) return;
                var v = state[i.id];
                if (i.type === "dxDateBox" && v) v = new Date(v);
                el[i.type]("instance").option("value", v);
            });
            return true;
        }
    };

    // A short notice (the settings page's save and update messages).
    window.toast = function (message, type, displayTime) {
        DevExpress.ui.notify({ message: message, type: type || "info", displayTime: displayTime || 2000 });
    };
})();
