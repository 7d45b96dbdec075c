using Xunit;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks.Tests
{
    public class Placeholder
    {
        [Fact]
        public void Runs()
        {
            Assert.True(true);
        }
    }
}
