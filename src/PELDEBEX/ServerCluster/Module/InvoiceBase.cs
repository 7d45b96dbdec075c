/*
 * Holds the fields an invoice and an estimate share. The subclasses only fix Type, which the
 * invoice service copies into sync headers. ContactId and CompanyId drive the link rows that the
 * invoice service rewrites on every save or update.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// What an invoice and an estimate share: the customer (a contact, a company or both; an empty id
    /// means none), addresses, items, payments and totals.
    /// </summary>
    [Serializable]
    public abstract class InvoiceBase : EntityBase
    {
        /// <summary>
        /// Fixed by each subclass, with no setter: Invoice returns InvoiceType.Invoice and Estimate
        /// returns InvoiceType.Estimate.
        /// </summary>
        public abstract InvoiceType Type { get; }

        public Guid ContactId { get; set; }

        public Guid CompanyId { get; set; }

        public string InvoiceNumber { get; set; }

        public DateTime Date { get; set; }

        public DateTime DueDate { get; set; }

        public string Prefix { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string CompanyName { get; set; }

        public string EmailAddress { get; set; }

        public string Memo { get; set; }

        public PostAddress BillingAddress { get; set; }

        public PostAddress ShippingAddress { get; set; }

        public IList<InvoiceItem> Items { get; set; } = new List<InvoiceItem>();

        public IList<InvoicePayment> Payments { get; set; } = new List<InvoicePayment>();

        /// <summary>
        /// SubTotal, Tax, Shipping and Total are plain settable values, and nothing here recomputes
        /// them from Items. Each InvoiceItem derives its own SubTotal and Tax.
        /// </summary>
        public decimal SubTotal { get; set; }

        public decimal Tax { get; set; }

        public decimal Shipping { get; set; }

        public decimal Total { get; set; }

        public decimal PreviousBalance { get; set; }

        public InvoiceDiscount Discount { get; set; }

        public InvoiceTerm Term { get; set; }

        public Currency Currency { get; set; }

        public Currency DisplayCurrency { get; set; }

        public InvoiceStatus Status { get; set; }
    }
}
