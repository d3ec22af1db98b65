/*
 * Sends usage events to Google Analytics through a tracker built from the tracking account and
 * domain in the application settings, and stays disabled while no account is set. The non-empty
 * tracking methods each pass a fixed category and action string plus their label to TrackEvent,
 * which starts the request without waiting and logs rather than throws on errors raised by the
 * call. UpdateAccountDetails swaps in a tracker for a new account, keeping the same analytics
 * session, and writes account and domain to settings when they differ from what is stored.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using GoogleAnalyticsTracker;
using SyriNex.Properties;

namespace SyriNex.BusinessLogic.Services
{
    /// <summary>
    /// Specific tracking service implementation.
    /// Sends requests to Google Analytics
    /// </summary>
    public class GoogleAnalyticsService : ITrackingService
    {
        private const string LoginCategory = "Login";
        private const string TradeBoxCategory = "Trade Box";
        private const string SignalsBoxCategory = "Signals";
        private const string GraphCategory = "Graph";
        private const string TradeActionsCategory = "Trade Actions";

        /// <summary>
        /// Null means tracking is disabled; IsEnabled and TrackEvent test this field rather than a
        /// separate flag.
        /// </summary>
        private Tracker tracker;

        /// <summary>
        /// Determines whether tracking service is enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return tracker != null; }
        }

        /// <summary>
        /// One session per service is handed to every tracker it builds, so replacing the tracker
        /// keeps the same session.
        /// </summary>
        private readonly IAnalyticsSession session = new AnalyticsSession();

        public GoogleAnalyticsService()
        {
            // An empty or missing account leaves the tracker null, so every event is dropped until
            // UpdateAccountDetails supplies an account.
            if (!string.IsNullOrEmpty(Settings.Default.TrackingAccount))
            {
                tracker = new Tracker(Settings.Default.TrackingAccount, Settings.Default.TrackingDomain, session);
            }
        }

        public void UpdateAccountDetails(string trackingAccount, string trackingDomain)
        {
            // An empty account keeps whatever tracker is active, yet the empty values are still
            // saved below, so the next construction starts disabled.
            if (!string.IsNullOrEmpty(trackingAccount))
            {
                // The instance of tracker should be isolated from the current session especially to get rid of sequential requests
                // which is never asychrounsly completed
                if (tracker != null)
                {
                    tracker.Dispose();
                }

                // Only the account is checked; the domain is passed as given, even if empty.
                tracker = new Tracker(trackingAccount, trackingDomain, session);
            }

            // Runs whether or not the tracker was replaced.
            TryUpdateTrackingSettings(trackingAccount, trackingDomain);
        }

        /// <summary>
        /// The rest of ITrackingService is TrackerBird's (the program calls these on TBTracker
        /// only): here they do nothing.
        /// </summary>
        public void SetCustomPropertyToTrack(string operatorName)
        {
        }

        public void StartTracking()
        {
        }

        public void StopTracking()
        {
        }

        public void TrackLoginWindowClick(string label)
        {
        }

        public void TrackTradeBoxClick(string label)
        {
        }

        public void TrackGraphClick(string label)
        {
        }

        public void TrackSuccessfulLogin(string label)
        {
            TrackEvent(LoginCategory, "Successfull Login", label);
        }

        public void TrackUnsuccessfulLogin(string label)
        {
            TrackEvent(LoginCategory, "Unsuccessful Login", label);
        }

        public void TrackTradeBoxDropDown(string label)
        {
            TrackEvent(TradeBoxCategory, "Drop down use", label);
        }

        public void TrackTradeBoxDragnDrop(string label)
        {
            TrackEvent(TradeBoxCategory, "Drag & drop", label);
        }

        public void TrackTradeBoxDoubleClick(string label)
        {
            TrackEvent(TradeBoxCategory, "Double click", label);
        }

        public void TrackGraphModeChange(string label)
        {
            TrackEvent(GraphCategory, "Mode change", label);
        }

        public void TrackGraphDropDownUse(string label)
        {
            TrackEvent(GraphCategory, "Drop down use", label);
        }

        public void TrackGraphIndicatorAdd(string label)
        {
            TrackEvent(GraphCategory, "Indicator add", label);
        }

        public void TrackGraphIndicatorRemove(string label)
        {
            TrackEvent(GraphCategory, "Indicator remove", label);
        }

        public void TrackGraphSuccessfulInvest(string label, bool isNHL = false)
        {
            // isNHL only switches the action string; the category stays Graph.
            TrackEvent(GraphCategory, isNHL ? "Successful NHL invest" : "Successful invest", label);
        }

        public void TrackGraphUnsuccessfulInvest(string label, bool isNHL = false)
        {
            TrackEvent(GraphCategory, isNHL ? "Unsuccessful NHL invest" : "Unsuccessful invest", label);
        }

        public void TrackTradeActionDoubleClick(string label)
        {
            TrackEvent(TradeActionsCategory, "Double click", label);
        }

        public void TrackTradeActionSuccessfullSell(string label)
        {
            TrackEvent(TradeActionsCategory, "Successful sell", label);
        }

        public void TrackTradeActionUnsuccessfullSell(string label)
        {
            TrackEvent(TradeActionsCategory, "Unsuccessful sell", label);
        }

        public void TrackTradeActionReportOpen(string label)
        {
            TrackEvent(TradeActionsCategory, "Report open", label);
        }

        public void SignalsBoxDoubleClick(string label)
        {
            // Shares the Double click action with trade actions, told apart only by the Signals
            // category.
            TrackEvent(SignalsBoxCategory, "Double click", label);
        }

        public void TrackEvent(string category,
                        string action,
                        string label)
        {
            // When disabled, events are dropped without logging.
            if (IsEnabled)
            {
                try
                {
                    // The returned task is not awaited, so the catch covers only exceptions thrown
                    // by this call itself, not failures the task reports later.
                    tracker.TrackEventAsync(category, action, label);
                }
                catch (Exception e)
                {
                    Log.DefaultLogger.LogError("Error tracking action", e);
                }
            }
        }
        
        private void TryUpdateTrackingSettings(string trackingAccount, string trackingDomain)
        {
            // Unchanged values skip the write, so repeated updates with the same account do not
            // save settings each time.
            if (trackingAccount == Settings.Default.TrackingAccount && trackingDomain == Settings.Default.TrackingDomain)
            {
                return;
            }

            // Any exception while assigning or saving is logged and swallowed, so a settings
            // failure never propagates out of UpdateAccountDetails.
            try
            {
                Settings.Default.TrackingAccount = trackingAccount;
                Settings.Default.TrackingDomain = trackingDomain;
                Settings.Default.Save();
            }
            catch (Exception e)
            {
                Log.DefaultLogger.LogError("Failed to update tracking settings.", e);
            }
        }
    }
}
