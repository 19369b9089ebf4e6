/*
 * Parses a comma-separated Saudi address into building number, street, district, city and postal
 * code. It returns a result that holds either every parsed field or only the first error met.
 * Segments are trimmed and empty ones dropped, so "a,,b" counts as two parts. Segments after the
 * fourth are ignored.
 */
namespace PrileRex.App_Code
{
    using System.Text.RegularExpressions;

    public class KsaAddressValidationResult
    {
        public bool IsValid { get; set; }
        public string? Error { get; set; }
        public string BuildingNumber { get; set; } = "";
        public string StreetName { get; set; } = "";
        public string District { get; set; } = "";
        public string City { get; set; } = "";
        public string PostalCode { get; set; } = "";

        public static KsaAddressValidationResult ValidateKsaAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return new KsaAddressValidationResult { IsValid = false, Error = "Address is required." };
            }

            // بنقسم على الفاصلة
            var parts = address
                .Split(',')
                .Select(x => x.Trim())
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ToList();

            // Four segments are enough because the building number and street share the first
            // segment. That is why the error text lists five fields.
            if (parts.Count < 4)
            {
                return new KsaAddressValidationResult { IsValid = false, Error = "Address must contain: building number, street, district, city, postal code" };
            }

            // 1) الجزء الأول: 4 دجتس + space + اسم الشارع
            // Example: "8972 شارع العليا"
            var medianMatch = Regex.Match(parts[0], @"^(?<building>\d{4})\s+(?<street>.+)$");
            // Exactly four digits must be followed by whitespace, so "12345 Road" fails: after
            // "1234" the next character is "5", not a space. In .NET, \d also accepts non-ASCII
            // decimal digits such as Arabic-Indic ones.
            if (!medianMatch.Success)
            {
                return new KsaAddressValidationResult { IsValid = false, Error = "First part must start with a 4-digit building number followed by street name." };
            }

            string building = medianMatch.Groups["building"].Value;
            string street = medianMatch.Groups["street"].Value;

            // 2) الحي
            string district = parts[1];

            // 3) المدينة
            string city = parts[2];

            // 4) البوستال كود 5 دجتس
            string postalCode = parts[3];
            // Exactly five digits are required. As with the building number, \d matches any
            // Unicode decimal digit.
            if (!Regex.IsMatch(postalCode, @"^\d{5}$"))
            {
                return new KsaAddressValidationResult { IsValid = false, Error = "Postal code must be 5 digits." };
            }

            // District and city are accepted as any non-empty text; nothing else checks them.
            return new KsaAddressValidationResult
            {
                IsValid = true,
                BuildingNumber = building,
                StreetName = street,
                District = district,
                City = city,
                PostalCode = postalCode
            };
        }
    }
}
