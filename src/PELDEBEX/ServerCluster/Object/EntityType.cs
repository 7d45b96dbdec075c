namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Kinds of record an <see cref="Entity"/> refers to.
    /// </summary>
    public enum EntityType
    {
        User,
        Category,
        Company,
        Project,
        Contact
    }
}
