/*
 * Provides the cached-contact service by supplying contact types to the generic cached-entity
 * base. The base receives the DAO and a projection that turns a stored contact into a sync header.
 */
using System;
using System.Linq.Expressions;
using PELDEBEX.ServerCluster.Sync.Impl;
using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksCachedContactService : QuickBooksCachedEntityService<QuickBooksCachedContact, Customer, QuickBooksContactHeader>
    {
        public QuickBooksCachedContactService(IQuickbooksCachedEntityDao<QuickBooksCachedContact, Customer> quickbooksCachedContactDao) : base(quickbooksCachedContactDao) { }

        /// <summary>
        /// The projection is returned as an expression tree rather than a compiled delegate.
        /// ExternalId becomes the header Id, IsDeleted becomes IsRemoved, and ModifiedOn is cast to
        /// DateTime? for LastUpdate.
        /// </summary>
        protected override Expression<Func<QuickBooksCachedContact, QuickBooksContactHeader>> CacheEntityToSyncHeader()
        {
            return x => new QuickBooksContactHeader()
            {
                Id = x.ExternalId,
                IsRemoved = x.IsDeleted,
                LastUpdate = (DateTime?)x.ModifiedOn,
                FirstName = x.FirstName,
                MiddleName = x.MiddleName,
                LastName = x.LastName,
                MainEmail = x.MainEmail,
                DisplayName = x.DisplayName,
            };
        }
    }
}
