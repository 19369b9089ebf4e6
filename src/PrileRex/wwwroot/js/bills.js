// The shell's client script for the bill editors (Bills, Bills2, Bills3): line grid, lookups, totals and toolbar actions.
// The editors (Views_Bills_Edit, Views_Bills2_Edit, Views_Bills3_Edit) hold the header form #billForm, the lines grid #grid
// and the hidden settings #hf_conf_<key>; the lines live in items_temp on the server and go through Bills/GetItems,
// InsertItem, UpdateItem and DeleteItem.
(function () {
    // ---------- helpers ----------
    function bill_form() { var el = $("#billForm"); return el.length ? el.dxForm("instance") : null; }
    function bill_data() { var f = bill_form(); return f ? f.option("formData") || {} : {}; }
    function bill_grid() { var el = $("#grid"); return el.length && el.data("dxDataGrid") ? el.dxDataGrid("instance") : null; }
    function bill_tr_type() { return parseInt(bill_data().tr_type, 10) || 0; }
    function bill_ctrl() {
        var t = bill_tr_type();
        return [7, 71, 8, 9].indexOf(t) >= 0 ? "Bills2" : [41, 42].indexOf(t) >= 0 ? "Bills3" : "Bills";
    }
    function bill_date_str(v) {
        if (v === null || v === undefined || v === "") return null;
        if (typeof v === "string") return v.substring(0, 10);
        var d = new Date(v);
        return d.getFullYear() + "-" + ("0" + (d.getMonth() + 1)).slice(-2) + "-" + ("0" + d.getDate()).slice(-2);
    }
    function bill_num(v) { var n = parseFloat(v); return isNaN(n) ? 0 : n; }
    function bill_round(v) { return Math.round(v * 100000) / 100000; }
    function bill_post(url, body) {
        return $.ajax({ url: url, method: "POST", contentType: "application/json", data: JSON.stringify(body) });
    }
    window.bill_form = bill_form;
    window.bill_grid = bill_grid;

    // A line as Items_TempDto: the row's fields and the bill's (the bill_* strings are required by the action).
    function bill_dto(row) {
        var d = bill_data();
        var dto = $.extend({}, row);
        dto.qty = row.qty === undefined || row.qty === null ? null : bill_num(row.qty);
        dto.item_price = bill_num(row.item_price);
        dto.item_total = bill_num(row.item_total);
        dto.item_date = bill_date_str(row.item_date);
        dto.tr_type = bill_tr_type();
        dto.bill_tr_type = bill_tr_type();
        dto.bill_date = bill_date_str(d.date_) || "";
        dto.bill_curr_id = String(d.curr_id || 0);
        dto.bill_br_id = String(d.br_id || d.br_id1 || 0);
        dto.bill_is_back = parseInt(d.is_back, 10) || 0;
        dto.bill_b_tr_id = parseInt(d.b_tr_id, 10) || 0;
        dto.bill_curr_price = bill_num(d.curr_price) || 1;
        dto.unit_name = bill_unit_names[row.unit_id] || row.unit_name;
        dto.bill_id = parseInt(d.id, 10) || 0;
        dto.bill_adj_id = parseInt(d.adj_id, 10) || 0;
        delete dto.__KEY__;
        return dto;
    }

    // The grid row that holds an editor (for editor events, which carry no row).
    function bill_row_of(args) {
        var grid = bill_grid();
        if (!grid || !args || !args.element) return null;
        var tr = $(args.element).closest("tr.dx-row")[0];
        var rows = grid.getVisibleRows();
        for (var i = 0; i < rows.length; i++) {
            var el = grid.getRowElement(i);
            if (el && $(el).filter(function () { return this === tr; }).length) return { grid: grid, rowIndex: i, row: rows[i] };
        }
        return null;
    }
    function bill_set(ctx, field, value) { ctx.grid.cellValue(ctx.rowIndex, field, value); }
    function bill_get(ctx, field) { return ctx.grid.cellValue(ctx.rowIndex, field); }

    // ---------- stores and lookups ----------
    window.customItemStore = new DevExpress.data.CustomStore({
        key: "no_",
        load: function () {
            var d = bill_data();
            return $.getJSON("/Bills/GetItems", { tr_type: bill_tr_type(), curr_price: bill_num(d.curr_price), bill_id: d.id || 0, b_tr_id: d.b_tr_id || 0 })
                .then(function (r) { return r && r.data ? r.data : (Array.isArray(r) ? r : []); },
                      function (xhr) { return $.Deferred().reject(xhr_message(xhr)).promise(); });
        },
        insert: function (values) {
            return bill_post("/Bills/InsertItem", bill_dto(values))
                .then(null, function (xhr) { var m = xhr_message(xhr); display_error(m); return $.Deferred().reject(m).promise(); });
        },
        update: function (key, values) {
            return bill_post("/Bills/UpdateItem", bill_dto($.extend({}, values, { no_: key })))
                .then(null, function (xhr) { var m = xhr_message(xhr); display_error(m); return $.Deferred().reject(m).promise(); });
        },
        remove: function (key) {
            var d = bill_data();
            return bill_post("/Bills/DeleteItem", { id: key, tr_type: bill_tr_type(), p_id: d.id || 0 })
                .then(null, function (xhr) { var m = xhr_message(xhr); display_error(m); return $.Deferred().reject(m).promise(); });
        }
    });

    var bill_units_cache = {}, bill_unit_names = {};
    function bill_units_store(item_id) {
        item_id = parseInt(item_id, 10) || 0;
        if (!bill_units_cache[item_id]) {
            bill_units_cache[item_id] = new DevExpress.data.CustomStore({
                key: "id", loadMode: "raw",
                load: function () { return $.getJSON("/Bills/LoadUnitsByItem", { itemId: item_id }).then(function (r) { return Array.isArray(r) ? r : []; }); }
            });
        }
        return bill_units_cache[item_id];
    }
    window.getUnitsByItem = function (options) {
        return { store: bill_units_store(options && options.data ? options.data.item_id : 0) };
    };

    var bill_items_store = DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/Bills/LoadItems" });
    window.getItemLookup = function (options) {
        return options && options.data ? { store: bill_items_store, paginate: true, pageSize: 50 } : { store: bill_items_store };
    };

    window.getDatesByItem = function (options) {
        var d = bill_data();
        var item_id = options && options.data ? options.data.item_id || 0 : 0;
        return {
            store: new DevExpress.data.CustomStore({
                key: "item_date", loadMode: "raw",
                load: function () { return $.getJSON("/Bills/LoadDatesByItem", { item_id: item_id, br_id: d.br_id || 0, tr_type: bill_tr_type() }); }
            })
        };
    };

    // Price, tax and stock of an item in a unit for this bill (Bills/GetAvailableQty: [price, store qty, …, tax_id, …]).
    function bill_item_info(item_id, unit_name) {
        var d = bill_data();
        return $.getJSON("/Bills/GetAvailableQty", {
            item_id_: item_id, unit_name_: unit_name || "", curr_name_: d.curr_id || 0, tr_type_: bill_tr_type(),
            is_back_: d.is_back || 0, branch_id_: d.br_id || d.br_id1 || 0, b_tr_id: d.b_tr_id || 0,
            bill_date_: bill_date_str(d.date_) || "", end_date_flag: false, tr_id_: d.id || 0, item_qty_: 0
        });
    }
    function bill_fill_price(ctx, item_id, unit_name) {
        bill_unit_names[bill_get(ctx, "unit_id")] = unit_name;
        return bill_item_info(item_id, unit_name).done(function (r) {
            if (!Array.isArray(r)) return;
            var price = bill_num(r[0]);
            var qty = bill_num(bill_get(ctx, "qty")) || 1;
            bill_set(ctx, "qty", qty);
            bill_set(ctx, "item_price", price);
            bill_set(ctx, "item_total", bill_round(qty * price));
            if (r[3] && !bill_get(ctx, "tax_id") && ctx.grid.columnOption("tax_id")) bill_set(ctx, "tax_id", parseInt(r[3], 10));
            bill_show_summary();
        });
    }

    // ---------- grid handlers ----------
    window.setItemValue = function (newData, value, currentRowData) {
        newData.item_id = value;
        if (currentRowData && currentRowData.item_id !== value) newData.unit_id = null;
    };

    window.onItemChanged = function (args) {
        var ctx = bill_row_of(args);
        if (!ctx) return;
        var item_id = args.value;
        if (bill_get(ctx, "item_id") !== item_id) bill_set(ctx, "item_id", item_id);
        if (!item_id) return;
        bill_units_store(item_id).load().done(function (units) {
            if (!units || !units.length) { display_error("لا توجد وحدات لهذا الصنف"); return; }
            var cur = bill_get(ctx, "unit_id");
            var unit = units.filter(function (u) { return u.id === cur; })[0] || units[0];
            bill_set(ctx, "unit_id", unit.id);
            bill_fill_price(ctx, item_id, unit.name);
        });
    };

    window.onUnitChanged = function (args) {
        var ctx = bill_row_of(args);
        if (!ctx) return;
        if (bill_get(ctx, "unit_id") !== args.value) bill_set(ctx, "unit_id", args.value);
        var item_id = bill_get(ctx, "item_id");
        var unit = args.component.option("selectedItem");
        if (item_id && unit) bill_fill_price(ctx, item_id, unit.name);
    };

    window.onBarcodeChanged = function (args) {
        var ctx = bill_row_of(args);
        var barcode = args.component.option("text") || args.component.option("value");
        if (!ctx || !barcode) return;
        var d = bill_data();
        bill_post("/Bills/get_item_id", { barcode: String(barcode), comp_id: String(d.comp_id || ""), tr_type: bill_tr_type() })
            .done(function (r) {
                if (!Array.isArray(r) || !r[0]) { display_error("الباركود غير موجود"); return; }
                bill_set(ctx, "barcode", String(barcode));
                bill_set(ctx, "item_id", parseInt(r[0], 10));
                bill_set(ctx, "unit_id", parseInt(r[4], 10));
                bill_fill_price(ctx, r[0], r[5]);
            })
            .fail(function (xhr) { display_error(xhr_message(xhr)); });
    };

    window.onItem_dateChanged = function (args) {
        var ctx = bill_row_of(args);
        if (ctx) bill_set(ctx, "item_date", args.value);
    };

    // Quantity, price and total recompute one another as they are typed.
    window.onEditorPreparing = function (e) {
        if (e.parentType !== "dataRow") return;
        var f = e.dataField;
        if (f === "qty" || f === "item_price" || f === "item_total") {
            var rowIndex = e.row.rowIndex, grid = e.component;
            e.editorOptions.onValueChanged = function (args) {
                e.setValue(args.value);
                var qty = bill_num(f === "qty" ? args.value : grid.cellValue(rowIndex, "qty"));
                var price = bill_num(f === "item_price" ? args.value : grid.cellValue(rowIndex, "item_price"));
                if (f === "item_total") { if (qty) grid.cellValue(rowIndex, "item_price", bill_round(bill_num(args.value) / qty)); }
                else grid.cellValue(rowIndex, "item_total", bill_round(qty * price));
                bill_show_summary();
            };
        }
    };

    window.onRowInserting_grid = function (e) {
        e.data.item_total = bill_round(bill_num(e.data.qty) * bill_num(e.data.item_price));
    };
    window.onRowUpdating_grid = function (e) {
        e.newData = $.extend({}, e.oldData, e.newData);
        e.newData.item_total = bill_round(bill_num(e.newData.qty) * bill_num(e.newData.item_price));
    };
    window.onBillItemRowValidating = function (e) {
        var row = $.extend({}, e.oldData, e.newData);
        if (e.newData && Object.keys(e.newData).length && (!row.item_id || !row.unit_id)) {
            e.isValid = false;
            e.errorText = "الرجاء اختيار الصنف والوحدة";
        }
    };
    window.onRowInserted = function () { bill_show_summary(); };
    window.onRowRemoving = function () { };
    window.addSingleNewRow = function () { var g = bill_grid(); if (g) g.addRow(); };
    window.onCustomDeleteClick = function (e) { e.component.deleteRow(e.row.rowIndex); };
    window.onCustomHelpClick = function (e) {
        var row = e.row && e.row.data;
        if (!row || !row.item_id) return;
        bill_units_store(row.item_id).load().done(function (units) {
            var unit = (units || []).filter(function (u) { return u.id === row.unit_id; })[0] || (units || [])[0];
            bill_item_info(row.item_id, unit ? unit.name : "").done(function (r) {
                if (Array.isArray(r)) DevExpress.ui.notify({ message: "الكمية المتوفرة: " + r[1] + " — السعر: " + r[0], type: "info", displayTime: 4000 });
            });
        });
    };
    // Existing lines show their names even before the lookups have loaded.
    window.onCellPrepared = function (e) {
        if (e.rowType !== "data" || !e.data) return;
        if (e.column.dataField === "item_id" && !e.text && e.data.item_name) $(e.cellElement).text(e.data.item_name);
        if (e.column.dataField === "unit_id" && !e.text && e.data.unit_name) $(e.cellElement).text(e.data.unit_name);
    };
    window.onCellClick = function () { };
    window.OnRowPrepared = function () { };
    window.onEditorPrepared = function () { };
    window.onEditingStart = function (e) {
        // Counting differences (71) come from the counts and are not typed.
        if (bill_tr_type() === 71) e.cancel = true;
    };
    window.onKeyDown_edit = function () { };

    // A new item typed into the item box: Bills/AddNewItem asks for its group, Bills/SaveItem adds it.
    window.onItemCreating = function (e) {
        var dfd = $.Deferred();
        e.customItem = dfd.promise();
        window.onItemSaved = function (id, name) {
            $("#itemPopup").dxPopup("instance").hide();
            bill_items_store = DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/Bills/LoadItems" });
            dfd.resolve({ id: id, name: name });
        };
        $.get("/Bills/AddNewItem", { name: e.text, parent_id: 0 }).done(function (html) {
            bill_popup_host().html(html);
            $("#itemPopup").dxPopup("instance").show();
        }).fail(function (xhr) { dfd.reject(); display_error(xhr_message(xhr)); });
    };

    function bill_popup_host() {
        var h = $("#bill_popup_host");
        if (!h.length) h = $('<div id="bill_popup_host"></div>').appendTo("#spa-container");
        return h;
    }

    // ---------- totals ----------
    // The grid's custom total: the sum of the lines, then the bill's summary bar.
    window.bill_det_summary = function (options) {
        if (options.summaryProcess === "start") options.totalValue = 0;
        else if (options.summaryProcess === "calculate") options.totalValue += bill_num(options.value && options.value.item_total);
        else if (options.summaryProcess === "finalize") setTimeout(bill_show_summary, 0);
    };

    function bill_totals() {
        var grid = bill_grid(), d = bill_data();
        var total = 0, tax = 0;
        if (grid) grid.getVisibleRows().forEach(function (r) {
            if (r.rowType !== "data" || r.removed) return;
            total += bill_num(r.data.qty) * bill_num(r.data.item_price);
            tax += bill_num(r.data.t_val);
        });
        var disc = bill_num(d.d_val);
        if (parseInt(d.discount_id, 10) === 0) disc = total * disc / 100;
        var cost2 = bill_num(d.cost1) + bill_num(d.cost2) + bill_num(d.cost3);
        var net = total - disc + tax + cost2;
        return { total: bill_round(total), tax: bill_round(tax), disc: bill_round(disc), cost2: bill_round(cost2), net: bill_round(net), paid: bill_num(d.paid_amount) };
    }
    window.bill_totals = bill_totals;

    function bill_fmt(v) { return Number(v || 0).toLocaleString("en-US", { maximumFractionDigits: 5 }); }
    function bill_show_summary() {
        var t = bill_totals();
        $("#customSummaryBar").html(
            "<span class='mx-2'>الإجمالي: <b id='sum_total'>" + bill_fmt(t.total) + "</b></span>" +
            "<span class='mx-2'>الخصم: <b id='sum_disc'>" + bill_fmt(t.disc) + "</b></span>" +
            "<span class='mx-2'>الضريبة: <b id='sum_tax'>" + bill_fmt(t.tax) + "</b></span>" +
            "<span class='mx-2'>الرسوم: <b id='sum_cost2'>" + bill_fmt(t.cost2) + "</b></span>" +
            "<span class='mx-2'>الصافي: <b id='sum_net'>" + bill_fmt(t.net) + "</b></span>");
        $("#remain_Container").text("المتبقي: " + bill_fmt(bill_round(t.net - t.paid)));
        var f = bill_form(), d = bill_data();
        if (f && (d.amount !== t.net || d.tax_amount !== t.tax || d.d_amount !== t.disc)) {
            d.amount = t.net; d.tax_amount = t.tax; d.d_amount = t.disc;
        }
    }
    window.bill_show_summary = bill_show_summary;

    // The header's discount, fees or paid amount changed (or a line was saved): spread the discount and fees over the
    // lines (Bills/UpdateBillTotal) and show the totals again.
    window.discount_bill = function () {
        var d = bill_data();
        bill_show_summary();
        if (!bill_form()) return;
        $.post("/Bills/UpdateBillTotal", {
            d_val_: String(bill_num(d.d_val)), cost2_: String(bill_num(d.cost2)), curr_id_: String(d.curr_id || 0),
            discount_id_: String(d.discount_id === null || d.discount_id === undefined ? 1 : d.discount_id),
            bill_no_: String(parseInt(d.is_back, 10) === 1 ? d.b_tr_id || 0 : 0)
        });
    };

    // ---------- header handlers ----------
    // A new production order taken from a design (?r=) opens with the design set: its factor and components.
    window.onFormReady = function () { bill_show_summary(); if (!bill_data().id) bill3_factor(); };
    window.onStatusChanged = function () { bill_show_summary(); };
    window.onAdjTypeChanged = function () { bill_show_summary(); };
    window.onCusSelectInit = function () { };
    window.onSelectBoxValueChanged = function (e) {
        var btn = e.component.getButton && e.component.getButton("account_btn");
        if (btn) btn.option("visible", !!e.value);
    };
    window.onCustomAccountButtonClick = function () {
        var d = bill_data();
        if (d.cus_id) loadPartial("/reports/loadCustomer_Details_list?t=1&id=" + d.cus_id);
    };
    // A new account typed into the account box: Bills/AddCustomer shows _AddCustomerPartial, Bills/SaveCustomer adds it.
    window.onCustomCreating = function (e) {
        var dfd = $.Deferred();
        e.customItem = dfd.promise();
        window.onCustomerSaved = function (id, name) { dfd.resolve({ id: id, name: name }); };
        var parent = bill_tr_type() === 2 ? 221 : 123;
        $.get("/Bills/AddCustomer", { name: e.text, parent_id: parent }).done(function (html) {
            bill_popup_host().html(html);
        }).fail(function (xhr) { dfd.reject(); display_error(xhr_message(xhr)); });
    };

    // Currency or date changed: the rate of that day (Bills/get_curr_price, which also rescales the lines).
    window.onCurr_Bill_Changed = function () {
        var f = bill_form(), d = bill_data();
        if (!f || !d.curr_id || !d.date_) return;
        bill_post("/Bills/get_curr_price", { tr_type: bill_tr_type(), curr_id: d.curr_id, date_: bill_date_str(d.date_), p_id: d.id || 0 })
            .done(function (rate) { d.curr_price = rate; var g = bill_grid(); if (g) g.refresh(); })
            .fail(function (xhr) { display_error(xhr_message(xhr)); });
    };

    // Store changed: the stock balances of that store (Bills/UpdateItemsQty) and, for a new sale or purchase, its next number.
    window.onBranchChanged = function (e) {
        var d = bill_data();
        if (!d.br_id || !e.value) return;
        $.post("/Bills/UpdateItemsQty?" + $.param({
            tr_id_: d.id || 0, b_tr_id_: d.b_tr_id || 0, tr_type_: bill_tr_type(), is_back_: d.is_back || 0,
            br_id_: e.value, comp_id_: d.comp_id || 0, bill_date_: bill_date_str(d.date_) || ""
        })).done(function (r) {
            var f = bill_form();
            if (r && r.doc_no_bills && !d.id && f) f.updateData("bill_no2", parseInt(r.doc_no_bills, 10));
        });
    };

    // ---------- validation ----------
    window.validateCusId = function (e) {
        var d = bill_data();
        return !!e.value || ((bill_tr_type() === 1 || bill_tr_type() === 2) && parseInt(d.bill_type, 10) === 1);
    };
    window.validateTo_br_id = function () {
        var d = bill_data();
        return !d.to_br_id || d.to_br_id !== d.br_id;
    };
    window.validateAdjId = function (e) { return e.value !== null && e.value !== undefined; };
    window.validate_paid_amount = function (e) { return bill_num(e.value) >= 0; };
    window.validatePrice = function (e) { return bill_num(e.value) > 0; };

    // ---------- toolbar ----------
    // Save: the pending lines first, then the header form to <controller>/Edit. A redirect (the licence gate's activation
    // screen, or Bills3's list) is loaded into the shell; a JSON answer opens its url.
    window.bill_save = async function () {
        var grid = bill_grid(), f = bill_form();
        if (!f) return;
        if (grid && grid.hasEditData && grid.hasEditData()) {
            try { await grid.saveEditData(); } catch (err) { return; }
            if (grid.hasEditData()) return;
        }
        var v = f.validate();
        if (v && v.isValid === false) { display_error("الرجاء استكمال البيانات المطلوبة"); return; }
        bill_show_summary();
        var d = bill_data(), body = new URLSearchParams();
        Object.keys(d).forEach(function (k) {
            var val = d[k];
            if (val === null || val === undefined || typeof val === "object" && !(val instanceof Date)) return;
            body.append(k, val instanceof Date ? bill_date_str(val) : typeof val === "boolean" ? (val ? 1 : 0) : val);
        });
        var rows = grid ? grid.getVisibleRows().filter(function (r) { return r.rowType === "data"; }).map(function (r) { return bill_dto(r.data); }) : [];
        body.append("BillTransactionsJson", JSON.stringify(rows));
        var r = new URLSearchParams(location.search.indexOf("p=") >= 0 ? decodeURIComponent(location.search.split("p=")[1]).split("?")[1] || "" : "").get("r");
        if (r) body.append("r", r);
        var token = $("#EditForm input[name=__RequestVerificationToken]").val();
        if (token) body.append("__RequestVerificationToken", token);
        var res = await fetch("/" + bill_ctrl() + "/Edit", { method: "POST", body: body, headers: { "X-Requested-With": "XMLHttpRequest" } });
        if (res.redirected) { var u = new URL(res.url); loadPartial(u.pathname + u.search); return; }
        var text = await res.text(), json = null;
        try { json = JSON.parse(text); } catch (err) { }
        if (!res.ok) { display_error(json && (json.message || json.error_mess) || text || res.statusText); return; }
        DevExpress.ui.notify({ message: "تم الحفظ", type: "success", displayTime: 2000 });
        if (json && (json.url || json.redirectUrl)) loadPartial(json.url || json.redirectUrl);
    };

    window.delete_bill = function () {
        var d = bill_data();
        if (!d.id) return;
        DevExpress.ui.dialog.confirm("هل تريد حذف المستند؟", "حذف").done(function (ok) {
            if (!ok) return;
            bill_post("/" + bill_ctrl() + "/Delete", d.id).done(function (r) {
                loadPartial(r && r.redirectUrl ? r.redirectUrl : "/" + bill_ctrl() + "/Load?t=" + bill_tr_type());
            }).fail(function (xhr) { display_error(xhr_message(xhr)); });
        });
    };

    // The voucher editor (Docs) shares this toolbar: its header has p_id and bill_id (-3 receipt or payment, -2 journal).
    window.print_bill = function () {
        var d = bill_data(), doc = d.p_id !== undefined;
        if (!(doc ? d.p_id : d.id)) { display_error("احفظ المستند أولاً"); return; }
        if (doc) { window.open("/Pdf/GenerateDoc?" + $.param({ p_tr_id: d.p_id, comp_id: d.comp_id, user_id: d.user_id, tr_type: d.tr_type || 0, bill_id: d.bill_id, bill_no2: d.p_ref_no }), "_blank"); return; }
        window.open("/Pdf/GenerateInvoice?" + $.param({ p_tr_id: d.id, comp_id: d.comp_id ?? "", user_id: d.user_id ?? "", tr_type: bill_tr_type(), bill_no2: d.bill_no2 || "" }), "_blank");
    };

    // Offer (8, 9) → a new sale or purchase prefilled from it; sale or purchase (1, 2) → its return on the same screen.
    window.return_bill2 = function () {
        var d = bill_data(), t = bill_tr_type();
        if (t === 8 || t === 9) { loadPartial("/Bills/Edit/0?t=" + (t === 8 ? 1 : 2) + "&r=" + d.id); return; }
        var f = bill_form();
        if (!f || !d.id) return;
        f.updateData({ is_back: 1, b_tr_id: d.id, id: 0 });
        $("#bill_title").text($("#bill_title").text() + " (مرتجع)");
    };

    function bill3_request() {
        var d = bill_data();
        return { tr_type_: bill_tr_type(), id_: d.id || 0, comp_id_: d.comp_id || 0, item_id_: d.item_id || 0, unit_id_: d.unit_id || 0,
                 bill_no2_: d.order_id || 0, qty_: bill_num(d.qty), status_: d.status || 0, br_id_: d.br_id1 || null };
    }
    function bill_reload() { loadPartial("/" + bill_ctrl() + "/Edit/" + (bill_data().id || 0) + "?t=" + bill_tr_type(), false); }

    // Production order: start (materials supplied) and finish.
    window.start_bill = function () {
        bill_post("/Bills3/start_bill", bill3_request()).done(function (r) {
            if (r === 0) bill_reload();
            else if (r > 0) bill_post("/Bills3/LoadPopupAlert", { tr_type: bill_tr_type(), title: "بدء الإنتاج", message: "لم يتم توريد كل المواد (" + r + ")" })
                .done(function (html) { bill_popup_host().html(html); });
            else display_error("لا يمكن بدء الأمر");
        }).fail(function (xhr) { display_error(xhr_message(xhr)); });
    };
    window.finish_bill = function () {
        bill_post("/Bills3/finish_bill", bill3_request()).done(function (r) {
            if (r === 0) bill_reload(); else display_error("لا يمكن إنهاء الأمر");
        }).fail(function (xhr) { display_error(xhr_message(xhr)); });
    };
    window.refresh_cost = function () {
        bill_post("/Bills3/refresh_cost", bill3_request()).done(function (r) {
            if (r === 0) { DevExpress.ui.notify({ message: "تم تحديث التكلفة", type: "success", displayTime: 2000 }); var g = bill_grid(); if (g) g.refresh(); }
            else display_error("فشل تحديث التكلفة");
        }).fail(function (xhr) { display_error(xhr_message(xhr)); });
    };

    // Production order header: the factor and costs of the design for the product, unit and quantity (Bills3/get_bills3_factor_qty).
    function bill3_factor() {
        var d = bill_data(), f = bill_form();
        if (bill_tr_type() !== 42 || !f || !d.item_id || !d.unit_id || !d.order_id) return;
        bill_post("/Bills3/get_bills3_factor_qty", bill3_request()).done(function (r) {
            if (r) f.updateData({ factor_qty: r.factor_qty, cost1: r.cost1, cost2: r.cost2, cost3: r.cost3, cost_t: r.cost_t });
            var g = bill_grid(); if (g) g.refresh();
        }).fail(function (xhr) { display_error(xhr_message(xhr)); });
    }
    window.onItemChanged_form = function (e) {
        var f = bill_form();
        if (!f || !e.value) return;
        var unitBox = f.getEditor("unit_id");
        bill_units_store(e.value).load().done(function (units) {
            if (unitBox) { unitBox.option("dataSource", units); if (units && units.length) unitBox.option("value", units[0].id); }
            bill3_factor();
        });
    };
    window.onUnitChanged_form = function () { bill3_factor(); };
    window.onQtyChanged_form = function () { bill3_factor(); };
    window.onOrderChanged_form = function () { bill3_factor(); };
    // Design (41): its direct, overhead and other costs count in the totals.
    window.refresh_gv_41 = bill_show_summary;

    // Stock count (7): fill the sheet with the store's balances.
    window.add_inv_items = function () {
        var d = bill_data(), f = bill_form();
        var br = f && f.getEditor("br_id");
        bill_post("/Bills2/add_inv_items", { tr_type: bill_tr_type(), tr_id: d.id || 0, br_name: br ? br.option("text") : "", date_: bill_date_str(d.date_), br_id: d.br_id || 0 })
            .done(function () { var g = bill_grid(); if (g) g.refresh(); })
            .fail(function (xhr) { display_error(xhr_message(xhr)); });
    };
    // Count differences (71): the two count sheets chosen fill the differences.
    window.onINVChanged = function () {
        var d = bill_data();
        if (bill_tr_type() !== 71 || !d.f_inv_no || !d.t_inv_no || !d.br_id || d.id) return;
        bill_post("/Bills2/add_inv_post_items", { tr_type: 71, br_id: d.br_id, f_inv_no: d.f_inv_no, t_inv_no: d.t_inv_no })
            .done(function () { var g = bill_grid(); if (g) g.refresh(); })
            .fail(function (xhr) { display_error(xhr_message(xhr)); });
    };
    // Count differences (71): post them as stock adjustments (bills of type 4).
    window.post_inv = function () {
        var d = bill_data(), f = bill_form();
        var br = f && f.getEditor("br_id");
        bill_post("/Bills2/post_inv", { tr_type: 71, tr_id: d.id || 0, br_name: br ? br.option("text") : "", date_: bill_date_str(d.date_), br_id: d.br_id || 0, f_inv_no: d.f_inv_no || 0, t_inv_no: d.t_inv_no || 0 })
            .done(function (r) { if (r && r.redirectUrl) loadPartial(r.redirectUrl); })
            .fail(function (xhr) { display_error(xhr_message(xhr)); });
    };

    // The bill's postings (Bills/GetTransactions) in a popup.
    window.showBillTransactionsPopup = function () {
        var d = bill_data(), doc = d.p_id !== undefined;
        if (!(doc ? d.p_id : d.id)) { display_error("احفظ المستند أولاً"); return; }
        $.getJSON(doc ? "/Bills/GetTransactions_doc" : "/Bills/GetTransactions", doc ? { p_id: d.p_id, tr_type: d.tr_type || 0 } : { bill_id: d.id }).done(function (rows) {
            var data = rows && rows.data ? rows.data : rows;
            $("#transactionsPopup").dxPopup({
                title: "القيود", showTitle: true, width: "70%", height: "auto", rtlEnabled: true, visible: true, showCloseButton: true,
                contentTemplate: function () { return $("<div>").dxDataGrid({ dataSource: Array.isArray(data) ? data : [], columnAutoWidth: true, showBorders: true, rtlEnabled: true }); }
            });
        }).fail(function (xhr) { display_error(xhr_message(xhr)); });
    };

    // Currency rates of the bill (Bills/LoadCurrPriceGrid → _CurrPricePopup, whose rows save through Bills/UpdateCurrPrice).
    window.show_Popup_Curr_Price = function () {
        var d = bill_data();
        $.get("/Bills/LoadCurrPriceGrid", { tr_type: bill_tr_type(), bill_id: d.id || 0, user_id: d.user_id || 0, p_id: d.id || 0,
            date_: bill_date_str(d.date_) || "", curr_id: d.curr_id || 0, curr_price: bill_num(d.curr_price) })
            .done(function (html) {
                bill_popup_host().html(html);
                $(function () { $("#popup_curr_list").dxPopup("instance").show(); });
            }).fail(function (xhr) { display_error(xhr_message(xhr)); });
    };
    window.curr_price_refresh = function () { var g = bill_grid(); if (g) g.refresh(); };

    // The information popup of the top buttons.
    window.bill_info_showing = function () {
        var d = bill_data();
        $("#infoPopup_content").html(
            "<div>الرقم: <b>" + (d.bill_no2 || "") + "</b></div>" +
            "<div>التاريخ: <b>" + (bill_date_str(d.date_) || "") + "</b></div>" +
            "<div>المستخدم: <b>" + (d.user_id ?? "") + "</b></div>" +
            "<div>الصافي: <b>" + bill_fmt(bill_totals().net) + "</b></div>");
    };
})();
