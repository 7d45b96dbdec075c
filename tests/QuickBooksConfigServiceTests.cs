/*
 * QuickBooksConfigService is checked in three steps: a missing file, an unparseable file, and a
 * saved config. A missing or broken file yields the default flag of false and is rewritten as
 * valid JSON. A saved config is read back by a new instance. The service caches the config for the
 * process, so before each read the cache is cleared by reflection to read the file as on a fresh
 * start.
 */
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using PELDEBEX.ServerCluster.Model;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using Xunit;

namespace QuickBooksSync.Tests
{
    public class QuickBooksConfigServiceTests
    {
        /// <summary>
        /// The class caches the config in a static field for the process; clearing it makes the
        /// next GetQuickBooksConfig read the file as on a fresh start.
        /// </summary>
        private static void ForgetCachedConfig()
        {
            // GetField returns null if the private field is renamed, and SetValue then throws a
            // NullReferenceException.
            typeof(QuickBooksConfigService).GetField("_quickBooksConfig", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, null);
        }

        [Fact]
        public void MissingOrBrokenFileGivesDefaultsAndWritesThemBack_SaveIsReadOnNextStart()
        {
            using (var temp = new TempFolder())
            {
                var file = temp.File("data/QuickBooksConfig.json");

                ForgetCachedConfig();
                Assert.False(new QuickBooksConfigService(file).GetQuickBooksConfig().IsSyncQuickBooksCompanyToInfoFloContact);
                // The default config was written to the file, not only returned.
                Assert.False((bool)JObject.Parse(File.ReadAllText(file))["IsSyncQuickBooksCompanyToInfoFloContact"]);

                File.WriteAllText(file, "{ broken");
                ForgetCachedConfig();
                Assert.False(new QuickBooksConfigService(file).GetQuickBooksConfig().IsSyncQuickBooksCompanyToInfoFloContact);
                // Parse throws if the file still holds the broken text, so this line alone checks
                // that the file was rewritten.
                JObject.Parse(File.ReadAllText(file));

                new QuickBooksConfigService(file).Save(new QuickBooksConfig { IsSyncQuickBooksCompanyToInfoFloContact = true });
                ForgetCachedConfig();
                Assert.True(new QuickBooksConfigService(file).GetQuickBooksConfig().IsSyncQuickBooksCompanyToInfoFloContact);
            }
        }
    }
}
