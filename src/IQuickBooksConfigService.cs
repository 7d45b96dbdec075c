using PELDEBEX.ServerCluster.Model;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Reads and writes the QuickBooks settings.
    /// </summary>
    public interface IQuickBooksConfigService
    {
        QuickBooksConfig GetQuickBooksConfig();

        void Save(QuickBooksConfig quickBooksConfig);
    }
}
