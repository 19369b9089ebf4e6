/*
 * Row shape in which every field is nullable, id included; it holds two decimals, a date and
 * b_name.
 */
using System;

namespace PrileRex.Models_db;

public partial class profit_loss_vw
{
    public int? id { get; set; }

    public decimal? f3 { get; set; }

    public decimal? f4 { get; set; }

    public string? _column_ { get; set; }

    public DateOnly? date_ { get; set; }

    public string? b_name { get; set; }
}
