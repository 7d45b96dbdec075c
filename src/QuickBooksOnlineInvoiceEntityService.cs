/*
 * Presents QuickBooks invoices and estimates as one kind of document by routing each call to a
 * real-invoice service or an estimate service, and writes a document's payments through a separate
 * payment service. Authorize must run first: it builds the ServiceContext and DataService and
 * authorizes the invoice and estimate services. Most other members call EnsureAuthorized, which
 * throws until that has happened. Header loading merges invoice and estimate headers under a key
 * of type plus id. The date-based overload also moves each header's LastUpdate forward to its
 * latest payment change. Save and Update write the document, then its payments, and take the
 * returned Timestamp from the last payment written or else from the document.
 */
using Intuit.Ipp.DataService;
using Intuit.Ipp.Security;
using Intuit.Ipp.Data;
using Intuit.Ipp.Core;
using Microsoft.Extensions.Logging;
using PELDEBEX.Utils.Common;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksOnlineInvoiceEntityService : IQuickBooksOnlineInvoiceEntityService
    {
        /// <summary>
        /// Built once per instance for the declaring type found by reflection; protected so derived
        /// classes log through the same logger.
        /// </summary>
        protected readonly ILogger m_logger = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IQuickBooksDataServiceProvider m_quickBooksDataServiceProvider;
        private readonly IQuickBooksOnlineInvoicePaymentEntityService m_quickBooksOnlineInvoicePaymentEntityService;
        private readonly IQuickBooksOnlineEstimateEntityService m_quickBooksOnlineEstimateEntityService;
        private readonly IQuickBooksOnlineRealInvoiceEntityService m_quickBooksOnlineRealInvoiceEntityService;

        /// <summary>
        /// Null until Authorize runs; EnsureAuthorized tests this field, so it marks whether the
        /// service is usable.
        /// </summary>
        private IDataService m_dataService = null;
        public IDataService DataService
        {
            get => m_dataService;
            private set => m_dataService = value;
        }

        /// <summary>
        /// Set by Authorize before DataService, because the DataService is constructed from it.
        /// </summary>
        private ServiceContext m_serviceContext = null;
        public ServiceContext ServiceContext
        {
            get => m_serviceContext;
            private set => m_serviceContext = value;
        }

        public QuickBooksOnlineInvoiceEntityService(
            IQuickBooksDataServiceProvider quickBooksDataServiceProvider,
            IQuickBooksOnlineInvoicePaymentEntityService quickBooksOnlineInvoicePaymentEntityService,
            IQuickBooksOnlineEstimateEntityService quickBooksOnlineEstimateEntityService,
            IQuickBooksOnlineRealInvoiceEntityService quickBooksOnlineRealInvoiceEntityService
        )
        {
            m_quickBooksDataServiceProvider = quickBooksDataServiceProvider;
            m_quickBooksOnlineInvoicePaymentEntityService = quickBooksOnlineInvoicePaymentEntityService;
            m_quickBooksOnlineEstimateEntityService = quickBooksOnlineEstimateEntityService;
            m_quickBooksOnlineRealInvoiceEntityService = quickBooksOnlineRealInvoiceEntityService;
        }

        public async Task Authorize(QuickBooksOnlineConfig config)
        {
            // The context must exist before the DataService is built from it, so these two steps
            // keep this order.
            this.ServiceContext = await m_quickBooksDataServiceProvider.GetServiceContext(config);
            this.DataService = new DataService(this.ServiceContext);

            await m_quickBooksOnlineEstimateEntityService.Authorize(config);
            await m_quickBooksOnlineRealInvoiceEntityService.Authorize(config);
        }

        public async Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(System.DateTime modifiedAfter)
        {
            this.EnsureAuthorized();
            // The key combines type and id, so an invoice and an estimate that share an id are
            // both kept. A later entry with the same key replaces an earlier one.
            var headers = new Dictionary<QuickBooksInvoiceIdentifier, QuickBooksInvoiceHeader>();

            var invoiceHeaders = await m_quickBooksOnlineRealInvoiceEntityService.LoadAllHeaders(modifiedAfter);
            // Only the enumeration is wrapped, so a failure inside the awaited load above reaches
            // the caller without being logged here; enumeration errors are logged and rethrown.
            try
            {
                foreach (var item in invoiceHeaders)
                {
                    var id = new QuickBooksInvoiceIdentifier(item.InvoiceType, item.Id);
                    headers[id] = item;
                }
            }
            catch (System.Exception ex)
            {
                m_logger.LogError(ex, "LoadAllHeaders");
                throw;
            }

            var estimateHeaders = await m_quickBooksOnlineEstimateEntityService.LoadAllHeaders(modifiedAfter);
            try
            {
                foreach (var item in estimateHeaders)
                {
                    var id = new QuickBooksInvoiceIdentifier(item.InvoiceType, item.Id);
                    headers[id] = item;
                }
            }
            catch (System.Exception ex)
            {
                m_logger.LogError(ex, "LoadAllHeaders");
                throw;
            }

            // Groups payment headers by the document they belong to and keeps the latest change
            // per document. Example: payments for id "42" changed at 10:00 and 12:00 give one
            // entry, MaxDate 12:00.
            var maxDates = (await this.m_quickBooksOnlineInvoicePaymentEntityService.LoadAllHeaders(modifiedAfter))
                .GroupBy(m => m.InvoiceId)
                .Select(m => new { InvoiceId = m.Key, MaxDate = m.Max(n => n.LastUpdate) });

            // Unlike the loops above, each document here is in its own try that logs and moves on,
            // so one failing lookup does not stop the others.
            foreach (var item in maxDates)
            {
                try
                {
                    QuickBooksInvoiceHeader header = null;

                    // The invoice key is tried before the estimate key, so when both types share
                    // an id, only the invoice header gets the payment date.
                    if (headers.TryGetValue(new QuickBooksInvoiceIdentifier(InvoiceType.Invoice, item.InvoiceId), out var invoiceHeader))
                    {
                        header = invoiceHeader;
                    }
                    else if (headers.TryGetValue(new QuickBooksInvoiceIdentifier(InvoiceType.Estimate, item.InvoiceId), out var estimateHeader))
                    {
                        header = estimateHeader;
                    }

                    // A payment changed after the cutoff while its document did not, so the
                    // document is fetched through Get, which tries invoice first and then
                    // estimate.
                    if (header == null)
                    {
                        var realInvoice = await this.Get(item.InvoiceId);
                        // Get returns null when neither service yields the document; that id is
                        // skipped with a warning.
                        if (realInvoice == null)
                        {
                            m_logger.LogWarning("Can't find invoice with id: " + item.InvoiceId);
                            continue;
                        }
                        if (realInvoice.InvoiceType == InvoiceType.Invoice)
                        {
                            // The header is rebuilt from the fetched document's number and
                            // last-updated time, converted to UTC to match the payment dates it is
                            // compared with.
                            header = new QuickBooksInvoiceHeader()
                            {
                                Id = realInvoice.Id,
                                InvoiceType = InvoiceType.Invoice,
                                InvoiceNumber = realInvoice.Entity.DocNumber,
                                LastUpdate = realInvoice.Entity.MetaData.LastUpdatedTime.ToUniversalTime()
                            };
                        }
                        else if (realInvoice.InvoiceType == InvoiceType.Estimate)
                        {
                            header = new QuickBooksInvoiceHeader()
                            {
                                Id = realInvoice.Id,
                                InvoiceType = InvoiceType.Estimate,
                                InvoiceNumber = realInvoice.Entity.DocNumber,
                                LastUpdate = realInvoice.Entity.MetaData.LastUpdatedTime.ToUniversalTime()
                            };
                        }
                    }

                    // Reached when the fetched document has a type that neither branch above
                    // handles.
                    if (header == null)
                    {
                        m_logger.LogWarning("Can't find header with id: " + item.InvoiceId);
                        continue;
                    }

                    // The header keeps the later of its own time and the payment time. Example:
                    // header 09:00 and MaxDate 12:00 give 12:00; header 13:00 stays 13:00.
                    if (header.LastUpdate < item.MaxDate)
                    {
                        header.LastUpdate = item.MaxDate;
                    }

                    var id = new QuickBooksInvoiceIdentifier(header.InvoiceType, header.Id);
                    // Adds a header that was fetched; for one already in the dictionary it stores
                    // the same object again.
                    headers[id] = header;
                }
                catch (System.Exception ex)
                {
                    m_logger.LogError(ex, "LoadAllHeaders");
                }     
            }

            // Values come out in dictionary order, which callers should not rely on.
            return headers.Values.ToList();
        }

        /// <summary>
        /// Same merge as the date-based overload, but payment dates are not considered, so
        /// LastUpdate reflects only the documents themselves.
        /// </summary>
        public async Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(IList<string> invoiceIds)
        {
            this.EnsureAuthorized();
            var headers = new Dictionary<QuickBooksInvoiceIdentifier, QuickBooksInvoiceHeader>();

            var invoiceHeaders = await m_quickBooksOnlineRealInvoiceEntityService.LoadAllHeaders(invoiceIds);
            try
            {
                foreach (var item in invoiceHeaders)
                {
                    var id = new QuickBooksInvoiceIdentifier(item.InvoiceType, item.Id);
                    headers[id] = item;
                }
            }
            catch (System.Exception ex)
            {
                m_logger.LogError(ex, "LoadAllHeaders");
                throw;
            }

            var estimateHeaders = await m_quickBooksOnlineEstimateEntityService.LoadAllHeaders(invoiceIds);
            try
            {
                foreach (var item in estimateHeaders)
                {
                    var id = new QuickBooksInvoiceIdentifier(item.InvoiceType, item.Id);
                    headers[id] = item;
                }
            }
            catch (System.Exception ex)
            {
                m_logger.LogError(ex, "LoadAllHeaders");
                throw;
            }

            return headers.Values.ToList();
        }

        public IList<Term> LoadAllInvoiceTerm()
        {
            this.EnsureAuthorized();
            // Returns what the SDK helper yields for these fixed arguments, with no filtering.
            return Helper.FindAll<Term>(this.ServiceContext, new Term(), 1, 100);
        }

        public async Task<Term> GetTerm(string id)
        {
            // A null, empty or whitespace id returns null without checking authorization or
            // calling the service.
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }

            // FindById is synchronous, so it runs on a pool thread. The authorization check inside
            // the task surfaces as an exception when the task is awaited.
            return await System.Threading.Tasks.Task.Run(() =>
            {
                this.EnsureAuthorized();
                return this.DataService.FindById<Term>(new Term() { Id = id });
            });
        }

        public async Task<QuickBooksInvoice> Get(string id)
        {
            // Runs on a pool thread; the authorization check happens inside it, so its exception
            // appears when the returned task is awaited.
            return await System.Threading.Tasks.Task.Run(async () =>
            {
                this.EnsureAuthorized();
                QuickBooksInvoice quickBooksInvoice = new QuickBooksInvoice();
                quickBooksInvoice.Id = id;

                Intuit.Ipp.Data.Invoice invoice;
                try
                {
                    // Any exception is treated as "not an invoice". That includes a null result
                    // from the service, where reading Entity throws and is caught.
                    invoice = (await m_quickBooksOnlineRealInvoiceEntityService.Get(id)).Entity;
                }
                catch (System.Exception)
                {
                    invoice = null;
                }

                if (invoice != null)
                {
                    quickBooksInvoice.Invoice = invoice;
                    quickBooksInvoice.InvoiceType = InvoiceType.Invoice;
                    // Timestamps are stored in UTC so they compare directly with the UTC dates in
                    // LoadAllHeaders.
                    quickBooksInvoice.Timestamp = invoice.MetaData.LastUpdatedTime.ToUniversalTime();
                    return quickBooksInvoice;
                }

                Intuit.Ipp.Data.Estimate estimate;
                try
                {
                    // Only reached when no invoice was found; errors are swallowed the same way as
                    // above.
                    estimate = (await m_quickBooksOnlineEstimateEntityService.Get(id)).Entity;
                }
                catch (System.Exception)
                {
                    estimate = null;
                }

                if (estimate != null)
                {
                    quickBooksInvoice.Estimate = estimate;
                    quickBooksInvoice.InvoiceType = InvoiceType.Estimate;
                    quickBooksInvoice.Timestamp = estimate.MetaData.LastUpdatedTime.ToUniversalTime();
                    return quickBooksInvoice;
                }

                // Null means the id matched neither type; LoadAllHeaders depends on this to skip
                // the id.
                return null;
            });
        }

        /// <summary>
        /// Any InvoiceType other than Invoice is routed to the estimate service.
        /// </summary>
        public async Task<QuickBooksInvoice> Save(QuickBooksInvoice quickBooksInvoice)
        {
            this.EnsureAuthorized();

            if (quickBooksInvoice.InvoiceType == InvoiceType.Invoice)
            {
                var result = await m_quickBooksOnlineRealInvoiceEntityService.Save(new BaseQuickBooksEntity<Intuit.Ipp.Data.Invoice>()
                {
                    Entity = quickBooksInvoice.Invoice,
                    Id = quickBooksInvoice.Id,
                    Timestamp = quickBooksInvoice.Timestamp
                });

                // The saved entity replaces the local one so that the server-assigned id and
                // metadata read below come from the server.
                quickBooksInvoice.Invoice = result.Entity;
            }
            else
            {
                var result = await m_quickBooksOnlineEstimateEntityService.Save(new BaseQuickBooksEntity<Intuit.Ipp.Data.Estimate>()
                {
                    Entity = quickBooksInvoice.Estimate,
                    Id = quickBooksInvoice.Id,
                    Timestamp = quickBooksInvoice.Timestamp
                });

                quickBooksInvoice.Estimate = result.Entity;
            }

            // Update child collection
            Intuit.Ipp.Data.Payment invoicePayment = null;
            // Each payment is assumed to have at least one line carrying at least one linked
            // transaction; the first of each is pointed at the saved document's id.
            foreach (var item in quickBooksInvoice.Payments)
            {
                // The converter linked the payment before the new document had an id.
                item.Line[0].LinkedTxn[0].TxnId = quickBooksInvoice.Entity.Id;
                var childEntity = new QuickBooksInvoicePayment()
                {
                    Entity = item
                };
                var paymentResult = await m_quickBooksOnlineInvoicePaymentEntityService.Save(childEntity);
                // Holds only the result of the last payment processed; a null result from that
                // last save leaves it null even if earlier saves succeeded.
                invoicePayment = paymentResult?.Entity;
            }

            // Example: document updated at 10:00 and last payment saved at 10:01 gives a Timestamp
            // of 10:01.
            if (invoicePayment != null)
            {
                quickBooksInvoice.Timestamp = invoicePayment.MetaData.LastUpdatedTime.ToUniversalTime();
            }
            else
            {
                quickBooksInvoice.Timestamp = quickBooksInvoice.Entity.MetaData.LastUpdatedTime.ToUniversalTime();
            }

            // Copied from the saved entity so that a newly created document leaves with the id the
            // server assigned.
            quickBooksInvoice.Id = quickBooksInvoice.Entity.Id;
            return quickBooksInvoice;
        }

        public async Task<QuickBooksInvoice> Update(QuickBooksInvoice quickBooksInvoice)
        {
            this.EnsureAuthorized();

            // Routing is the same as in Save, with anything other than Invoice going to the
            // estimate service.
            if (quickBooksInvoice.InvoiceType == InvoiceType.Invoice)
            {
                var result = await m_quickBooksOnlineRealInvoiceEntityService.Update(new BaseQuickBooksEntity<Intuit.Ipp.Data.Invoice>()
                {
                    Entity = quickBooksInvoice.Invoice,
                    Id = quickBooksInvoice.Id,
                    Timestamp = quickBooksInvoice.Timestamp
                });

                quickBooksInvoice.Invoice = result.Entity;
            }
            else
            {
                var result = await m_quickBooksOnlineEstimateEntityService.Update(new BaseQuickBooksEntity<Intuit.Ipp.Data.Estimate>()
                {
                    Entity = quickBooksInvoice.Estimate,
                    Id = quickBooksInvoice.Id,
                    Timestamp = quickBooksInvoice.Timestamp
                });

                quickBooksInvoice.Estimate = result.Entity;
            }

            Intuit.Ipp.Data.Payment invoicePayment = null;
            // Unlike Save, the linked transaction id is left as it is, since the document already
            // has its id.
            foreach (var item in quickBooksInvoice.Payments)
            {
                BaseQuickBooksEntity<Payment> paymentResult;
                var childEntity = new QuickBooksInvoicePayment()
                {
                    Entity = item
                };
                // A payment without an id is new and is created; one with an id is updated.
                if (string.IsNullOrWhiteSpace(item.Id))
                {
                    paymentResult = await m_quickBooksOnlineInvoicePaymentEntityService.Save(childEntity);
                }
                else
                {
                    paymentResult = await m_quickBooksOnlineInvoicePaymentEntityService.Update(childEntity);
                }

                invoicePayment = paymentResult?.Entity;
            }

            // Deletions run after all saves and updates and do not change invoicePayment, so they
            // never affect the returned Timestamp.
            foreach (var item in quickBooksInvoice.RemovedPayments)
            {
                await m_quickBooksOnlineInvoicePaymentEntityService.Delete(item.Id);
            }

            quickBooksInvoice.Id = quickBooksInvoice.Entity.Id;
            // Same timestamp rule as Save: the last written payment wins, otherwise the document's
            // own update time.
            if (invoicePayment != null)
            {
                quickBooksInvoice.Timestamp = invoicePayment.MetaData.LastUpdatedTime.ToUniversalTime();
            }
            else
            {
                quickBooksInvoice.Timestamp = quickBooksInvoice.Entity.MetaData.LastUpdatedTime.ToUniversalTime();
            }
            return quickBooksInvoice;
        }

        public Task Delete(string id)
        {
            // The method is not async, so the exception is thrown on the call itself rather than
            // as a faulted task.
            throw new System.NotSupportedException();
        }

        protected void EnsureAuthorized()
        {
            // Only the DataService field is tested; ServiceContext is set in the same Authorize
            // call.
            if (this.m_dataService == null)
            {
                throw new AuthenticationException();
            }
        }

        public IList<Item> LoadAllInvoiceItem()
        {
            this.EnsureAuthorized();
            // Only service, non-inventory and group items are kept; every other item type is
            // dropped.
            return Helper.FindAll<Item>(this.ServiceContext, new Item(), 1, 100)
                .Where(e => (e.Type == ItemTypeEnum.Service 
                    || e.Type == ItemTypeEnum.NonInventory
                    || e.Type == ItemTypeEnum.Group))
                .ToList();
        }

        public IList<TaxCode> LoadAllTaxCode()
        {
            this.EnsureAuthorized();
            // Inactive tax codes are filtered out.
            return Helper.FindAll<TaxCode>(this.ServiceContext, new TaxCode(), 1, 100)
                .Where(e => e.Active)
                .ToList();
        }

        public TaxCode FindOrAdd(TaxCode taxCode)
        {
            // Hands the find-or-create lookup to the SDK helper with the current ServiceContext.
            return Helper.FindOrAdd(this.ServiceContext, taxCode);
        }
    }
}
