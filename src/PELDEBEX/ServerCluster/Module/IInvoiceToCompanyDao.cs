using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The stored links of invoices to their company.
    /// </summary>
    public interface IInvoiceToCompanyDao : IObjectDao<InvoiceToCompany>
    {
    }
}
