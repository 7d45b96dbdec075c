// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// The item line of a sales transaction.
    /// </summary>
    public class SalesItemLineDetail : ItemLineDetail
    {
    }
}
