/*
 * Text helpers for certificate work: one fills an environment name into a URL template, others
 * turn CSR, private key and certificate strings into PEM blocks, and one decodes base64 to UTF-8
 * text. The normalizers accept input that is already PEM, then try base64-decoding it to find an
 * embedded PEM, and otherwise wrap the raw base64 in BEGIN/END lines through ToPem.
 * KsaAddressValidationResult splits a comma-separated address and checks its building number and
 * postal code.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using Newtonsoft.Json;
namespace PrileRex.Services
{
    public  class Helper
    {

        public static string GetUrlEnvironment(string url ,int environment_type){
            try{

                string type="developer-portal";

                // environment_type 0 gives "core", 1 gives "simulation" and any other value gives
                // "developer-portal"; for example, template "{0}/api" with 1 becomes
                // "simulation/api".
                if(environment_type==0){
                    type="core";
                }else if(environment_type==1){
                    type="simulation";
                }


              return  string.Format(url,type);
            }catch
            {
                // A malformed template, such as one with an unmatched brace, or a null url lands
                // here, and the input comes back unchanged.
                return url;
            }
        }

         public  static string NormalizeCsrToPem(string csr)
        {
            csr = csr.Trim();

            // 1) Already PEM
            if (csr.StartsWith("-----BEGIN"))
                return csr;

            // 2) Base64 → decode
            string decoded =
                System.Text.Encoding.UTF8.GetString(
                    Convert.FromBase64String(csr)
                ).Trim();

            // Non-base64 input makes the decode above throw FormatException; decoded text that is
            // not a CSR PEM falls through to wrapping the original input.
            if (decoded.StartsWith("-----BEGIN CERTIFICATE REQUEST-----"))
                return decoded;

            // fallback: treat as base64 DER
            return ToPem("CERTIFICATE REQUEST", csr);
        }
         public static string NormalizePrivateKeyToPem(string privateKey)
        {
            if (string.IsNullOrWhiteSpace(privateKey))
                throw new Exception("Private key is empty.");

            privateKey = privateKey.Trim();

            // 1) Already PEM → return as-is
            if (privateKey.StartsWith("-----BEGIN"))
                return privateKey;

            // 2) Try Base64 decode
            try
            {
                // A decode failure is swallowed below, so input that is not base64 moves on to the
                // wrapping fallback.
                string decoded =
                    System.Text.Encoding.UTF8.GetString(
                        Convert.FromBase64String(privateKey)
                    ).Trim();

                if (decoded.StartsWith("-----BEGIN"))
                    return decoded;
            }
            catch { }

            // 3) fallback: treat as base64 DER → wrap into PEM
            return ToPem("EC PRIVATE KEY", privateKey);
        }

        private static string ToPem(string label, string base64)
        {
            // remove line breaks if any
            base64 = base64.Replace("\r", "").Replace("\n", "").Trim();

            // (Length + 63) / 64 is the ceiling of Length / 64; for example, 130 characters give 3
            // lines of 64, 64 and 2.
            var lines = Enumerable.Range(0, (base64.Length + 63) / 64)
                 .Select(i => base64.Substring(i * 64, Math.Min(64, base64.Length - i * 64)));

            // Lines are joined with "\n" and there is no trailing newline; the byte[] overload
            // below instead uses AppendLine, which writes Environment.NewLine and ends with one.
            return $"-----BEGIN {label}-----\n" + string.Join("\n", lines) + $"\n-----END {label}-----";
        }
        public static string ToPem(string label, byte[] der)
        {
            string base64 = Convert.ToBase64String(der);
            var sb = new System.Text.StringBuilder();

            sb.AppendLine($"-----BEGIN {label}-----");

            for (int i = 0; i < base64.Length; i += 64)
                sb.AppendLine(base64.Substring(i, Math.Min(64, base64.Length - i)));

            sb.AppendLine($"-----END {label}-----");

            return sb.ToString();
        }

        public static string ConvertBase64ToPem(string base64Cert)
        {
            var pem = new System.Text.StringBuilder();
            pem.AppendLine("-----BEGIN CERTIFICATE-----");

            // The input is cut as-is into 64-character lines; embedded line breaks or a header
            // already present are not removed.
            for (int i = 0; i < base64Cert.Length; i += 64)
            {
                int len = Math.Min(64, base64Cert.Length - i);
                pem.AppendLine(base64Cert.Substring(i, len));
            }

            pem.AppendLine("-----END CERTIFICATE-----");
            return pem.ToString();
        }
        public static string decodeBase64(string base64)
        {
            var bytes_base64 = Convert.FromBase64String(base64);

            // Throws FormatException when the input is not valid base64; bytes that are not valid
            // UTF-8 become replacement characters.
            return Encoding.UTF8.GetString(bytes_base64);
        }
    }
    public class KsaAddressValidationResult
    {
        public bool IsValid { get; set; }
        public string? Error { get; set; }

        public string? BuildingNumber { get; set; }
        public string? StreetName { get; set; }
        public string? District { get; set; }
        public string? City { get; set; }
        public string? PostalCode { get; set; }

        /// <summary>
        /// Returns at the first failed check, so Error holds a single message, and the address
        /// fields stay null unless IsValid is true.
        /// </summary>
        public static KsaAddressValidationResult ValidateKsaAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return new KsaAddressValidationResult { IsValid = false, Error = "Address is required." };

            // Parts beyond the fifth are ignored, and the parts must come in the order building,
            // street, district, postal code, city.
            var parts = address.Split(',').Select(x => x.Trim()).ToList();

            if (parts.Count < 5)
                return new KsaAddressValidationResult
                {
                    IsValid = false,
                    Error = "Address must contain 5 parts: building, street, district, postal code, city"
                };

            string building = parts[0];
            string street = parts[1];
            string district = parts[2];
            string postal = parts[3];
            // The \d in the checks below also matches non-ASCII Unicode digits such as
            // Arabic-Indic ones, because RegexOptions.ECMAScript is not set.
            string city = parts[4];

            // BuildingNumber must be 4 digits
            if (!System.Text.RegularExpressions.Regex.IsMatch(building, @"^\d{4}$"))
                return new KsaAddressValidationResult
                {
                    IsValid = false,
                    Error = "Building number must be 4 digits."
                };

            // PostalCode must be 5 digits
            if (!System.Text.RegularExpressions.Regex.IsMatch(postal, @"^\d{5}$"))
                return new KsaAddressValidationResult
                {
                    IsValid = false,
                    Error = "Postal code must be 5 digits."
                };

            // Street, district and city pass without checks, even when empty; for example, "1234,
            // Main St, Central, 12345, Town" is valid with all five fields filled.
            return new KsaAddressValidationResult
            {
                IsValid = true,
                BuildingNumber = building,
                StreetName = street,
                District = district,
                City = city,
                PostalCode = postal
            };
        }
    }
}
