namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The kind of a Desktop agent invoice line.
    /// </summary>
    public enum LineType
    {
        Item,
        Discount
    }
}
