/*
 * Keeps a SignalR connection to the server's Notifications hub, registers the current operator and
 * user on each connect, forwards "SubscriptionUpdate" messages to OnSignalSubscriptionChange
 * subscribers, and retries after a close while running. Start and Stop toggle IsRunning, which the
 * close and retry handlers read to decide whether to reconnect.
 */
using System.Threading;
using Microsoft.AspNet.SignalR.Client;
using Model;

namespace SyriNex.BusinessLogic.Services
{
    public sealed class SignalRNotificationsService : INotificationsService
    {
        /// <summary>
        /// The hub connection.
        /// </summary>
        private HubConnection hubConnection;

        /// <summary>
        /// The notifications hub proxy.
        /// </summary>
        private IHubProxy notificationsHubProxy;

        private SignalSubscriptionChangedHandler signalSubscriptionChanged;

        public event SignalSubscriptionChangedHandler OnSignalSubscriptionChange
        {
            add { this.signalSubscriptionChanged += value; }
            remove { this.signalSubscriptionChanged -= value; }
        }

        public bool IsRunning { get; private set; }

        public SignalRNotificationsService()
        {
            //Recommended by https://github.com/SignalR/SignalR/issues/1665
            System.Net.ServicePointManager.DefaultConnectionLimit = 10;
        }

        private Timer reconnectionTimer;

        public void Start()
        {
            // The hub path is appended directly to ServerUrl, so the setting needs a trailing
            // slash to produce a separate "hubs" segment.
            this.hubConnection = new HubConnection(ApplicationContext.Current.Settings.ServerUrl + "hubs");
            this.notificationsHubProxy = this.hubConnection.CreateHubProxy(
                "Notifications");

            this.hubConnection.Error += exception => Log.DefaultLogger.Warn("The connection to notifications hub encountered an error!", exception);
            this.hubConnection.ConnectionSlow += () => Log.DefaultLogger.Warn("The connection to notifications hub is too slow!");

            // Registration runs on every transition into Connected, including after a reconnect,
            // so each new connection registers the user again.
            this.hubConnection.StateChanged += change =>
            {
                if (change.NewState == ConnectionState.Connected)
                {
                    this.OnConnected();
                }
            };

            this.hubConnection.Closed += this.OnClosed;
            
            this.notificationsHubProxy.On<SignalSubscriptionChanged>(
                "SubscriptionUpdate",
                notification =>
                {
                    // With no subscribers the delegate is null and the notification is dropped.
                    this.signalSubscriptionChanged?.Invoke(notification);
                });

            // Handlers are attached before Start is called. Start returns a task that is not
            // awaited, so IsRunning turns true before the connection is up.
            this.hubConnection.Start();
            this.IsRunning = true;
        }

        public void Stop()
        {
            // IsRunning is cleared before stopping, so the Closed event raised by this Stop makes
            // OnClosed return without scheduling a retry.
            this.IsRunning = false;
            if (this.hubConnection != null)
            {
                this.hubConnection.Stop();
                this.hubConnection = null;
            }
        }

        private void OnConnected()
        {
            this.notificationsHubProxy.Invoke("Register", 
                ApplicationContext.Current.Settings.OperatorId,
                ApplicationContext.Current.Session.UserDetails.UserName);
        }

        private void OnClosed()
        {
            if (!IsRunning)
            {
                return;
            }

            // One-shot timer: it fires once after 3000 ms because Timeout.Infinite is the period,
            // and the field holds a reference to it until it fires.
            this.reconnectionTimer = new Timer(AttemptReconnect, null, 3000, Timeout.Infinite);

        }
        private void AttemptReconnect(object state)
        {
            this.reconnectionTimer = null;
            if (IsRunning)
            {
                this.hubConnection.Start();
            }
        }
    }
}
