/*
 * Request body for one line: type, item, unit, bill number, quantity, id, company and status, with
 * only br_id_ optional.
 */
namespace PrileRex.Models;

public class Bill3Request
{
    public int tr_type_ {get; set;}
    public int item_id_ {get; set;}
    public int unit_id_ {get; set;}
    public int bill_no2_ {get; set;}
    public decimal qty_ {get; set;}
    public int id_ {get; set;}
    public int comp_id_ {get; set;}
    public int status_ {get; set;}
    public int? br_id_ {get; set;}
}
