// The shell's client script for the accounts tree, currencies, units, items, item prices, opening balances and vouchers screens.

// ---------------------------------------------------------------------------------------------------------------
// Common for this area's grids
function masters_ajax_error(xhr) { display_error(xhr_message(xhr)); }
function masters_json(url, body, type) {
    return $.ajax({ url: url, type: type || "POST", contentType: "application/json", data: JSON.stringify(body) })
        .fail(masters_ajax_error);
}

// ---------------------------------------------------------------------------------------------------------------
// Vouchers list (Docs/Index)
function docs_index_grid(sel, t, canDelete) {
    var buttons = [{ hint: "تعديل", icon: "edit", onClick: function (e) { docs_open(e.row.data); } }];
    if (canDelete) buttons.push({ hint: "حذف", icon: "trash", onClick: function (e) { docs_delete(e.row.data, e.component); } });
    var cols = [
        { dataField: "p_ref_no", caption: t == -2 ? "رقم القيد" : "رقم السند", dataType: "number" },
        { dataField: "p_date", caption: "التاريخ", dataType: "date", format: "yyyy-MM-dd" }];
    if (t != -2) cols.push({ dataField: "doc_type", caption: "نوع السند" }, { dataField: "cash_name", caption: "الصندوق / البنك" },
        { dataField: "pay_type", caption: "نوع الدفع" });
    cols.push({ dataField: "p_amount", caption: "المبلغ", dataType: "number", customizeText: num_format },
        { dataField: "curr_name", caption: "العملة" }, { dataField: "cc_cus_name", caption: "مركز التكلفة", visible: t != -2 },
        { dataField: "p_remarks", caption: "البيان" }, { type: "buttons", width: 90, buttons: buttons });
    return $(sel).dxDataGrid({
        dataSource: DevExpress.data.AspNet.createStore({ key: "p_id", loadUrl: "/Docs/Get", loadParams: { tr_type: t } }),
        remoteOperations: true, showBorders: true, showRowLines: true, columnAutoWidth: true, rtlEnabled: true,
        paging: { pageSize: 20 }, searchPanel: { visible: true }, headerFilter: { visible: true },
        onToolbarPreparing: onToolbarPreparing_all,
        onRowDblClick: function (e) { docs_open(e.data); },
        columns: cols
    }).dxDataGrid("instance");
}
function docs_type_of(row) { return row.bill_id == -2 ? -2 : row.tr_type; }
function docs_open(row) { loadPartial("/Docs/Edit?id=" + row.p_id + "&t=" + docs_type_of(row)); }
function docs_delete(row, grid) {
    DevExpress.ui.dialog.confirm("حذف السند رقم " + row.p_ref_no + "؟", "حذف").done(function (ok) {
        if (!ok) return;
        masters_json("/Docs/Delete", { p_id: row.p_id, bill_id: row.bill_id, tr_type: docs_type_of(row) == -2 ? 0 : row.tr_type, comp_id: row.comp_id })
            .done(function () { if (grid) grid.refresh(); });
    });
}

// ---------------------------------------------------------------------------------------------------------------
// Voucher editor (Views_Docs_Edit): receipts 5, payments 6, journal entries -2. Lines live in tr_p_temps for the session.
function doc_form() { var f = $("#billForm"); return f.length ? f.dxForm("instance") : null; }
function doc_data() { var f = doc_form(); return f ? f.option("formData") : {}; }
function doc_tr_type() { return parseInt($("#hf_tr_type_").val() || "0", 10); }
function doc_grid() { var g = $("#grid"); return g.length ? g.dxDataGrid("instance") : null; }
function doc_date_text(d) {
    if (!d) return null;
    if (typeof d === "string") return d.substring(0, 10);
    return DevExpress.localization.formatDate(d, "yyyy-MM-dd");
}
// The header values every line carries to Docs/InsertItem and Docs/UpdateItem.
function doc_line(values) {
    var h = doc_data(), t = doc_tr_type();
    return $.extend({}, values, {
        p_id: h.p_id || 0, p_curr_id: h.p_curr_id, bill_id: h.bill_id, tr_type: t == -2 ? 0 : (h.tr_type || t),
        cash_id: h.cash_id, p_date: doc_date_text(h.p_date), no_: values.no_ || 0
    });
}

