/*
 * Five non-nullable decimals: three cost parts, cost_t and factor_qty, each zero unless set.
 */
namespace PrileRex.Models;

public class FactorResult
{
    public decimal cost_t { get; set; }
    public decimal cost1 { get; set; }
    public decimal cost2 { get; set; }
    public decimal cost3 { get; set; }
    public decimal factor_qty { get; set; }
}
