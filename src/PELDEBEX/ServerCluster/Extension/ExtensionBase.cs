using System;

namespace PELDEBEX.ServerCluster.Extension
{
    /// <summary>
    /// The custom-field values of one record, keyed by the field's meta name.
    /// </summary>
    [Serializable]
    public class ExtensionBase
    {
        public ExtensionValues Extensions { get; set; } = new ExtensionValues();
    }
}
