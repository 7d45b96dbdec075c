// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// The item line of a sales transaction: item, quantity and unit price (AnyIntuitObject, named by
    /// ItemElementName).
    /// </summary>
    public class SalesItemLineDetail
    {
        public decimal Qty { get; set; }
        public bool QtySpecified { get; set; }
        public object AnyIntuitObject { get; set; }
        public ItemChoiceType ItemElementName { get; set; }
        public ReferenceType ItemRef { get; set; }
        public ReferenceType TaxCodeRef { get; set; }
    }
}
