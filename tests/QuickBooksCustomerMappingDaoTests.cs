/*
 * QuickBooksCustomerMappingDao keeps a list of mappings in one JSON file. The first test checks
 * that a missing file reads as empty and that a mapping round-trips with its nested field
 * dictionaries. The second makes the file a named pipe, so reads block. It starts two Get calls
 * before anything is written, and both must end with the one mapping.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using PELDEBEX.ServerCluster.Sync.QuickBooks;
using Xunit;

namespace QuickBooksSync.Tests
{
    public class QuickBooksCustomerMappingDaoTests
    {
        [Fact]
        public void MissingFileGivesEmptyList_SavedMappingsAreReadBack()
        {
            using (var temp = new TempFolder())
            {
                var file = temp.File("data/QuickBooksCustomerMapping.json");
                // The file does not exist yet, so Get must return an empty list rather than throw.
                Assert.Empty(new QuickBooksCustomerMappingDao(file).Get());

                var mapping = new QuickBooksCustomerMapping { MappingType = CustomerMappingType.Project };
                mapping.InfoFloFieldPropertyDictionary["Budget"] = new FieldProperty { FieldName = "Budget", IsCustomField = true };
                mapping.QuickBooksFieldMappingDictionary["1"] = new QuickBooksFieldMapping { InfoFloValues = "{Budget}", QuickBooksDataFormat = "^(.*)$" };
                // Each step uses a new DAO, so the readback cannot come from fields of the
                // instance that wrote the file.
                new QuickBooksCustomerMappingDao(file).SaveOrUpdate(new List<QuickBooksCustomerMapping> { mapping });

                var read = Assert.Single(new QuickBooksCustomerMappingDao(file).Get());
                Assert.Equal(CustomerMappingType.Project, read.MappingType);
                Assert.True(read.InfoFloFieldPropertyDictionary["Budget"].IsCustomField);
                Assert.Equal("^(.*)$", read.QuickBooksFieldMappingDictionary["1"].QuickBooksDataFormat);
            }
        }

        /// <summary>
        /// The file is a pipe, so the first reader waits in the middle of its read until another
        /// process writes to it.
        /// </summary>
        [Fact]
        public void ASecondCallerDuringTheFirstReadGetsTheMappingsToo()
        {
            using (var temp = new TempFolder())
            {
                var file = temp.File("QuickBooksCustomerMapping.json");
                // mkfifo is a Unix command. Opening the pipe for reading blocks until a writer
                // opens it, which holds the first Get in its read.
                Process.Start("mkfifo", file).WaitForExit();
                var dao = new QuickBooksCustomerMappingDao(file);
                Task<IList<QuickBooksCustomerMapping>> first = Task.Run(() => dao.Get());
                // The short wait only gives the first call time to start and block, and its result
                // is ignored.
                first.Wait(300);
                Task<IList<QuickBooksCustomerMapping>> second = Task.Run(() => dao.Get());
                second.Wait(300);
                // The shell writes "[{}]", a JSON array of one empty object, into the pipe once.
                // The doubled braces in the interpolated string become single braces.
                Process.Start("sh", $"-c \"echo '[{{}}]' > '{file}'\"").WaitForExit();

                // Both calls must finish within ten seconds each after the single write.
                Assert.True(first.Wait(10000) && second.Wait(10000));
                Assert.Single(first.Result);
                // The pipe delivered its text once, yet the second call must also return exactly
                // one mapping.
                Assert.Single(second.Result);
            }
        }
    }
}
