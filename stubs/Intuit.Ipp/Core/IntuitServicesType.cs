// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp): only the members the sync code uses.
namespace Intuit.Ipp.Core
{
    /// <summary>
    /// Which QuickBooks service a context talks to.
    /// </summary>
    public enum IntuitServicesType
    {
        QuickBooksOnline
    }
}
