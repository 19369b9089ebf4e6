// The shell's client script for the Excel import and backup screens.

// Excel import (Views/Excel/Index): sends the chosen file to Excel/UploadExcel, then shows the rows left with their errors.
function excel_upload() {
    var page = $("#excel-import"), file = $("#excelFile")[0].files[0];
    if (!file) { DevExpress.ui.notify("اختر ملف Excel", "warning", 2000); return; }
    var table_id = page.data("table-id"), fd = new FormData();
    fd.append("excelFile", file);
    fd.append("table_id", table_id);
    fd.append("comp_id", page.data("comp-id"));
    $("#excelUploadBtn").prop("disabled", true);
    $.ajax({ url: "/Excel/UploadExcel", type: "POST", data: fd, processData: false, contentType: false })
        .done(function (r) {
            if (!r || r.ret === undefined) { display_error("فشل الاستيراد"); return; }
            $("#excelResult").removeClass("text-danger text-success").addClass(r.cnt > 0 ? "text-danger" : "text-success")
                .text("تم استيراد " + r.ret + " صف" + (r.cnt > 0 ? "، ولم يستورد " + r.cnt + " صف (انظر الأخطاء أدناه)" : ""));
            if (r.cnt > 0) excel_show_errors(table_id); else $("#excelErrorsCard").hide();
        })
        .fail(function (xhr) { display_error(xhr.responseText || xhr.statusText); })
        .always(function () { $("#excelUploadBtn").prop("disabled", false); $("#excelFile").val(""); });
}

// Excel/GetErrors hands the rows over once (it deletes them after reading), so the grid keeps them locally.
function excel_show_errors(table_id) {
    $.getJSON("/Excel/GetErrors", { table_id: table_id }).done(function (r) {
        var rows = (r && r.data) || [], n = table_id == 1 ? 10 : 7;
        var columns = [{ dataField: "error", caption: "الخطأ", cssClass: "text-danger fw-bold" }];
        for (var i = 1; i <= n; i++) columns.push({ dataField: "f" + i, caption: String.fromCharCode(64 + i) });
        $("#excelErrorsCard").show();
        $("#excelErrors").dxDataGrid({
            dataSource: rows, columns: columns, showBorders: true, columnAutoWidth: true, rtlEnabled: true,
            paging: { pageSize: 20 }, noDataText: "لا توجد أخطاء"
        });
    }).fail(function (xhr) { display_error(xhr.responseText || xhr.statusText); });
}

// Backup (Views/Backup/Index): Backup/SaveBackup answers with the file, which the browser saves.
function backup_save() {
    $("#backupBtn").prop("disabled", true);
    fetch("/Backup/SaveBackup", { method: "POST", headers: { "X-Requested-With": "XMLHttpRequest" } })
        .then(function (r) {
            var type = r.headers.get("Content-Type") || "";
            if (!r.ok || type.indexOf("octet-stream") < 0) throw new Error("فشل في توليد النسخة الاحتياطية");
            var cd = r.headers.get("Content-Disposition") || "", m = /filename="?([^";]+)"?/.exec(cd);
            return r.blob().then(function (b) { saveAs(b, m ? m[1] : "backup.backup"); });
        })
        .then(function () {
            $("#lastBackupDate").text(new Date().toISOString().slice(0, 10));
            DevExpress.ui.notify("تم أخذ النسخة الاحتياطية", "success", 2000);
        })
        .catch(function (e) { display_error(e.message); })
        .finally(function () { $("#backupBtn").prop("disabled", false); });
}

// Restore: sends the chosen backup file to Backup/RestoreBackup after the user confirms.
function backup_restore() {
    var file = $("#backupFile")[0].files[0];
    if (!file) { DevExpress.ui.notify("اختر ملف النسخة الاحتياطية", "warning", 2000); return; }
    DevExpress.ui.dialog.confirm("ستستبدل بيانات قاعدة البيانات الحالية بما في الملف. متابعة؟", "استعادة").done(function (ok) {
        if (!ok) return;
        var fd = new FormData();
        fd.append("backupFile", file);
        $("#restoreBtn").prop("disabled", true);
        $.ajax({ url: "/Backup/RestoreBackup", type: "POST", data: fd, processData: false, contentType: false })
            .done(function () { DevExpress.ui.notify("تمت استعادة النسخة الاحتياطية", "success", 3000); })
            .fail(function (xhr) { display_error(xhr.responseText || xhr.statusText); })
            .always(function () { $("#restoreBtn").prop("disabled", false); $("#backupFile").val(""); });
    });
}
