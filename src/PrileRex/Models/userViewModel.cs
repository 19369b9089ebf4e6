/*
 * User form model with login name and pw, contact details, all_br and admin_br, a branch, and a
 * role id with its name. Its strings are declared without a question mark but get no initial
 * value, so an unset one is null.
 */
namespace PrileRex.Models;

public class userViewModel
{
    public int id { get; set; }
    public string name { get; set; }
    public string username { get; set; }
    public string pw { get; set; }
    public string desc_ { get; set; }
    public int? all_br { get; set; }
    public int? admin_br { get; set; }
    public string gsm { get; set; }
    public string phone { get; set; }
    public string address { get; set; }
    public string email { get; set; }
    public DateOnly? date_ { get; set; }
    public int? is_active { get; set; }
    public int? br_id { get; set; }
    public int? role_id { get; set; }
    public string role_name { get; set; }
    public int? comp_id { get; set; }
}
