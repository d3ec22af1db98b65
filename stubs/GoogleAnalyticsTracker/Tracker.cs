// Stand-in for the GoogleAnalyticsTracker library. It sends no analytics: a tracker
// accepts events and sends nothing anywhere.
using System;
using System.Threading.Tasks;

namespace GoogleAnalyticsTracker
{
    /// <summary>
    /// The visitor session that the trackers of one program share.
    /// </summary>
    public interface IAnalyticsSession
    {
    }

    public class AnalyticsSession : IAnalyticsSession
    {
    }

    /// <summary>
    /// Accepts events for an account and domain and drops them; the returned task is complete.
    /// </summary>
    public class Tracker : IDisposable
    {
        private bool disposed;

        public Tracker(string trackingAccount, string trackingDomain, IAnalyticsSession analyticsSession)
        {
        }

        public Task TrackEventAsync(string category, string action, string label)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            return Task.FromResult(0);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
