/*
 * Reads and writes a per-account cache of QuickBooks entities, and records in a JSON file when
 * each account and entity type was last cached. The abstract service queries cached rows through
 * the DAO's queryable. It projects them to header objects using the expression that a subclass
 * supplies. SaveOrUpdate keeps only the newer copy for each account and external id. The
 * time-config service loads its dictionary from the file lazily on first use, then reads and
 * updates it under one lock, rewriting the whole file on each set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Extensions.Logging;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.Utils.Common;
using Spring.Transaction.Interceptor;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Begin Quickbooks Cached Entity Service
    /// </summary>
    public abstract class QuickBooksCachedEntityService<TQuickBooksCachedEntity, TQuickBooksEntity, TQuickBooksEntityHeader> : ObjectService<TQuickBooksCachedEntity>, IQuickBooksCachedEntityService<TQuickBooksCachedEntity, TQuickBooksEntity, TQuickBooksEntityHeader>
        where TQuickBooksCachedEntity : QuickBooksCachedEntity<TQuickBooksEntity>
    {
        /// <summary>
        /// Returned as an expression rather than a delegate, so the query provider can translate
        /// the projection into the query itself.
        /// </summary>
        protected abstract Expression<Func<TQuickBooksCachedEntity, TQuickBooksEntityHeader>> CacheEntityToSyncHeader();

        #region Custom

        protected QuickBooksCachedEntityService(IQuickbooksCachedEntityDao<TQuickBooksCachedEntity, TQuickBooksEntity> objectDao) : base(objectDao)
        {
        }

        [Transaction(ReadOnly = true)]
        public IList<TQuickBooksEntityHeader> LoadAllModifiedAfter(String accountName, DateTime modifiedDateTime)
        {
            // The lower bound is inclusive, so a row stamped exactly at modifiedDateTime is
            // returned again by a later call that passes the same time.
            return m_objectDao.GetQuery()
                .Where(p => p.ModifiedOn >= modifiedDateTime && p.AccountName == accountName)
                .Select(CacheEntityToSyncHeader())
                .ToList();
        }

        [Transaction(ReadOnly = true)]
        public IList<TQuickBooksEntityHeader> LoadAllByExternalIds(String accountName, IList<String> externalIds)
        {
            IQueryable<TQuickBooksCachedEntity> query = m_objectDao.GetQuery();
            IList<TQuickBooksEntityHeader> allModifiedEntityHeaderList = new List<TQuickBooksEntityHeader>();
            // Each list yielded by Split(2000) is queried on its own, and its headers are appended
            // in order to one combined result.
            foreach (IList<String> tempExternalIds in externalIds.Split(2000))
            {
                // Contains on the captured id list filters by ExternalId, so ids that have no
                // cached row for this account add no header.
                IList<TQuickBooksEntityHeader> tempModifiedEntityHeaderList = query
                    .Where(p => tempExternalIds.Contains(p.ExternalId) && accountName == p.AccountName)
                    .Select(CacheEntityToSyncHeader())
                    .ToList();

                foreach (TQuickBooksEntityHeader tempModifiedEntityHeader in tempModifiedEntityHeaderList)
                {
                    allModifiedEntityHeaderList.Add(tempModifiedEntityHeader);
                }
            }
            return allModifiedEntityHeaderList;                
        }

        [Transaction(ReadOnly = true)]
        public TQuickBooksCachedEntity GetByExternalId(String accountName, String externalId)
        {
            // SingleOrDefault returns null when nothing matches and throws if two rows share the
            // same account and external id.
            return m_objectDao.GetQuery()
               .SingleOrDefault(e => e.ExternalId == externalId && e.AccountName == accountName);
        }
        #endregion

        /// <summary>
        /// The lookup and the following insert or update run in one repeatable-read transaction.
        /// </summary>
        [Transaction(IsolationLevel.RepeatableRead)]
        public TQuickBooksCachedEntity SaveOrUpdate(TQuickBooksCachedEntity quickBooksCachedEntity)
        {
            TQuickBooksCachedEntity dbQuickBooksCachedEntity = GetByExternalId(quickBooksCachedEntity.AccountName, quickBooksCachedEntity.ExternalId);

            if (dbQuickBooksCachedEntity == null)
            {
                return Save(quickBooksCachedEntity);
            }

            // Only a strictly newer ModifiedOn wins. An equal or older incoming record leaves the
            // stored row untouched, and the argument is returned as passed, not the stored copy.
            if (quickBooksCachedEntity.ModifiedOn > dbQuickBooksCachedEntity.ModifiedOn)
            {
                // Copying Id and Version makes the incoming object stand for the stored row, so
                // Update targets that row with the version just read.
                quickBooksCachedEntity.Id = dbQuickBooksCachedEntity.Id;
                quickBooksCachedEntity.Version = dbQuickBooksCachedEntity.Version;
                // Evicted before Update, which receives a different object carrying the same Id.
                base.Evict(dbQuickBooksCachedEntity);
                return Update(quickBooksCachedEntity);
            }
            return quickBooksCachedEntity;
        }
    }

    /// <summary>
    /// Begin Quickbooks Cache Time Config Service
    /// </summary>
    public class QuickBooksCacheTimeConfigService : IQuickBooksCacheTimeConfigService
    {
        #region Constructor

        public QuickBooksCacheTimeConfigService(String configFile)
        {
            objLock = new object();
            this.configFile = configFile;
        }
        #endregion

        /// <summary>
        /// Falls back to Constants.MinSyncDate when no time was ever recorded for this account and
        /// type.
        /// </summary>
        public DateTime GetLastCacheDateTime(string accountName, string entityTypeName)
        {
            LoadConfigFile();
            using (TimedLock.Lock(objLock))
            {
                DateTime cacheDateTime;
                if (cacheTimeConfig.TryGetValue(GetCacheKey(accountName, entityTypeName), out cacheDateTime))
                {
                    return cacheDateTime;
                }
                return Constants.MinSyncDate;
            }
        }

        public void SetCacheDateTime(string accountName, string entityTypeName, DateTime cacheDateTime)
        {
            LoadConfigFile();
            using (TimedLock.Lock(objLock))
            {
                // Overwrites any earlier time for the key, then persists the whole dictionary
                // while the lock is held.
                cacheTimeConfig[GetCacheKey(accountName, entityTypeName)] = cacheDateTime;
                SaveConfigFile();
            }
        }

        private void LoadConfigFile()
        {
            // Double-checked: the unlocked test skips locking once the data is loaded, and the
            // locked test stops a thread that waited for the lock from loading again.
            if (cacheTimeConfig != null)
            {
                return;
            }
            using (TimedLock.Lock(objLock))
            {
                if (cacheTimeConfig != null)
                {
                    return;
                }
                try
                {
                    if (System.IO.File.Exists(this.configFile))
                    {
                        cacheTimeConfig = Utils.Json.JsonUtils.FromJsonFile<Dictionary<String, DateTime>>(this.configFile);
                    }
                }
                catch (Exception ex)
                {
                    // A read or parse failure is logged and swallowed, so the service continues
                    // with an empty dictionary.
                    log.LogError(ex, "Fail to read cachfile");
                }

                // Covers a missing file, a failed read, or a file that deserialized to null.
                if (cacheTimeConfig == null)
                {
                    cacheTimeConfig = new Dictionary<String, DateTime>();
                }
            }
        }

        private void SaveConfigFile()
        {
            // The parent folder is created if absent, so the first save to a new path can write
            // the file.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(configFile);
            System.IO.DirectoryInfo parentDirectory = fileInfo.Directory;
            if (parentDirectory != null && !parentDirectory.Exists)
	                parentDirectory.Create();
                
            using (TimedLock.Lock(objLock))
            {
                try
                {
                    Utils.Json.JsonUtils.ToJsonFile(cacheTimeConfig, configFile);
                }
                catch (Exception ex)
                {
                    // Write failures are only logged; the value stays set in memory and is written
                    // again by the next successful save.
                    log.LogError(ex, "Fail to save cachfile");
                }
            }
				
        }

        private String GetCacheKey(String accountName, string entityTypeName)
        {
            // Lower-cased, so account "Main" with type "Invoice" and account "main" with type
            // "INVOICE" both map to "main_invoice".
            return (accountName + "_" + entityTypeName).ToLower();
        }

        #region Variable

        readonly private String configFile;
        /// <summary>
        /// Null until LoadConfigFile first runs, and never null after it.
        /// </summary>
        private IDictionary<String, DateTime> cacheTimeConfig = null;
        /// <summary>
        /// Guards the dictionary's lookups and updates and the file writes in this class.
        /// </summary>
        private readonly object objLock;
        private static readonly Microsoft.Extensions.Logging.ILogger log = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
        #endregion
    }
}
