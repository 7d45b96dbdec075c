namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Applies a custom field mapping between a local object and a QuickBooks object.
    /// </summary>
    public interface ICustomMappingFieldService
    {
        void TranslateFromInfoFloToExternal(object infoFloObj, object externalObj, QuickBooksCustomerMapping customerMapping);

        void TranslateFromExternalToInfoFlo(object externalObj, object infoFloObj, QuickBooksCustomerMapping customerMapping);
    }
}
