/*
 * Minimal customer body: an optional name and an optional parent id.
 */
namespace PrileRex.Models;

public class CustomerDto
{
    public string? name { get; set; }
    public int? parent_id { get; set; }
}
