using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// Sync header of a contact: its names and e-mail addresses.
    /// </summary>
    public class ContactSyncHeader : SyncHeader<Guid>
    {
        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public IEnumerable<string> EmailAddresses { get; set; }
    }
}
