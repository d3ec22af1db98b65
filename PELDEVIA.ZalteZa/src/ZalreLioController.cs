/*
 * Static hub that owns the Lightstreamer client and the managers for trade boxes, trade actions,
 * option instances and the SOI list and DS feeds. Init must run first to store the configuration
 * and start the client. OnClientConnected then creates the managers, registers the preset
 * TradeBoxListener and TradeActionsListener, and subscribes trade boxes and trade actions.
 * Per-instance subscribe calls depend on managers created there. The static recover and load flags
 * are shared with the managers, which read and clear them as updates arrive.
 */
using System;
using System.Collections.Concurrent;
using Model;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using SyriNex;
using General.Common;
using Lightstreamer.DotNet.Client;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// this takes care of all the Lightstreamer managers
    /// 
    /// as the name suggests, it takes care of all the managers, so there is
    /// only one entry point that calls on all the managers rather than each
    /// class individually creating channels to the Lightstreamer manager
    /// </summary>
    public class ZalreLioController
    {
        public static LightStreamerClient LSClient { get; set; }
        public static string AdapterName { get; set; }
        public static string QuotesAdapterName { get; set; }
        /// <summary>
        /// Option Instance recover mode
        /// </summary>
        public static bool IsRecoverModeOI { get; set; }
        /// <summary>
        /// Reset by TradingBoxManager.Subscribe.
        /// </summary>
        public static bool TradeBoxFinishLoad { get; set; }
        /// <summary>
        /// Read and cleared by TradingBoxManager when the next ADD arrives and at the end of all
        /// page snapshots.
        /// </summary>
        public static bool isRecoverModeTB { get; set; }
        /// <summary>
        /// Set by TradingBoxManager once every page has ended its snapshot.
        /// </summary>
        public static bool tradeBoxFinishLoad { get; set; }
        public static bool lsConnFailed { get; set; }

        public static string traderID { get; set; }
        public static string traderGroupName { get; set; }
        public static bool isRecoverModeTA { get; set; }
        public static ZalreLioConfigurationData ConfigData { get; set; }

        // listeners
        public static IOnChangeAllTBListener TradeBoxListener { get; set; }
        public static IOnChangeTAListener TradeActionsListener { get; set; }
        public static IStatusListener StatusListener { get; set; }

        // use ConcurrentDictionary instead of Hashtable to improve performance
        public static ConcurrentDictionary<int, IOnChangeOIListener> OptionInstancesListeners { get; set; }
        public static ConcurrentDictionary<int, SoiListChangeListener> SoiListeners { get; set; }

        // manager classes
        private static TradingBoxManager TradingBoxManager { get; set; }
        private static OptionInstanceManager OptionInstancesManager { get; set; }
        private static SOIListManager SoiListManager { get; set; }
        private static SOIDSManager SoiDSManager { get; set; }
        private static TradeActionsManager TradeActionsManager { get; set; }

        /// <summary>
        /// Builds the client from the configured URL and adapter names with the adapter set name
        /// "dummy", then starts it. The managers are not created here.
        /// </summary>
        public static void Init(string trID, ZalreLioConfigurationData configData)
        {
            ConfigData = configData;
            OptionInstancesListeners = new ConcurrentDictionary<int, IOnChangeOIListener>();
            SoiListeners = new ConcurrentDictionary<int, SoiListChangeListener>();
            IsRecoverModeOI = false;

            traderID = trID;

            var adapterSetName = "dummy";
            var serverAddress = ConfigData.ZalreLioLightStreamerUrl;
            AdapterName = ConfigData.ZalreLioLightStreamerAdapter;
            QuotesAdapterName = ConfigData.ZalreLioLightStreamerQuotesAdapter;

            LSClient = new LightStreamerClient(adapterSetName, serverAddress, AdapterName);
        
            LSClient.start();
        }

        /// <summary>
        /// Replaces every manager, so a reconnect starts with empty manager state. TradeBoxListener
        /// and TradeActionsListener must be set before this runs, because they are registered here.
        /// </summary>
        public static void OnClientConnected()
        {
            TradingBoxManager = new TradingBoxManager();
            TradeActionsManager = new TradeActionsManager();

            OptionInstancesManager = new OptionInstanceManager();
            SoiListManager = new SOIListManager();
            SoiDSManager = new SOIDSManager();

            TradingBoxManager.registerListener(TradeBoxListener);
            TradingBoxManager.Subscribe();

            TradeActionsManager.registerListener(TradeActionsListener);
            TradeActionsManager.Subscribe();
        }

        #region Option Instance Subscription
        /// <summary>
        /// A repeat request does not subscribe again. It raises SNAPSHOT with a null instance on a
        /// thread-pool task and returns true straight away. A new request registers the listener
        /// before Subscribe so that the first updates after AddTable find it.
        /// </summary>
        public static bool SubscribeOptionInstance(ZalteZa provider, int optionInstanceID)
        {
            // there is already a listener for the requested option instance
            if (OptionInstancesListeners.ContainsKey(optionInstanceID))
            {
                // just fire the snapshot request event
                System.Threading.Tasks.Task.Factory.StartNew(() => OptionInstancesListeners[optionInstanceID].OnOptionInstanceChange(null, null, LSAction.SNAPSHOT));
                
                // done
                return true;
            }

                // start a listener
            var listener = new OptionInstancesChangeListener(provider, optionInstanceID);

            // populate data structures
            OptionInstancesListeners[optionInstanceID] = listener;

            // register both data structures   
            OptionInstancesManager.registerListener(listener);

            // and request from Lightstreamer
            return OptionInstancesManager.Subscribe(optionInstanceID);            
        }

        /// <summary>
        /// Only IDs that have a listener here are unsubscribed; the listener is removed from the
        /// manager before its table is removed.
        /// </summary>
        public static void UnsubscribeOptionInstance(int optionInstanceID)
        {
            IOnChangeOIListener oiListener;
            if (OptionInstancesListeners.TryRemove(optionInstanceID, out oiListener))
            {
                OptionInstancesManager.unregisterListener(oiListener);
                OptionInstancesManager.Unsubscribe(optionInstanceID);
            }
        }

        #endregion

        #region SOI List Subscription

        /// <summary>
        /// A repeat request returns true without creating a new listener or subscription.
        /// </summary>
        public static bool SubscribeSoiList(ZalteZa provider, int optionInstanceID)
        {
            // there is already a listener for the requested option instance
            if (SoiListeners.ContainsKey(optionInstanceID))
            {
                // done
                return true;
            }

            // start a listener
            var listener = new SoiListChangeListener(provider, optionInstanceID);

            // populate data structures
            SoiListeners[optionInstanceID] = listener;

            // register both data structures   
            SoiListManager.registerListener(listener);

            // and request from Lightstreamer
            return SoiListManager.Subscribe(optionInstanceID);
        }

        /// <summary>
        /// Unknown IDs are ignored; otherwise the listener is unregistered before the subscription
        /// is removed.
        /// </summary>
        public static void UnsubscribeSoiList(int optionInstanceID)
        {
            SoiListChangeListener soiListener;
            if (SoiListeners.TryRemove(optionInstanceID, out soiListener))
            {
                SoiListManager.unregisterListener(soiListener);
                SoiListManager.Unsubscribe(optionInstanceID);
            }
        }

        #endregion

        #region SOI DS Subscription
        /// <summary>
        /// The manager keeps the listener with its table; UnsubscribeSoiDS drops both.
        /// </summary>
        public static void SubscribeSoiDS(ZalteZa provider, int optionInstanceID)
        {
            // A new listener is created on every call; nothing here checks for an existing
            // subscription for the ID.
            SoiDSManager.Subscribe(new SoiDSChangeListener(provider, optionInstanceID));
        }

        public static void UnsubscribeSoiDS(int optionInstanceID)
        {
            SoiDSManager.Unsubscribe(optionInstanceID);
        }

        #endregion
        /// <summary>
        /// Remove/Stop all clients from LS
        /// </summary>
        public static void UnsubscribeAll()
        {
            // Each manager is null-checked, so this can run before OnClientConnected. The listener
            // dictionaries kept here are not cleared.
            if (SoiListManager != null)
                SoiListManager.UnsubscribeAll();
            if (SoiDSManager != null)
                SoiDSManager.UnsubscribeAll();
            if (OptionInstancesManager != null)
                OptionInstancesManager.UnsubscribeAll();
            if (TradingBoxManager != null)
                TradingBoxManager.UnsubscribeAll();
            if (TradeActionsManager != null)
                TradeActionsManager.UnsubscribeAll();
            // The client is stopped only after every manager has removed its tables.
            if(LSClient != null)
                LSClient.stop();
        }

        /// <summary>
        /// Stops the client without removing tables or clearing manager state.
        /// </summary>
        public static void Shutdown()
        {
            if (LSClient != null)
                LSClient.stop();
        }
    }
}
