/*
 * Holds one Desktop job in the flat shape the agent sends and takes: its customer, names, two-line
 * addresses, dates and custom fields, with no logic of its own.
 */
using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// A job as the Desktop agent sends and takes it.
    /// </summary>
    public class QuickBooksJobAgent
    {
        public string Id { get; set; }

        public string CustomerId { get; set; }

        public string CustomerFullName { get; set; }

        public string CompanyName { get; set; }

        public string JobName { get; set; }

        public string BillAddrLine1 { get; set; }

        public string BillAddrLine2 { get; set; }

        public string ShipAddrLine1 { get; set; }

        public string ShipAddrLine2 { get; set; }

        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// StartDate and ProjectedEndDate are nullable, so a job can have no dates, while
        /// ModifiedOn reads as DateTime.MinValue when unset.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? ProjectedEndDate { get; set; }

        public QuickBooksCustomFieldAgent CustomFieldAgent { get; set; }
    }
}
