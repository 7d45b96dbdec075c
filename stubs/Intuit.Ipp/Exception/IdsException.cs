// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp): only the members the sync code uses.
namespace Intuit.Ipp.Exception
{
    /// <summary>
    /// An error answered by the QuickBooks Online server (unknown company, missing entity, stale SyncToken...).
    /// </summary>
    public class IdsException : System.Exception
    {
        public IdsException(string message)
            : base(message)
        {
        }
    }
}
