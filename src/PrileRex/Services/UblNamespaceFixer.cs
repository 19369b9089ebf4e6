/*
 * Loads the returned XML and declares cac, cbc and ext on the root where they are missing;
 * existing declarations stay as they are.
 */
using System.Xml;

namespace PrileRex.Services
{
    // The signed invoice the gateway sends back, as a document whose root declares the UBL prefixes.
    public static class UblNamespaceFixer
    {
        static readonly (string prefix, string uri)[] Prefixes =
        {
            ("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2"),
            ("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2"),
            ("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2"),
        };

        public static XmlDocument NormalizeInvoiceXml(string xml)
        {
            // PreserveWhitespace keeps whitespace text nodes, so the document saves back with its
            // whitespace as received.
            var doc = new XmlDocument { PreserveWhitespace = true };
            // Malformed XML throws XmlException here.
            doc.LoadXml(xml);
            foreach (var (prefix, uri) in Prefixes)
                if (!doc.DocumentElement.HasAttribute("xmlns:" + prefix))
                    doc.DocumentElement.SetAttribute("xmlns:" + prefix, uri);
            return doc;
        }
    }
}
