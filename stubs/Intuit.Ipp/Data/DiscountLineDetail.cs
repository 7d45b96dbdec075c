// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A discount line: a percent or an amount.
    /// </summary>
    public class DiscountLineDetail
    {
        public bool PercentBased { get; set; }
        public bool PercentBasedSpecified { get; set; }
        public decimal DiscountPercent { get; set; }
        public bool DiscountPercentSpecified { get; set; }
        public ReferenceType ClassRef { get; set; }
        public ReferenceType TaxCodeRef { get; set; }
    }
}
