/*
 * Row type that links to a user through user and user_id; every timestamp except created_at is
 * nullable, so null means no value was recorded.
 */
namespace PrileRex.Models_db;

public partial class api_token
{
    public long id { get; set; }

    public int user_id { get; set; }

    public string? name { get; set; }

    public string token_hash { get; set; }

    public DateTime created_at { get; set; }

    public DateTime? last_used_at { get; set; }

    public DateTime? expires_at { get; set; }

    public DateTime? revoked_at { get; set; }

    public string? ip_address { get; set; }

    public string? user_agent { get; set; }

    public virtual user user { get; set; }
}
