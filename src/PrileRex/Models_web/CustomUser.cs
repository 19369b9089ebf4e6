/*
 * Mutable holder of five nullable strings for a user, and any of them may be left null.
 */
namespace PrileRex.Models_web
{
    public class CustomUser
    {
        public string? Id { get; set; }
        public string? UserName { get; set; }
        public string? pw {  get; set; }
        public string? comp_id { get; set; }
        public string? br_id { get; set; }
    }
}
