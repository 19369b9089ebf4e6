/*
 * Pairs an integer id with a name that starts null until assigned.
 */
namespace PrileRex.Models_db;

public partial class days_
{
    public int id { get; set; }

    public string name { get; set; } = null!;
}
