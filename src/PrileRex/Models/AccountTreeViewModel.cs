/*
 * Account row for a tree view: rows link by matching strings, where id_tree is built from id,
 * acc_type and comp_id and parent_id_tree from parent_id and comp_id. G29 drops trailing zeros, so
 * an id of 12.00 with type 1 and company 3 gives "12_1_3".
 */
using PrileRex.App_Code;

namespace PrileRex.Models;

public class AccountTreeViewModel
{
    public int? acc_id { get; set; }
    public string? order_id { get; set; }
    public decimal? order_id2 { get; set; }
    public string? acc_name { get; set; }
    public string? acc_parent { get; set; }
    public int? acc_type { get; set; }
    public string? phone { get; set; }
    public string? email { get; set; }
    public string? address { get; set; }
    /// <summary>
    /// Recomputed on every read by running the validator over address, with null passed as an empty
    /// string.
    /// </summary>
    public KsaAddressValidationResult address_parts => KsaAddressValidationResult.ValidateKsaAddress(address ?? "");
    public string? vat_no { get; set; }
    public string? cr_no { get; set; }
    public decimal? parent_id2 { get; set; }
    public int? admin { get; set; }
    public int? table_id { get; set; }
    public decimal id { get; set; }
    public int? comp_id { get; set; }
    public string compositeKey { get => $"{acc_id}_{acc_type}_{id}_{comp_id}"; }
    public decimal? parent_id { get; set; }
    public decimal? acc_no { get; set; }
    public string acc_no_ref { get => acc_no?.ToString("G29") ?? ""; }
    public string id_tree { get => $"{id.ToString("G29")}_{acc_type}_{comp_id}"; }

    public string parent_id_tree
    {
        // The parent key always uses type 0, so parent_id 5 in company 3 gives "5_0_3". A null
        // parent_id gives "-1" instead.
        get => $"{(parent_id.HasValue ? $"{parent_id.Value.ToString("G29")}_0_{comp_id}" : "-1")}";
    }
}