var customTranStore = new DevExpress.data.CustomStore({
    key: "no_",
    load: function () {
        return $.getJSON("/Docs/GetItems", { tr_type: doc_tr_type() }).then(function (r) { return r.data || r; });
    },
    insert: function (values) {
        return masters_json("/Docs/InsertItem", doc_line(values));
    },
    update: function (key, values) {
        return masters_json("/Docs/UpdateItem", doc_line($.extend({}, values, { no_: key })));
    },
    remove: function (key) {
        return masters_json("/Docs/DeleteItem", { id: key, p_id: doc_data().p_id || 0, tr_type: doc_tr_type() });
    }
});

// Opening balances: the fund lookup takes no typed names.
function onFundCreating(e) { e.customItem = null; }

function onFormReady(e) { doc_summary_bar(); }

function onRowInserting_doc(e) {
    if (e.data.cus_id == null) { e.cancel = true; display_error("الرجاء اختيار الحساب"); return; }
    if (doc_tr_type() != -2 && !(e.data.amount > 0)) { e.cancel = true; display_error("الرجاء إدخال المبلغ"); }
}
function onRowUpdating_doc(e) {
    // UpdateItem takes the whole line, not only the changed fields.
    e.newData = $.extend({}, e.oldData, e.newData);
    if (doc_tr_type() == -2) {
        if (e.newData.cr_amount > 0 && e.newData.db_amount > 0) {
            var changed = e.newData.cr_amount !== e.oldData.cr_amount ? "db_amount" : "cr_amount";
            e.newData[changed] = 0;
        }
    }
}
function onInitNewRow_doc(e) {
    var h = doc_data();
    e.data.curr_id = h.p_curr_id != null ? h.p_curr_id : 0;
    if (doc_tr_type() == -2) { e.data.cr_amount = 0; e.data.db_amount = 0; }
}
function onRowInserted_grid(e) { doc_summary_bar(); }
function onRowUpdated_grid(e) { doc_summary_bar(); }
function onEditorPreparing_doc(e) {
    if (e.parentType !== "dataRow") return;
    // In a journal entry a line is either a debit or a credit: entering one clears the other.
    if (e.dataField === "cr_amount" || e.dataField === "db_amount") {
        var other = e.dataField === "cr_amount" ? "db_amount" : "cr_amount";
        var prev = e.editorOptions.onValueChanged;
        e.editorOptions.onValueChanged = function (a) {
            prev && prev(a);
            // Only when the other is set: setting a cell redraws an edit form, which loses a click on its Save.
            if (a.value > 0 && Number(e.component.cellValue(e.row.rowIndex, other))) e.component.cellValue(e.row.rowIndex, other, 0);
        };
    }
}
// Receipt/payment total: the lines' amounts at the voucher's rate.
function bill_det_summary_doc(options) {
    if (options.name !== "SelectedRowsSummary") return;
    if (options.summaryProcess === "start") options.totalValue = 0;
    else if (options.summaryProcess === "calculate") options.totalValue += Number(options.value.amount || 0);
    else if (options.summaryProcess === "finalize") {
        options.totalValue = "الإجمالي: " + num_format({ value: options.totalValue });
        doc_summary_bar();
    }
}
// Journal entry: debit and credit totals and their difference.
function bill_summary_combined(options) {
    if (options.summaryProcess === "start") { options.totalValue = 0; options._s = 0; }
    else if (options.summaryProcess === "calculate") {
        var v = options.value;
        if (options.name === "SelectedRowsSummary_cr") options.totalValue += Number(v.cr_amount || 0);
        else if (options.name === "SelectedRowsSummary_db") options.totalValue += Number(v.db_amount || 0);
        else if (options.name === "SelectedRowsSummary_doc_net") options.totalValue += Number(v.cr_amount || 0) - Number(v.db_amount || 0);
    } else if (options.summaryProcess === "finalize") {
        if (options.name === "SelectedRowsSummary_doc_net") options.totalValue = options.totalValue === 0 ? "متزن" : "الفرق: " + num_format({ value: options.totalValue });
        else if (options.name === "SelectedRowsSummary_curr") options.totalValue = "";
        else options.totalValue = num_format({ value: options.totalValue });
        doc_summary_bar();
    }
}
// The voucher's total (p_amount/p_amount2 on the form, which the save checks) and the bar under the grid.
function doc_summary_bar() {
    var g = doc_grid(), f = doc_form();
    if (!g || !f) return;
    // The summary runs while the rows load: the bar waits for them.
    var ds = g.getDataSource();
    if (ds && ds.isLoading()) { setTimeout(doc_summary_bar, 50); return; }
    var rows = ds ? ds.items() : [];
    var cr = 0, db = 0, amt = 0;
    rows.forEach(function (r) { cr += Number(r.cr_amount || 0); db += Number(r.db_amount || 0); amt += Number(r.amount || 0); });
    var h = f.option("formData");
    if (doc_tr_type() == -2) { h.p_amount = cr; h.p_amount2 = db; }
    else { h.p_amount = amt; h.p_amount2 = amt; }
    $("#customSummaryBar").text(doc_tr_type() == -2
        ? "مدين: " + num_format({ value: cr }) + " — دائن: " + num_format({ value: db })
        : "إجمالي السند: " + num_format({ value: amt }));
}

