/*
 * Holds a postal address as plain settable parts: four street lines, city, region, zip and
 * country, plus a label and a default flag; no part is checked, so any may be null or empty.
 */
using System;

namespace PELDEBEX.ServerCluster.Property
{
    /// <summary>
    /// A postal address of a contact, company or invoice.
    /// </summary>
    [Serializable]
    public class PostAddress
    {
        public Guid Id { get; set; }

        public bool IsDefault { get; set; }

        public string Label { get; set; }

        public string Street1 { get; set; }

        public string Street2 { get; set; }

        public string Street3 { get; set; }

        public string Street4 { get; set; }

        public string City { get; set; }

        public string Region { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }
    }
}
