using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Stores the cached copies of one QuickBooks record type.
    /// </summary>
    public interface IQuickbooksCachedEntityDao<TQuickBooksCachedEntity, TQuickBooksEntity> : IObjectDao<TQuickBooksCachedEntity>
        where TQuickBooksCachedEntity : QuickBooksCachedEntity<TQuickBooksEntity>
    {
    }
}
