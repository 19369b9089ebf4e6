// Stands in for the e-invoicing gateway at ZatcaService.base_url (`AppSettings:zatca_url`, once https://zatca-gateway.example:5002),
// which ZatcaService and AuthClientService call. Everything is computed from the request: onboarding checks
// the VAT number, CRN and OTP and issues a P-256 key, CSR and self-issued certificate per unit; login/refresh issue tokens;
// create-and-submit checks the totals, builds the UBL XML, counts the ICV and chains the PIH per unit, hashes, signs and
// builds the TLV QR. Units (ids, keys, counters) are kept in a JSON file (Gateway:StateFile); tokens live in memory.
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

public static class Gateway
{
    public class Unit
    {
        public long TaxpayerId { get; set; } public long EgsUnitId { get; set; } public long CertificateId { get; set; }
        public string Vat { get; set; } public string Crn { get; set; } public string Serial { get; set; } public string Otp { get; set; }
        public string DeviceId { get; set; } public string Email { get; set; } public int Env { get; set; } public int Status { get; set; }
        public string Key { get; set; } public string Cert { get; set; } public string Csr { get; set; }
        public long Icv { get; set; } public string Pih { get; set; } = FirstPih;
    }
    public class State { public long NextId { get; set; } = 1000; public List<Unit> Units { get; set; } = new(); }
    record Token(long EgsUnitId, DateTime Expires);

    const string FirstPih = "NWZlY2ViNjZmZmM4NmYzOGQ5NTI3ODZjNmQ2OTZjNzljMmRiYzIzOWRkNGU5MWI0NjcyOWQ3M2EyN2ZiNTdlOQ==";
    static readonly object gate = new();
    static readonly Dictionary<string, Token> access = new(), refresh = new();
    static State st; static string file;
    static readonly JsonSerializerOptions web = new(JsonSerializerDefaults.Web);

