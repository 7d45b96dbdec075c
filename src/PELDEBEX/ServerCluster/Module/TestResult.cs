namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The outcome of a connection test, with the error message when it failed.
    /// </summary>
    public class TestResult
    {
        public bool Successful { get; set; }

        public string Message { get; set; }
    }
}
