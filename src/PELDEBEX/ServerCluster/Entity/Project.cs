using System;

namespace PELDEBEX.ServerCluster.Entity
{
    /// <summary>
    /// A project (a QuickBooks Desktop job on the other side).
    /// </summary>
    [Serializable]
    public class Project : EntityBase
    {
        public string Name { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime DueDate { get; set; }

        public Guid TypeId { get; set; }

        public string TicketId { get; set; }

        public Module.ProjectStatus Status { get; set; }
    }
}
