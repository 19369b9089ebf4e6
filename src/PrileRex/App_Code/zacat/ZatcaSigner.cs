/*
 * Signs a UBL invoice with an enveloped XML-DSig signature carrying XAdES signed properties, using
 * the certificate's ECDSA key. SignWithXades loads the invoice into an XmlDocument and adds a
 * UBLExtension holding a SignatureInformation block. It builds two references: the document with
 * the extension, signature and QR parts filtered out, and the SignedProperties element, which
 * SignedXmlXades resolves by Id. After ComputeSignature, the signature is re-prefixed to ds and
 * placed inside SignatureInformation. The document is reloaded, the SignedProperties digest and
 * SignatureValue are recomputed, and a SHA-256 of the whole signed document is committed to the
 * sequence store under the device id and counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace PrileRex.App_Code.zacat
{
    /// <summary>
    /// Holds one signing certificate, store and device id, so every SignWithXades call on an
    /// instance commits under the same device.
    /// </summary>
    public sealed class ZatcaSigner
    {
        private readonly X509Certificate2 _cert;
        /// <summary>
        /// Receives the post-signature document hash through CommitAsync at the end of each
        /// signing.
        /// </summary>
        private readonly IZatcaSequenceStore _store;
        private readonly string _deviceId;

        private const string INV_NS = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
        private const string CAC_NS = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        private const string CBC_NS = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
        private const string EXT_NS = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2";
        private const string DS_NS = "http://www.w3.org/2000/09/xmldsig#";
        private const string SIG_NS = "urn:oasis:names:specification:ubl:schema:xsd:CommonSignatureComponents-2";
        private const string SAC_NS = "urn:oasis:names:specification:ubl:schema:xsd:SignatureAggregateComponents-2";
        private const string SBC_NS = "urn:oasis:names:specification:ubl:schema:xsd:SignatureBasicComponents-2";
        private const string XADES_NS = "http://uri.etsi.org/01903/v1.3.2#";

        private const string ECDSA_SHA256_URI = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
        private const string c14n11_URI = "http://www.w3.org/2006/12/xml-c14n11";


        /// <summary>
        /// Stores the arguments as given; the private key is read only when signing.
        /// </summary>
        public ZatcaSigner(X509Certificate2 cert, IZatcaSequenceStore store, string deviceId)
        {
            _cert = cert;
            _store = store;
            _deviceId = deviceId;
        }

        /// <summary>
        /// Returns a new XDocument; the input XDocument is serialized, not modified. The store
        /// commit runs before the return, so a failing commit means no signed document is returned.
        /// </summary>
        public async Task<XDocument> SignWithXades(XDocument ubl, long icv, string pihBase64)
        {
            // Whitespace is preserved on load so the signed bytes keep the invoice's original
            // formatting.
            var xmlDoc = new XmlDocument { PreserveWhitespace = true };

            using (var ms = new MemoryStream())
            {
                ubl.Save(ms);
                ms.Position = 0;
                xmlDoc.Load(ms);
            }
            xmlDoc.PreserveWhitespace = true;

            var ns = new XmlNamespaceManager(xmlDoc.NameTable);
            ns.AddNamespace("inv", INV_NS);
            ns.AddNamespace("ext", EXT_NS);
            ns.AddNamespace("cbc", CBC_NS);
            ns.AddNamespace("cac", CAC_NS);
            ns.AddNamespace("ds", DS_NS);
            ns.AddNamespace("sac", SAC_NS);
            ns.AddNamespace("sbc", SBC_NS);
            ns.AddNamespace("sig", SIG_NS);
            ns.AddNamespace("xades", XADES_NS);

            // Only a root named Invoice in the UBL Invoice-2 namespace is accepted.
            var root = xmlDoc.SelectSingleNode("/inv:Invoice", ns) as XmlElement
                       ?? throw new InvalidOperationException("Invoice root not found.");

            // --- UBLExtensions/SignatureInformation (NAMESPACED PLACEHOLDER) ---
            var extensions = root.SelectSingleNode("ext:UBLExtensions", ns) as XmlElement;
            // A missing UBLExtensions is inserted before the first element child, skipping leading
            // comments and whitespace; it is appended when the root has no element children.
            if (extensions == null)
            {
                extensions = xmlDoc.CreateElement("ext", "UBLExtensions", EXT_NS);
                var first = root.FirstChild;
                while (first != null && first.NodeType != XmlNodeType.Element) first = first.NextSibling;
                if (first != null) root.InsertBefore(extensions, first); else root.AppendChild(extensions);
            }

            // A new UBLExtension is added on each call, next to any that already exist.
            var ext = xmlDoc.CreateElement("ext", "UBLExtension", EXT_NS);
            var extUri = xmlDoc.CreateElement("ext", "ExtensionURI", EXT_NS);
            extUri.InnerText = "urn:oasis:names:specification:ubl:dsig:enveloped:xades";
            var extContent = xmlDoc.CreateElement("ext", "ExtensionContent", EXT_NS);

            // Namespaced children under ext:ExtensionContent
            var udS = xmlDoc.CreateElement("sig", "UBLDocumentSignatures", SIG_NS);
            var sigInfo = xmlDoc.CreateElement("sac", "SignatureInformation", SAC_NS);
            var sigId = xmlDoc.CreateElement("cbc", "ID", CBC_NS); sigId.InnerText = "urn:oasis:names:specification:ubl:signature:1";
            var refSig = xmlDoc.CreateElement("sbc", "ReferencedSignatureID", SBC_NS);
            refSig.InnerText = "urn:oasis:names:specification:ubl:signature:Invoice";
            sigInfo.AppendChild(sigId); sigInfo.AppendChild(refSig);
            udS.AppendChild(sigInfo);
            extContent.AppendChild(udS);
            ext.AppendChild(extUri); ext.AppendChild(extContent);
            extensions.AppendChild(ext);

            // --- Signed info correctness ---
            var key = _cert.GetECDsaPrivateKey() ?? throw new InvalidOperationException("Certificate must be ECDSA P-256 with private key.");

            // The subclass is needed so the reference to #xadesSignedProperties can resolve an
            // element that is not yet in the document tree.
            var signedXml = new SignedXmlXades(xmlDoc) { SigningKey = key };
            // SignedXml refuses canonicalization methods outside its safe list, so the c14n 1.1
            // URI must be added before it is used in SignedInfo.
            signedXml.SafeCanonicalizationMethods.Add(c14n11_URI);
            signedXml.SignedInfo.CanonicalizationMethod = c14n11_URI;
            // CryptoConfig.AddAlgorithm is process-wide, so this mapping stays for later calls and
            // for CanonicalInContext.
            if (CryptoConfig.CreateFromName(c14n11_URI) == null)
            {
                CryptoConfig.AddAlgorithm(typeof(XmlDsigC14NTransform), c14n11_URI); // ensure c14n 1.1 name is mapped
            }
            var c14n11 = (Transform)CryptoConfig.CreateFromName(c14n11_URI);
            
            // -------- Invoice part: DOC minus UBLExtensions / Signature / QR ----------
            var docRef = new Reference { Uri = "", DigestMethod = SignedXml.XmlDsigSHA256Url, Id = "invoiceSignedData" };
            
            // The filter keeps only nodes outside UBLExtensions, cac:Signature and the
            // AdditionalDocumentReference whose ID is QR. Because the signature is later placed
            // inside UBLExtensions, inserting it does not change this reference's digest.
            docRef.AddTransform(BuildXPath(
                xmlDoc,
                "not(ancestor-or-self::ext:UBLExtensions or " +
                        "ancestor-or-self::cac:Signature or " +
                        "ancestor-or-self::cac:AdditionalDocumentReference[cbc:ID='QR'])",
                ("ext", EXT_NS), ("cac", CAC_NS), ("cbc", CBC_NS)
            ));
            // Canonicalization runs after the XPath filter, on the nodes it kept.
            docRef.AddTransform(c14n11);
            signedXml.AddReference(docRef);

            // Signature properties part
            // This reference points to the element with Id="xadesSignedProperties"
            // Reference to the XAdES element (not the whole <ds:Signature>)
            var refProps = new Reference
            {
                Uri = "#xadesSignedProperties",
                Type = "http://www.w3.org/2000/09/xmldsig#SignatureProperties",
                DigestMethod = SignedXml.XmlDsigSHA256Url
            };
            // The same c14n transform instance is added to both references.
            refProps.AddTransform(c14n11);
            signedXml.AddReference(refProps);

            // -------- XAdES (namespaced: xades) ----------
            var qp = xmlDoc.CreateElement("xades", "QualifyingProperties", XADES_NS);
            // Matches the Id "signature" set on the Signature element after signing.
            qp.SetAttribute("Target", "signature");

            var sp = xmlDoc.CreateElement("xades", "SignedProperties", XADES_NS);
            sp.SetAttribute("Id", "xadesSignedProperties");

            var ssp = xmlDoc.CreateElement("xades", "SignedSignatureProperties", XADES_NS);
            var st = xmlDoc.CreateElement("xades", "SigningTime", XADES_NS);
            // The signing time is the current UTC instant, formatted by XmlConvert with its
            // offset.
            st.InnerText = System.Xml.XmlConvert.ToString(DateTimeOffset.UtcNow);
            ssp.AppendChild(st);

            var sc = xmlDoc.CreateElement("xades", "SigningCertificate", XADES_NS);
            var scert = xmlDoc.CreateElement("xades", "Cert", XADES_NS);
            var certDigest = xmlDoc.CreateElement("xades", "CertDigest", XADES_NS);
            var dMeth = xmlDoc.CreateElement("ds", "DigestMethod", DS_NS);
            dMeth.SetAttribute("Algorithm", SignedXml.XmlDsigSHA256Url);
            var dVal = xmlDoc.CreateElement("ds", "DigestValue", DS_NS);
            // The certificate digest is SHA-256 over the DER bytes from Export, base64-encoded.
            dVal.InnerText = Convert.ToBase64String(SHA256.HashData(_cert.Export(X509ContentType.Cert)));
            certDigest.AppendChild(dMeth); certDigest.AppendChild(dVal);

            var issSer = xmlDoc.CreateElement("xades", "IssuerSerial", XADES_NS);
            var issNameDs = xmlDoc.CreateElement("ds", "X509IssuerName", DS_NS);
            // Issuer and SerialNumber are written as the strings X509Certificate2 returns for
            // them.
            issNameDs.InnerText = _cert.Issuer;
            var issSerDs = xmlDoc.CreateElement("ds", "X509SerialNumber", DS_NS);
            issSerDs.InnerText = _cert.SerialNumber;
            issSer.AppendChild(issNameDs); issSer.AppendChild(issSerDs);

            scert.AppendChild(certDigest); scert.AppendChild(issSer);
            sc.AppendChild(scert);
            ssp.AppendChild(sc);

            sp.AppendChild(ssp);
            qp.AppendChild(sp);

            // SelectNodes(".") returns a node list containing qp itself, the form DataObject.Data
            // takes.
            var xadesObj = new DataObject { Data = qp.SelectNodes(".") };
            signedXml.AddObject(xadesObj);

            // Must precede ComputeSignature, because sp sits only inside the DataObject and the
            // base Id lookup cannot find it in the document.
            signedXml.RegisterIdElement(sp); // the element with Id="xadesSignedProperties"

            // KeyInfo with X509Data clause
            var keyInfo = new KeyInfo();
            // Embeds the signing certificate in KeyInfo.
            keyInfo.AddClause(new KeyInfoX509Data(_cert));
            signedXml.KeyInfo = keyInfo;


            signedXml.SignedInfo.SignatureMethod = ECDSA_SHA256_URI;

            if (xmlDoc.DocumentElement == null)
                throw new InvalidOperationException("XML has no root element.");

            xmlDoc.PreserveWhitespace = true;

            // 🔍 Map algorithm name in CryptoConfig if not already (ECDSA-SHA256 URI)
            if (CryptoConfig.CreateFromName(ECDSA_SHA256_URI) == null)
            {
                // SignedXml obtains the signing algorithm through CryptoConfig from the
                // SignatureMethod URI, so the URI needs a SignatureDescription mapped to it before
                // signing.
                CryptoConfig.AddAlgorithm(typeof(Ecdsa256SignatureDescription), ECDSA_SHA256_URI);
            }

            // Before you call ComputeSignature(), print what you’re about to sign:
            for (int i = 0; i < signedXml.SignedInfo.References.Count; i++)
            {
                Reference r = (Reference)signedXml.SignedInfo.References[i];
                Console.WriteLine($"Ref[{i}] -> URI='{r.Uri}', Type='{r.Type}'");
                foreach (Transform t in r.TransformChain)
                {
                    Console.WriteLine($"   Transform: {t.Algorithm}");
                }
            }


            // 🔏 Compute signature with private key
            signedXml.ComputeSignature();

            // GetXml builds the Signature element; forcing the ds prefix changes its canonical
            // bytes, which is why the SignedProperties digest and the SignatureValue are
            // recomputed below.
            var signedElement = signedXml.GetXml();
            ForcePrefixRecursive(signedElement, "ds", DS_NS);
            // The Id is set on the Signature element outside SignedInfo, so adding it does not
            // affect the signed content.
            signedElement.SetAttribute("Id", "signature");


            var signInfoNode = extContent.SelectSingleNode("sig:UBLDocumentSignatures/sac:SignatureInformation", ns)
                       ?? throw new InvalidOperationException("SignatureInformation node missing.");
            // Placed inside UBLExtensions, which the invoice reference excludes.
            signInfoNode.AppendChild(signedElement);

            // The document is reloaded from its serialized form, so that namespace declarations are
            // explicit. The SignedProperties digest and the SignatureValue are then taken over the
            // ds-prefixed elements in the namespace context a verifier reads.
            using (var rs = new MemoryStream())
            {
                xmlDoc.Save(rs);
                rs.Position = 0;
                xmlDoc.Load(rs);
            }
            // These casts and lookups assume the reloaded tree has exactly the shape built above;
            // a missing node throws.
            var sigEl = (XmlElement)xmlDoc.SelectSingleNode("//ds:Signature[@Id='signature']", ns);
            var spEl = (XmlElement)sigEl.SelectSingleNode("ds:Object/xades:QualifyingProperties/xades:SignedProperties", ns);
            // This digest must be written before SignatureValue, since SignedInfo contains it and
            // its canonical bytes are what get signed.
            sigEl.SelectSingleNode("ds:SignedInfo/ds:Reference[@URI='#xadesSignedProperties']/ds:DigestValue", ns).InnerText =
                Convert.ToBase64String(SHA256.HashData(CanonicalInContext(spEl)));
            // The hash algorithm and formatter come from the SignatureDescription mapped to the
            // ECDSA-SHA256 URI, and the formatter is bound to the certificate's key.
            var sigDesc = (SignatureDescription)CryptoConfig.CreateFromName(ECDSA_SHA256_URI);
            var sigHash = sigDesc.CreateDigest();
            sigHash.ComputeHash(CanonicalInContext((XmlElement)sigEl.SelectSingleNode("ds:SignedInfo", ns)));
            sigEl.SelectSingleNode("ds:SignatureValue", ns).InnerText =
                Convert.ToBase64String(sigDesc.CreateFormatter(key).CreateSignature(sigHash));

            // ---- ICV / PIH hash of canonicalized entire doc (post-signature) ----
            var xf = new XmlDsigExcC14NTransform();
            xf.LoadInput(xmlDoc);
            using var stm = (Stream)xf.GetOutput(typeof(Stream));
            using var sha = SHA256.Create();
            var dig = sha.ComputeHash(stm);

            // The raw 32-byte digest is committed, not a base64 string.
            await _store.CommitAsync(_deviceId, icv, dig);

            // The reloaded, re-signed XmlDocument is serialized and parsed back into an XDocument
            // for the caller.
            using var ms2 = new MemoryStream();
            xmlDoc.Save(ms2);
            ms2.Position = 0;
            return XDocument.Load(ms2);
        }


        /// <summary>
        /// Walks the node and every descendant. Elements in the given namespace get the prefix, and
        /// a default xmlns attribute is removed only when it declares that same namespace. Elements
        /// in other namespaces keep their prefix, but their children are still visited.
        /// </summary>
        private static void ForcePrefixRecursive(XmlNode node, string prefix, string ns)
        {
            if (node.NodeType == XmlNodeType.Element)
            {
                var el = (XmlElement)node;
                if (el.NamespaceURI == ns)
                {
                    el.Prefix = prefix;                          // ds:
                    var xmlnsAttr = el.GetAttributeNode("xmlns");
                    if (xmlnsAttr != null && xmlnsAttr.Value == ns)
                        el.RemoveAttributeNode(xmlnsAttr);   // don’t emit xmlns="..."
                }
            }
            foreach (XmlNode child in node.ChildNodes)
                ForcePrefixRecursive(child, prefix, ns);
        }

        /// <summary>
        /// Canonicalizes an element as if it were still in place. The element is copied into a new
        /// document, and namespace declarations from each ancestor are added when the copy lacks
        /// that name. Because the loop walks outward, the nearest ancestor's declaration wins. For
        /// SignedProperties, declarations from ds:Signature up to the Invoice root, including its
        /// default namespace, end up on the copy.
        /// </summary>
        private static byte[] CanonicalInContext(XmlElement el)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            var copy = (XmlElement)doc.AppendChild(doc.ImportNode(el, true));
            for (var p = el.ParentNode as XmlElement; p != null; p = p.ParentNode as XmlElement)
                foreach (XmlAttribute a in p.Attributes)
                    if ((a.Prefix == "xmlns" || a.Name == "xmlns") && !copy.HasAttribute(a.Name))
                        copy.SetAttribute(a.Name, a.Value);
            // Uses whatever transform the c14n 1.1 URI is mapped to in CryptoConfig.
            var t = (Transform)CryptoConfig.CreateFromName(c14n11_URI);
            t.LoadInput(doc);
            using var s = (Stream)t.GetOutput(typeof(Stream));
            using var buf = new MemoryStream();
            s.CopyTo(buf);
            return buf.ToArray();
        }

        /// <summary>
        /// Builds an XPath filter transform whose prefixes resolve through xmlns declarations
        /// placed on the ds:XPath element. For example, the ("cac", CAC_NS) pair becomes xmlns:cac
        /// on that element. The element is created by the owner document but never inserted into
        /// it; a temporary document supplies the node list LoadInnerXml takes.
        /// </summary>
        private static Transform BuildXPath(
            XmlDocument owner,
            string expr,
            params (string prefix, string ns)[] ns)
        {
            var xf = new XmlDsigXPathTransform();

            // create literal <ds:XPath> with xmlns bindings on it
            XmlElement xpathElem = owner.CreateElement("ds", "XPath", DS_NS);
            foreach (var (prefix, uri) in ns)
                xpathElem.SetAttribute($"xmlns:{prefix}", uri);   // e.g. xmlns:cac="..."
            xpathElem.InnerText = expr;

            // wrap it in a temp doc so we can get NodeList
            var tmp = new XmlDocument { PreserveWhitespace = true };
            tmp.AppendChild(tmp.ImportNode(xpathElem, true));

            xf.LoadInnerXml(tmp.ChildNodes);
            return xf;
        }
    }

    /// <summary>
    /// A SignedXml whose Id lookup also finds elements registered by the caller, such as a signed
    /// element that lives only in a DataObject.
    /// </summary>
    public sealed class SignedXmlXades : SignedXml
    {
        // additional Ids we want to resolve inside the same document
        private readonly Dictionary<string, XmlElement> _extraIds = new();

        public SignedXmlXades(XmlDocument doc) : base(doc) { }

        public void RegisterIdElement(XmlElement el)
        {
            // Elements without an Id attribute, or with an empty one, are ignored.
            string id = el.GetAttribute("Id");
            if (!string.IsNullOrEmpty(id))
                _extraIds[id] = el;
        }

        // Search base logic first, then fall back to our dictionary
        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            // The base lookup runs first, so an element in the document wins over a registered
            // element with the same Id; null is returned when neither has it.
            XmlElement el = base.GetIdElement(document, idValue);
            if (el != null) return el;

            return _extraIds.TryGetValue(idValue, out var candidate) ? candidate : null;
        }

    }
}
