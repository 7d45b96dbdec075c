namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the currencies.
    /// </summary>
    public interface ICurrencyService : ILoadAllService<Property.Currency>
    {
    }
}
