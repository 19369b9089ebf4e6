// The page shell's client script: loads each screen's partial view into #spa-content and keeps the
// browser history, plus the helpers that the views share.
(function () {
    window.loadPartial = function (url, push, container) {
        if (!url) return;
        var target = $(container || "#spa-content");
        return $.ajax({ url: url, type: "GET", cache: false, headers: { "X-Requested-With": "XMLHttpRequest" } })
            .done(function (data, status, xhr) {
                if (data && data.IsAjaxCall && data.Code === 403) { display_error(data.Message || "غير مصرح"); return; }
                if (typeof data === "string" && data.indexOf('id="login-form"') >= 0) { window.location = "/Account/Login"; return; }
                target.html(data);
                if (push !== false && !container) history.pushState({ url: url }, "", "/Home/Default?p=" + encodeURIComponent(url));
                if (!container) localStorage.setItem("last_spa", "/Home/Default?p=" + encodeURIComponent(url));
            })
            .fail(function (xhr) { display_error(xhr.responseText || xhr.statusText); });
    };
    window.spa_link = function (url) { loadPartial(url); return false; };
    window.spa_back = function () { history.back(); };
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

    window.display_error = function (message) {
        DevExpress.ui.notify({ message: String(message).substring(0, 500), type: "error", displayTime: 4000 });
    };
    window.clear_error = function () { $(".dx-toast-wrapper").remove(); };
})();
