namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Moves what hangs on a customer's old record to its new one.
    /// </summary>
    public interface ICustomerTypeChangeMessageService
    {
        void Invoke(CustomerTypeChangeMessage customerTypeChangeMessage);
    }
}
