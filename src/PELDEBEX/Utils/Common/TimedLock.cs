using System;
using System.Threading;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// A Monitor lock taken with a timeout, for <c>using (TimedLock.Lock(x))</c>. Re-entrant, as
    /// Monitor is; throws <see cref="TimeoutException"/> when the lock cannot be had in time.
    /// </summary>
    public struct TimedLock : IDisposable
    {
        /// <summary>
        /// Longer than an HTTP call (HttpClient waits 100 s), since a login may run under the lock.
        /// </summary>
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromMinutes(3);

        private readonly object _target;

        private TimedLock(object target)
        {
            _target = target;
        }

        public static TimedLock Lock(object o)
        {
            if (!Monitor.TryEnter(o, DefaultTimeout))
            {
                throw new TimeoutException("Timed out waiting for a lock on " + o.GetType().Name);
            }

            return new TimedLock(o);
        }

        public void Dispose()
        {
            Monitor.Exit(_target);
        }
    }
}
