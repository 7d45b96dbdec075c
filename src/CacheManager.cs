/*
 * Memoizes values in the process-wide default MemoryCache. CacheAndGet returns an existing entry
 * for the key, or calls getMethod and stores its result with an absolute expiry of now plus time.
 */
using System;
using System.Runtime.Caching;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public static class CacheManager
    {
        private static readonly ObjectCache Cache = MemoryCache.Default;

        /// <summary>
        ///     put an object to cache for the specific timespan
        /// </summary>
        public static T CacheAndGet<T>(string key, TimeSpan time, Func<T> getMethod)
        {
            // A hit returns the stored object without calling getMethod; the cast assumes the
            // entry was stored as T.
            if (Cache.Contains(key))
            {
                return (T) Cache.Get(key);
            }

            var val = getMethod();
            Cache.Add(key, val, DateTimeOffset.UtcNow.Add(time));

            return val;
        }

        public static void Clear(string key)
        {
            if (Cache.Contains(key))
            {
                Cache.Remove(key);
            }
        }
    }
}
