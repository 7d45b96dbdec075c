using System.Collections.Generic;
using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A QuickBooks customer with its custom fields.
    /// </summary>
    public class QuickBooksCustomer : BaseQuickBooksEntity<Customer>
    {
        public List<QuickBooksCustomField> CustomFields { get; set; }
    }
}
