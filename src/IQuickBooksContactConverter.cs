namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Converts between server customers and QuickBooks customers.
    /// </summary>
    public interface IQuickBooksContactConverter : ISyncEntityConvertService<string, InfoFloCustomer, QuickBooksCustomer>
    {
        CustomerType GetQuickBooksCustomerType(Intuit.Ipp.Data.Customer customer);
    }
}
