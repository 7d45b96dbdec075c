// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
using System;

namespace Intuit.Ipp.Data
{
    /// <summary>
    /// What invoices and estimates share.
    /// </summary>
    public class SalesTransaction : IntuitEntity
    {
        public string DocNumber { get; set; }
        public DateTime TxnDate { get; set; }
        public bool TxnDateSpecified { get; set; }
        public DateTime DueDate { get; set; }
        public bool DueDateSpecified { get; set; }
        public string PrivateNote { get; set; }
        public ReferenceType CustomerRef { get; set; }
        public ReferenceType SalesTermRef { get; set; }
        public ReferenceType CurrencyRef { get; set; }
        public PhysicalAddress BillAddr { get; set; }
        public PhysicalAddress ShipAddr { get; set; }
        public EmailAddress BillEmail { get; set; }
        public Line[] Line { get; set; }
        public TxnTaxDetail TxnTaxDetail { get; set; }
        public GlobalTaxCalculationEnum GlobalTaxCalculation { get; set; }
        public bool GlobalTaxCalculationSpecified { get; set; }
        public decimal TotalAmt { get; set; }
        public bool TotalAmtSpecified { get; set; }
        public decimal Balance { get; set; }
        public bool BalanceSpecified { get; set; }
        public bool ApplyTaxAfterDiscount { get; set; }
        public bool ApplyTaxAfterDiscountSpecified { get; set; }
        public PrintStatusEnum PrintStatus { get; set; }
        public bool PrintStatusSpecified { get; set; }
        public EmailStatusEnum EmailStatus { get; set; }
        public bool EmailStatusSpecified { get; set; }
    }
}
