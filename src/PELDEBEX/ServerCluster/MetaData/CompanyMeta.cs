using System;

namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>
    /// Definition of a company custom field.
    /// </summary>
    [Serializable]
    public class CompanyMeta : MetaBase
    {
    }
}
