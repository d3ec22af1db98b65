/*
 * Builds every app service in one place and drives their life cycle: the constructor creates each
 * implementation and loads user settings, StartServices feeds login data into tracking, settings,
 * notifications and the data service, and StopServices shuts them down. MergeForFirstRun in
 * StartServices combines login defaults with the settings loaded during construction, so the
 * constructor must have run first. The properties can be set only inside this class.
 */
namespace SyriNex.BusinessLogic.Services.Implementations
{
    using General.Common;

    using Model.Responses;

    public sealed class AppServicesProvider : IServicesProvider
    {
        #region Properties

        public ITradingService Trading { get; private set; }
        public INotificationsService Notifications { get; private set; }
        public ITrackingService Tracker { get; private set; }
        public ITrackingService TBTracker { get; private set; }
        public IAppUpdaterService Updater { get; private set; }
        public IUserSettingsService UserSettings { get; private set; }
        public IMediaService Media { get; private set; }
        public DataFlow.IDataService Data { get; private set; }
        public IPluginsService Plugins { get; private set; }

        #endregion

        public AppServicesProvider()
        {
            this.Trading = new ZalreLioServices();

            this.Notifications = new SignalRNotificationsService();
            // Two trackers share ITrackingService: Tracker receives Google Analytics account data
            // and TBTracker receives TrackerBird data in StartServices.
            this.Tracker = new GoogleAnalyticsService();
            this.TBTracker = new Services.Implementations.TrackerBirdService();
            this.Updater = new AppUpdaterService();
            this.UserSettings = new GraphSettingsManager();
            this.Media = new MediaService();
            this.Data = new DataFlow.DataService();

            this.Plugins = new MafPluginsService();

            // Loads user settings during construction, so they are in place before StartServices
            // merges login defaults into them.
            this.InitializeServies();
        }

        public void StartServices(LoginResponse loginData)
        {
            // Each group is its own DoSafe call, so this error callback covers only the Google
            // Analytics and settings steps; the TrackerBird group below passes null as its
            // callback.
            CommonServices.DoSafe(() =>
                {
                    this.Tracker.UpdateAccountDetails(loginData.GoogleAnalyticsAccount, loginData.GoogleAnalyticsDomain);
                    this.UserSettings.MergeForFirstRun(loginData.DefaultAssetsGraphLocations);
                }, ex => Log.DefaultLogger.LogError("Unexpected error during services initialization", ex));

            CommonServices.DoSafe(() =>
                {
                    // If the callhome URL or product id is null or empty, UpdateAccountDetails
                    // returns before marking itself configured, and StartTracking then does
                    // nothing.
                    this.TBTracker.UpdateAccountDetails(loginData.TrackerBirdCallhomeURL, loginData.TrackerBirdProductId);
                    this.TBTracker.SetCustomPropertyToTrack(ApplicationContext.Current.Settings.OperatorName);
                    this.TBTracker.StartTracking();
                }, null);

            CommonServices.DoSafe(() => this.Notifications.Start(), ex => Log.DefaultLogger.LogError("Failed to start notifications", ex));

            // These two data calls are not wrapped in DoSafe, so an exception from either one
            // leaves StartServices; settings have to be given before Connect is called.
            this.Data.InitializeSettings(
                loginData.TraderID, 
                loginData.ProviderConfigurationData, 
                ApplicationContext.Current.Settings.HistoryPageSize, 
                ApplicationContext.Current.Settings.HistoryPageSize);

            this.Data.Connect();
        }

        public void StopServices()
        {
            // Plug-ins shut down first, and data disconnects before user settings are saved; each
            // step is a separate DoSafe call with a message naming that step.
            CommonServices.DoSafe(() => this.Plugins.Shutdown(), ex => Log.DefaultLogger.LogError("Failed to shutdown plug-ins", ex));
            CommonServices.DoSafe(() => this.Notifications.Stop(), ex => Log.DefaultLogger.LogError("Failed to stop notifications", ex));
            CommonServices.DoSafe(() => CA.Framework.IoC.Resolve<CA.Framework.Signals.ISignalProviderService>().Stop(), ex => Log.DefaultLogger.LogError("Failed to stop the signal providers", ex));
            CommonServices.DoSafe(() => this.Data.Disconnect(), ex => Log.DefaultLogger.LogError("Failed to disconnect data services", ex));
            CommonServices.DoSafe(() => this.UserSettings.Save(), ex => Log.DefaultLogger.LogError("Failed to save user settings", ex));
            CommonServices.DoSafe(() => this.TBTracker.StopTracking(), ex => Log.DefaultLogger.LogError("Failed to stop TrackerBird tracking", ex));
            CommonServices.DoSafe(() =>
            {
                AppController.AppModel.StopGoLiveTimer();
             }  ,null);
        }
        #region Private methods

        private void InitializeServies()
        {
            CommonServices.DoSafe(() => this.UserSettings.Load(), ex => Log.DefaultLogger.LogError("Failed to load user settings", ex));
        }

        #endregion
    }
}
