namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Log messages of the customer conversion.
    /// </summary>
    public static class SyncMessageException
    {
        public const string QuickBooksCustomerIsNull = "The QuickBooks customer is null.";

        public const string InfoFloCustomerIsNull = "The customer is null.";

        /// <summary>
        /// {0}: the converter, {1}: the customer type.
        /// </summary>
        public const string InfoFloCustomerIsNullObjectContactOrCompany = "{0}. The customer is neither a contact nor a company: {1}.";
    }
}
