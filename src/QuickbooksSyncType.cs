namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The kinds of record synced with QuickBooks; the names key the stored sync results.
    /// </summary>
    public enum QuickbooksSyncType
    {
        Customer,
        Invoice,
        InvoiceProduct,
        Project
    }
}
