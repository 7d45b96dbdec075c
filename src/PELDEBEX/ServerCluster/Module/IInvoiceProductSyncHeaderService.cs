using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the sync headers of the invoice products.
    /// </summary>
    public interface IInvoiceProductSyncHeaderService
    {
        IDictionary<Guid, InvoiceProductSyncHeader> LoadAll(DateTime since);
    }
}
