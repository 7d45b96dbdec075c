// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A payment method (cash, cheque, card...).
    /// </summary>
    public class PaymentMethod : IntuitEntity
    {
        public string Name { get; set; }
    }
}
