namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Loads the discounts.
    /// </summary>
    public interface IInvoiceDiscountService : ILoadAllService<InvoiceDiscount>
    {
    }
}
