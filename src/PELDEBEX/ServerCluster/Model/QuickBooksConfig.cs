namespace PELDEBEX.ServerCluster.Model
{
    /// <summary>
    /// QuickBooks settings kept in a JSON file by QuickBooksConfigService.
    /// </summary>
    public class QuickBooksConfig
    {
        /// <summary>
        /// QuickBooks companies come in as local contacts rather than companies.
        /// </summary>
        public bool IsSyncQuickBooksCompanyToInfoFloContact { get; set; }
    }
}
