/*
 * A typed cache with string keys. Each instance owns its own MemoryCache, named by a fresh Guid,
 * so instances do not see each other's entries.
 */
using System;
using System.Runtime.Caching;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class StringCacheService<TData> : ICacheService<string, TData>
    {
        private readonly ObjectCache Cache;

        public StringCacheService()
        {
            Cache = new MemoryCache(Guid.NewGuid().ToString());
        }

        public TData Get(string key)
        {
            // A null, empty or whitespace key always reads as default.
            if (string.IsNullOrWhiteSpace(key))
            {
                return default;
            }

            return Cache.Contains(key) ? (TData) Cache.Get(key) : default;
        }

        /// <summary>
        /// Set overwrites the entry with no expiry and returns the value it replaced, or default
        /// when the key was absent. A blank key stores nothing and returns default.
        /// </summary>
        public TData Set(string key, TData data)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return default;
            }

            var cachestring = default(TData);
            if (Cache.Contains(key))
            {
                cachestring = (TData) Cache.Get(key);
            }

            Cache.Set(key, data, DateTimeOffset.MaxValue);
            return cachestring;
        }

        public void Remove(string key)
        {
            Cache.Remove(key);
        }
    }
}
