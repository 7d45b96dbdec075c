/*
 * Caches a QuickBooks Customer as a stored item. Plain name, email and display-name fields sit
 * beside the whole Customer, which is kept as JSON text. The base class's Entity is read and
 * written through EntityString, so each access serializes or deserializes anew.
 */
using System;
using System.Runtime.Serialization;
using Intuit.Ipp.Data;
using Intuit.Ipp.Utility;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    [Serializable]
    [DataContract]
    [Item("QuickBooksCachedContact")]
    public class QuickBooksCachedContact : QuickBooksCachedEntity<Customer>
    {
        private string firstName;
        private string middleName;
        private string lastName;
        private string mainEmail;
        private string displayName;

        [DataMember]
        [Field("FirstName")]
        public string FirstName
        {
            get => firstName;
            set => firstName = value;
        }
        
        [DataMember]
        [Field("MiddleName")]
        public string MiddleName
        {
            get => middleName;
            set => middleName = value;
        }
        
        [DataMember]
        [Field("LastName")]
        public string LastName
        {
            get => lastName;
            set => lastName = value;
        }
        
        [DataMember]
        [Field("MainEmail")]
        public string MainEmail
        {
            get => mainEmail;
            set => mainEmail = value;
        }
        
        [DataMember]
        [Field("DisplayName")]
        public string DisplayName
        {
            get => displayName;
            set => displayName = value;
        }

        /// <summary>
        /// This property has a Field attribute but no DataMember, so data-contract serialization
        /// leaves out the JSON copy, while the five plain fields above are included.
        /// </summary>
        [Field("Entity")]
        public string EntityString
        {
            get
            {
                // Each read builds a new serializer and converts the current Entity to JSON, so
                // the text matches Entity at the time of reading.
                JsonObjectSerializer entitySerializer = new JsonObjectSerializer();
                return entitySerializer.Serialize(Entity);
            }
            set
            {
                // Setting the property parses the text into a new Customer and assigns it to
                // Entity.
                JsonObjectSerializer entitySerializer = new JsonObjectSerializer();
                Entity = entitySerializer.Deserialize<Customer>(value);
            }
        }
    }
}