// Header changes: the session's lines follow the header (Docs/refresh_doc_grid).
function doc_refresh_lines(change_doc_type) {
    var h = doc_data();
    if (!h || h.bill_id == null) return $.Deferred().resolve().promise();
    var body = { bill_id: h.bill_id, tr_type: h.tr_type || 0, p_id: h.p_id || 0, p_date: doc_date_text(h.p_date), p_curr_id: h.p_curr_id, cash_id: h.cash_id };
    if (change_doc_type != null) body.change_doc_type = change_doc_type;
    return masters_json("/Docs/refresh_doc_grid", body).done(function (r) {
        if (r && r.v1 != null) h.p_id = r.v1;
        var g = doc_grid(); if (g) g.refresh();
    });
}
function onCurr_DateChanged(e) { if (e.event || e.previousValue !== undefined) doc_refresh_lines(); }
function onDocCashChanged(e) {
    var h = doc_data();
    if (!h.p_id) {
        $.post("/Docs/UpdateDocNo", { tr_id_: 0, tr_type_: h.tr_type, cash_id_: e.value, comp_id_: h.comp_id || 0 })
            .done(function (r) { if (r && r.v1 && r.v2) doc_form().updateData("p_ref_no", parseInt(r.v2, 10)); })
            .fail(masters_ajax_error);
    } else doc_refresh_lines();
}
function onDocTypeChanged(e) {
    if (e.previousValue == null || e.value === e.previousValue) return;
    var h = doc_data();
    // A new voucher is opened afresh under the other type (its number and columns depend on it);
    // a saved one keeps its number and its lines take the new type's sign.
    if (!h.p_id) { loadPartial("/Docs/Edit?id=0&t=" + e.value); return; }
    $("#hf_tr_type_").val(e.value);
    doc_refresh_lines(0);
}
function onPayChanged(e) {
    var g = doc_grid(), cheque = e.value == 1;
    if (g) { g.columnOption("cheque_no", "visible", cheque); g.columnOption("cheque_date", "visible", cheque); }
    var f = doc_form();
    if (f && f.itemOption("cash_item")) f.itemOption("cash_item", "label", { text: cheque || e.value > 0 ? "حساب البنك" : "حساب الصندوق" });
}

