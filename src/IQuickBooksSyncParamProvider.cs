/*
 * Declares one step-parameter getter per synced record kind: contacts, invoices, items and
 * projects. Each getter is handed the ISyncService of the run and returns that step's
 * QuickBooksSyncParam.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The parameters of each sync step.
    /// </summary>
    public interface IQuickBooksSyncParamProvider
    {
        QuickBooksSyncParam GetQuickBooksContactSyncParam(ISyncService syncService);

        QuickBooksSyncParam GetQuickBooksInvoiceSyncParam(ISyncService syncService);

        QuickBooksSyncParam GetQuickBooksInvoiceProductSyncParam(ISyncService syncService);

        QuickBooksSyncParam GetQuickBooksProjectSyncParam(ISyncService syncService);
    }
}
