// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
using System;

namespace Intuit.Ipp.Data
{
    /// <summary>
    /// An estimate (quote).
    /// </summary>
    public class Estimate : SalesTransaction
    {
        public DateTime ExpirationDate { get; set; }
        public bool ExpirationDateSpecified { get; set; }
    }
}
