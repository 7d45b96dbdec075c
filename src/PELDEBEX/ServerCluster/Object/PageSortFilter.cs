namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// Paging, sorting and filtering of a list load; a new one asks for every row.
    /// </summary>
    public class PageSortFilter
    {
    }
}
