// Stands in for the licence server (`AppSettings:lic_url`, once http://licensing.example; DB/fun.cs). It always refuses:
// nobody is ever licensed, no key is made. Each answer has the shape fun.cs parses, so the program shows a refusal.
public static class Licence
{
    public static void Map(WebApplication app)
    {
        // check_black_list_mac → Black_MAC: cnt 1 marks the machine FAILED (set_block_status), so check_lisence stays false.
        app.MapGet("/inv/v1/black_list/{imei}/{aid}/check", (string imei) =>
            new { error = false, black_list = new[] { new { cnt = 1, t_date = "" } } });
        // check_app_notify: error true, so nothing is written to app_notif.
        app.MapGet("/inv/v1/imei/notify/{appId}", (string appId) => new { error = true, messages = Array.Empty<object>() });
        // send_request → Valid_Request: error true, the request is refused.
        app.MapPost("/inv/v1/imei/request", async (HttpRequest r) =>
        {
            var imei = r.HasFormContentType ? (await r.ReadFormAsync())["imei"].ToString() : "";
            return new { error = true, message = "refused", _users = new { imei } };
        });
        // check_activation: cnt 0 means "not activated" (it returns "0").
        app.MapGet("/inv/v1/imei/{imei}/check2", (string imei) => new { error = false, imei_cnt = new[] { new { cnt = 0, t_date = "" } } });
        // check_mac → Valid_Mac: cnt 0.
        app.MapGet("/svc3/v1/imei/{id}/check", (string id) => new { error = false, imei_cnt = new[] { new { cnt = 0 } } });
    }
}
