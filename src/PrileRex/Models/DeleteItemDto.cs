/*
 * Request body holding only the no_ key of a row.
 */
namespace PrileRex.Models;

public class DeleteItemDto
{
    public int no_ { get; set; }
}
