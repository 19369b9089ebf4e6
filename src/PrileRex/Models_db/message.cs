/*
 * Entity row for a message in a chat room. user_name is non-nullable but starts as null until set,
 * while server_id and the reply fields are optional.
 */
namespace PrileRex.Models_db;

public partial class message
{
    public int message_id { get; set; }

    public int chat_room_id { get; set; }

    public string user_name { get; set; } = null!;

    public int user_id { get; set; }

    public string? message1 { get; set; }

    public string? created_at { get; set; }

    public int? server_id { get; set; }

    public int? reply_id { get; set; }

    public string? reply_msg { get; set; }

    public string? reply_to { get; set; }
}
