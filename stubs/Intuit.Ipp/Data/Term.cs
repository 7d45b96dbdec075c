// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp.Data): only the members the sync code uses.
namespace Intuit.Ipp.Data
{
    /// <summary>
    /// A sales term; its first extra value is the day count.
    /// </summary>
    public class Term : IntuitEntity
    {
        public string Name { get; set; }
        public object[] AnyIntuitObjects { get; set; }
    }
}
