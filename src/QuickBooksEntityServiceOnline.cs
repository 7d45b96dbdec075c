using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Threading.Tasks;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.DataService;
using Intuit.Ipp.Exception;
using Intuit.Ipp.QueryFilter;
using Microsoft.Extensions.Logging;
using PELDEBEX.Utils.Common;
using PELDEBEX.ServerCluster.Sync.QuickBooks.Auth;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
	public abstract class QuickBooksEntityServiceOnline<TCacheEntity, TEntity, TDomain, TDomainHeader> : IQuickBooksCacheService where TCacheEntity : QuickBooksCachedEntity<TEntity>, new()
		where TEntity : IntuitEntity, IEntity, new()
		where TDomain : BaseQuickBooksEntity<TEntity>, new()
		where TDomainHeader : SyncHeader<string>
	{
		private readonly ILogger logger;
		private readonly IQuickBooksDataServiceProvider quickBooksDataServiceProvider;
		private readonly IQuickBooksCacheTimeConfigService cacheTimeConfigService;
		private readonly IQuickBooksCachedEntityService<TCacheEntity, TEntity, TDomainHeader>
			quickBooksCachedEntityService;

		protected IDataService DataService { get; private set; }
		public ServiceContext ServiceContext { get; private set; }
		protected QuickBooksOnlineConfig QuickBooksOnlineConfig { get; private set; }

		protected QuickBooksEntityServiceOnline(IQuickBooksDataServiceProvider quickBooksDataServiceProvider,
			IQuickBooksCachedEntityService<TCacheEntity, TEntity, TDomainHeader> quickBooksCachedEntityService,
			IQuickBooksCacheTimeConfigService quickBooksCacheTimeConfigService)
		{
			logger = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
			this.quickBooksDataServiceProvider = quickBooksDataServiceProvider ??
												 throw new ArgumentNullException($"{nameof(quickBooksDataServiceProvider)}");
			this.quickBooksCachedEntityService = quickBooksCachedEntityService;
			this.cacheTimeConfigService = quickBooksCacheTimeConfigService;
		}

		/// <summary>
		/// Authorize to QuickBook using the specified configuration
		/// </summary>
		/// <returns>Task</returns>
		public async Task Authorize(QuickBooksOnlineConfig config)
		{
			// Every cache read and write below is keyed by this config's AccountName, so this must
			// be called before any other member.
			QuickBooksOnlineConfig = config;
			ServiceContext = await quickBooksDataServiceProvider.GetServiceContext(config);
			DataService = new DataService(ServiceContext);
		}

		/// <summary>
		/// Load all entity from server without pagination and limit constraints
		/// </summary>
		/// <returns>List of entities</returns>
		public virtual async Task<IList<TEntity>> LoadAllEntitiesFromRemote(DateTime modifiedAfter)
		{
			#region Query MetaData.LastUpdatedTime
			// Added the below filter because LastUpdatedTime does not seem to be supported by the Online SDK.
			// When nothing is passed for the modifiedAfter parameter, DateTime.MinValue gets passed.
			// modifiedAfter has to be atleast 1900-01-01 08-00-00 for the query to run fine.
			//
			// Ref: https://help.developer.intuit.com/s/question/0D5cq00001mTxhzCAC/qbo-bug-lastupdatedtime-uses-different-timezones-on-different-endpoints
			// TL;DR LastUpdatedTime does not seem to be supported by the Online version of the SDK.
			//
			// Import of the data is broken when queries were limited to single page.
			// This is because, the next attempt to import always checked for LastUpdatedTime > AppSetting[LastCacheDate]
			// Any new records created or modified since the last seeded date time will never be returned by the query.
			// So the code modified to pass modifiedAfter variable and hardcode the datetime to 1900-01-01 08-00-00 instead of DateTime.MinValue
			// Ref: https://stackoverflow.com/a/15366872
			DateTime minQueryTime = new DateTime(1900, 1, 1, 8, 0, 0, DateTimeKind.Utc);
			// Raises any earlier cutoff to the floor above, so DateTime.MinValue from a first run
			// becomes 1900-01-01 08:00:00 before it reaches the query text.
			DateTime adjustedModifiedAfter = modifiedAfter < minQueryTime ? minQueryTime : modifiedAfter;
			#endregion

			List<TEntity> entities = await Task.Run(() =>
			{
				EnsureAuthorized();

				QueryService<TEntity> queryService = new QueryService<TEntity>(ServiceContext);
				List<TEntity> result = new List<TEntity>();
				const int queryPageSize = 1000;
				// STARTPOSITION is 1-based and moves by one full page each pass: 1, 1001, 2001 and
				// so on, with at most 1000 rows per request.
				for (int loopIndex = 1; ; loopIndex += queryPageSize)
				{
					// The time is written with a literal +00:00 offset and is not converted first,
					// so the value is only right when adjustedModifiedAfter already holds UTC.
					string queryString = $"SELECT * FROM {typeof(TEntity).Name} WHERE MetaData.LastUpdatedTime > '{adjustedModifiedAfter:yyyy'-'MM'-'dd'T'HH':'mm':'ss'+'00':'00}' STARTPOSITION {loopIndex} MAXRESULTS {queryPageSize}";
					var entityBatch = queryService.ExecuteIdsQuery(queryString).ToList();
					// An empty page ends the loop when the total row count is an exact multiple of
					// the page size.
					if (entityBatch.Count == 0)
					{
						break;
					}

					result.AddRange(entityBatch);
					// A short page means the last page was reached, which saves one more request
					// that would come back empty.
					if (entityBatch.Count < queryPageSize)
					{
						break;
					}
				}

				return result;
			});

			return entities;
		}

		/// <summary>
		/// Load all entity headers from server without pagination and limit constraints
		/// </summary>
		/// <remarks>
		/// We do not call the quick books api because server has limit of 1000 results.
		/// More than 1000 results requires pagination and processed by chunk which result to thousand of api call.
		/// </remarks>
		/// <returns>List of entity headers</returns>
		public virtual async Task<IList<TDomainHeader>> LoadAllHeaders(DateTime modifiedAfter)
		{
			// These header loads read the local cache only, so they reflect the state of the last
			// CacheAll or the last write made through this class.
			return await Task.FromResult(
				quickBooksCachedEntityService.LoadAllModifiedAfter(
					QuickBooksOnlineConfig.AccountName,
					modifiedAfter
				)
			);
		}

		/// <summary>
		/// Load all entities headers from server that is in the entity id list without pagination and limit constraints
		/// </summary>
		/// <remarks>
		/// We do not call the quick books api because server has limit of 1000 results.
		/// More than 1000 results requires pagination and processed by chunk which result to thousand of api call.
		/// </remarks>
		/// <returns>List of entity headers</returns>
		public virtual async Task<IList<TDomainHeader>> LoadAllHeaders(IList<string> entityIds)
		{
			return await Task.FromResult(
				quickBooksCachedEntityService.LoadAllByExternalIds(
					QuickBooksOnlineConfig.AccountName,
					entityIds
				)
			);
		}

		/// <summary>
		/// Find the entity with the specified id
		/// </summary>
		/// <param name="id">Entity id</param>
		/// <returns>Entity</returns>
		public virtual async Task<TDomain> Get(string id)
		{
			// Reads only the local cache; a missing row makes this throw instead of returning
			// null.
			var entity = quickBooksCachedEntityService.GetByExternalId(QuickBooksOnlineConfig.AccountName, id).Entity;

			TDomain result = new TDomain
			{
				Entity = entity,
				Id = entity.Id,
				Timestamp = entity.MetaData.LastUpdatedTime.ToUniversalTime()
			};

			return await Task.FromResult(result);
		}

		/// <summary>
		/// Save new entity
		/// </summary>
		/// <param name="quickBookDomain">Entity to be saved</param>
		/// <returns>Entity</returns>
		public virtual async Task<TDomain> Save(TDomain quickBookDomain)
		{
			return await Task.Run(() =>
			{
				EnsureAuthorized();
				TEntity entity = DataService.Add(quickBookDomain.Entity);
				// The cache is written from the entity the service returns, which carries the Id
				// and LastUpdatedTime it assigned.
				SaveOrUpdateCache(entity);
				quickBookDomain.Entity = entity;
				quickBookDomain.Id = entity.Id;
				quickBookDomain.Timestamp = entity.MetaData.LastUpdatedTime.ToUniversalTime();

				return quickBookDomain;
			});
		}

		/// <summary>
		/// Update existing entity
		/// </summary>
		/// <param name="quickBookDomain">Entity to be updated</param>
		/// <returns>Entity</returns>
		public virtual async Task<TDomain> Update(TDomain quickBookDomain)
		{
			return await Task.Run(() =>
			{
				EnsureAuthorized();
				// The entity sent here has to carry the SyncToken from its last read, and the
				// cache is refreshed from the returned copy.
				var entity = DataService.Update(quickBookDomain.Entity);
				SaveOrUpdateCache(entity);
				quickBookDomain.Entity = entity;
				quickBookDomain.Id = entity.Id;
				quickBookDomain.Timestamp = entity.MetaData.LastUpdatedTime.ToUniversalTime();

				return quickBookDomain;
			});
		}

		/// <summary>
		/// Delete existing entity from server by Id
		/// </summary>
		/// <param name="id">Id</param>
		public virtual async Task Delete(string id)
		{
			await Task.Run(async () =>
			{
				EnsureAuthorized();
				TEntity entityCache = null;
				TEntity entity = Activator.CreateInstance<TEntity>();
				entity.Id = id;

				try
				{
					// FindById returns the current version, so Delete is sent with the latest
					// SyncToken.
					entityCache = DataService.FindById(entity);
					DataService.Delete(entityCache);
				}
				catch (IdsException) when (entityCache == null)
				{
					// IdsException from FindById is caused by a 404 from the underlying API, meaning the entity was already deleted.
					// In this case we still want to proceed with deleting the entity from our cache table.
					// An error from Delete itself reaches the caller, and the cache row is kept.
					// Get reads only the cache, so a row that is missing there makes this call
					// throw, and nothing is removed.
					entityCache = (await Get(id)).Entity;
				}

				// The cache row is removed only once the remote delete succeeded or the entity was
				// found already gone.
				if (entityCache != null)
				{
					DeleteByEntity(entityCache);
				}
			});
		}

		private void DeleteByEntity(TEntity entity)
		{
			var cacheEntity = quickBooksCachedEntityService.GetByExternalId(QuickBooksOnlineConfig.AccountName, entity.Id);

			quickBooksCachedEntityService.Delete(cacheEntity);
		}

		protected virtual void SaveOrUpdateCache(TEntity entity)
		{
			DateTime modifiedOn = entity.MetaData.LastUpdatedTime.ToUniversalTime();

			TCacheEntity cacheEntity = new TCacheEntity
			{
				Entity = entity,
				AccountName = QuickBooksOnlineConfig.AccountName,
				ExternalId = entity.Id,
				ModifiedOn = modifiedOn
			};

			// SQL Server datetime cannot hold dates before 1753-01-01, so earlier timestamps are
			// raised to that minimum before saving.
			if (cacheEntity.ModifiedOn < SqlDateTime.MinValue.Value)
			{
				cacheEntity.ModifiedOn = SqlDateTime.MinValue.Value;
			}
			// Subclasses fill their own cache columns here, after the common fields are set and
			// before the row is written.
			SetExtraFields(entity, cacheEntity);
			quickBooksCachedEntityService.SaveOrUpdate(cacheEntity);
		}

		protected abstract void SetExtraFields(TEntity entity, TCacheEntity quickBooksCacheEntity);

		/// <summary>
		/// Sync all the Entities
		/// </summary>
		/// <remarks>
		/// This has a side effect of updating the last date cached.
		/// </remarks>
		/// <returns></returns>
		public bool CacheAll()
		{
			bool result = true;
			// The time is taken before the download starts, so records changed while the download
			// runs are picked up again on the next run and not skipped.
			DateTime currentDateTimeUtc = DateTime.UtcNow;

			DateTime lastCacheDateTime = cacheTimeConfigService.GetLastCacheDateTime(QuickBooksOnlineConfig.AccountName, EntityName);

			// This blocks the calling thread until every page has been downloaded.
			IList<TEntity> entities = LoadAllEntitiesFromRemote(lastCacheDateTime).GetAwaiter().GetResult();

			foreach (TEntity entity in entities)
			{
				try
				{
					SaveOrUpdateCache(entity);
				}
				catch (Exception exception)
				{
					result = false;
					logger.LogError(exception, "Cache {ServiceName} failed. Id = {Id}", GetType().Name, entity.Id);
				}
			}

			// The cutoff moves forward only when every record was cached, so a failed record is
			// fetched again on the next run.
			if (result)
			{
				cacheTimeConfigService.SetCacheDateTime(QuickBooksOnlineConfig.AccountName, EntityName, currentDateTimeUtc);
			}

			return result;
		}
		protected abstract string EntityName
		{
			get;
		}
		protected void EnsureAuthorized()
		{
			// DataService is set only by Authorize, so a null here means Authorize never finished.
			if (DataService == null)
			{
				throw new AuthenticationException();
			}
		}

		protected abstract bool IsLastItemValid(TEntity entity);

		protected virtual TEntity CreateSearchCriteria()
		{
			return Activator.CreateInstance<TEntity>();
		}

		protected async Task<T> ResolveReference<T>(string id)
			where T : IntuitEntity, IEntity
		{
			// A blank id gives null without making a remote call.
			return string.IsNullOrWhiteSpace(id) ? default : await Task.Run(() =>
			{
				EnsureAuthorized();
				var reference = (T)Activator.CreateInstance(typeof(T));
				reference.Id = id;
				return DataService.FindById(reference);
			});
		}
	}
}
