using Model;

namespace SyriNex.BusinessLogic.Services
{
    public delegate void SignalSubscriptionChangedHandler(SignalSubscriptionChanged notification);

    /// <summary>
    /// Notifications pushed by the server while a session runs.
    /// </summary>
    public interface INotificationsService
    {
        event SignalSubscriptionChangedHandler OnSignalSubscriptionChange;

        void Start();

        void Stop();
    }
}
