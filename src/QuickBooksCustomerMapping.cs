/*
 * Holds one custom field mapping as three dictionaries keyed by name: the field properties of each
 * side and the field mappings between them.
 */
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A user-defined custom field mapping, stored in a JSON list file.
    /// </summary>
    public class QuickBooksCustomerMapping
    {
        public CustomerMappingType MappingType { get; set; }

        /// <summary>
        /// Each dictionary starts empty rather than null, and stays so unless a caller sets it to
        /// null.
        /// </summary>
        public IDictionary<string, FieldProperty> InfoFloFieldPropertyDictionary { get; set; } = new Dictionary<string, FieldProperty>();

        public IDictionary<string, FieldProperty> QuickBooksFieldPropertyDictionary { get; set; } = new Dictionary<string, FieldProperty>();

        public IDictionary<string, QuickBooksFieldMapping> QuickBooksFieldMappingDictionary { get; set; } = new Dictionary<string, QuickBooksFieldMapping>();
    }
}
