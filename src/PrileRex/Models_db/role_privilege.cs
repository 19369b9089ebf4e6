/*
 * Entity joining a role to a page_privilege through the optional role_id and page_priv_id; both
 * navigation properties are nullable.
 */
namespace PrileRex.Models_db;

public partial class role_privilege
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? desc_ { get; set; }

    public int? role_id { get; set; }

    public int? page_priv_id { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual page_privilege? page_priv { get; set; }

    public virtual role? role { get; set; }
}
