// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// Base of every QuickBooks Online entity: the server's Id, SyncToken and times.
    /// </summary>
    public abstract class IntuitEntity : IEntity
    {
        public string Id { get; set; }
        public string SyncToken { get; set; }
        public ModificationMetaData MetaData { get; set; }
    }
}
