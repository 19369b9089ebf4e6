/*
 * Row linking a p_g_id to a priv_id, with its own id.
 */
namespace PrileRex.Models;

public class PrivilegeResults
{
    public int id { get; set; }
    public int p_g_id { get; set; }
    public int priv_id { get; set; }
}
