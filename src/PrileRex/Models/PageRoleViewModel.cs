/*
 * One page entry of a role: the page and its group by id and name, four optional integers p1 to
 * p4, and an optional role id.
 */
namespace PrileRex.Models;

public class PageRoleViewModel
{
    public int id { get; set; }
    public int p_g_id { get; set; }
    public int page_id { get; set; }
    public string page_group { get; set; }
    public string page_name { get; set; }
    public int? p1 { get; set; }
    public int? p2 { get; set; }
    public int? p3 { get; set; }
    public int? p4 { get; set; }
    public int? role_id { get; set; }
}
