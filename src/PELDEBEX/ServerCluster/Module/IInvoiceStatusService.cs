namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the invoice statuses.
    /// </summary>
    public interface IInvoiceStatusService : ILoadAllService<InvoiceStatus>
    {
    }
}
