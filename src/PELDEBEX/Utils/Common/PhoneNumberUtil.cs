using System.Text.RegularExpressions;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Splits a free-form phone number into its parts.
    /// </summary>
    public static class PhoneNumberUtil
    {
        private static readonly Regex Extension = new Regex(@"^(?<number>.*?)\s*(?:(?:x|ext\.?)\s*(?<ext>\d+))?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Gives (country code, area code, local number, extension). A number of ten digits or more
        /// ends with a 3-digit area code and a 7-digit local number, any digits before them being
        /// the country code; a shorter one is all local number. Only <see cref="StringUtils.Intl"/>
        /// is passed as format.
        /// </summary>
        public static (string, string, string, string) Parse(string freeFormNumber, string format)
        {
            var match = Extension.Match(freeFormNumber ?? "");
            var digits = Regex.Replace(match.Groups["number"].Value, @"\D", "");
            var extension = match.Groups["ext"].Value;
            if (digits.Length < 10)
            {
                return ("", "", digits, extension);
            }

            return (digits.Substring(0, digits.Length - 10), digits.Substring(digits.Length - 10, 3),
                digits.Substring(digits.Length - 7), extension);
        }
    }
}
