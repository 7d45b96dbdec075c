// The Desktop product services import this namespace but use no type of it; the declaration only
// makes the namespace exist.
namespace PELDEBEX.ServerCluster.Sync.QuickBooks.Interface
{
}
