// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A telephone number as free text.
    /// </summary>
    public class TelephoneNumber
    {
        public string FreeFormNumber { get; set; }
    }
}
