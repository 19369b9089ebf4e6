/*
 * Entity for a role whose is_active flag is a nullable int. The users collection lists the users
 * of this role, and role_privilege rows link the role to page privileges.
 */
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class role
{
    public int id { get; set; }

    public string? name { get; set; }

    public string? desc_ { get; set; }

    public int? is_active { get; set; }

    public string? param1 { get; set; }

    public string? param2 { get; set; }

    public virtual ICollection<role_privilege> role_privileges { get; set; } = new List<role_privilege>();

    public virtual ICollection<user> users { get; set; } = new List<user>();
}
