using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The custom fields of a Desktop agent job, by name.
    /// </summary>
    public class QuickBooksCustomFieldAgent
    {
        public Dictionary<string, string> CustomFieldDictionary { get; set; }
    }
}
