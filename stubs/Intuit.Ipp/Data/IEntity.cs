// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// Marks a QuickBooks Online entity.
    /// </summary>
    public interface IEntity
    {
    }
}
