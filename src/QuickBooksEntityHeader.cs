namespace PELDEBEX.ServerCluster.Sync.QuickBooks;

using Object;

/// <summary>  
/// Represents a header for a QuickBooks entity.  
/// </summary>  
/// <typeparam name="TId">The type of the entity's identifier.</typeparam>  
public class QuickBooksEntityHeader<TId> : EntityHeader<TId>
{
    /// <summary>
    /// The typed sync header is kept alongside the base class copy so callers get SyncHeader
    /// without casting.
    /// </summary>
    private readonly SyncHeader<TId> _syncHeader;

    /// <summary>  
    /// Gets the synchronization header for the entity.  
    /// </summary>  
    public SyncHeader<TId> SyncHeader => _syncHeader;

    /// <summary>  
    /// Initializes a new instance of the <see cref="QuickBooksEntityHeader{TId}"/> class.  
    /// </summary>  
    /// <param name="syncHeader">The synchronization header.</param>  
    public QuickBooksEntityHeader(SyncHeader<TId> syncHeader)
        : base(syncHeader)
    {
        // The same instance is passed to the base constructor, so both views refer to one header.
        _syncHeader = syncHeader;
    }
}
