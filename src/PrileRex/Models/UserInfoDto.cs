/*
 * Session context: company, user and branch ids plus the session id string.
 */
namespace PrileRex.Models;

public class UserInfoDto
{
    public int comp_id { get; set; }
    public int user_id { get; set; }
    public int br_id { get; set; }
    public string session_id { get; set; }
}
