using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lightstreamer.DotNet.Client;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Keeps the SOI list of each subscribed option instance. Each id has its own server item,
    /// "soi_" followed by the id, with the configured SOI fields. The rows of the snapshot are
    /// collected and handed on together when it ends: first as the list, then with their prices;
    /// later rows are handed on one by one.
    /// </summary>
    public class SOIListManager
    {
        private readonly string TAG = "SoiListMng";
        private readonly string SOI_LS_PREFIX = "soi_";
        /// <summary>
        /// The subscribed ids with the rows of their snapshot; null once the snapshot has ended.
        /// </summary>
        ConcurrentDictionary<int, List<SoiData>> soiLists = new ConcurrentDictionary<int, List<SoiData>>();
        List<SoiListChangeListener> listeners = new List<SoiListChangeListener>();
        private object lockListeners = new object();

        /// <summary>
        /// SOI fields sent from the adapter, numbered from 1 in the order of the configured schema;
        /// the SOI data set (SOIDSManager) uses the same fields.
        /// </summary>
        public enum Fields
        {
            KEY = 1,
            COMMAND = 2,
            SOI_VALUE = 3,
            CALL_ASK_PRICE = 4,
            CALL_BID_PRICE = 5,
            PUT_ASK_PRICE = 6,
            PUT_BID_PRICE = 7
        }

        public void registerListener(SoiListChangeListener listener)
        {
            lock (lockListeners)
            {
                if (!listeners.Contains(listener))
                    listeners.Add(listener);
            }
        }

        public void unregisterListener(SoiListChangeListener listener)
        {
            lock (lockListeners)
            {
                listeners.Remove(listener);
            }
        }

        private void informListeners(int optionInstanceID, Action<SoiListChangeListener> inform)
        {
            lock (lockListeners)
            {
                foreach (var listener in listeners.Where(l => l.getOptionInstanceID() == optionInstanceID))
                    inform(listener);
            }
        }

        /// <summary>
        /// Returns true only when a new table was added; a failed subscription leaves nothing behind.
        /// </summary>
        public bool Subscribe(int optionInstanceID)
        {
            if (!soiLists.TryAdd(optionInstanceID, new List<SoiData>()))
                return false;
            try
            {
                var schema = ZalreLioController.ConfigData.ZalreLioSoiSchema.Split(' ');
                var tableInfo = new ExtendedTableInfo(new[] { SOI_LS_PREFIX + optionInstanceID }, "COMMAND", schema, true);
                tableInfo.DataAdapter = ZalreLioController.QuotesAdapterName;
                ZalreLioController.LSClient.AddTable(tableInfo, new TableUpdatesListener((name, update) => updateLightstreamerItem(optionInstanceID, update), name => OnSnapshotEnd(optionInstanceID)), false);
                return true;
            }
            catch (Exception ex)
            {
                ZalteZa.Logger.LogError("SOI LS - Subscribe Error: " + optionInstanceID, ex);
                List<SoiData> rows;
                soiLists.TryRemove(optionInstanceID, out rows);
            }
            return false;
        }

        public void Unsubscribe(int optionInstanceID)
        {
            List<SoiData> rows;
            if (soiLists.TryRemove(optionInstanceID, out rows))
                ZalreLioController.LSClient.RemoveTable(SOI_LS_PREFIX + optionInstanceID);
        }

        public void UnsubscribeAll()
        {
            foreach (var optionInstanceID in soiLists.Keys)
                Unsubscribe(optionInstanceID);
        }

        public void OnSnapshotEnd(int optionInstanceID)
        {
            List<SoiData> rows;
            if (!soiLists.TryGetValue(optionInstanceID, out rows) || rows == null)
                return;
            soiLists[optionInstanceID] = null;

            var list = rows.Select(r => new SoiListValue { OptionInstanceID = r.OptionInstanceID, ID = r.SoiID, Value = r.SoiValue }).ToList();
            informListeners(optionInstanceID, l => l.OnSoiFirstAdded(list));
            foreach (var row in rows)
                informListeners(optionInstanceID, l => l.OnSoiChange(row, LSAction.UPDATE));
        }

        public void updateLightstreamerItem(int optionInstanceID, IUpdateInfo update)
        {
            try
            {
                var action = (LSAction)Enum.Parse(typeof(LSAction), update.GetNewValue((int)Fields.COMMAND));
                var soi = getSoiDataFromLSItem(optionInstanceID, update);
                List<SoiData> rows;
                if (!soiLists.TryGetValue(optionInstanceID, out rows))
                    return;

                if (rows != null && action == LSAction.ADD)
                    rows.Add(soi);
                else
                    informListeners(optionInstanceID, l => l.OnSoiChange(soi, action));
            }
            catch (Exception e)
            {
                ZalteZa.Logger.LogError(TAG + " updateLightstreamerItem error", e);
            }
        }

        /// <summary>
        /// A missing price is 0; prices are invariant-culture text.
        /// </summary>
        public static SoiData getSoiDataFromLSItem(int optionInstanceID, IUpdateInfo update)
        {
            return new SoiData
            {
                OptionInstanceID = optionInstanceID,
                SoiID = update.GetNewValue((int)Fields.KEY),
                SoiValue = update.GetNewValue((int)Fields.SOI_VALUE),
                CallAskPrice = getPrice(update, Fields.CALL_ASK_PRICE),
                CallBidPrice = getPrice(update, Fields.CALL_BID_PRICE),
                PutAskPrice = getPrice(update, Fields.PUT_ASK_PRICE),
                PutBidPrice = getPrice(update, Fields.PUT_BID_PRICE)
            };
        }

        private static double getPrice(IUpdateInfo update, Fields field)
        {
            var value = update.GetNewValue((int)field);
            return value == null ? 0 : Double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
