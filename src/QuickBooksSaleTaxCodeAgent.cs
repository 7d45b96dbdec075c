namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A sales tax code as the Desktop agent sends it.
    /// </summary>
    public class QuickBooksSaleTaxCodeAgent
    {
        public string Id { get; set; }

        public string SaleTaxCode { get; set; }

        public bool IsActive { get; set; }
    }
}
