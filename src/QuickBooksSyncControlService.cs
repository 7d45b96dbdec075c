/*
 * Exposes control over a QuickBooks sync. ForceSync raises BufferedEvent to its subscribers,
 * Cancel forwards to the sync monitor, and GetProgressList passes through to the progress service.
 * Subscribers are held in one delegate field that is updated without locks.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class QuickBooksSyncControlService : IQuickBooksSyncControlService
    {
        #region Private Variables
        private readonly IQuickBooksProgressService<AsyncRequestProgress> _quickBooksProgressService;
        private readonly IQuickBooksSyncMonitor _quickBooksSyncMonitor;

        /// <summary>
        /// Holds the combined subscriber delegate; null when there are none.
        /// </summary>
        private EventHandler _bufferedEvent;
        #endregion

        public QuickBooksSyncControlService(
             IQuickBooksProgressService<AsyncRequestProgress> quickBooksProgressService,
               IQuickBooksSyncMonitor quickBooksSyncMonitor)
        {
            _quickBooksProgressService = quickBooksProgressService;
            _quickBooksSyncMonitor = quickBooksSyncMonitor;
        }

        #region Implement Events

        public event EventHandler BufferedEvent
        {
            // Retries until CompareExchange confirms the field still holds the delegate the new
            // one was built from. If another thread adds a handler between the read and the swap,
            // CompareExchange returns that newer delegate, the check fails, and the loop combines
            // again from it, so neither handler is lost.
            add
            {
                EventHandler expected;
                EventHandler current = _bufferedEvent;
                do
                {
                    expected = current;
                    var updated = (EventHandler)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _bufferedEvent, updated, expected);
                } while (current != expected);
            }
            remove
            {
                EventHandler expected;
                EventHandler current = _bufferedEvent;
                do
                {
                    expected = current;
                    // Delegate.Remove returns the original delegate when the handler is absent,
                    // and null when it removes the last one.
                    var updated = (EventHandler)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _bufferedEvent, updated, expected);
                } while (current != expected);
            }
        }

        #endregion

        #region Implement IQuickBooksSyncControlService

        public void ForceSync()
        {
            // The ?. reads the field only once, so a concurrent remove cannot null it between the
            // check and the call; handlers run synchronously on the caller's thread.
            _bufferedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            _quickBooksSyncMonitor.Cancel();
        }
        #endregion

        #region GetProgress
        public (long, IList<AsyncRequestProgress>) GetProgressList(long startId)
        {
            return _quickBooksProgressService.GetProgressList(startId);
        }
        #endregion
    }
}
