// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A product or service that can be sold (the sync's invoice product).
    /// </summary>
    public class Item : IntuitEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal UnitPrice { get; set; }
        public bool UnitPriceSpecified { get; set; }
        public bool Active { get; set; }
        public bool ActiveSpecified { get; set; }
        public ItemTypeEnum Type { get; set; }
        public bool TypeSpecified { get; set; }
        public bool Taxable { get; set; }
        public bool TaxableSpecified { get; set; }
        public bool TrackQtyOnHand { get; set; }
        public bool TrackQtyOnHandSpecified { get; set; }
        public ReferenceType IncomeAccountRef { get; set; }
    }
}
