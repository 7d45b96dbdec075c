// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A sales tax code.
    /// </summary>
    public class TaxCode : IntuitEntity
    {
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
