namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the payment methods.
    /// </summary>
    public interface IInvoicePaymentMethodService : ILoadAllService<InvoicePaymentMethod>
    {
    }
}
