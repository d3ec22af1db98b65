// Stand-in for the Transient Fault Handling block. It holds only the
// members the project calls: a policy runs an action, and while the strategy T calls the error
// transient it waits the next incremental delay and runs the action again, up to the retry count.
using System;
using System.Threading;

namespace Microsoft.Practices.TransientFaultHandling
{
    public interface ITransientErrorDetectionStrategy
    {
        bool IsTransient(Exception ex);
    }

    /// <summary>
    /// Retry n (counted from 0) waits initialInterval + n * increment.
    /// </summary>
    public class Incremental
    {
        private readonly int retryCount;
        private readonly TimeSpan initialInterval;
        private readonly TimeSpan increment;

        public Incremental(int retryCount, TimeSpan initialInterval, TimeSpan increment)
        {
            if (retryCount < 0)
                throw new ArgumentOutOfRangeException("retryCount");
            this.retryCount = retryCount;
            this.initialInterval = initialInterval;
            this.increment = increment;
        }

        internal bool ShouldRetry(int retriesDone, out TimeSpan delay)
        {
            delay = TimeSpan.FromTicks(initialInterval.Ticks + increment.Ticks * retriesDone);
            return retriesDone < retryCount;
        }
    }

    public class RetryPolicy<T> where T : ITransientErrorDetectionStrategy, new()
    {
        private readonly T errorDetectionStrategy = new T();
        private readonly Incremental retryStrategy;

        public RetryPolicy(Incremental retryStrategy)
        {
            if (retryStrategy == null)
                throw new ArgumentNullException("retryStrategy");
            this.retryStrategy = retryStrategy;
        }

        public void ExecuteAction(Action action)
        {
            ExecuteAction(() => { action(); return true; });
        }

        /// <summary>
        /// A non-transient error, or the last one once the retries are used up, is thrown to the
        /// caller.
        /// </summary>
        public TResult ExecuteAction<TResult>(Func<TResult> func)
        {
            for (var retriesDone = 0; ; retriesDone++)
            {
                try
                {
                    return func();
                }
                catch (Exception ex)
                {
                    TimeSpan delay;
                    if (!errorDetectionStrategy.IsTransient(ex) || !retryStrategy.ShouldRetry(retriesDone, out delay))
                        throw;
                    if (delay > TimeSpan.Zero)
                        Thread.Sleep(delay);
                }
            }
        }
    }
}
