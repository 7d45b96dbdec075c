namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The kind of QuickBooks account; the short spellings are the same values.
    /// </summary>
    public enum AccountType
    {
        QuickBooksOnline = 1,
        QBO = QuickBooksOnline,
        Online = QuickBooksOnline,
        QuickBooksDesktop = 2,
        QBD = QuickBooksDesktop,
        Desktop = QuickBooksDesktop,
        QuickBooks = QuickBooksDesktop
    }
}
