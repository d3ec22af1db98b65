/*
 * Init gives the controller three listener objects that wrap this provider, initialises the
 * controller with the trader ID and configuration, and runs the base provider's Init last. After
 * that, subscribe calls pass both this provider and the option instance ID to the controller,
 * while unsubscribe, UnsubscribeAll and Shutdown pass only an ID or nothing. No subscription state
 * is kept in this class.
 */
using CA.Framework;
using CA.Framework.Logging;
using CA.Framework.Trading;
using Model;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Thin adapter: every subscription call is forwarded to the static ZalreLioController, so
    /// all providers share one controller state.
    /// </summary>
    public class ZalteZa : BaseClientUpdaterProvider
    {
        /// <summary>
        /// Shared logger, which OptionInstance also uses when adding a strike fails.
        /// </summary>
        public static readonly ILogger Logger = IoC.Resolve<ILoggerProvider>().GetLogger("ZalteZa");

        /// <summary>
        /// Raised on every change of the Lightstreamer connection status: CONNECTING on start,
        /// STREAMING or POLLING once the session has started, DISCONNECTED when it ends or cannot
        /// be opened.
        /// </summary>
        public event UpdateConnectionStatusDelegate UpdateConnectionStatusEvent;

        public void UpdateConnectionStatus(EConnectionStatus status)
        {
            // When there are no subscribers, the status change is dropped silently.
            if (UpdateConnectionStatusEvent != null)
            {
                UpdateConnectionStatusEvent(status);
            }
        }

        public override void Init(string traderID, ProviderConfigurationData configData)
        {
            // The listeners are assigned before the controller's Init runs.
            ZalreLioController.TradeBoxListener = new TradeBoxChangeListener(this);
            ZalreLioController.TradeActionsListener = new TradeActionsChangeListener(this);
            ZalreLioController.StatusListener = new ConnectionStatusListener(this);
            // The as cast passes null when configData is not a ZalreLioConfigurationData.
            ZalreLioController.Init(traderID, configData as ZalreLioConfigurationData);
            base.Init(traderID, configData);
        }

        public override bool SubscribeOptionInstance(int optionInstanceID)
        {
            // Returns the controller's result unchanged.
            return ZalreLioController.SubscribeOptionInstance(this, optionInstanceID);
        }

        public override void UnsubscribeOptionInstance(int optionInstanceID)
        {
            ZalreLioController.UnsubscribeOptionInstance(optionInstanceID);
        }

        public override bool SubscribeSoiList(int optionInstanceID)
        {
            return ZalreLioController.SubscribeSoiList(this, optionInstanceID);
        }

        public override void UnsubscribeSoiList(int optionInstanceID)
        {
            ZalreLioController.UnsubscribeSoiList(optionInstanceID);
        }

        public override void SubscribeSoiDS(int optionInstanceID)
        {
            ZalreLioController.SubscribeSoiDS(this, optionInstanceID);
        }

        public override void UnsubscribeSoiDS(int optionInstanceID)
        {
            ZalreLioController.UnsubscribeSoiDS(optionInstanceID);
        }

        public override void UnsubscribeAll()
        {
            ZalreLioController.UnsubscribeAll();
        }

        public override void Shutdown()
        {
            ZalreLioController.Shutdown();
        }
    }

    /// <summary>
    /// Signature for the connection status handlers on ZalteZa.
    /// </summary>
    public delegate void UpdateConnectionStatusDelegate(EConnectionStatus status);
}
