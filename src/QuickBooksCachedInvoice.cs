/*
 * Caches a QuickBooks Invoice, holding the invoice number as its own field and the whole entity as
 * a JSON string.
 */
using System;
using System.Runtime.Serialization;

using PELDEBEX.ServerCluster.Object;
using Intuit.Ipp.Data;
using Intuit.Ipp.Utility;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    [Serializable]
    [DataContract]
    [Item("QuickBooksCachedInvoice", false, new string[] { })]
    public class QuickBooksCachedInvoice : QuickBooksCachedEntity<Invoice>
    {
        [DataMember]
        [Field("InvoiceNumber")]
        public string InvoiceNumber
        {
            get
            {
                return invoiceNumber;
            }
            set
            {
                invoiceNumber = value;
            }
        }
        // Serializes on every read and deserializes on every write, each time with a new
        // serializer; it has no DataMember attribute, so data-contract serialization leaves it
        // out.
        [Field("Entity")]
        public string EntityString
        {
            get
            {
                var serializer = new JsonObjectSerializer();
                return serializer.Serialize(this.Entity);
            }
            set
            {
                var serializer = new JsonObjectSerializer();
                // Assigning here replaces the whole Entity, so any in-memory changes are
                // discarded.
                this.Entity = serializer.Deserialize<Invoice>(value);
            }
        }
        private string invoiceNumber;
    }
}
