/*
 * Specializes the cached-entity contract for QuickBooks payments with invoice payment headers,
 * adding a lookup of an account's cached payments by invoice id.
 */
using Intuit.Ipp.Data;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
	public interface IQuickBooksCachedInvoicePaymentService : IQuickBooksCachedEntityService<QuickBooksCachedInvoicePayment, Payment, QuickBooksInvoicePaymentHeader>
	{
		IList<QuickBooksCachedInvoicePayment> LoadAllByInvoiceId(string accountName, string invoiceId);

	}
}
