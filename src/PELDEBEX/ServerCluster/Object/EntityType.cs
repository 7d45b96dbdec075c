namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Kinds of record an <see cref="Entity"/> refers to. Contact, CustomerContact and Individual are
    /// the spellings of one kind.
    /// </summary>
    public enum EntityType
    {
        User,
        Category,
        Company,
        Project,
        Contact,
        CustomerContact = Contact,
        Individual = Contact
    }
}
