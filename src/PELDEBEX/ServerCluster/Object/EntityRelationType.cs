namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Kinds of relation between two records.
    /// </summary>
    public enum EntityRelationType
    {
        Company,
        ConstructionQuoteCustomer,
        Project
    }
}
