using System;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// The sync header of a customer: it wraps the header of a contact or of a company and takes
    /// its id, removal and change time from it.
    /// </summary>
    public class InfoFloCustomerSyncHeader : SyncHeader<Guid>
    {
        public ContactSyncHeader ContactSyncHeader { get; set; }

        public CompanySyncHeader CompanySyncHeader { get; set; }

        public CustomerType CustomerType => ContactSyncHeader != null ? CustomerType.Contact : CompanySyncHeader != null ? CustomerType.Company : CustomerType.Undefined;

        public override Guid Id => Header.Id;

        public override bool IsRemoved => Header.IsRemoved;

        public override DateTime? LastUpdate => Header.LastUpdate;

        private SyncHeader<Guid> Header => (SyncHeader<Guid>)ContactSyncHeader ?? CompanySyncHeader;
    }
}
