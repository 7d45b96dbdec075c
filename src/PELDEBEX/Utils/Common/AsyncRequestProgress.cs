/*
 * Holds one progress report of a long-running request: its status, a current count against a
 * total, and a message, all set once in the constructor and read-only afterwards.
 */
namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// One progress report of a long-running request.
    /// </summary>
    public class AsyncRequestProgress
    {
        public AsyncRequestProgress(AsyncRequestStatus status, int current, int total, string message)
        {
            Status = status;
            Current = current;
            Total = total;
            Message = message;
        }

        public AsyncRequestStatus Status { get; }

        public int Current { get; }

        public int Total { get; }

        public string Message { get; }
    }
}
