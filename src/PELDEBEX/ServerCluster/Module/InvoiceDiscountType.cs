namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Whether a discount's value is a percentage or an amount.
    /// </summary>
    public enum InvoiceDiscountType
    {
        Percentage,
        Value
    }
}
