using System;

namespace PELDEBEX.ServerCluster.Extension
{
    /// <summary>
    /// The custom-field values of a contact.
    /// </summary>
    [Serializable]
    public class ContactExtension : ExtensionBase
    {
    }
}
