/*
 * Reads a list of QuickBooks customer mappings from a JSON file on first request, keeps it in an
 * instance field and writes a supplied list back to the file. Get checks the cache without a lock,
 * then checks it again under the static Padlock. It caches an empty list when the file is missing,
 * fails to parse or holds null, so it never returns null. SaveOrUpdate rejects null, creates the
 * target directory and writes the file under the same lock. It leaves the cached list unchanged,
 * so Get keeps returning the list it loaded earlier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PELDEBEX.Utils.Common;
using PELDEBEX.Utils.Json;
using Microsoft.Extensions.Logging;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksCustomerMappingDao : IQuickBooksCustomerMappingDao
    {
        private static readonly ILogger Log = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly string _configFile;
        /// <summary>
        /// Static, so reads and writes are serialized across every instance of this class, not only
        /// within one.
        /// </summary>
        private static readonly object Padlock = new object();

        /// <summary>
        /// Stays null until the first Get; in this class only Get assigns it, and nothing resets
        /// it.
        /// </summary>
        private IList<QuickBooksCustomerMapping> _quickBooksCustomerMappings;

        #region Constructs
        public QuickBooksCustomerMappingDao(string configFile)
        {
            _configFile = configFile;
        }
        #endregion

        #region Get Customer Mapping
        public IList<QuickBooksCustomerMapping> Get()
        {
            if (_quickBooksCustomerMappings != null)
            {
                return _quickBooksCustomerMappings;
            }

            using (var o = TimedLock.Lock(Padlock))
            {
                if (_quickBooksCustomerMappings != null)
                {
                    return _quickBooksCustomerMappings;
                }

                // The list is read into a local and cached only once complete, so the unlocked
                // check above never returns a list that is still being read.
                if (File.Exists(_configFile))
                {
                    try
                    {
                        var quickBooksCustomerMappings = JsonUtils.FromJsonFile<IList<QuickBooksCustomerMapping>>(_configFile);

                        // A file holding JSON null deserializes to null; an empty list is cached
                        // instead, so later calls return from the cache rather than reading the
                        // file again.
                        if (quickBooksCustomerMappings == null)
                        {
                            quickBooksCustomerMappings = new List<QuickBooksCustomerMapping>();
                        }

                        _quickBooksCustomerMappings = quickBooksCustomerMappings;
                        return _quickBooksCustomerMappings;
                    }
                    catch (Exception e)
                    {
                        Log.LogError(e, $"QuickBooksCustomerMappingDao.Get entered exception");
                    }
                }

                // Reached when the file is missing or failed to parse; an empty list is cached.
                _quickBooksCustomerMappings = new List<QuickBooksCustomerMapping>();
                return _quickBooksCustomerMappings;
            }
        }
        #endregion

        #region Save Customer Mapping
        public void SaveOrUpdate(IList<QuickBooksCustomerMapping> quickBooksCustomerMappings)
        {
            if (quickBooksCustomerMappings == null)
            {
                throw new ArgumentNullException("quickBooksCustomerMappings");
            }
            Disk.SafeCreateDirectory(Path.GetDirectoryName(_configFile));

            //Save file
            using (var o = TimedLock.Lock(Padlock))
            {
                JsonUtils.ToJsonFile(quickBooksCustomerMappings, _configFile);
            }
        }
        #endregion
    }
}
