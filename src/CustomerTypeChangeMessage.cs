namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A customer as it was before a save and as it was stored.
    /// </summary>
    public class CustomerTypeChangeMessage
    {
        public CustomerTypeChangeMessage(InfoFloCustomer oldCustomer, InfoFloCustomer newCustomer)
        {
            OldCustomer = oldCustomer;
            NewCustomer = newCustomer;
        }

        public InfoFloCustomer OldCustomer { get; }

        public InfoFloCustomer NewCustomer { get; }
    }
}
