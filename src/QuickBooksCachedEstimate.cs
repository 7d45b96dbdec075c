/*
 * Caches a QuickBooks estimate with an invoice number and stores the estimate through a JSON
 * string property rather than the object itself.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    using System.Runtime.Serialization;
    using PELDEBEX.ServerCluster.Object;
    using System;
    using Intuit.Ipp.Data;
    using Intuit.Ipp.Utility;

    [Serializable()]
    [DataContract()]
    [Item("QuickBooksCachedEstimate", false, new string[] { })]
    public class QuickBooksCachedEstimate : QuickBooksCachedEntity<Estimate>
    {
        private string _invoiceNumber;
        [DataMember()]
        [Field("InvoiceNumber")]
        public string InvoiceNumber {
            get {
                return _invoiceNumber;
            }

            set {
                _invoiceNumber = value;
            }
        }

        // Each read serializes the current Entity to JSON, and each write replaces Entity with a
        // newly deserialized Estimate, so no separate copy of the string is kept.
        [Field("Entity")]
        public string EntityString {
            get {
                var serializer = new JsonObjectSerializer();
                return serializer.Serialize(Entity);
            }
            set {
                var serializer = new JsonObjectSerializer();
                Entity = serializer.Deserialize<Estimate>(value);
            }
        }
    }
}
