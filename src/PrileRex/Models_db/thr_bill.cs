/*
 * Entity row tying a user and a session id to a JSON string, a bill id and a timestamp; file_name
 * is an int.
 */
using System;

namespace PrileRex.Models_db;

public partial class thr_bill
{
    public int id { get; set; }

    public int? user_id { get; set; }

    public string? session_id { get; set; }

    public int? file_name { get; set; }

    public string? json_ { get; set; }

    public int? bill_id { get; set; }

    public DateTime? date_ { get; set; }
}
