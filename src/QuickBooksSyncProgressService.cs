/*
 * Keeps a bounded, lock-guarded queue of sync progress reports, each tagged with an increasing id,
 * so a poller can ask for only the reports it has not yet seen. Example: after five reports with
 * ids 0 to 4, GetProgressList(3) returns reports 3 and 4 with offset 5, the startId for the next
 * poll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Utils.Common;

#pragma warning disable CS0162 // Unreachable code detected
#pragma warning disable CS0219 // Variable is assigned but its value is never used
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncProgressService : IQuickBooksProgressService<AsyncRequestProgress>, IProgress<AsyncRequestProgress>
    {
        private readonly object m_syncLock = new object();
        /// <summary>
        /// Never reset, not even by ClearProgressList, so ids keep growing across runs.
        /// </summary>
        private int m_id = 0;
        private readonly Queue<(AsyncRequestProgress, long)> m_progressList = new Queue<(AsyncRequestProgress, long)>();
        
        public (long idOffset, IList<AsyncRequestProgress>) GetProgressList(long startId)
        {
            using (TimedLock.Lock(m_syncLock))
            {
                if (m_progressList.Count == 0)
                {
                    // With an empty queue the current id is still returned so the caller can
                    // continue from it.
                    return (m_id, new List<AsyncRequestProgress>());
                }

                long idOffset = m_id;
                var progressList = m_progressList.Where(e => e.Item2 >= startId).Select(e => e.Item1).ToList();
                return (idOffset, progressList);
            }
        }

        public void ClearProgressList()
        {
            using (TimedLock.Lock(m_syncLock))
            {
                m_progressList.Clear();
            }
        }

        public void Report(AsyncRequestProgress value)
        {
            using (TimedLock.Lock(m_syncLock))
            {
                // At 10000 entries the oldest report is dropped, so pollers that fall too far
                // behind lose the earliest reports.
                if (m_progressList.Count >= 10000)
                {
                    m_progressList.Dequeue();
                }

                m_progressList.Enqueue((value, m_id));
                m_id++;
            }
        }
    }
}
