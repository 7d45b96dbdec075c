using System;
using System.Linq;

namespace PELDEBEX.ServerCluster.Entity
{
    /// <summary>
    /// A person in the address book.
    /// </summary>
    [Serializable]
    public class Contact : EntityBase
    {
        public string Prefix { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string JobTitle { get; set; }

        public string Comment { get; set; }

        public string Homepage { get; set; }

        /// <summary>
        /// The display name: prefix, first, middle and last name, blanks left out.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", new[] { Prefix, FirstName, MiddleName, LastName }.Where(p => !string.IsNullOrWhiteSpace(p)));
        }
    }
}
