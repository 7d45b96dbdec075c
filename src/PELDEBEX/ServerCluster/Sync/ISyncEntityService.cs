namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Reads and writes whole records of one side of a sync.
    /// </summary>
    public interface ISyncEntityService<TId, TEntity>
    {
        void Initialize(SyncConfig syncConfig);

        TEntity Get(TId id);

        TEntity Save(TEntity entity);

        TEntity Update(TEntity entity);

        void Delete(TId id);
    }
}
