// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// An invoice.
    /// </summary>
    public class Invoice : SalesTransaction
    {
        public decimal Deposit { get; set; }
        public bool DepositSpecified { get; set; }
    }
}
