namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The outcome of a connection test.
    /// </summary>
    public class TestResult
    {
        public bool Successful { get; set; }

        public string Message { get; set; }
    }
}
