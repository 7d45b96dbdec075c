// The Desktop invoice sync services import this namespace but use no type of it; the declaration
// only makes the namespace exist.
namespace PELDEBEX.ServerCluster.Project
{
}
