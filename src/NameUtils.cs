/*
 * Joins a first and last name in either order, skipping blank parts and putting a single space
 * only between two present parts.
 */
using System.Text;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class NameUtils
    {
        #region Public Methods

        /// <summary>
        /// Traced: ("Ann", null, "Lee", true) gives "Lee Ann"; ("  ", null, "Lee", false) gives
        /// "Lee"; two blank names give an empty string.
        /// </summary>
        public static string GetFullName(string firstName, string middleName, string lastName, bool quickBooksDisplayNameLastNameFirst)
        {
            var fullName = new StringBuilder();
            if (!quickBooksDisplayNameLastNameFirst)
            {
                if (!string.IsNullOrWhiteSpace(firstName))
                {
                    fullName.Append(firstName);
                }
                if (!string.IsNullOrWhiteSpace(lastName))
                {
                    // The length check adds the space only when the first part was actually
                    // appended.
                    if (fullName.Length != 0)
                    {
                        fullName.Append(' ');
                    }
                    fullName.Append(lastName);
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(lastName))
                {
                    fullName.Append(lastName);
                }
                if (!string.IsNullOrWhiteSpace(firstName))
                {
                    if (fullName.Length != 0)
                    {
                        fullName.Append(' ');
                    }
                    fullName.Append(firstName);
                }
            }

            return fullName.ToString();
        }

        #endregion Public Methods
    }
}
