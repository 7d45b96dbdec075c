/*
 * Caches a QuickBooks Payment with the id of the invoice it belongs to, keeping the payment as a
 * JSON string in the field named Entity. Only InvoiceId among this class's own members carries
 * DataMember.
 */
using System;
using System.Runtime.Serialization;
using Intuit.Ipp.Data;
using PELDEBEX.ServerCluster.Object;
using Intuit.Ipp.Utility;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    [Serializable]
    [Item("QuickBooksCachedInvoicePayment", false, new string[] { })]
    [DataContract]
    public class QuickBooksCachedInvoicePayment : QuickBooksCachedEntity<Payment>
    {
        private string _invoiceId;

        // This is the value LoadAllByInvoiceId matches on, together with the account name.
        [Field("InvoiceId")]
        [DataMember]
        public string InvoiceId
        {
            get { return _invoiceId; }
            set { _invoiceId = value; }
        }

        // Each read serializes the current Entity afresh, and each write replaces Entity with a
        // newly deserialized Payment, so no separate copy of the string is kept.
        [Field("Entity")]
        public string EntityString
        {
            get
            {
                var jsonSerializer = new JsonObjectSerializer();
                return jsonSerializer.Serialize(Entity);
            }
            set
            {
                var jsonSerializer = new JsonObjectSerializer();
                Entity = jsonSerializer.Deserialize<Payment>(value);
            }
        }
    }
}
