// The product converter imports this namespace but uses no type of it; the declaration only
// makes the namespace exist.
namespace PELDEBEX.ServerCluster.AccountModule
{
}