    static string S(JsonElement j, string name) =>
        j.EnumerateObject().FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).Value is var v
        && v.ValueKind != JsonValueKind.Undefined && v.ValueKind != JsonValueKind.Null ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : "";
    static long L(JsonElement j, string name) => long.TryParse(S(j, name), out var n) ? n : 0;
    static IResult Problem(int status, string title, Dictionary<string, string[]> errors = null) =>
        Results.Json(new { title, status, detail = errors == null ? title : string.Join("; ", errors.SelectMany(e => e.Value.Select(v => e.Key + ": " + v))), errors },
            statusCode: status, contentType: "application/problem+json");
    static void Save() { Directory.CreateDirectory(Path.GetDirectoryName(file)!); File.WriteAllText(file, JsonSerializer.Serialize(st)); }
    static Unit Find(JsonElement j, string egs, string cert) =>
        st.Units.FirstOrDefault(u => u.TaxpayerId == L(j, "taxerId") && u.EgsUnitId == L(j, egs) && u.CertificateId == L(j, cert));
    // The signature value of an X.509 certificate (its last field), for QR tag 9.
    static byte[] CertSignature(byte[] der)
    {
        var r = new AsnReader(der, AsnEncodingRules.DER).ReadSequence(); r.ReadEncodedValue(); r.ReadEncodedValue(); return r.ReadBitString(out _);
    }

    // A new P-256 key, a CSR (CN, O, OU, C, SERIALNUMBER=egs serial, UID=VAT) and a self-issued certificate for it.
    static void Issue(Unit u, string cn, string org, string ou)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var dn = new X500DistinguishedNameBuilder();
        dn.AddCountryOrRegion("SA"); dn.AddOrganizationName(org == "" ? "-" : org); dn.AddOrganizationalUnitName(ou == "" ? "-" : ou);
        dn.AddCommonName(cn == "" ? "-" : cn); dn.Add("2.5.4.5", u.Serial == "" ? "-" : u.Serial); dn.Add("0.9.2342.19200300.100.1.1", u.Vat);
        var req = new CertificateRequest(dn.Build(), key, HashAlgorithmName.SHA256);
        u.Csr = Convert.ToBase64String(req.CreateSigningRequest());
        using var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddYears(1));
        u.Key = Convert.ToBase64String(key.ExportPkcs8PrivateKey()); u.Cert = Convert.ToBase64String(cert.RawData);
    }
    static object Reply(Unit u) => new { taxpayerId = u.TaxpayerId, egsUnitId = u.EgsUnitId, certificateId = u.CertificateId, certificateStatus = u.Status, environmentType = u.Env };
    static object Tokens(long egs)
    {
        string New() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var (a, r, exp) = (New(), New(), DateTime.UtcNow.AddHours(1));
        access[a] = new(egs, exp); refresh[r] = new(egs, exp.AddDays(7));
        return new { accessToken = a, refreshToken = r, accessTokenExpiresAt = exp };
    }

    public static void Map(WebApplication app)
    {
        file = Path.Combine(app.Environment.ContentRootPath, app.Configuration["Gateway:StateFile"] ?? "data/gateway.json");
        st = File.Exists(file) ? JsonSerializer.Deserialize<State>(File.ReadAllText(file)) : new State();

        app.MapPost("/api/zatca/onboarding/start", (JsonElement j) =>
        {
            var err = new Dictionary<string, string[]>();
            string vat = S(j, "vatNumber"), crn = S(j, "crn"), otp = S(j, "otp");
            if (!Regex.IsMatch(vat, @"^3\d{13}3$")) err["vatNumber"] = new[] { "VAT number must be 15 digits starting and ending with 3" };
            if (!Regex.IsMatch(crn, @"^\d{10}$")) err["crn"] = new[] { "CRN must be 10 digits" };
            if (!Regex.IsMatch(otp, @"^\d{6}$")) err["otp"] = new[] { "OTP must be 6 digits" };
            if (err.Count > 0) return Problem(400, "Onboarding refused", err);
            lock (gate)
            {
                var u = new Unit
                {
                    TaxpayerId = st.Units.FirstOrDefault(x => x.Vat == vat)?.TaxpayerId ?? st.NextId++, EgsUnitId = st.NextId++, CertificateId = st.NextId++,
                    Vat = vat, Crn = crn, Otp = otp, Serial = S(j, "egsSerialNumber"), DeviceId = S(j, "Device_id"), Email = S(j, "email"),
                    Env = int.TryParse(S(j, "environment_Type"), out var e) ? e : 2, Status = 1, Icv = 0
                };
                Issue(u, S(j, "commonName"), S(j, "organizationName"), S(j, "organizationUnitName"));
                st.Units.Add(u); Save();
                return Results.Json(Reply(u));
            }
        });
        app.MapPost("/api/zatca/onboarding/restart-existing", (JsonElement j) =>
        {
            lock (gate)
            {
                var u = Find(j, "egsUnitId", "certificateId");
                if (u == null) return Problem(401, "Invalid login");
                if (!Regex.IsMatch(S(j, "otp"), @"^\d{6}$")) return Problem(400, "Renewal refused", new() { ["otp"] = new[] { "OTP must be 6 digits" } });
                u.Otp = S(j, "otp"); u.Status = 1; Issue(u, u.Serial, "", ""); Save();
                return Results.Json(Reply(u));
            }
        });
        app.MapPost("/api/zatca/onboarding/stop-existing", (JsonElement j) =>
        {
            lock (gate)
            {
                var u = Find(j, "egsUnitId", "certificateId");
                if (u == null) return Problem(401, "Invalid login");
                u.Status = 0; Save();
                foreach (var t in access.Where(t => t.Value.EgsUnitId == u.EgsUnitId).ToList()) access.Remove(t.Key);
                return Results.Json(Reply(u));
            }
        });

        app.MapPost("/api/auth/login", (JsonElement j) =>
        {
            lock (gate)
            {
                var u = Find(j, "egsId", "certId");
                if (u == null || u.Status != 1 || u.Vat != S(j, "vat_number") || u.Otp != S(j, "otp")) return Problem(401, "Invalid login");
                return Results.Json(Tokens(u.EgsUnitId));
            }
        });
        app.MapPost("/api/auth/refresh", (JsonElement j) =>
        {
            lock (gate)
            {
                if (!refresh.Remove(S(j, "refreshToken"), out var t) || t.Expires < DateTime.UtcNow) return Problem(401, "Invalid refresh token");
                return Results.Json(Tokens(t.EgsUnitId));
            }
        });
        app.MapPost("/api/auth/logout", (JsonElement j) =>
        {
            lock (gate)
            {
                if (refresh.Remove(S(j, "refreshToken"), out var t))
                    foreach (var a in access.Where(a => a.Value.EgsUnitId == t.EgsUnitId).ToList()) access.Remove(a.Key);
            }
            return Results.NoContent();
        });

        app.MapPost("/api/invoices/create-and-submit", (HttpRequest r, Invoice inv) =>
        {
            lock (gate)
            {
                var bearer = r.Headers.Authorization.ToString();
                if (!bearer.StartsWith("Bearer ") || !access.TryGetValue(bearer[7..], out var tok) || tok.Expires < DateTime.UtcNow)
                    return Problem(401, "Invalid or missing access token");
                var u = st.Units.FirstOrDefault(x => x.EgsUnitId == tok.EgsUnitId);
                if (u == null || u.Status != 1 || inv.egsUnitId != u.EgsUnitId) return Problem(401, "The token is not for this unit");
                var (err, warn) = Check(inv, u);
                if (err.Count > 0) return Problem(400, "Invoice rejected", err);
                u.Icv++;
                var standard = inv.invoiceType == "standard";
                using var key = ECDsa.Create(); key.ImportPkcs8PrivateKey(Convert.FromBase64String(u.Key), out _);
                using var cert = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(u.Cert));
                var doc = Ubl(inv, u.Icv, u.Pih);
                var hash = SHA256.HashData(Canonical(doc));
                var hashB64 = Convert.ToBase64String(hash);
                var sig = key.SignHash(hash, DSASignatureFormat.Rfc3279DerSequence);
                var qr = Qr(inv, hashB64, Convert.ToBase64String(sig), key.ExportSubjectPublicKeyInfo(), CertSignature(cert.RawData));
                Sign(doc, hashB64, Convert.ToBase64String(sig), u.Cert, qr);
                var xml = Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.Declaration + "\n" + doc.ToString(SaveOptions.DisableFormatting)));
                u.Pih = hashB64; Save();
                return Results.Json(new
                {
                    invoiceId = u.Icv, invoiceNo = inv.invoiceNo, uuid = inv.uuid, zatcaStatus = standard ? "CLEARED" : "REPORTED",
                    validationStatus = warn.Count > 0 ? "WARNING" : "PASS", httpStatusCode = warn.Count > 0 ? 202 : 200,
                    errors = Array.Empty<string>(), warnings = warn, icv = u.Icv.ToString(), pih = hashB64, qr, signedXml = xml,
                    invoiceHash = hashB64, clearedInvoice = standard ? xml : ""
                });
            }
        });
    }

    public class Line
    {
        public string lineId { get; set; } public string itemName { get; set; } public decimal quantity { get; set; } public string unitCode { get; set; }
        public decimal unitPrice { get; set; } public decimal discountAmount { get; set; } public decimal taxPercent { get; set; } public string taxCategoryId { get; set; }
        public string taxExemptionReasonCode { get; set; } public string taxExemptionReason { get; set; }
        public decimal lineExtensionAmount { get; set; } public decimal taxAmount { get; set; } public decimal lineTotalWithVat { get; set; }
    }
    public class Invoice
    {
        public long taxpayerId { get; set; } public long egsUnitId { get; set; } public string invoiceNo { get; set; } public string uuid { get; set; }
        public string invoiceType { get; set; } public DateTime invoiceDateTime { get; set; } public string currencyCode { get; set; } public string taxCurrencyCode { get; set; }
        public string sellerName { get; set; } public string vatNumber { get; set; } public string buyerName { get; set; } public string buyerVatNumber { get; set; }
        public string buyerStreet { get; set; } public string buyerBuildingNumber { get; set; } public string buyerDistrict { get; set; } public string buyerCity { get; set; }
        public string buyerPostalCode { get; set; } public string buyerCountryCode { get; set; } public DateOnly supplyDate { get; set; }
        public decimal lineExtensionAmount { get; set; } public decimal taxExclusiveAmount { get; set; } public decimal taxInclusiveAmount { get; set; }
        public decimal payableAmount { get; set; } public decimal vatAmount { get; set; } public decimal? allowanceAmount { get; set; }
        public int is_back { get; set; } public string reasonText { get; set; } public string originalInvoiceId { get; set; } public decimal? currencyRate { get; set; }
        public List<Line> lines { get; set; } = new();
    }

    static (Dictionary<string, string[]>, List<string>) Check(Invoice i, Unit u)
    {
        var e = new Dictionary<string, string[]>(); var w = new List<string>();
        void E(string k, string m) => e[k] = (e.TryGetValue(k, out var a) ? a : Array.Empty<string>()).Append(m).ToArray();
        bool Off(decimal a, decimal b) => Math.Abs(a - b) > 0.01m;
        if (i.vatNumber != u.Vat) E("vatNumber", "seller VAT number is not the unit's");
        if (i.invoiceType != "standard" && i.invoiceType != "simplified") E("invoiceType", "must be standard or simplified");
        if (string.IsNullOrWhiteSpace(i.invoiceNo)) E("invoiceNo", "missing");
        if (!Guid.TryParse(i.uuid, out _)) E("uuid", "not a UUID");
        if (i.lines.Count == 0) E("lines", "an invoice needs at least one line");
        if (Off(i.lines.Sum(l => l.lineExtensionAmount), i.lineExtensionAmount)) E("lineExtensionAmount", "is not the sum of the lines");
        if (Off(i.lines.Sum(l => l.taxAmount), i.vatAmount)) E("vatAmount", "is not the sum of the lines' VAT");
        if (Off(i.taxExclusiveAmount + i.vatAmount, i.taxInclusiveAmount)) E("taxInclusiveAmount", "is not taxExclusiveAmount + vatAmount");
        if (Off(i.taxInclusiveAmount, i.payableAmount)) E("payableAmount", "is not taxInclusiveAmount");
        foreach (var l in i.lines)
        {
            if (l.quantity == 0) E("lines", $"line {l.lineId}: quantity 0");
            if (Off(l.lineExtensionAmount + l.taxAmount, l.lineTotalWithVat)) E("lines", $"line {l.lineId}: lineTotalWithVat is not lineExtensionAmount + taxAmount");
            if (l.taxPercent == 0 && string.IsNullOrEmpty(l.taxExemptionReasonCode)) w.Add($"line {l.lineId}: zero rate without an exemption reason code");
        }
        if (i.invoiceType == "standard")
        {
            if (!Regex.IsMatch(i.buyerVatNumber ?? "", @"^3\d{13}3$")) E("buyerVatNumber", "a standard invoice needs the buyer's 15-digit VAT number");
            if (new[] { i.buyerStreet, i.buyerBuildingNumber, i.buyerCity, i.buyerPostalCode }.Any(string.IsNullOrWhiteSpace)) E("buyerAddress", "a standard invoice needs the buyer's address");
        }
        if (i.is_back == 1 && string.IsNullOrWhiteSpace(i.originalInvoiceId)) E("originalInvoiceId", "a credit note needs the original invoice");
        if (i.currencyCode != "SAR" && i.currencyRate == null) w.Add("currency rate to SAR missing");
        return (e, w);
    }

    static readonly XNamespace inv = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2", cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2",
        cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", ext = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2",
        sig = "urn:oasis:names:specification:ubl:schema:xsd:CommonSignatureComponents-2", sac = "urn:oasis:names:specification:ubl:schema:xsd:SignatureAggregateComponents-2",
        ds = "http://www.w3.org/2000/09/xmldsig#";
    static string M(decimal d) => d.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    static XElement Amt(string name, decimal d, string cur) => new(cbc + name, new XAttribute("currencyID", cur), M(d));
    static XElement Adr(string id, XElement inner) => new(cac + "AdditionalDocumentReference", new XElement(cbc + "ID", id), inner);
    static XElement Party(string tag, string name, string vat, string street, string bld, string district, string city, string postal, string country) =>
        new(cac + tag, new XElement(cac + "Party",
            new XElement(cac + "PostalAddress", new XElement(cbc + "StreetName", street), new XElement(cbc + "BuildingNumber", bld),
                new XElement(cbc + "CitySubdivisionName", district), new XElement(cbc + "CityName", city), new XElement(cbc + "PostalZone", postal),
                new XElement(cac + "Country", new XElement(cbc + "IdentificationCode", country))),
            string.IsNullOrEmpty(vat) ? null : new XElement(cac + "PartyTaxScheme", new XElement(cbc + "CompanyID", vat), new XElement(cac + "TaxScheme", new XElement(cbc + "ID", "VAT"))),
            new XElement(cac + "PartyLegalEntity", new XElement(cbc + "RegistrationName", name))));

    // UBL 2.1 invoice (388) or credit note (381), 0100000 standard / 0200000 simplified, with ADRs ICV, PIH and QR.
    static XDocument Ubl(Invoice i, long icv, string pih)
    {
        var cur = i.currencyCode ?? "SAR";
        return new XDocument(new XDeclaration("1.0", "UTF-8", null), new XElement(inv + "Invoice",
            new XAttribute(XNamespace.Xmlns + "cac", cac), new XAttribute(XNamespace.Xmlns + "cbc", cbc), new XAttribute(XNamespace.Xmlns + "ext", ext),
            new XElement(ext + "UBLExtensions"),
            new XElement(cbc + "ProfileID", "reporting:1.0"), new XElement(cbc + "ID", i.invoiceNo), new XElement(cbc + "UUID", i.uuid),
            new XElement(cbc + "IssueDate", i.invoiceDateTime.ToString("yyyy-MM-dd")), new XElement(cbc + "IssueTime", i.invoiceDateTime.ToString("HH:mm:ss")),
            new XElement(cbc + "InvoiceTypeCode", new XAttribute("name", i.invoiceType == "standard" ? "0100000" : "0200000"), i.is_back == 1 ? "381" : "388"),
            new XElement(cbc + "DocumentCurrencyCode", cur), new XElement(cbc + "TaxCurrencyCode", i.taxCurrencyCode ?? "SAR"),
            i.is_back == 1 ? new XElement(cac + "BillingReference", new XElement(cac + "InvoiceDocumentReference", new XElement(cbc + "ID", i.originalInvoiceId))) : null,
            Adr("ICV", new XElement(cbc + "UUID", icv)),
            Adr("PIH", new XElement(cac + "Attachment", new XElement(cbc + "EmbeddedDocumentBinaryObject", new XAttribute("mimeCode", "text/plain"), pih))),
            new XElement(cac + "Signature", new XElement(cbc + "ID", "urn:oasis:names:specification:ubl:signature:Invoice"),
                new XElement(cbc + "SignatureMethod", "urn:oasis:names:specification:ubl:dsig:enveloped:xades")),
            Party("AccountingSupplierParty", i.sellerName, i.vatNumber, "", "", "", "", "", "SA"),
            Party("AccountingCustomerParty", i.buyerName, i.buyerVatNumber, i.buyerStreet, i.buyerBuildingNumber, i.buyerDistrict, i.buyerCity, i.buyerPostalCode, i.buyerCountryCode ?? "SA"),
            new XElement(cac + "Delivery", new XElement(cbc + "ActualDeliveryDate", i.supplyDate.ToString("yyyy-MM-dd"))),
            new XElement(cac + "PaymentMeans", new XElement(cbc + "PaymentMeansCode", "10"), i.is_back == 1 ? new XElement(cbc + "InstructionNote", i.reasonText) : null),
            new XElement(cac + "TaxTotal", Amt("TaxAmount", i.vatAmount, cur),
                i.lines.GroupBy(l => (l.taxCategoryId ?? "S", l.taxPercent)).Select(g => new XElement(cac + "TaxSubtotal",
                    Amt("TaxableAmount", g.Sum(l => l.lineExtensionAmount - l.discountAmount), cur), Amt("TaxAmount", g.Sum(l => l.taxAmount), cur),
                    new XElement(cac + "TaxCategory", new XElement(cbc + "ID", g.Key.Item1), new XElement(cbc + "Percent", M(g.Key.taxPercent)),
                        new XElement(cac + "TaxScheme", new XElement(cbc + "ID", "VAT")))))),
            new XElement(cac + "TaxTotal", Amt("TaxAmount", i.vatAmount * (i.currencyRate ?? 1), i.taxCurrencyCode ?? "SAR")),
            new XElement(cac + "LegalMonetaryTotal", Amt("LineExtensionAmount", i.lineExtensionAmount, cur), Amt("TaxExclusiveAmount", i.taxExclusiveAmount, cur),
                Amt("TaxInclusiveAmount", i.taxInclusiveAmount, cur), Amt("AllowanceTotalAmount", i.allowanceAmount ?? 0, cur), Amt("PayableAmount", i.payableAmount, cur)),
            i.lines.Select(l => new XElement(cac + "InvoiceLine", new XElement(cbc + "ID", l.lineId),
                new XElement(cbc + "InvoicedQuantity", new XAttribute("unitCode", l.unitCode ?? "PCE"), l.quantity), Amt("LineExtensionAmount", l.lineExtensionAmount, cur),
                new XElement(cac + "TaxTotal", Amt("TaxAmount", l.taxAmount, cur), Amt("RoundingAmount", l.lineTotalWithVat, cur)),
                new XElement(cac + "Item", new XElement(cbc + "Name", l.itemName), new XElement(cac + "ClassifiedTaxCategory", new XElement(cbc + "ID", l.taxCategoryId ?? "S"),
                    new XElement(cbc + "Percent", M(l.taxPercent)), new XElement(cac + "TaxScheme", new XElement(cbc + "ID", "VAT")))),
                new XElement(cac + "Price", Amt("PriceAmount", l.unitPrice, cur), new XElement(cac + "AllowanceCharge", new XElement(cbc + "ChargeIndicator", "false"),
                    Amt("Amount", l.discountAmount, cur)))))));
    }

    // The invoice hash covers the document without UBLExtensions, cac:Signature and the QR reference, canonicalized (C14N).
    static byte[] Canonical(XDocument d)
    {
        var c = new XDocument(d);
        c.Root!.Element(ext + "UBLExtensions")?.Remove(); c.Root.Element(cac + "Signature")?.Remove();
        c.Root.Elements(cac + "AdditionalDocumentReference").Where(a => (string)a.Element(cbc + "ID") == "QR").Remove();
        var x = new XmlDocument { PreserveWhitespace = true }; x.LoadXml(c.Root.ToString(SaveOptions.DisableFormatting));
        var t = new XmlDsigC14NTransform(); t.LoadInput(x);
        using var ms = (Stream)t.GetOutput(typeof(Stream)); using var o = new MemoryStream(); ms.CopyTo(o); return o.ToArray();
    }

    // Puts the signature (digest, value, certificate) into UBLExtensions and the QR reference after PIH.
    static void Sign(XDocument d, string hash, string sigValue, string cert, string qr)
    {
        d.Root!.Element(ext + "UBLExtensions")!.Add(new XElement(ext + "UBLExtension",
            new XElement(ext + "ExtensionURI", "urn:oasis:names:specification:ubl:dsig:enveloped:xades"),
            new XElement(ext + "ExtensionContent", new XElement(sig + "UBLDocumentSignatures", new XAttribute(XNamespace.Xmlns + "sig", sig),
                new XAttribute(XNamespace.Xmlns + "sac", sac), new XElement(sac + "SignatureInformation",
                    new XElement(cbc + "ID", "urn:oasis:names:specification:ubl:signature:1"),
                    new XElement(ds + "Signature", new XAttribute(XNamespace.Xmlns + "ds", ds), new XAttribute("Id", "signature"),
                        new XElement(ds + "SignedInfo", new XElement(ds + "SignatureMethod", new XAttribute("Algorithm", "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256")),
                            new XElement(ds + "Reference", new XAttribute("Id", "invoiceSignedData"), new XAttribute("URI", ""),
                                new XElement(ds + "DigestMethod", new XAttribute("Algorithm", "http://www.w3.org/2001/04/xmlenc#sha256")), new XElement(ds + "DigestValue", hash))),
                        new XElement(ds + "SignatureValue", sigValue),
                        new XElement(ds + "KeyInfo", new XElement(ds + "X509Data", new XElement(ds + "X509Certificate", cert)))))))));
        d.Root.Elements(cac + "AdditionalDocumentReference").Last().AddAfterSelf(
            Adr("QR", new XElement(cac + "Attachment", new XElement(cbc + "EmbeddedDocumentBinaryObject", new XAttribute("mimeCode", "text/plain"), qr))));
    }

    // TLV QR, tags 1-9: seller, VAT, time, total with VAT, VAT, hash, signature, public key, certificate signature.
    static string Qr(Invoice i, string hash, string signature, byte[] publicKey, byte[] certSig)
    {
        var o = new MemoryStream();
        void T(byte tag, byte[] v) { if (v.Length > 255) throw new InvalidOperationException($"QR tag {tag} longer than 255 bytes"); o.WriteByte(tag); o.WriteByte((byte)v.Length); o.Write(v); }
        void U(byte tag, string s) => T(tag, Encoding.UTF8.GetBytes(s ?? ""));
        U(1, i.sellerName); U(2, i.vatNumber); U(3, i.invoiceDateTime.ToString("yyyy-MM-ddTHH:mm:ss")); U(4, M(i.taxInclusiveAmount)); U(5, M(i.vatAmount));
        U(6, hash); U(7, signature); T(8, publicKey); T(9, certSig);
        return Convert.ToBase64String(o.ToArray());
    }
}
