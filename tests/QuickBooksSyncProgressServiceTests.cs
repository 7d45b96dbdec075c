/*
 * QuickBooksSyncProgressService numbers its entries from 0 in report order. GetProgressList(start)
 * returns the next id and the entries from start on. ClearProgressList empties the list but keeps
 * the numbering going.
 */
using System.Linq;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using PELDEBEX.Utils.Common;
using Xunit;

namespace QuickBooksSync.Tests
{
    public class QuickBooksSyncProgressServiceTests
    {
        [Fact]
        public void ReadersGetEntriesFromStartIdAndTheNextId_ClearKeepsCounting()
        {
            var progress = new QuickBooksSyncProgressService();
            foreach (var message in new[] { "a", "b", "c" })
            {
                progress.Report(new AsyncRequestProgress(AsyncRequestStatus.Running, 0, 3, message));
            }

            // "a", "b" and "c" get ids 0, 1 and 2. Reading from 1 gives "b" and "c", and the next
            // id is 3.
            var (next, entries) = progress.GetProgressList(1);
            Assert.Equal(3, next);
            Assert.Equal(new[] { "b", "c" }, entries.Select(e => e.Message));

            progress.ClearProgressList();
            progress.Report(new AsyncRequestProgress(AsyncRequestStatus.Failed, 0, 0, "d"));
            (next, entries) = progress.GetProgressList(next);
            Assert.Equal(4, next);
            Assert.Equal("d", Assert.Single(entries).Message);
        }
    }
}
