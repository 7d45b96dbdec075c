using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>
    /// Loads the contact custom-field definitions.
    /// </summary>
    public interface IContactMetaService
    {
        IEnumerable<ContactMeta> LoadAll();
    }
}
