/*
 * Holds a closing record: an id, a date, a decimal count and a second date now_.
 */
using System;

namespace PrileRex.Models_db;

public class closing_year
{
    public int id { get; set; }

    public DateOnly? date_ { get; set; }

    public decimal? cnt { get; set; }

    public DateOnly? now_ { get; set; }
}
