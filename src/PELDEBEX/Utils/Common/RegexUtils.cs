using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Template fill and regex split for custom field mappings. Names are written braced,
    /// e.g. <c>{FirstName}</c>.
    /// </summary>
    public static class RegexUtils
    {
        private static readonly Regex BracedName = new Regex(@"\{[^{}]+\}");

        /// <summary>
        /// Replaces each braced name in the template by its value (null gives ""); names with no
        /// value stay as written.
        /// </summary>
        public static string GetContrastString(string template, IDictionary<string, string> values)
        {
            if (template == null)
            {
                return null;
            }

            return BracedName.Replace(template, m => values.TryGetValue(m.Value, out var value) ? value ?? "" : m.Value);
        }

        /// <summary>
        /// Matches the input against the dataFormat pattern; its capture groups, in order, give the
        /// values of the braced names in properties, in order. Null when the pattern does not match.
        /// </summary>
        public static IDictionary<string, string> GetDataUsingRegex(string properties, string dataFormat, string input)
        {
            var match = Regex.Match(input ?? "", dataFormat);
            if (!match.Success)
            {
                return null;
            }

            var names = BracedName.Matches(properties ?? "").Cast<Match>().Select(m => m.Value).ToList();
            var result = new Dictionary<string, string>();
            for (var i = 0; i < names.Count && i + 1 < match.Groups.Count; i++)
            {
                result[names[i]] = match.Groups[i + 1].Value;
            }

            return result;
        }
    }
}
