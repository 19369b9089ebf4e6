/*
 * Row type in which every column, id included, is nullable; date_ holds a date only, with no time.
 */
using System;

namespace PrileRex.Models_db;

public partial class app_notif
{
    public int? id { get; set; }

    public int? app_id { get; set; }

    public string? ver { get; set; }

    public string? url { get; set; }

    public string? remarks { get; set; }

    public int? action_type { get; set; }

    public string? action_det { get; set; }

    public DateOnly? date_ { get; set; }
}
