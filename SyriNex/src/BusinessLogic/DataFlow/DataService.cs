/*
 * Wires the client data layer for a trader around one shared client updater provider.
 * InitializeSettings must run first. It builds binders for SOI and candle data and providers for
 * trade actions and trade boxes, and starts the latter two receiving. Connect then initialises the
 * provider with the stored trader id and configuration. When the feed is a ZalteZa, its connection
 * status is republished as established or lost events. A retry command shuts the provider down and
 * connects again.
 */
using CA.Framework.Trading;
using EventAggregator;
using EventAggregator.Commands;
using EventAggregator.Events;
using Model;
using Model.ClientModels;
using SyriNex.BusinessLogic.DataFlow.DataProvider;
using SyriNex.BusinessLogic.DataFlow.Factory;
using SyriNex.BusinessLogic.DataFlow.Repository;
using SyriNex.BusinessLogic;
using PELDEVIA.ZalteZa;

namespace SyriNex.BusinessLogic.DataFlow
{
    /// <summary>
    /// As an ISubscriber, it receives RetryConnectToLightstreamerCommand through EventSystem once
    /// it has registered itself in InitializeSettings.
    /// </summary>
    public class DataService : IDataService, ISubscriber<RetryConnectToLightstreamerCommand>
    {
        private ProviderBinder<SoiModel> soiProviderBinder;
        private CandlesProviderBinder candlesProviderBinder;
        private TradeActionDataProvider tradeActionDataProvider;
        private TradeBoxDataProvider tradeBoxDataProvider;
        private IClientUpdaterProviderServices clientUpdaterProvider;

        private string traderId;
        private ProviderConfigurationData configData;

        public void InitializeSettings(string traderId, ProviderConfigurationData configData, int maxCandles, int historyPageSize)
        {
            this.traderId = traderId;
            this.configData = configData;

            // Resolved once, then passed to every binder, factory and provider created below, so
            // they all share one connection.
            clientUpdaterProvider = CA.Framework.IoC.Resolve<IClientUpdaterProviderServices>();
            // This only hooks the status event when the resolved provider is a ZalteZa; otherwise
            // no connection events are published.
            SubscribeConnectionStatus(true);
            EventSystem.Current.SubsribeEvent(this);
            candlesProviderBinder = new CandlesProviderBinder(clientUpdaterProvider);
            candlesProviderBinder.BindFailed += OnCandlesBindFailed;

            var soiDataFactory = new SoiDataFactory(clientUpdaterProvider, ApplicationContext.Current.Session.UserDetails.LotAmount);
            soiProviderBinder = new ProviderBinder<SoiModel>(soiDataFactory);

            var tbRepo = new TradeBoxRepository(AppController.Services.UserSettings.Graph.FavoriteAssets);

            tradeBoxDataProvider = new TradeBoxDataProvider(tbRepo, clientUpdaterProvider);
            var taRepo = new TradeActionRepository();
            tradeActionDataProvider = new TradeActionDataProvider(taRepo, clientUpdaterProvider);

            // Both providers start receiving here, before Connect has initialised the shared
            // provider.
            tradeActionDataProvider.StartReceivingData();
            tradeBoxDataProvider.StartReceivingData();

            // The candle widths are the keys of the configuration's CandleWidths map.
            candlesProviderBinder.InitializeSettings(configData.CandleWidths.Keys, maxCandles, historyPageSize);
        }

        public void Connect()
        {
            // Uses the traderId and configData stored by InitializeSettings. Before that call both
            // are still null.
            clientUpdaterProvider.Init(traderId, configData);
        }

        public void Disconnect()
        {
            // Does nothing if InitializeSettings never ran.
            if (clientUpdaterProvider != null)
            {
                // Closing on purpose is no lost connection.
                SubscribeConnectionStatus(false);
                clientUpdaterProvider.Shutdown();
            }
        }

        /// <summary>
        /// The lost connection is closed and opened again with the session's settings.
        /// </summary>
        public void OnEventHandler(RetryConnectToLightstreamerCommand e)
        {
            // The status handler stays attached here, unlike in Disconnect, so statuses reported
            // while reconnecting still reach OnConnectionStatusChanged.
            clientUpdaterProvider.Shutdown();
            Connect();
        }

        public IObservableRepository<SoiModel> GetSoiRepository(object requester, TradeBoxBasic tradeBox)
        {
            return soiProviderBinder.Bind(requester, tradeBox);
        }

        public IObservableRepository<Candle> GetCandleRepository(object requester, TradeBoxBasic tradeBox, int width)
        {
            return candlesProviderBinder.Bind(requester, tradeBox, width);
        }

        public IObservableRepository<TradeActionBasic> GetTradeActionRepository()
        {
            return tradeActionDataProvider.Repository;
        }

        public IObservableRepository<TradeBoxBasic> GetTradeBoxRepository()
        {
            return tradeBoxDataProvider.Repository;
        }

        /// <summary>
        /// When candle data cannot be bound for an option instance, that instance's SOI binding is
        /// released as well.
        /// </summary>
        private void OnCandlesBindFailed(object sender, CandlesDataProvider provider)
        {
            soiProviderBinder.UnBind(provider.OptionInstanceId);
        }

        private void SubscribeConnectionStatus(bool subscribe)
        {
            var feed = clientUpdaterProvider as ZalteZa;
            if (feed == null)
                return;

            // Removing the handler first means repeated calls never attach it more than once.
            feed.UpdateConnectionStatusEvent -= OnConnectionStatusChanged;
            if (subscribe)
                feed.UpdateConnectionStatusEvent += OnConnectionStatusChanged;
        }

        /// <summary>
        /// The streaming connection's status reaches the program here: a session that streams (or
        /// polls) is established, a closed or stalled one is lost.
        /// </summary>
        private void OnConnectionStatusChanged(EConnectionStatus status)
        {
            // Statuses other than these four publish nothing.
            switch (status)
            {
                case EConnectionStatus.STREAMING:
                case EConnectionStatus.POLLING:
                    EventSystem.Current.PublishEvent(new ConnectionEstablishedEvent());
                    break;
                case EConnectionStatus.DISCONNECTED:
                case EConnectionStatus.STALLED:
                    EventSystem.Current.PublishEvent(new ConnectionLostEvent());
                    break;
            }
        }
    }
}
