/*
 * Holds a cached copy of a QuickBooks Item. Name, unit price and item type are kept as separate
 * mapped fields. The whole Item is stored as one JSON string through EntityString, so the cache
 * can work with the simple fields and still rebuild the full entity.
 */
using System.Runtime.Serialization;
using Intuit.Ipp.Data;
using Intuit.Ipp.Utility;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    [System.Serializable, DataContract]
    [Item("QuickBooksCachedInvoiceProduct", false)]
    public class QuickBooksCachedInvoiceProduct : QuickBooksCachedEntity<Item>
    {
        string __Name;

        decimal __UnitPrice;

        ItemTypeEnum __Type;

        [Field("Name"), DataMember]
        public string Name
        {
            get { return __Name; }
            set { __Name = value; }
        }

        [Field("UnitPrice"), DataMember]
        public decimal UnitPrice
        {
            get { return __UnitPrice; }
            set { __UnitPrice = value; }
        }

        [Field("Type", Type = typeof(ItemTypeEnum)), DataMember]
        public ItemTypeEnum Type
        {
            get { return __Type; }
            set { __Type = value; }
        }

        /// <summary>
        /// This property has no DataMember, so data-contract serialization skips it. The getter
        /// serializes the inherited Entity again on every read, and the setter replaces Entity with
        /// an Item freshly deserialized from the given text.
        /// </summary>
        [Field("Entity")]
        public string EntityString
        {
            get
            {
                JsonObjectSerializer jsonSerializer = new JsonObjectSerializer();
                return jsonSerializer.Serialize(Entity);
            }
            set
            {
                JsonObjectSerializer jsonSerializer = new JsonObjectSerializer();
                this.Entity = jsonSerializer.Deserialize<Item>(value);
            }
        }

    }
}
