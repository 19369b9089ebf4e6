/*
 * Wraps one decimal Value, which is zero unless set.
 */
namespace PrileRex.Models;

public class TaxResult
{
    public decimal Value { get; set; }
}
