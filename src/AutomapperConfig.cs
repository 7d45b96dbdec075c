/*
 * Builds the AutoMapper configuration once, registering the three profiles with the configuration
 * expression they are given. It then keeps that expression so later calls return it without
 * initializing the mapper again.
 */
using AutoMapper;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public static class AutomapperConfig
    {
        static private IMapperConfigurationExpression _config = null;

        public static IMapperConfigurationExpression EnsureConfigured()
        {
            if (_config != null)
            {
                return _config;
            }

            Mapper.Initialize(config =>
            {
                config.AddProfile(new AutomapperProfile(config));
                config.AddProfile(new ContactAutomapperProfile(config));
                config.AddProfile(new InvoiceProductAutomapperProfile(config));
                // Captured inside the callback so the null check at the top can tell that
                // initialization already ran.
                _config = config;
            });

            return _config;
        }
    }
}
