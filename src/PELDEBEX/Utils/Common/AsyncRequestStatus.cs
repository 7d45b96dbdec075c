namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// State of a long-running request.
    /// </summary>
    public enum AsyncRequestStatus
    {
        Running,
        Failed,
        Cancelled
    }
}
