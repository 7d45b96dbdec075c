using System;

namespace PELDEBEX.ServerCluster.Property
{
    /// <summary>
    /// An e-mail address of a contact or company.
    /// </summary>
    [Serializable]
    public class EmailAddress
    {
        public bool IsDefault { get; set; }

        public string Label { get; set; }

        public string Email { get; set; }
    }
}
