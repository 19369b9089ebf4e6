/*
 * Company form model. The logo appears three ways: raw bytes in logo, text in logoBase64, and
 * UploadedImage as a string, and nothing here converts between them. date_ is held as a string,
 * and tax_no and cr_no sit beside the address and gsm contacts.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrileRex.Models;

public class companyViewModel
{
    public int id { get; set; }
    public string? name { get; set; }
    public string? desc_ { get; set; }
    public string? date_ { get; set; }
    public int? is_active { get; set; }
    public string? address { get; set; }
    public string? gsm { get; set; }
    public string? remarks { get; set; }
    public byte[]? logo { get; set; }
    public string? param1 { get; set; }
    public string? param2 { get; set; }
    public string? tax_no { get; set; }
    public string? cr_no { get; set; }
    public string? logoBase64 { get; set; }
    public string? UploadedImage { get; set; }
}
