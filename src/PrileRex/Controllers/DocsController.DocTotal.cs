/*
 * Saves document header fields (date, currency, cash account) onto the current session's and
 * user's rows in tr_p_temps, optionally renumbering them and changing their type.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using PrileRex.Models;
using PrileRex.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using static PrileRex.Services.ExternalService;
using static PrileRex.Services.ZatcaService;
using Rectangle = System.Drawing.Rectangle;
namespace PrileRex.Controllers
{
  public partial class DocsController : mohaseb.ControlBase
  {

    private int update_doc_total(dynamic model_)
    {
      int tr_id = model_.p_id;
      DB.fun db = define_db();
      var ui = ExternalService.get_user_info();
      // Stays "0" only when reading tr_type throws; type 5 gives -1, any other value gives 1.
      String in_sign = "0";
      try
      {
        if (model_.tr_type == 5)
          in_sign = "-1";
        else
          in_sign = "1";
      }
      catch { }
      String sql = "";

      // Only rows already carrying this p_id are updated here.
      if ((int)model_.p_id > 0)
      { 
        sql = string.Format(@"update tr_p_temps set curr_price=0,p_date=date('" + ExternalService.convert_date_format((DateOnly)model_.p_date) + @"'),date_=date('" +   ExternalService.convert_date_format((DateOnly)model_.p_date) +   @"'),p_curr_id='" + sql_text(model_.p_curr_id) + @"'" + @",p_curr_price=0,curr_mod=0" + @",cash_id='" + sql_text(model_.cash_id) + @"'" +
           @"   where p_id=" + (int)model_.p_id + @" and session_id='{0}' and user_id={1}", SessionHelper.GetSessionId(), ui.user_id);
      }
      // Overwrites the statement above: every row of this session and user gets the header fields
      // plus the new p_id, tr_type and in_ sign.
      if (model_.change_doc_type != null && model_.p_id > 0)
      {
        if ((int)model_.change_doc_type == 1)
        {
          // Type change 1 takes a fresh id; otherwise the rows keep p_id.
          tr_id = int.Parse(ExternalService.get_doc_tr_id2(db));
        }

        sql = string.Format(@"update tr_p_temps set curr_price=0,p_date=date('" + ExternalService.convert_date_format((DateOnly)model_.p_date) + @"'),date_=date('" + ExternalService.convert_date_format((DateOnly)model_.p_date) + @"'),p_curr_id='" + sql_text(model_.p_curr_id) + @"'" + @",p_curr_price=0,curr_mod=0" + @",cash_id='" + sql_text(model_.cash_id) + @"'" + @"   , p_id="+ tr_id+  @",tr_type="+ (int)model_.tr_type +  @",in_="+ in_sign +
           @" where session_id='{0}' and user_id={1}", SessionHelper.GetSessionId(), ui.user_id);

      }

      db.excute_query_update_del(sql);
      // The caller receives the fresh id when one was assigned.
      return tr_id;
    }

    private static string sql_text(object value)
    {
      // Doubling quotes lets the value sit inside a quoted SQL literal, e.g. a'b becomes a''b;
      // null becomes empty.
      return (value?.ToString() ?? "").Replace("'", "''");
    }

  }

}
