/*
 * Minimal item body holding just an optional name.
 */
namespace PrileRex.Models;

public class ItemDto
{
    public string? name { get; set; }
}
