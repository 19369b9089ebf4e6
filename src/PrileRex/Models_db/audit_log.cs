/*
 * Row type for change records; its string columns are declared non-nullable with no initialisers,
 * while changed_at may be null.
 */
namespace PrileRex.Models_db;

public partial class audit_log
{
    public int id { get; set; }

    public string table_name { get; set; }

    public string record_id { get; set; }

    public string operation_type { get; set; }

    public DateTime? changed_at { get; set; }

    public string changed_by { get; set; }

    public string original_values { get; set; }

    public string new_values { get; set; }
}
