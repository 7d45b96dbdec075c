using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The stored links of one kind of QuickBooks record; each subclass serves one edition.
    /// </summary>
    public abstract class QuickBooksEntityHeaderPairRepositoryService<T> : ObjectService<T>, ISyncHeaderIdPairRepositoryService<T>
        where T : QuickBooksEntityHeaderPair, new()
    {
        protected QuickBooksEntityHeaderPairRepositoryService(IObjectDao<T> objectDao) : base(objectDao)
        {
        }

        /// <summary>
        /// The store stamps each row's Timestamp itself, so the clock is not needed here.
        /// </summary>
        protected QuickBooksEntityHeaderPairRepositoryService(IObjectDao<T> objectDao, IDateTime dateTime) : base(objectDao)
        {
        }

        public abstract IList<T> LoadAllHeaderPairs();

        public IList<T> LoadAllHeaderPairs(AccountType accountType)
        {
            return m_objectDao.GetQuery().Where(p => p.AccountType == accountType).ToList();
        }

        /// <summary>
        /// Guid.Empty when the QuickBooks record has no link.
        /// </summary>
        public Guid GetInfoFloId(string externalId, AccountType accountType)
        {
            return m_objectDao.GetQuery().FirstOrDefault(p => p.AccountType == accountType && p.ExternalId == externalId)?.InfoFloId ?? Guid.Empty;
        }

        /// <summary>
        /// Null when the server record has no link.
        /// </summary>
        public string GetExternalId(Guid infoFloId, AccountType accountType)
        {
            return m_objectDao.GetQuery().FirstOrDefault(p => p.AccountType == accountType && p.InfoFloId == infoFloId)?.ExternalId;
        }

        /// <summary>
        /// Saves new and changed rows and deletes the dropped ones; returns the saved rows. The
        /// freed ids need no row of their own.
        /// </summary>
        protected IList<T> Update(IList<T> saveHeaderPairs, IList<T> deleteHeaderPairs, IList<Guid> removedIds)
        {
            foreach (T headerPair in deleteHeaderPairs)
            {
                Delete(headerPair);
            }
            return saveHeaderPairs.Select(p => p.Version == 0 ? Save(p) : Update(p)).ToList();
        }
    }
}
