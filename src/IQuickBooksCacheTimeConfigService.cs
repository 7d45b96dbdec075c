/*
 * Reads and records when entities were last cached, per account name and entity type name.
 */
using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
	public interface IQuickBooksCacheTimeConfigService
	{
		DateTime GetLastCacheDateTime(string accountName, string entityTypeName);

		void SetCacheDateTime(string accountName, string entityTypeName, DateTime cacheDateTime);
	}
}
