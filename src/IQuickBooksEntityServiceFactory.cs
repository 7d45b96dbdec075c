namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Gives the entity service of the platform a sync config is for, prepared with that config.
    /// </summary>
    public interface IQuickBooksEntityServiceFactory
    {
        IQuickBooksInvoiceEntityService GetInvoiceService(SyncConfig config);

        IQuickBooksInvoiceProductEntityService GetInvoiceProductEntityService(SyncConfig config);
    }
}
