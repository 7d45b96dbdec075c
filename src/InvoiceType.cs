namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Which QuickBooks document a sales transaction is.
    /// </summary>
    public enum InvoiceType
    {
        Invoice,
        Estimate
    }
}
