// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// The tax total of a transaction.
    /// </summary>
    public class TxnTaxDetail
    {
        public decimal TotalTax { get; set; }
        public bool TotalTaxSpecified { get; set; }
    }
}
