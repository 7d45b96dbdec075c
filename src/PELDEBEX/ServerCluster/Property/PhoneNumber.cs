using System;
using System.Linq;

namespace PELDEBEX.ServerCluster.Property
{
    /// <summary>
    /// A phone number kept in its parsed parts.
    /// </summary>
    [Serializable]
    public class PhoneNumber
    {
        public string Label { get; set; }

        public string CountryCode { get; set; }

        public string AreaCode { get; set; }

        public string LocalNumber { get; set; }

        public string Extension { get; set; }

        public bool IsDefault { get; set; }

        public bool IsSupportSMS { get; set; }

        /// <summary>
        /// The number written from its parts, e.g. "+1 212 5550100 x12"; blank parts are left out.
        /// </summary>
        public string FullNumber
        {
            get
            {
                string[] parts =
                {
                    string.IsNullOrWhiteSpace(CountryCode) ? null : "+" + CountryCode,
                    AreaCode,
                    LocalNumber,
                    string.IsNullOrWhiteSpace(Extension) ? null : "x" + Extension
                };
                return string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
            }
        }

        public override string ToString()
        {
            return FullNumber;
        }
    }
}
