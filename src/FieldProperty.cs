namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// One field of a mapping: a custom field by name, or a property by reflection.
    /// </summary>
    public class FieldProperty
    {
        public string FieldName { get; set; }

        public string FieldPropertyName { get; set; }

        public bool IsCustomField { get; set; }
    }
}
