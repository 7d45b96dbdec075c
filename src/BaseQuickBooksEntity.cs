using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A QuickBooks record with its id and last change time; Entity starts as a new record.
    /// </summary>
    public class BaseQuickBooksEntity<TEntity> where TEntity : class, new()
    {
        public TEntity Entity { get; set; } = new TEntity();

        public string Id { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
