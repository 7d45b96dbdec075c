/*
 * Holds one invoice or estimate in the flat shape the Desktop agent sends and takes, with
 * InvoiceType telling which, and no logic of its own. Header data, billing and shipping addresses
 * as separate fields, terms and a total sit beside the line items and the payments.
 */
using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// An invoice or estimate as the Desktop agent sends and takes it.
    /// </summary>
    public class QuickBooksInvoiceAgent
    {
        public string Id { get; set; }

        public InvoiceType InvoiceType { get; set; }

        /// <summary>
        /// These DateTime fields are non-nullable, so an unset date, such as a missing due date,
        /// reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }

        public DateTime Date { get; set; }

        public DateTime DueDate { get; set; }

        public string ContactId { get; set; }

        public string Name { get; set; }

        public string Memo { get; set; }

        public string BillAddrLine1 { get; set; }

        public string BillAddrLine2 { get; set; }

        public string BillAddrLine3 { get; set; }

        public string BillAddrLine4 { get; set; }

        public string BillAddrLine5 { get; set; }

        public string BillAddrCity { get; set; }

        public string BillAddrCountry { get; set; }

        public string BillAddrCountrySubDivisionCode { get; set; }

        public string BillAddrPostalCode { get; set; }

        public string BillAddrNote { get; set; }

        public string ShipAddrLine1 { get; set; }

        public string ShipAddrLine2 { get; set; }

        public string ShipAddrLine3 { get; set; }

        public string ShipAddrLine4 { get; set; }

        public string ShipAddrLine5 { get; set; }

        public string ShipAddrCity { get; set; }

        public string ShipAddrCountry { get; set; }

        public string ShipAddrCountrySubDivisionCode { get; set; }

        public string ShipAddrPostalCode { get; set; }

        public string ShipAddrNote { get; set; }

        public string InvoiceNumber { get; set; }

        public string TermName { get; set; }

        /// <summary>
        /// TermDueDay is an int, so it reads as 0 when unset.
        /// </summary>
        public int TermDueDay { get; set; }

        /// <summary>
        /// Total is stored as given and is not computed from Line here, so the two can disagree
        /// unless the sender keeps them in step.
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// Line and Payments have no initializer, so both are null until set, unlike Payments on
        /// QuickBooksInvoice, which starts as an empty list.
        /// </summary>
        public List<QuickBooksLineAgent> Line { get; set; }

        public List<QuickBooksPaymentAgent> Payments { get; set; }
    }
}
