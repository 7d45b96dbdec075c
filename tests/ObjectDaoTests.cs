/*
 * These tests check the object store against a new database file for each test. The constructor
 * points Access.DatabaseFile at a temp file, and Dispose deletes it, so no test sees another
 * test's rows. One type maps its properties through Field attributes and the other has none. The
 * first test saves one of each and reads both back through GetQuery. The second saves, updates and
 * then updates a stale copy to check the version check. The third runs a raw statement through
 * Access on the new file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Object;
using Xunit;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks.Tests
{
    /// <summary>
    /// Four properties are mapped by Field attributes, and Kind also names its enum type. NotStored
    /// has no attribute, so the round trip below expects it to come back null even though it was
    /// saved as "x".
    /// </summary>
    [Item("StoreTestColumns")]
    public class StoreTestColumns : ObjectBase
    {
        [Field("Name")]
        public string Name { get; set; }

        [Field("ModifiedOn")]
        public DateTime ModifiedOn { get; set; }

        [Field("Price")]
        public decimal Price { get; set; }

        [Field("Kind", Type = typeof(DateTimeKind))]
        public DateTimeKind Kind { get; set; }

        public string NotStored { get; set; }
    }

    /// <summary>
    /// There is no Item or Field attribute here, yet the first test expects Name and ModifiedOn,
    /// including its UTC kind, to come back after a save.
    /// </summary>
    public class StoreTestJson : ObjectBase
    {
        public string Name { get; set; }

        public DateTime ModifiedOn { get; set; }
    }

    public class ObjectDaoTests : IDisposable
    {
        /// <summary>
        /// The file name is a new Guid, so every test instance (xUnit makes one per test) gets its
        /// own database file.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public ObjectDaoTests()
        {
            // This is assigned on the Access type itself, so each Access and ObjectDao opened
            // afterwards in this test works against _file.
            Access.DatabaseFile = _file;
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void SavedObjectsComeBackThroughGetQuery()
        {
            // The extra 1234567 ticks add 0.1234567 s, so the timestamp only survives if the store
            // keeps full tick precision and the UTC kind.
            DateTime modifiedOn = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc).AddTicks(1234567);
            StoreTestColumns columns = new ObjectDao<StoreTestColumns>().Save(new StoreTestColumns
            {
                Name = "A", ModifiedOn = modifiedOn, Price = 12.50m, Kind = DateTimeKind.Local, NotStored = "x"
            });
            new ObjectDao<StoreTestJson>().Save(new StoreTestJson { Name = "B", ModifiedOn = modifiedOn });

            // The filter compares ModifiedOn to the tick-exact value, so Single finds the row only
            // if the stored time was not rounded.
            StoreTestColumns loaded = new ObjectDao<StoreTestColumns>().GetQuery().Single(c => c.ModifiedOn == modifiedOn);
            Assert.NotEqual(Guid.Empty, loaded.Id);
            // Id and Version come from the object Save returned. The loaded row must match them,
            // keep UTC kind on ModifiedOn and the Local value in Kind, and leave NotStored null.
            Assert.Equal(new object[] { columns.Id, columns.Version, "A", DateTimeKind.Utc, 12.50m, DateTimeKind.Local, null },
                new object[] { loaded.Id, loaded.Version, loaded.Name, loaded.ModifiedOn.Kind, loaded.Price, loaded.Kind, loaded.NotStored });
            // Single also proves that the column-mapped row saved above is not returned when
            // querying this type.
            StoreTestJson json = new ObjectDao<StoreTestJson>().GetQuery<StoreTestJson>().Single();
            Assert.Equal(("B", modifiedOn, DateTimeKind.Utc), (json.Name, json.ModifiedOn, json.ModifiedOn.Kind));
        }

        [Fact]
        public void UpdateWithAStaleVersionFails()
        {
            ObjectDao<StoreTestJson> dao = new ObjectDao<StoreTestJson>();
            StoreTestJson saved = dao.Save(new StoreTestJson { Name = "old" });
            // The stale copy is read before the update, so it keeps the version the row had at
            // save time.
            StoreTestJson stale = dao.GetQuery().Single();
            // This update moves the stored row to version 2, as the last assert confirms.
            dao.Update(saved);

            stale.Name = "stale";
            // The stale copy still carries the old version, so its update must throw
            // DBConcurrencyException instead of overwriting the row.
            Assert.Throws<DBConcurrencyException>(() => dao.Update(stale));
            // The stored row keeps version 2, so the failed update changed nothing.
            Assert.Equal(2, dao.GetQuery().Single().Version);
        }

        [Fact]
        public void AccessRunsSqlOnAFreshFile()
        {
            using (Access access = Access.NewAccess("SYNC_QUICKBOOKS"))
            {
                // Table X does not exist in a new file, so the statement affects no rows and
                // ExecuteCommand returns 0.
                Assert.Equal(0, access.ExecuteCommand("Drop Table IF EXISTS X"));
            }
        }
    }
}
