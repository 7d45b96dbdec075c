using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The invoices and estimates of a QuickBooks account (Online or Desktop), with the terms, items and
    /// tax codes they refer to.
    /// </summary>
    public interface IQuickBooksInvoiceEntityService : IQuickBooksEntityService<QuickBooksInvoice>
    {
        ServiceContext ServiceContext { get; }

        Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(DateTime modifiedAfter);

        Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(IList<string> invoiceIds);

        IList<Term> LoadAllInvoiceTerm();

        Task<Term> GetTerm(string id);

        IList<Item> LoadAllInvoiceItem();

        IList<TaxCode> LoadAllTaxCode();
    }
}
