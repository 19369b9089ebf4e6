/*
 * Entity row with an id, an optional name and an optional date.
 */
using System;

namespace PrileRex.Models_db;

public partial class session_id
{
    public int id { get; set; }

    public string? name { get; set; }

    public DateOnly? date_ { get; set; }
}