// Save and delete of the voucher (TopButton's "حفظ" and "حذف" call bill_save()/delete_bill(); on the voucher editor these
// clicks are taken here, before the bill editors' handlers).
function doc_is_editor() { return $("#EditForm").length && /\/Docs\/Edit/i.test($("#EditForm").attr("action") || "") && $("#billForm").length; }
function doc_save() {
    var g = doc_grid(), f = doc_form();
    var pending = g && g.hasEditData() ? g.saveEditData() : $.Deferred().resolve().promise();
    return $.when(pending).then(function () {
        doc_summary_bar();
        var v = f.validate();
        if (v && !v.isValid) { display_error("الرجاء إكمال البيانات المطلوبة"); return; }
        var h = f.option("formData"), fd = new FormData();
        Object.keys(h).forEach(function (k) {
            var x = h[k];
            if (x === null || x === undefined) return;
            if (k === "p_date") x = doc_date_text(x);
            fd.append(k, x);
        });
        if (doc_tr_type() == -2) { fd.set("bill_id", -2); }
        fd.append("BillTransactionsJson", JSON.stringify(g ? g.getDataSource().items() : []));
        var token = $("#EditForm input[name=__RequestVerificationToken]").val();
        if (token) fd.append("__RequestVerificationToken", token);
        return fetch("/Docs/Edit", { method: "POST", body: fd, headers: { "X-Requested-With": "XMLHttpRequest" } })
            .then(function (r) {
                var path = new URL(r.url).pathname + new URL(r.url).search;
                if (r.ok && !/\/Docs\/Edit(\/|$)/i.test(new URL(r.url).pathname)) { loadPartial(path); return; }
                if (r.ok) { DevExpress.ui.notify({ message: "تم الحفظ", type: "success", displayTime: 2000 }); loadPartial(path); return; }
                return r.text().then(function (t) {
                    var m = t; try { var j = JSON.parse(t); m = j.r || j.e || t; } catch (x) { }
                    display_error(m);
                });
            })
            .catch(function (x) { display_error(x.message); });
    });
}
function doc_delete() {
    var h = doc_data();
    if (!h.p_id) return;
    DevExpress.ui.dialog.confirm("حذف السند؟", "حذف").done(function (ok) {
        if (!ok) return;
        masters_json("/Docs/Delete", { p_id: h.p_id, bill_id: h.bill_id, tr_type: h.tr_type || 0, comp_id: h.comp_id })
            .done(function (r) { if (r && r.success) loadPartial(r.success); });
    });
}
document.addEventListener("click", function (ev) {
    if (!doc_is_editor()) return;
    var b = ev.target.closest && ev.target.closest("#btn_save, #btn_delete");
    if (!b || !b.closest("#top-button-container")) return;
    ev.stopPropagation(); ev.preventDefault();
    if (b.id === "btn_save") doc_save(); else doc_delete();
}, true);

// ---------------------------------------------------------------------------------------------------------------
// Screens that start with a company (#companyBox, which the item-group popup also reads) and load its grid below.
function masters_company_screen(sel, container, urlOf) {
    $(sel).attr("id", "companyBox");
    $("#companyBox").dxSelectBox({
        dataSource: DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/Items/LoadComps" }),
        valueExpr: "id", displayExpr: "name", rtlEnabled: true,
        onValueChanged: function (e) { if (e.value != null) loadPartial(urlOf(e.value), false, container); }
    });
    var box = $("#companyBox").dxSelectBox("instance");
    box.getDataSource().load().done(function (items) { if (items.length && box.option("value") == null) box.option("value", items[0].id); });
}
function masters_comp_id() { var c = $("#companyBox"); return c.length ? c.dxSelectBox("instance").option("value") : 0; }

