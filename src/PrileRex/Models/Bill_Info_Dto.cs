/*
 * One line with account name, debit, credit, currency name and remarks; debit and credit are
 * non-nullable and default to zero.
 */
namespace PrileRex.Models;

public class Bill_Info_Dto
{
    public string acc_name { get; set; }
    public decimal debit { get; set; }
    public decimal credit { get; set; }
    public string curr_name { get; set; }
    public string remarks { get; set; }
}
