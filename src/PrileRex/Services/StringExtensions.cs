using System.Globalization;

namespace PrileRex.Services
{
    public static class StringExtensions
    {
        /// <summary>
        /// Besides the listed marks, every control character is removed, including tab, CR and LF.
        /// Null or empty input is returned as is.
        /// </summary>
        public static string RemoveDirectionalMarks(this string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;
            // Remove all directional/hidden Unicode characters (LRM, RLM, etc.)
            return new string(input
            .Where(c => !char.IsControl(c)
                     && c != '\u200E'  // LRM
                     && c != '\u200F'  // RLM
                     && c != '\u061C'  // ALM
                     && c != '\u202A'  // LRE
                     && c != '\u202B'  // RLE
                     && c != '\u202C'  // PDF
            )
            .ToArray());
        }

        /// <summary>
        /// Parses as decimal and then truncates toward zero: "1,234.99" gives 1234 and "-2.7" gives
        /// -2. Non-numeric text throws FormatException and values outside the int range throw
        /// OverflowException.
        /// </summary>
        public static int ToIntEn(this string input)
        {
            if (string.IsNullOrEmpty(input)) return 0;

            // Force en-US so "." is decimal and "," is thousands
            var culture = CultureInfo.CreateSpecificCulture("en-US");
            return (int)decimal.Parse(input, NumberStyles.Number, culture);
        }
    }
}
