/*
 * Row type whose columns are all nullable, so any field, status included, can be null and must be
 * checked before use.
 */
namespace PrileRex.Models_db;

public partial class act_req
{
    public string? imei { get; set; }

    public string? aid { get; set; }

    public string? name { get; set; }

    public string? phone { get; set; }

    public string? country { get; set; }

    public string? email { get; set; }

    public int? status { get; set; }

    public string? date_ { get; set; }

    public string? reply { get; set; }

    public string? user_reply { get; set; }

    public string? reply_from { get; set; }
}
