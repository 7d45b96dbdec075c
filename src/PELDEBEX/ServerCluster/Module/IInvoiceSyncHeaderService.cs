using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the sync headers of a user's invoices and estimates.
    /// </summary>
    public interface IInvoiceSyncHeaderService
    {
        IDictionary<Guid, InvoiceSyncHeader> LoadAll(Guid userId, DateTime since);
    }
}
