/*
 * Entity with a branch link, several numeric ids kept as nullable longs, the strings otp, pk and
 * token, a timestamp and a non-nullable auto_ int. Its bills collection, which starts empty, holds
 * the bill rows that reference it.
 */
using System;
using System.Collections.Generic;

namespace PrileRex.Models_db;

public partial class z_unit
{
    public int id { get; set; }

    public int? br_id { get; set; }

    public int? env_type { get; set; }

    public long? icv { get; set; }

    public string? pih { get; set; }

    public string? serial_no { get; set; }

    public long? taxer_id { get; set; }

    public long? egs_id { get; set; }

    public long? cert_id { get; set; }

    public int? is_active { get; set; }

    public string? otp { get; set; }

    public string? pk { get; set; }

    public string? token { get; set; }

    public DateTime? date_ { get; set; }

    public string? unit_name { get; set; }

    public int auto_ { get; set; }

    public virtual ICollection<bill> bills { get; set; } = new List<bill>();

    public virtual branch? br { get; set; }
}
