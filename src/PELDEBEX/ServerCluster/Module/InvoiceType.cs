namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Invoice or estimate; the names match the QuickBooks side's, since both write them into keys.
    /// </summary>
    public enum InvoiceType
    {
        Invoice,
        Estimate
    }
}
