// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A ledger account (the income account of new items).
    /// </summary>
    public class Account : IntuitEntity
    {
        public string Name { get; set; }
        public AccountTypeEnum AccountType { get; set; }
        public AccountClassificationEnum Classification { get; set; }
    }
}
