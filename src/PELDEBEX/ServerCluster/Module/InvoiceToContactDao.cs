using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The stored links of invoices to their contact.
    /// </summary>
    public class InvoiceToContactDao : ObjectDao<InvoiceToContact>, IInvoiceToContactDao
    {
    }
}
