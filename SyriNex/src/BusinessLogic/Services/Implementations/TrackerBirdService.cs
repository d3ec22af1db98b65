 namespace SyriNex.BusinessLogic.Services.Implementations
{
    using System;
    using Trackerbird.Tracker;
    /// <summary>
    /// Tracking service based on Trackerbird.
    /// </summary>
    public class TrackerBirdService :ITrackingService
    {
        #region Constants

        private const string LoginWindowEventsCategory = "Login Window";

        private const string NewsControlEventsCategory = "News Control";

        private const string HistoryControlEventsCategory = "History Control";

        private const string TradeActionsControlEventsCategory = "Trade Actions Control";

        private const string TradingControlEventsCategory = "Trading Control";

        private const string ChartControlEventsCategory = "Chart Control";

        private const string MainWindowEventsCategory = "Main Window";

        private const string TradeBoxControlEventsCategory = "Trade Box Control";


        #endregion

        #region Fields

        /// <summary>
        /// Indicates whether the trackerbird settings configured
        /// </summary>
        private bool trackingSettingConfigured = false;

        #endregion

        #region Methods

        /// <summary>
        /// Initialize tracking service.
        /// </summary>
        /// <param name="callhomeURL">callhomeURL. </param>
        /// <param name="productID">productID. </param>
        public void UpdateAccountDetails(string callhomeURL, string productID)
        {
            // The settings path is set before the argument check, so it is applied even when
            // tracking stays unconfigured.
            TBConfig.SetFilePath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                                 + @"\SyriNex " + ApplicationContext.Current.Settings.OperatorName + @"\settings");

            // error catching in case for some reason the data was not retrieved.
            if (string.IsNullOrEmpty(callhomeURL) || string.IsNullOrEmpty(productID))
            {
                // With missing call-home data the flag stays false, so every later tracking call
                // does nothing.
                return;
            }

            try
            {
                // The current updater version is reported as the product version.
                TBConfig.CreateConfig(callhomeURL, productID, AppController.Services.Updater.CurrentVersion, "", false);
            }
            catch (Exception ex)
            {
                Log.DefaultLogger.LogError("Trackerbird initializing error", ex);
            }

            // Set even when CreateConfig threw, so Start, Stop and event calls still reach TBApp
            // after a failed setup.
            this.trackingSettingConfigured = true;
        }

        public void SetCustomPropertyToTrack(string operatorName)
        {
            // Property slot 1 holds the operator name; this is not guarded by the configured flag.
            TBConfig.SetCustomProperty(1, operatorName);
        }

        public void StartTracking()
        {
            // Without a successful configuration call this does nothing instead of throwing.
            if (this.trackingSettingConfigured)
                TBApp.Start(true, true);
        }

        public void StopTracking()
        {
            if (this.trackingSettingConfigured)
                TBApp.Stop(true);
        }

        /// <summary>
        /// Track event, used for event track from control tool.
        /// </summary>
        /// <param name="eventName">eventName. </param>
        public void TrackEvent(string category, string eventName, string customValue)
        {
            if (this.trackingSettingConfigured)
            {
                try
                {
                    // Errors are logged and swallowed so tracking can never break the UI action
                    // that reported it.
                    TBApp.EventTrackTxt(category, eventName, customValue, null, false);
                }
                catch (Exception ex)
                {
                    Log.DefaultLogger.LogError("Error in TrackerBird tracking service", ex);
                }
            }
        }


        /// <summary>
        /// Track login window clickes.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackLoginWindowClick(string label)
        {
           
            // Each control maps to a fixed category constant; reports group events by these exact
            // strings.
            this.TrackEvent(LoginWindowEventsCategory, "Click", label);
        }
        /// <summary>
        /// Send a track indicator for successful login
        /// </summary>
        /// <param name="label">
        /// Event label.
        /// </param>
        public void TrackSuccessfulLogin(string label)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Send a track indicator for unsuccessful login
        /// </summary>
        /// <param name="label">
        /// Event label.
        /// </param>
        public void TrackUnsuccessfulLogin(string label)
        {
            throw new NotImplementedException();
        }

        #region Trade Box control

        /// <summary>
        /// Track trade box double click event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackTradeBoxDoubleClick(string label)
        {

            
            this.TrackEvent(TradeBoxControlEventsCategory, "Double click", label);
        }
        /// <summary>
        /// Track trade box dragndrop event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackTradeBoxDragnDrop(string label)
        {
            // The action text is sent as written, so renaming it splits existing report data.
            this.TrackEvent(TradeBoxControlEventsCategory, "Drag and drope", label);
        }
        /// <summary>
        /// Track trade box dropDown event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackTradeBoxDropDown(string label)
        {

            this.TrackEvent(TradeBoxControlEventsCategory, "Drop down", label);
        }
        /// <summary>
        /// Track trade box click event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackTradeBoxClick(string label)
        {

            this.TrackEvent(TradeBoxControlEventsCategory, "Click", label);
        }
        #endregion

        #region Graph control

        /// <summary>
        /// Track graph drop down use event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackGraphDropDownUse(string label)
        {
            
            
            this.TrackEvent(ChartControlEventsCategory, "Drop down", label);
        }


        public void TrackGraphIndicatorAdd(string label)
        {
            this.TrackEvent(ChartControlEventsCategory, "Indicator add", label);
        }

        public void TrackGraphIndicatorRemove(string label)
        {
            this.TrackEvent(ChartControlEventsCategory, "Indicator remove", label);
        }

        public void TrackGraphModeChange(string label)
        {
            this.TrackEvent(ChartControlEventsCategory, "Graph mode changed", label);
        }
        /// <summary>
        /// Track graph item add succeeded event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackGraphSuccessfulInvest(string label, bool isNHL = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Track graph item add failed event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackGraphUnsuccessfulInvest(string label, bool isNHL = false)
        {
           
            throw new NotImplementedException();
            
        }
        /// <summary>
        /// Track graph  click event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackGraphClick(string label)
        {
            
            
            this.TrackEvent(ChartControlEventsCategory, "Click", label);
        }
        #endregion

        #region Trade Actions control

        /// <summary>
        /// Track trade action double click event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackTradeActionDoubleClick(string label)
        {
           

            this.TrackEvent(TradeActionsControlEventsCategory, "Double click", label);
        }
        /// <summary>
        /// Track trade action report open event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackTradeActionReportOpen(string label)
        {
            
            throw new NotImplementedException();
        }
        /// <summary>
        /// Track trade action sell succeeded event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackTradeActionSuccessfullSell(string label)
        {
            
            throw new NotImplementedException();
        }
        /// <summary>
        /// Track trade action sell failed event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackTradeActionUnsuccessfullSell(string label)
        {
           
             throw new NotImplementedException();
        }

        public void TrackTradeActionClick(string label)
        {
            // Reports under the chart category, not the trade actions category.
            this.TrackEvent(ChartControlEventsCategory, "Click", label);
        }

        #endregion

        #region Main Window

        /// <summary>
        /// Track main window click event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackMainWindowClick(string label)
        {
            
            this.TrackEvent(MainWindowEventsCategory, "Click", label);
        }
        /// <summary>
        /// Track main window dropDown event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackMainWindowDropDown(string label)
        {
            
            this.TrackEvent(MainWindowEventsCategory, "Drop down", label);
        }

        #endregion

        #region Trading control

        /// <summary>
        /// Track trading control click event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackTradingControlClick(string label)
        {
            

            this.TrackEvent(TradingControlEventsCategory, "Click", label);
        }

        #endregion

        #region  History control

        /// <summary>
        /// Track history control click event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackHistoryControlClick(string label)
        {
            

            this.TrackEvent(HistoryControlEventsCategory, "Click", label);
        }

        #endregion

        #region News control

        /// <summary>
        /// Track Newe contorl Click event.
        /// </summary>
        /// <param name="label">Event action. </param>
        public void TrackNewsControlClick(string label)
        {
           

            this.TrackEvent(NewsControlEventsCategory, "Click", label);
        }

        #endregion

        public void SignalsBoxDoubleClick(string label)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
