// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
using System;

namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A customer payment; its lines link it to invoices.
    /// </summary>
    public class Payment : IntuitEntity
    {
        public string DocNumber { get; set; }
        public string PaymentRefNum { get; set; }
        public DateTime TxnDate { get; set; }
        public bool TxnDateSpecified { get; set; }
        public Line[] Line { get; set; }
        public ReferenceType CustomerRef { get; set; }
        public ReferenceType PaymentMethodRef { get; set; }
        public ReferenceType DepositToAccountRef { get; set; }
        public decimal TotalAmt { get; set; }
        public bool TotalAmtSpecified { get; set; }
        public bool UnappliedAmtSpecified { get; set; }
    }
}
