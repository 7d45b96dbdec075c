using System;

namespace PELDEBEX.ServerCluster.Entity
{
    /// <summary>
    /// A company in the address book.
    /// </summary>
    [Serializable]
    public class Company : EntityBase
    {
        public string CompanyName { get; set; }

        public string Comment { get; set; }

        public string Homepage { get; set; }

        public override string ToString()
        {
            return CompanyName;
        }
    }
}
