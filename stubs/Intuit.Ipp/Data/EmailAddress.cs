// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// An e-mail address.
    /// </summary>
    public class EmailAddress
    {
        public string Address { get; set; }
        public bool Default { get; set; }
        public bool DefaultSpecified { get; set; }
    }
}
