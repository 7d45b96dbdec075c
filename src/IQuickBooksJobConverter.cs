using PELDEBEX.ServerCluster.Client;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Converts between server projects and QuickBooks Desktop jobs.
    /// </summary>
    public interface IQuickBooksJobConverter : ISyncEntityConvertService<string, ProjectLong, QuickBooksJob>
    {
    }
}
