/*
 * Holds a chat room keyed by chat_room_id. created_at is a required string, but its null!
 * initializer leaves it null until set.
 */
namespace PrileRex.Models_db;

public class chat_room
{
    public int chat_room_id { get; set; }

    public string? name { get; set; }

    public int? level_ { get; set; }

    public string? last_msg { get; set; }

    public string created_at { get; set; } = null!;
}
