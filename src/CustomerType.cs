namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Kind of a customer. The default value is Undefined, neither Contact nor Company.
    /// </summary>
    public enum CustomerType
    {
        Undefined = 0,
        Contact = 1,
        Company = 2,
        /// <summary>
        /// A supplier: a value of its own that nothing produces.
        /// </summary>
        VENDOR = 3
    }
}
