// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A transaction line; AnyIntuitObject holds its detail (SalesItemLineDetail or DiscountLineDetail).
    /// </summary>
    public class Line
    {
        public string Id { get; set; }
        public string LineNum { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public bool AmountSpecified { get; set; }
        public LineDetailTypeEnum DetailType { get; set; }
        public bool DetailTypeSpecified { get; set; }
        public object AnyIntuitObject { get; set; }
        public LinkedTxn[] LinkedTxn { get; set; }
    }
}
