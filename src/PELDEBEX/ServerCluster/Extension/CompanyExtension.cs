using System;

namespace PELDEBEX.ServerCluster.Extension
{
    /// <summary>
    /// The custom-field values of a company.
    /// </summary>
    [Serializable]
    public class CompanyExtension : ExtensionBase
    {
    }
}