// ---------------------------------------------------------------------------------------------------------------
// Chart of accounts / cost centres (AccountsTree/_ItemsTree)
function accounts_tree(sel, comp_id, table_id, perm) {
    var post = function (url, values) { return $.post(url, { key: 0, values: JSON.stringify(values) }).fail(masters_ajax_error); };
    var store = new DevExpress.data.CustomStore({
        key: "id_tree",
        load: function () {
            return $.getJSON("/AccountsTree/GetAccounts", { comp_id: comp_id, table_id: table_id }).then(function (r) { return r.data || r; });
        },
        insert: function (v) { return post("/AccountsTree/InsertItem", v); },
        update: function (key, v) { return post("/AccountsTree/UpdateItem", v); },
        remove: function (key) {
            var r = tree.getNodeByKey(key).data;
            return masters_json("/AccountsTree/DeleteItem", { table_id: table_id, comp_id: comp_id, acc_type: r.acc_type, id: r.id });
        }
    });
    var editable = function (e) { return e.row.data.admin != 1 && !(e.row.data.id < 0); };
    var cols = [
        { dataField: "acc_name", caption: "الإسم", validationRules: [{ type: "required" }] },
        { dataField: "acc_no_ref", caption: "الرقم", allowEditing: false },
        { dataField: "acc_type", caption: "النوع", lookup: { dataSource: [{ id: 0, name: "مجموعة" }, { id: 1, name: "حساب" }], valueExpr: "id", displayExpr: "name" } },
        { dataField: "parent_id", caption: "الأب", visible: false,
          lookup: { dataSource: DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/AccountsTree/LoadAccountTree", loadParams: { comp_id: comp_id, table_id: table_id } }), valueExpr: "id", displayExpr: "name" } }];
    if (table_id == 1) cols.push({ dataField: "phone", caption: "الهاتف" }, { dataField: "email", caption: "البريد" },
        { dataField: "address", caption: "العنوان" }, { dataField: "vat_no", caption: "الرقم الضريبي" }, { dataField: "cr_no", caption: "السجل التجاري" });
    cols.push({ type: "buttons", buttons: [
        { name: "add", visible: function (e) { return perm.add && e.row.data.acc_type == 0; } },
        { name: "edit", visible: function (e) { return perm.edit && editable(e); } },
        { name: "delete", visible: function (e) { return perm.delete && editable(e) && !e.row.node.hasChildren; } }] });
    var tree = $(sel).dxTreeList({
        dataSource: store, keyExpr: "id_tree", parentIdExpr: "parent_id_tree", rootValue: "-1",
        showBorders: true, showRowLines: true, columnAutoWidth: true, rtlEnabled: true, searchPanel: { visible: true },
        editing: { mode: "popup", allowAdding: perm.add, allowUpdating: perm.edit, allowDeleting: perm.delete, useIcons: true,
            popup: { title: table_id == 1 ? "حساب" : "مركز تكلفة", showTitle: true, width: 700, height: "auto" },
            form: { colCount: 2, items: ["acc_name", "acc_type", "parent_id"].concat(table_id == 1 ? ["phone", "email", "address", "vat_no", "cr_no"] : []) } },
        columns: cols,
        onInitNewRow: function (e) {
            var parent = e.data.parent_id_tree && e.data.parent_id_tree != "-1" ? parseInt(String(e.data.parent_id_tree).split("_")[0], 10) : null;
            $.extend(e.data, { acc_type: 1, parent_id: parent, table_id: table_id, comp_id: comp_id, admin: 0 });
        },
        onRowInserting: function (e) {
            $.extend(e.data, { table_id: table_id, comp_id: comp_id });
            if (e.data.parent_id == null) {
                if (e.data.acc_type == 1) { e.cancel = true; display_error("الرجاء اختيار المجموعة"); }
                else e.data.parent_id = 0;
            }
        },
        // a top-level row is loaded with parent null: UpdateItem reads its parent 0, as InsertItem stored it
        onRowUpdating: function (e) { e.newData = $.extend({}, e.oldData, e.newData); if (e.newData.parent_id == null) e.newData.parent_id = 0; },
        onToolbarPreparing: onToolbarPreparing_all
    }).dxTreeList("instance");
    return tree;
}

// ---------------------------------------------------------------------------------------------------------------
// Items (Items/_ItemsGrid): item groups popup, defaults of a new item, the units of an item.
function onToolbarPreparing_popup_item_type(e) {
    onToolbarPreparing_all(e);
    e.toolbarOptions.items.unshift({
        location: "before", widget: "dxButton",
        options: { icon: "folder", text: "مجموعات الأصناف", onClick: show_item_groups }
    });
}
function show_item_groups() {
    var body = { id: 0, popup_title: "مجموعات الأصناف", popup_placeholder: "اسم المجموعة", add_title: "ادخل اسم المجموعة",
        add_error: "الاسم غير صحيح", input_type: "text", controller: "Items", table: "item_type", tr_type: 42, max_qty: 999999999,
        def_input: "", Visible_grid: true, col_caption: "المجموعة" };
    masters_json("/bills3/LoadPopupContent", body).done(function (html) {
        var c = $("#item_groups_popup_container");
        if (!c.length) c = $("<div id='item_groups_popup_container'></div>").appendTo("#spa-container");
        c.html(html);
        setTimeout(function () { var p = $("#popup_add_item_type").dxPopup("instance"); if (p) p.show(); }, 0);
    });
}
function onInitNewRow_item(e) {
    $.extend(e.data, { comp_id: masters_comp_id(), is_active: 1, o_qty: 0, o_cost: 0, u_val: 1,
        o_date: DevExpress.localization.formatDate(new Date(), "yyyy-MM-dd") });
}
function ItemUnitsTemplate(container, options) {
    if (!options.data || !options.data.id) return;
    $("<a href='#' class='small'>الوحدات</a>").on("click", function (ev) {
        ev.preventDefault();
        masters_json("/Items/LoadUnitItemPopup", { item_id: options.data.id, unit_id: options.data.unit_id, comp_id: masters_comp_id() })
            .done(function (html) {
                var c = $("#unit_items_popup_container");
                if (!c.length) c = $("<div id='unit_items_popup_container'></div>").appendTo("#spa-container");
                c.html(html);
            });
    }).appendTo(container);
}
function unit_items_popup(sel, item_id, comp_id) {
    var grid_id = "unit_items_grid";
    $(sel).dxPopup({
        title: "وحدات الصنف", width: 700, height: "auto", visible: true, showCloseButton: true, rtlEnabled: true,
        contentTemplate: function () {
            return $("<div id='" + grid_id + "'>").dxDataGrid({
                dataSource: DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/Items/GetUnitItems", loadParams: { item_id: item_id },
                    insertUrl: "/Items/InsertUnitItem", updateUrl: "/Items/UpdateUnitItem", deleteUrl: "/Items/DeleteUnitItem",
                    onAjaxError: function (x) { } }),
                showBorders: true, rtlEnabled: true,
                editing: { mode: "row", allowAdding: true, allowUpdating: true, allowDeleting: true, useIcons: true },
                onInitNewRow: function (e) { e.data.item_id = item_id; e.data.u_val = 1; },
                onRowInserting: function (e) { e.data.item_id = item_id; },
                columns: [
                    { dataField: "unit_id", caption: "الوحدة", validationRules: [{ type: "required" }],
                      lookup: { dataSource: DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/Bills/LoadUnits" }), valueExpr: "id", displayExpr: "name" } },
                    { dataField: "u_val", caption: "العبوة", dataType: "number", validationRules: [{ type: "required" }] },
                    { dataField: "barcode", caption: "باركود" }]
            });
        }
    });
}

// ---------------------------------------------------------------------------------------------------------------
// Branches (warehouses) of a company (Items/_BranchesGrid), kept by UsersController.
function branches_grid(sel, comp_id, perm) {
    return $(sel).dxDataGrid({
        dataSource: DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/Users/GetBranches", loadParams: { comp_id: comp_id },
            insertUrl: "/Users/InsertBranch", updateUrl: "/Users/UpdateBranch" }),
        showBorders: true, showRowLines: true, columnAutoWidth: true, rtlEnabled: true, searchPanel: { visible: true },
        editing: { mode: "row", allowAdding: perm.add, allowUpdating: perm.edit, useIcons: true },
        onInitNewRow: function (e) { e.data.comp_id = comp_id; e.data.is_active = 1; },
        onRowInserting: function (e) { e.data.comp_id = comp_id; },
        onRowUpdating: onRowUpdating_all,
        onToolbarPreparing: onToolbarPreparing_all,
        columns: [{ dataField: "id", caption: "#", allowEditing: false, width: 60 },
            { dataField: "name", caption: "الإسم", validationRules: [{ type: "required" }] },
            { dataField: "address", caption: "العنوان" }, { dataField: "gsm", caption: "الهاتف" },
            { dataField: "is_active", caption: "مفعل", dataType: "boolean",
              calculateCellValue: function (r) { return r.is_active == 1; }, setCellValue: function (n, v) { n.is_active = v ? 1 : 0; } }]
    }).dxDataGrid("instance");
}

// ---------------------------------------------------------------------------------------------------------------
// Item prices (ItemPrice/_ItemsGrid): one price per item, unit and currency; the history of a price as detail.
function item_price_grid(sel, comp_id, perm) {
    return $(sel).dxDataGrid({
        dataSource: DevExpress.data.AspNet.createStore({ key: ["item_id", "unit_id", "curr_id"], loadUrl: "/ItemPrice/GetItems",
            loadParams: { comp_id: comp_id }, insertUrl: "/ItemPrice/InsertPrice", updateUrl: "/ItemPrice/UpdatePrice",
            // UpdatePrice binds an int key that it does not use (the row is named by its values): not the composite key.
            onBeforeSend: function (op, s) { if (op === "update") s.data.key = 0; } }),
        showBorders: true, showRowLines: true, columnAutoWidth: true, rtlEnabled: true, searchPanel: { visible: true },
        paging: { pageSize: 20 },
        editing: { mode: "row", allowAdding: perm.add, allowUpdating: perm.edit, useIcons: true },
        onInitNewRow: function (e) { e.data.curr_id = 0; e.data.date_ = DevExpress.localization.formatDate(new Date(), "yyyy-MM-dd"); },
        onRowUpdating: onRowUpdating_all,
        onToolbarPreparing: onToolbarPreparing_all,
        onEditorPreparing: function (e) {
            if (e.parentType === "dataRow" && ["item_id", "unit_id", "curr_id"].indexOf(e.dataField) >= 0 && !e.row.isNewRow) e.editorOptions.readOnly = true;
        },
        columns: [
            { dataField: "item_id", caption: "الصنف", validationRules: [{ type: "required" }],
              lookup: { dataSource: DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/Items/LoadItemsByComp", loadParams: { comp_id: comp_id } }), valueExpr: "id", displayExpr: "name" } },
            { dataField: "unit_id", caption: "الوحدة", validationRules: [{ type: "required" }],
              lookup: { dataSource: DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/Bills/LoadUnits" }), valueExpr: "id", displayExpr: "name" } },
            { dataField: "curr_id", caption: "العملة", validationRules: [{ type: "required" }],
              lookup: { dataSource: DevExpress.data.AspNet.createStore({ key: "id", loadUrl: "/Bills/LoadCurrency" }), valueExpr: "id", displayExpr: "name" } },
            { dataField: "sls_u_price", caption: "سعر البيع", dataType: "number", customizeText: num_format, validationRules: [{ type: "required" }] },
            { dataField: "cost_price", caption: "التكلفة", dataType: "number", customizeText: num_format, allowEditing: false },
            { dataField: "date_", caption: "التاريخ", dataType: "date", format: "yyyy-MM-dd" }],
        masterDetail: { enabled: true, template: function (c, o) {
            $("<div>").dxDataGrid({
                dataSource: DevExpress.data.AspNet.createStore({ key: "date_", loadUrl: "/ItemPrice/GetDetails", loadParams: { item_id: o.data.item_id, curr_id: o.data.curr_id } }),
                showBorders: true, rtlEnabled: true,
                columns: [{ dataField: "date_", caption: "التاريخ", dataType: "date", format: "yyyy-MM-dd" },
                    { dataField: "sls_u_price", caption: "السعر", dataType: "number", customizeText: num_format }]
            }).appendTo(c);
        } }
    }).dxDataGrid("instance");
}
