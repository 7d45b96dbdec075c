namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Kind of a customer. The aliases join the spellings of other versions; the default value is
    /// Undefined, neither Contact nor Company.
    /// </summary>
    public enum CustomerType
    {
        Undefined = 0,
        Default = Undefined,
        NotSpecified = Undefined,
        Entity = Undefined,
        Contact = 1,
        Person = Contact,
        Individual = Contact,
        客户 = Contact,
        Company = 2,
        /// <summary>
        /// A supplier: a value of its own that nothing produces.
        /// </summary>
        VENDOR = 3,
        供应商 = VENDOR
    }
}
