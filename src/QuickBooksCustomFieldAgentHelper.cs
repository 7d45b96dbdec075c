using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Turns a job's custom fields into a dictionary by name and back.
    /// </summary>
    public static class QuickBooksCustomFieldAgentHelper
    {
        /// <summary>
        /// A copy of the fields; empty when there are none.
        /// </summary>
        public static Dictionary<string, string> ConvertToDictionary(QuickBooksCustomFieldAgent customFieldAgent)
        {
            return customFieldAgent?.CustomFieldDictionary == null
                ? new Dictionary<string, string>()
                : new Dictionary<string, string>(customFieldAgent.CustomFieldDictionary);
        }

        public static QuickBooksCustomFieldAgent InitByDictionary(Dictionary<string, string> dictionary)
        {
            return new QuickBooksCustomFieldAgent { CustomFieldDictionary = dictionary };
        }
    }
}
