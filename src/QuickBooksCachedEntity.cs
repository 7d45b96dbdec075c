/*
 * Generic cache record that pairs a QuickBooks entity with the data used to find and refresh it:
 * its external id, the account it belongs to, when it was last modified and whether it is deleted.
 * The four scalar properties carry Field names. All five properties are DataContract members, so
 * the whole record, entity included, takes part in serialization.
 */
using System;
using System.CodeDom;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    [Serializable]
	[DataContract]
    public class QuickBooksCachedEntity<TEntity> : ObjectBase
    {
        private String externalId;
        private DateTime modifiedOn;
        private bool isDeleted;
        private TEntity entity;
        private String accountName;
        
		[Field("ExternalId")]
        [DataMember]
        public String ExternalId
        {
            get { return externalId; }
            set
            {
                externalId = value;
            }
        }
        
        /// <summary>
        /// The cache service compares this value to decide whether an incoming record replaces the
        /// stored one.
        /// </summary>
        [DataMember]
        [Field("ModifiedOn")]
        public DateTime ModifiedOn
        {
            get { return modifiedOn; }
            set 
            { 
                modifiedOn = value;
            }
        }

        [Field("IsDeleted")]
        [DataMember]
        public bool IsDeleted
        {
            get { return isDeleted; }
            set 
            { 
                isDeleted = value;
            }
        }

		/// <summary>
		/// Marked only as a DataMember, with no Field name, unlike the other four properties.
		/// </summary>
		[DataMember]
        public TEntity Entity
        {
            get { return entity; }
            set 
            { 
                entity = value;
            }
        }
        
		/// <summary>
		/// Together with ExternalId, this value identifies a cached row in the service's lookups.
		/// </summary>
		[DataMember]
        [Field("AccountName")]
        public String AccountName
        {
            get { return accountName; }
            set
            {
                accountName = value;
            }
        }
    }
}
