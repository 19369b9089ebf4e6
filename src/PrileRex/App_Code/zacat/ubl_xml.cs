/*
 * Builds a UBL Invoice document from the bill model m and writes it as text to m.path_folder. It
 * then hashes that same text with SHA-256, gets the QR bytes from m.f.generate_qr2 using the bill
 * rows and the hash, and saves the QR in base64 with the file name on the bills row. Nothing
 * happens when there are no rows or export_xml is "0".
 */
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Npgsql;

// The simplified e-invoice of a bill (UBL 2.1) written to the upload folder, and its QR (TLV, base64)
// stored on the bill, for branches that send no invoice to the gateway.
public class ubl_xml
{
    /// <summary>
    /// inv becomes the root's default namespace, and cac and cbc are declared with their prefixes
    /// on the root element in Create_ubl_simple.
    /// </summary>
    static readonly XNamespace inv = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2",
        cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2",
        cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";

    /// <summary>
    /// Each entry reads key=value, split at the first '=', with key and value trimmed and the key
    /// matched exactly, case included. The first match wins, so " export_xml = 0 " gives "0". A
    /// null list, no match, or entries without '=' give "".
    /// </summary>
    public static string get_config(List<string> conf, string key) =>
        conf?.Select(l => l.Split('=', 2)).Where(p => p.Length == 2 && p[0].Trim() == key).Select(p => p[1].Trim()).FirstOrDefault() ?? "";

    /// <summary>
    /// Backslashes in the folder become the platform separator. For example, bill_id "15", date
    /// "D", kind "simple" and rand "" give folder/15_D_simple.xml.
    /// </summary>
    public static string get_xml_name(string folder, string bill_id, string date, string kind, string rand) =>
        Path.Combine(folder.Replace('\\', Path.DirectorySeparatorChar), bill_id + "_" + date + "_" + kind + rand + ".xml");

    public void Create_ubl_simple(UblInputModel m)
    {
        // A missing export_xml key reads as "", so export goes on; only an exact "0" turns it off.
        if (m.dt == null || m.dt.Rows.Count == 0 || get_config(m.vat_conf, "export_xml") == "0") return;
        var bill_id = m.dt.Rows[0]["bill_id"].ToString();
        XElement amount(string name, decimal v) => new XElement(cbc + name, new XAttribute("currencyID", m.curr_doc), v.ToString("0.00"));
        // Totals are derived from the model: with bill 100, discount 10 and tax 13.5, TaxExclusive
        // is 90.00 and TaxInclusive and Payable are both 103.50. Lines are numbered from 1 in item
        // order, a null item list yields none, and each line's RoundingAmount is its total plus
        // its tax.
        var doc = new XDocument(new XElement(inv + "Invoice",
            new XAttribute(XNamespace.Xmlns + "cac", cac), new XAttribute(XNamespace.Xmlns + "cbc", cbc),
            new XElement(cbc + "ProfileID", "reporting:1.0"),
            new XElement(cbc + "ID", bill_id),
            new XElement(cbc + "UUID", m.uuid),
            new XElement(cbc + "IssueDate", m.bill_date),
            new XElement(cbc + "IssueTime", m.bill_time),
            new XElement(cbc + "InvoiceTypeCode", new XAttribute("name", "0200000"), "388"),
            new XElement(cbc + "DocumentCurrencyCode", m.curr_doc),
            new XElement(cac + "AccountingSupplierParty", new XElement(cac + "Party",
                new XElement(cac + "PartyTaxScheme", new XElement(cbc + "CompanyID", m.comp_tax_no)),
                new XElement(cac + "PartyLegalEntity", new XElement(cbc + "RegistrationName", m.comp_name)))),
            new XElement(cac + "AccountingCustomerParty", new XElement(cac + "Party",
                new XElement(cac + "PartyLegalEntity", new XElement(cbc + "RegistrationName", m.cus_name)))),
            new XElement(cac + "TaxTotal", amount("TaxAmount", m.tax_amount)),
            new XElement(cac + "LegalMonetaryTotal",
                amount("LineExtensionAmount", m.bill_amount),
                amount("AllowanceTotalAmount", m.disc_amount),
                amount("TaxExclusiveAmount", m.bill_amount - m.disc_amount),
                amount("TaxInclusiveAmount", m.bill_amount - m.disc_amount + m.tax_amount),
                amount("PayableAmount", m.bill_amount - m.disc_amount + m.tax_amount)),
            (m.items_ ?? Array.Empty<invoice_item>()).Select((it, i) => new XElement(cac + "InvoiceLine",
                new XElement(cbc + "ID", i + 1),
                new XElement(cbc + "InvoicedQuantity", new XAttribute("unitCode", it.unit_code), it.qty),
                amount("LineExtensionAmount", it.total),
                new XElement(cac + "TaxTotal", amount("TaxAmount", it.tax), amount("RoundingAmount", it.total + it.tax)),
                new XElement(cac + "Item", new XElement(cbc + "Name", it.name),
                    new XElement(cac + "ClassifiedTaxCategory", new XElement(cbc + "ID", it.tax_cat), new XElement(cbc + "Percent", it.tax_per))),
                new XElement(cac + "Price", amount("PriceAmount", it.unit_price))))));

        // The hash is taken over this exact string, with no XML declaration, which is what the
        // file holds in UTF-8.
        var xml = doc.ToString();
        Directory.CreateDirectory(m.path_folder);
        var file = get_xml_name(m.path_folder, bill_id, m.bill_date, "simple", "");
        File.WriteAllText(file, xml);
        var hash = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(xml)));
        var qr = Convert.ToBase64String(m.f.generate_qr2(m.dt, hash, "", "", ""));
        // Only the file name is stored, not the folder. bill_id must be integer text, since
        // int.Parse reads it for the row key.
        m.f.excute_query_with_params("update bills set qr=@qr, xml_file=@file where id=@id", new[] {
            new NpgsqlParameter("qr", qr), new NpgsqlParameter("file", Path.GetFileName(file)), new NpgsqlParameter("id", int.Parse(bill_id)) });
    }
}
