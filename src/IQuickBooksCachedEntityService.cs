/*
 * Generic contract for a cached QuickBooks entity store that builds on the object service, looking
 * up cached entities by account and external id and listing lightweight header records.
 */
using Intuit.Ipp.Data;
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
	/// <summary>
	/// The cached type must derive from QuickBooksCachedEntity over the QuickBooks entity type,
	/// while the header type has no constraint.
	/// </summary>
	public interface IQuickBooksCachedEntityService<TQuickBooksCachedEntity, TQuickBooksEntity,  TQuickBooksEntityHeader> : IObjectService<TQuickBooksCachedEntity> where TQuickBooksCachedEntity : QuickBooksCachedEntity<TQuickBooksEntity>
	{
		IList<TQuickBooksEntityHeader> LoadAllModifiedAfter(string accountName, DateTime modifiedDateTime);

		IList<TQuickBooksEntityHeader> LoadAllByExternalIds(string accountName, IList<string> externalIds);

		TQuickBooksCachedEntity GetByExternalId(string accountName, string externalId);

		TQuickBooksCachedEntity SaveOrUpdate(TQuickBooksCachedEntity quickBooksCachedEntity);
	}
}
