/*
 * Loads the QuickBooks settings from a JSON file once, keeps them in a static cache and writes
 * changes back to that same file. GetQuickBooksConfig reads the cache without a lock, then checks
 * it again under Padlock before calling ReadFromFile. It passes the result straight to Save, so
 * the file on disk matches the cache. ReadFromFile falls back to a default config when the file is
 * missing, fails to parse or deserializes to null, so callers never receive null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Caching;
using PELDEBEX.ServerCluster.Dao;
using PELDEBEX.ServerCluster.Model;
using PELDEBEX.Utils.Common;
using PELDEBEX.Utils.Json;
using Microsoft.Extensions.Logging;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksConfigService : IQuickBooksConfigService
    {
        #region Private Variables

        private static readonly ILogger Log = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Static, so once any instance has loaded or saved a config, every instance returns this
        /// object without reading its own file.
        /// </summary>
        private static QuickBooksConfig _quickBooksConfig;
        /// <summary>
        /// Static, as the cache and the file it guards are shared by every instance.
        /// </summary>
        private static readonly object Padlock = new object();
        private readonly string _configFile;        

        #endregion

       
        #region Constructs
        public QuickBooksConfigService(string configFileName)
        {          
            _configFile = configFileName;         
        }

        #endregion
               

        #region Get QuickBooks configurations from disk(file)

        public QuickBooksConfig GetQuickBooksConfig()
        {
            if (_quickBooksConfig != null)
            {
                return _quickBooksConfig;
            }

            using (TimedLock.Lock(Padlock))
            {
                if (_quickBooksConfig != null)
                {
                    return _quickBooksConfig;
                }

                _quickBooksConfig = ReadFromFile();

                // Writing the result back creates the file with default values on first run, and
                // rewrites a file that parsed, so later reads find it in place.
                Save(_quickBooksConfig);
            }

            return _quickBooksConfig;
        }
        #endregion

        #region Save QuickBooks configurations

        public void Save(QuickBooksConfig quickBooksConfig)
        {
            if (quickBooksConfig == null)
            {
                return;
            }
            Disk.SafeCreateDirectory(Path.GetDirectoryName(_configFile));

            //Save file
            using (TimedLock.Lock(Padlock))
            {
                JsonUtils.ToJsonFile(quickBooksConfig, _configFile);
            }

            // The cache is replaced only after the write returns; if ToJsonFile throws, the
            // previously cached config stays in place.
            _quickBooksConfig = quickBooksConfig;
        }

        #endregion

        #region Private Methods

        private QuickBooksConfig ReadFromFile()
        {
            QuickBooksConfig quickBooksConfig = null;

            if (File.Exists(_configFile))
            {
                try
                {
                    quickBooksConfig = JsonUtils.FromJsonFile<QuickBooksConfig>(_configFile);
                }
                catch (Exception e)
                {
                    Log.LogError(e, $"QuickBooksConfigService.ReadFromFile entered exception");
                }
            }

            return quickBooksConfig ?? BuildDefaultConfig();
        }

        private QuickBooksConfig BuildDefaultConfig()
        {
            return new QuickBooksConfig
            {
                IsSyncQuickBooksCompanyToInfoFloContact = false
            };
        }
        #endregion
    }
}
