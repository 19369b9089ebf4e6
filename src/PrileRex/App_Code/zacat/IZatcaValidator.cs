using System.Xml.Linq;

namespace PrileRex.App_Code.zacat
{
    /// <summary>
    /// Syntax and business rules are checked separately, each throwing on the first failure type it
    /// covers.
    /// </summary>
    public interface IZatcaValidator
    {
        /// <summary>Throws ZatcaValidationException on XSD failure.</summary>
        void ValidateSyntax(XDocument doc);
        /// <summary>Throws ZatcaValidationException on KSA business-rule failure.</summary>
        void ValidateBusinessRules(XDocument doc);
    }

    /// <summary>
    /// The numeric values are not the ZATCA codes; map through ZatcaInvoiceKindCode.
    /// </summary>
    public enum ZatcaInvoiceKind
    {
        TaxInvoice = 1,   // فاتورة ضريبية  (B2B, 0100000)
        Simplified = 2    // مبسطة          (B2C, 0211010)
    }

    /// <summary>
    /// Seven-character invoice type codes matching the kinds in ZatcaInvoiceKind.
    /// </summary>
    public static class ZatcaInvoiceKindCode
    {
        public const string TaxInvoice = "0100000";
        public const string Simplified = "0211010";
    }
}
