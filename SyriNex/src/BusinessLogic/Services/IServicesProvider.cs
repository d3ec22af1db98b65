using Model.Responses;

namespace SyriNex.BusinessLogic.Services
{
    /// <summary>
    /// The program's services, created before login and started with a session.
    /// </summary>
    public interface IServicesProvider
    {
        ITradingService Trading { get; }
        INotificationsService Notifications { get; }
        ITrackingService Tracker { get; }
        ITrackingService TBTracker { get; }
        IAppUpdaterService Updater { get; }
        IUserSettingsService UserSettings { get; }
        IMediaService Media { get; }
        DataFlow.IDataService Data { get; }
        IPluginsService Plugins { get; }

        void StartServices(LoginResponse loginData);

        void StopServices();
    }
}
