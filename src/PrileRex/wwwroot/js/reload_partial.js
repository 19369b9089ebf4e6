// The page shell's client script: loads each screen's partial view into #spa-container and keeps the
// browser history, plus the helpers that the views share.
(function () {
    window.loadPartial = function (url, push, container) {
        if (!url) return;
        var target = $(container || "#spa-container");
        // No cache-busting parameter: the Breadcrumb component matches the request URL against the sitemap.
        return $.ajax({ url: url, type: "GET", headers: { "X-Requested-With": "XMLHttpRequest", "Cache-Control": "no-cache" } })
            .done(function (data, status, xhr) {
                if (data && data.IsAjaxCall && data.Code === 403) { display_error(data.Message || "غير مصرح"); return; }
                if (typeof data === "string" && data.indexOf('id="login-form"') >= 0) { window.location = "/Account/Login"; return; }
                if (!container) clear_error();
                target.html(data);
                if (push !== false && !container) history.pushState({ url: url }, "", "/Home/Default?p=" + encodeURIComponent(url));
                if (!container) localStorage.setItem("last_spa", "/Home/Default?p=" + encodeURIComponent(url));
            })
            .fail(function (xhr) { display_error(xhr.responseText || xhr.statusText); });
    };
    window.spa_link = function (url) { loadPartial(url); return false; };
    window.spa_back = function () { history.back(); };
    // Every partial includes this script again: bind the page's handlers once.
    if (!window.spa_bound) {
        window.spa_bound = true;
        window.addEventListener("popstate", function (e) {
            if (e.state && e.state.url) loadPartial(e.state.url, false);
            else loadPartial("/Home/Default", false);
        });
        $(document).on("click", "a[data-spa-link]", function (e) {
            var url = $(this).attr("href") || $(this).data("url");
            if (!url || url === "#") return;
            e.preventDefault();
            loadPartial(url);
        });
    }

    // Messages go to the shell's #errorContainer (where the report screens also put their checks), or a toast.
    window.display_error = function (message) {
        var text = String(message == null ? "" : message);
        if (/^\s*</.test(text)) { var doc = new DOMParser().parseFromString(text, "text/html"); text = doc.title || doc.body.textContent.trim(); }
        text = text.substring(0, 500);
        var box = $("#errorContainer");
        if (box.length) box.empty().append($("<div class='alert alert-danger py-1 px-2 m-1'>").text(text));
        else DevExpress.ui.notify({ message: text, type: "error", displayTime: 4000 });
    };
    window.clear_error = function () { $("#errorContainer").empty(); };
    // The message of a failed request: the field the controllers answer with ({error_mess}, {r}, {message} …), else its text.
    window.xhr_message = function (xhr) {
        var j = xhr && xhr.responseJSON;
        if (typeof j === "string" && j) return j;
        if (j && typeof j === "object") {
            var m = j.error_mess || j.r || j.ok || j.message || j.error;
            if (m) return m;
            if (j.errors) return JSON.stringify(j.errors);
        }
        return (xhr && (xhr.responseText || xhr.statusText)) || "خطأ";
    };
})();

// The grids' export buttons: PDF through the server (Pdf/ExportRawDataPdf, or Pdf/ExportGroupedPdf when grouped), Excel in the browser.
(function () {
    function openPdf(url, body) {
        fetch(url, { method: "POST", headers: { "Content-Type": "application/json" }, body: JSON.stringify(body) })
            .then(function (r) { if (!r.ok) throw new Error(r.statusText); return r.blob(); })
            .then(function (b) { window.open(URL.createObjectURL(b), "_blank"); })
            .catch(function (e) { display_error(e.message); });
    }
    window.exportDataGridToPdf = function (grid, title, report_id) {
        var cols = grid.getVisibleColumns().filter(function (c) { return c.dataField && !c.command; });
        var headers = cols.map(function (c) { return { DataField: c.dataField, Caption: c.caption || c.dataField, Visible: true }; });
        var text = function (c, v) { return v == null ? "" : (c.dataType === "date" ? DevExpress.localization.formatDate(new Date(v), "dd/MM/yyyy") : String(v)); };
        var row = function (d) { var o = {}; cols.forEach(function (c) { o[c.dataField] = text(c, d[c.dataField]); }); return o; };
        var footer = cols.map(function (c) {
            var t = (grid.option("summary.totalItems") || []).filter(function (s) { return (s.column || s.showInColumn) === c.dataField; })[0];
            var v = t ? grid.getTotalSummaryValue(t.name || t.column) : null;
            return v == null ? "" : String(v);
        });
        var grouped = grid.getVisibleColumns().some(function (c) { return c.groupIndex >= 0; });
        if (grouped) {
            var rows = grid.getVisibleRows().map(function (r) {
                return r.rowType === "group" ? { __rowType: "group", __level: r.groupIndex, __text: String(r.key[r.key.length - 1]) }
                    : r.rowType === "data" ? Object.assign({ __rowType: "data" }, row(r.data)) : null;
            }).filter(Boolean);
            openPdf("/Pdf/ExportGroupedPdf", { GridTable: title, Headers: headers, Rows: rows, Footer: footer });
        } else {
            var items = grid.getDataSource().items();
            openPdf("/Pdf/ExportRawDataPdf", { GridTable: title, Headers: headers, Data: items.map(function (d) { return row(d); }), Footer: footer });
        }
    };
    window.exportGridToExcelAndOpen = function (grid, title) {
        var workbook = new ExcelJS.Workbook();
        var sheet = workbook.addWorksheet((title || "Sheet").substring(0, 31).replace(/[\\\/?*\[\]:]/g, " "));
        sheet.views = [{ rightToLeft: true }];
        DevExpress.excelExporter.exportDataGrid({ component: grid, worksheet: sheet }).then(function () {
            return workbook.xlsx.writeBuffer();
        }).then(function (buffer) {
            saveAs(new Blob([buffer], { type: "application/octet-stream" }), (title || "export") + ".xlsx");
        });
    };
})();
