/*
 * Request body pairing a bill id and type with QR and customer VAT strings; z_unit_id_ and
 * z_status_ are optional.
 */
namespace PrileRex.Models;

public class BillQrRequest
{
    public int id {get; set;}
    public int tr_type_ {get; set;}
    public int br_id_ {get; set;}
    public string qr {get; set;}
    public string cus_vat_no {get; set;}
    public int? z_unit_id_ {get; set;}
    public int? z_status_ {get; set;}
}
