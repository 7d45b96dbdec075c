namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the taxes.
    /// </summary>
    public interface ITaxService : ILoadAllService<Tax>
    {
    }
}
