using System;

namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>
    /// Definition of a contact custom field.
    /// </summary>
    [Serializable]
    public class ContactMeta : MetaBase
    {
    }
}
