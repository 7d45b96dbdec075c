namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A key-value cache.
    /// </summary>
    public interface ICacheService<TKey, TData>
    {
        TData Get(TKey key);

        /// <summary>
        /// Returns the value that was there before.
        /// </summary>
        TData Set(TKey key, TData data);

        void Remove(TKey key);
    }
}
