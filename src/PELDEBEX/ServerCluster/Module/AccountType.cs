namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The kind of QuickBooks account.
    /// </summary>
    public enum AccountType
    {
        QuickBooksOnline = 1,
        QuickBooksDesktop = 2
    }
}
