/*
 * Request body of integer ids and flags plus a bill date held as a string, not a parsed date.
 */
namespace PrileRex.Models;

public class BillNoRequest
{
    public int comp_id_ {get; set;}
    public int tr_type_ {get; set;}
    public int is_back_ {get; set;}
    public int br_id_ {get; set;}
    public int b_tr_id_ {get; set;}
    public string bill_date {get; set;}
}
