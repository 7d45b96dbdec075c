using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Reads and writes the custom field mappings.
    /// </summary>
    public interface IQuickBooksCustomerMappingDao
    {
        IList<QuickBooksCustomerMapping> Get();

        void SaveOrUpdate(IList<QuickBooksCustomerMapping> quickBooksCustomerMappings);
    }
}
