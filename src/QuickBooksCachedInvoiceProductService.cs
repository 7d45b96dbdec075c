/*
 * Adapts the generic cached-entity service to cached invoice products stored from Intuit Item
 * data, supplying only the projection from a cached row to its sync header.
 */
using System;

using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks {
  public class QuickBooksCachedInvoiceProductService : QuickBooksCachedEntityService<QuickBooksCachedInvoiceProduct, Intuit.Ipp.Data.Item, QuickBooksInvoiceProductSyncHeader> {
    public QuickBooksCachedInvoiceProductService(IQuickbooksCachedEntityDao<QuickBooksCachedInvoiceProduct, Intuit.Ipp.Data.Item> quickbooksCachedInvoiceProductDao) : base(quickbooksCachedInvoiceProductDao) { }

    /// <summary>
    /// An expression tree rather than a compiled delegate, so a LINQ provider can translate the
    /// projection. ExternalId becomes the header Id, and IsDeleted becomes IsRemoved.
    /// </summary>
    protected override System.Linq.Expressions.Expression<System.Func<QuickBooksCachedInvoiceProduct, QuickBooksInvoiceProductSyncHeader>> CacheEntityToSyncHeader() {
      return e => new QuickBooksInvoiceProductSyncHeader() {
        Id = e.ExternalId,
        IsRemoved = e.IsDeleted,
        LastUpdate = e.ModifiedOn,
        Name = e.Name,
        UnitPrice = e.UnitPrice,
        Type = e.Type,
      };
    }
  }
}
