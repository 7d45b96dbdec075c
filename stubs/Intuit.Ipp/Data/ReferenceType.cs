// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A reference to another entity by Id, with its display name.
    /// </summary>
    public class ReferenceType
    {
        public string Value { get; set; }
        public string name { get; set; }
    }
}
