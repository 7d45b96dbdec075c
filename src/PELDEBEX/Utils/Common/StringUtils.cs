using System;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// String constants and comparison.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Phone format for <see cref="PhoneNumberUtil.Parse"/>: international numbers.
        /// </summary>
        public const string Intl = "Intl";

        /// <summary>
        /// The line separator of stored notes and comments.
        /// </summary>
        public const string JoinNewLineSeparator = "\n";

        public static readonly string EnvNewLine = Environment.NewLine;

        /// <summary>
        /// Case-insensitive, culture-invariant; null equals null.
        /// </summary>
        public static bool EqualsInvariant(this string a, string b)
        {
            return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
