// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A web site address.
    /// </summary>
    public class WebSiteAddress
    {
        public string URI { get; set; }
    }
}
