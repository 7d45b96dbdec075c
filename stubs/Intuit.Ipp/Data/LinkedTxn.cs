// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A link from a payment line to the transaction it pays.
    /// </summary>
    public class LinkedTxn
    {
        public string TxnId { get; set; }
        public string TxnType { get; set; }
    }
}
