/*
 * Plain row holding an integer id and an optional name.
 */
namespace PrileRex.Models_db;

public partial class account_tree_type
{
    public int id { get; set; }

    public string? name { get; set; }
}
