using System;
using System.Collections.Concurrent;
using Lightstreamer.DotNet.Client;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Keeps one listener and one table per option instance for the SOI data set: the item is
    /// "soids_" followed by the id, with the configured SOI DS fields (SOIListManager.Fields).
    /// Every added or changed row goes to the listener with its prices.
    /// </summary>
    public class SOIDSManager
    {
        private readonly string TAG = "SoiDSMng";
        private readonly string SOIDS_LS_PREFIX = "soids_";
        ConcurrentDictionary<int, IOnChangeSoiDSListener> listeners = new ConcurrentDictionary<int, IOnChangeSoiDSListener>();

        /// <summary>
        /// An id that already has a listener is not subscribed again.
        /// </summary>
        public void Subscribe(IOnChangeSoiDSListener listener)
        {
            var optionInstanceID = listener.getOptionInstanceID();
            if (!listeners.TryAdd(optionInstanceID, listener))
                return;
            try
            {
                var schema = ZalreLioController.ConfigData.ZalreLioSoiDSSchema.Split(' ');
                var tableInfo = new ExtendedTableInfo(new[] { SOIDS_LS_PREFIX + optionInstanceID }, "COMMAND", schema, true);
                tableInfo.DataAdapter = ZalreLioController.QuotesAdapterName;
                ZalreLioController.LSClient.AddTable(tableInfo, new TableUpdatesListener((name, update) => updateLightstreamerItem(optionInstanceID, update), name => { }), false);
            }
            catch (Exception ex)
            {
                ZalteZa.Logger.LogError("SOI DS LS - Subscribe Error: " + optionInstanceID, ex);
                listeners.TryRemove(optionInstanceID, out listener);
            }
        }

        public void Unsubscribe(int optionInstanceID)
        {
            IOnChangeSoiDSListener listener;
            if (listeners.TryRemove(optionInstanceID, out listener))
                ZalreLioController.LSClient.RemoveTable(SOIDS_LS_PREFIX + optionInstanceID);
        }

        public void UnsubscribeAll()
        {
            foreach (var optionInstanceID in listeners.Keys)
                Unsubscribe(optionInstanceID);
        }

        public void updateLightstreamerItem(int optionInstanceID, IUpdateInfo update)
        {
            try
            {
                IOnChangeSoiDSListener listener;
                if (update.GetNewValue((int)SOIListManager.Fields.COMMAND) != "DELETE" && listeners.TryGetValue(optionInstanceID, out listener))
                    listener.OnSoiDSChange(SOIListManager.getSoiDataFromLSItem(optionInstanceID, update));
            }
            catch (Exception e)
            {
                ZalteZa.Logger.LogError(TAG + " updateLightstreamerItem error", e);
            }
        }
    }
}
