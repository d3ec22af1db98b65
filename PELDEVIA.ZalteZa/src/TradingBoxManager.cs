/*
 * Holds the current trade boxes, built from Lightstreamer COMMAND-mode tables with one table per
 * configured page, and tells registered listeners about each change. Subscribe adds the tables,
 * and TradeBoxListener feeds their updates to updateLightstreamerItem and their snapshot ends to
 * onSnapshotEnd. Each ADD, UPDATE or DELETE is applied to the tradeBoxes dictionary and then
 * raised as an event. An UPDATE first has its strike trend worked out against the stored box. The
 * shared flag ZalreLioController.isRecoverModeTB lets the first snapshot ADD after recovery
 * replace every stored box. A page counter turns the per-page snapshot ends into a single SNAPSHOT
 * event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SyriNex;
using General.Common;
using Lightstreamer.DotNet.Client;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// This class maintains the trade box state and ensures to preload
    /// the snapshot on subscription
    /// </summary>
    public class TradingBoxManager
    {
        private readonly string TAG = "TradeBoxMng";
        /// <summary>
        /// Keyed by trade box ID across all pages; the same object is handed out by
        /// GetAllTradeBoxes.
        /// </summary>
        ConcurrentDictionary<int, TradeBox> tradeBoxes = new ConcurrentDictionary<int, TradeBox>();
        // I couldn't get rid of the old List implementation
        List<IOnChangeAllTBListener> listeners = new List<IOnChangeAllTBListener>();
        /// <summary>
        /// Number of pages subscribed, set by Subscribe; onSnapshotEnd waits for this many snapshot
        /// ends before raising SNAPSHOT.
        /// </summary>
        private int mTradePageCount;
        private int mTradePageFinished;
        /// <summary>
        /// Guards the listeners list for register, unregister and inform.
        /// </summary>
        private object lockListeners = new object(); // lock object for blocking listeners
        private long mLastUpdateTimeStamp;
        /// <summary>
        /// Indicates whether the ZalreLio system is running in CySec regulated environment
        /// </summary>
        private readonly bool isCySecRegulated;
        /// <summary>
        /// fields count
        /// This field data can not be always in the table,
        /// So we will count fields to see if it is there before adding properties
        /// we need this to receive data that does not have ask & bid
        /// </summary>
        private readonly int fieldsCount;

        /// <summary>
        /// fieldsCount is the number of names in Fields, 26 here, which returnTradeBoxFromArgs
        /// compares with the update's field count to see whether ASK and BID were sent.
        /// </summary>
        public TradingBoxManager()
        {
            isCySecRegulated = ApplicationContext.Current.Settings.IsCySecRegulated;
            fieldsCount = Enum.GetNames(typeof(Fields)).Count();
        }
        /// <summary>
        /// Trade box field that are sent from the adapter
        /// </summary>
        public enum Fields
        {
            /// <summary>
            /// Numbered from 1 in the order of the configured schema, so the positions must match
            /// ZalreLioTradeBoxFields.
            /// </summary>
            KEY = 1,
            COMMAND = 2,
            STRIKE = 3,
            TICKER = 4,
            ASSET_NAME = 5,
            RETURN_RATE = 6,
            PROTECTION_RATE = 7,
            STATUS = 8,
            ROW = 9,
            OPEN_TIME = 10,
            OPTION_INSTANCE_ID = 11,
            ASSET_ID = 12,
            EXPIRATION_TIME = 13,
            STOP_TIME = 14,
            CALL_TRADERS_CHOICE = 15,
            EXPIRATION_VALUE = 16,
            OPTION_TYPE = 17,
            BOUNDARY_ABOVE = 18,
            BOUNDARY_BELOW = 19,
            GROUP = 20,
            EXPIRATION_TYPE = 21,
            FIXED_DURATION_VALUE = 22,
            PIP_SIZE = 23,
            DURATION_TYPE = 24,
            /// <summary>
            /// ASK and BID are the last two positions, so a schema without them has exactly two
            /// fields fewer than Fields.
            /// </summary>
            ASK = 25,
            BID = 26,
        }

        #region listeners code
        /// <summary>
        /// Unlike unregisterListener, this does not check for duplicates, so a listener added twice
        /// is called twice for each event.
        /// </summary>
        public void registerListener(IOnChangeAllTBListener tbl)
        {
            lock(lockListeners)
            {
                listeners.Add(tbl);
            }
        }

        public void unregisterListener(IOnChangeAllTBListener tbl)
        {
            lock(lockListeners)
            {
                if (listeners.Contains(tbl))
                {
                    listeners.Remove(tbl);
                }
            }
        }
   
        /// <summary>
        /// Callbacks run inside the lock, so they are serialised with registration. A null box with
        /// an empty item name is used for SNAPSHOT.
        /// </summary>
        private void informListeners(TradeBox box, String itemName, LSAction action)
        {
            lock(lockListeners)
            {
                foreach (IOnChangeAllTBListener listener in listeners)
                {
                    if (listener != null)
                        listener.OnTradeBoxChange(box, itemName, action);
                }
            }
            
        }

        #endregion

        #region subscription code
        /// <summary>
        /// Clears stored boxes and resets TradeBoxFinishLoad before adding tables. Note that
        /// onSnapshotEnd later sets the separate lower-case tradeBoxFinishLoad property.
        /// </summary>
        public void Subscribe()
        {
            tradeBoxes.Clear();
            ZalreLioController.TradeBoxFinishLoad = false;
            ExtendedTableInfo tableInfo = null;
            try
            {
                // Only the part of each page key before the first ':' is used as the item name,
                // e.g. a key "page1:abc" subscribes item "page1". UnsubscribeAll splits the keys
                // the same way.
                var pages = ZalreLioController.ConfigData.ZalreLioTradeBoxPages.Keys.ToArray();
                mTradePageCount = pages.Length;
                var mpSchema = ZalreLioController.ConfigData.ZalreLioTradeBoxFields;
                var schema = mpSchema.Split(' ');

                foreach (string page in pages)
                {
                    tableInfo = new ExtendedTableInfo(new string[] { page.Split(':')[0] }, "COMMAND", schema, true);
                    tableInfo.DataAdapter = ZalreLioController.QuotesAdapterName;
                    // Caps each page at one update every two seconds.
                    tableInfo.RequestedMaxFrequency = 0.5;
                    // Each page gets its own listener instance, all pointing back to this manager.
                    ZalreLioController.LSClient.AddTable(tableInfo, new TradeBoxListener(this), false);
                }
            }
            catch (SubscrException ex)
            {
                ZalteZa.Logger.LogError(ex.Message, ex);
            }
            catch (Exception ex)
            {
                ZalteZa.Logger.LogError(ex.Message, ex);
            }
        }
        #endregion

        #region private logic
        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later changes and can modify it.
        /// </summary>
        public ConcurrentDictionary<int, TradeBox> GetAllTradeBoxes()
        {
            return tradeBoxes;
        }


        /// <summary>
        /// Returns false and leaves the stored box as it is when the ID already exists. Otherwise
        /// the new box starts with trend NONE.
        /// </summary>
        public bool AddTradeBox(TradeBox newBox)
        {
            var res = true;
            if(tradeBoxes.Keys.Contains(newBox.tradeBoxID))
            {
                res = false;
            }
            else
            {
                // initialize trend
                newBox.trend = TradeBox.StrikeTrend.NONE;

                // add a tradebox to dictionary
                tradeBoxes.TryAdd(newBox.tradeBoxID, newBox);



            }

            return res;

        }

        /// <summary>
        /// Returns false for an unknown ID. The out argument reuses the parameter and does not
        /// affect the caller's reference.
        /// </summary>
        public bool RemoveTradeBox(TradeBox tradeBox)
        {
            if (tradeBoxes.Keys.Contains(tradeBox.tradeBoxID))
            {
                tradeBoxes.TryRemove(tradeBox.tradeBoxID, out tradeBox);
                return true;
            }
            return false;

        }

        /// <summary>
        /// The ID must already be stored; First throws otherwise, which is why
        /// updateLightstreamerItem checks the key before calling. The new box replaces the old one
        /// whole, so any field the update left null stays null except the strike.
        /// </summary>
        public void Update(TradeBox updatedBox)
        {
            var existBox = tradeBoxes.First(t => t.Key == updatedBox.tradeBoxID).Value;

            // With no strike in the update the old one is kept, which also makes the trend NONE.
            if (updatedBox.strike == null)
                updatedBox.strike = existBox.strike;

            // set up trend 
            if (double.Parse(updatedBox.strike, CultureInfo.InvariantCulture) > double.Parse(existBox.strike, CultureInfo.InvariantCulture))
            {
                // Strikes are compared as invariant-culture doubles, e.g. stored "1.2345" and new
                // "1.2350" give UP, and equal values give NONE.
                updatedBox.trend = TradeBox.StrikeTrend.UP;
            }
            else if (double.Parse(updatedBox.strike, CultureInfo.InvariantCulture) < double.Parse(existBox.strike, CultureInfo.InvariantCulture))
            {
                updatedBox.trend = TradeBox.StrikeTrend.DOWN;
            }
            else
            {
                updatedBox.trend = TradeBox.StrikeTrend.NONE;
            }

            tradeBoxes[existBox.tradeBoxID] = updatedBox;

        }

        /// <summary>
        /// Called once per page. When every page has finished, the recover flag is cleared,
        /// tradeBoxFinishLoad is set, one SNAPSHOT is raised and the counter starts again.
        /// </summary>
        public void onSnapshotEnd(int itemPos, String itemName)
        {
            // For example, with 3 pages the first two snapshot ends only count, and the third
            // raises SNAPSHOT and resets the count to 0 for the next load.
            mTradePageFinished++;
            if(mTradePageFinished >= mTradePageCount)
            {
                // Recovery ends here even if no snapshot ADD reached the clearing branch of
                // updateLightstreamerItem.
                ZalreLioController.isRecoverModeTB = false;

                if(listeners.Count > 0)
                {
                    informListeners(null, string.Empty, LSAction.SNAPSHOT);
                }

                ZalreLioController.tradeBoxFinishLoad = true;
                mTradePageFinished = 0;
            }
        }

        /// <summary>
        /// Errors from parsing fields, including a missing KEY, OPTION_INSTANCE_ID or option type,
        /// are caught below and logged, and the update is dropped.
        /// </summary>
        public void updateLightstreamerItem(String itemName, IUpdateInfo update)
        {
            try
            {
                // Only boxes whose duration type is "Fixed" are handled; all others are ignored. A
                // DELETE carries only the key and goes through.
                if (update.GetNewValue((int)Fields.DURATION_TYPE) != "Fixed" && update.GetNewValue((int)Fields.COMMAND) != "DELETE")
                {
                    return;
                }
                // Commands other than ADD, UPDATE and DELETE fall through all branches and change
                // nothing.
                string strCommand = update.GetNewValue((int)Fields.COMMAND);

                var box = new TradeBox();

                if (strCommand == "ADD")
                {
                    box = returnTradeBoxFromArgs(update, box);
                    // Only the first snapshot ADD after recovery goes here, because the flag is
                    // cleared at once. All stored boxes are dropped, this box is kept, and
                    // listeners get RECOVER instead of ADD. Later snapshot rows take the normal
                    // ADD path.
                    if (update.Snapshot && tradeBoxes.Count > 0 && ZalreLioController.isRecoverModeTB)
                    {
                        ZalreLioController.isRecoverModeTB = false;
                        tradeBoxes.Clear();

                        tradeBoxes.TryAdd(box.tradeBoxID, box);
                        if (listeners.Count > 0) informListeners(box, itemName, LSAction.RECOVER);
                    }
                    else
                    {
                        // Any other ADD also ends recovery, so a recovery that starts with an
                        // empty dictionary or a live ADD never clears anything.
                        if (ZalreLioController.isRecoverModeTB)
                        {
                            ZalreLioController.isRecoverModeTB = false;
                        }
                        // An ADD for an ID already stored is ignored, with no event.
                        if (!tradeBoxes.Keys.Contains(box.tradeBoxID))
                        {
                            tradeBoxes.TryAdd(box.tradeBoxID, box);

                            if (listeners.Count > 0) informListeners(box, itemName, LSAction.ADD);
                        }
                    }

                }
                else if (strCommand == "UPDATE")
                {
                    box = returnTradeBoxFromArgs(update, box);
                    if (tradeBoxes.Keys.Contains(box.tradeBoxID))
                    {
                        // The old status is read before Update replaces the stored box.
                        var oldStatus = tradeBoxes[box.tradeBoxID].status;
                        Update(box);
                        // Updates where the box was CLOSED and is still CLOSED are stored but
                        // raise no event.
                        if (!(oldStatus == TradeBox.CLOSED && tradeBoxes[box.tradeBoxID].status == oldStatus)) //update on closed
                            if (listeners.Count > 0) informListeners(box, itemName, LSAction.UPDATE);
                    }

                }
                else if (strCommand == "DELETE")
                {
                    // DELETE is handled from KEY alone, so it works even when other fields are
                    // absent.
                    box.tradeBoxID = Int32.Parse(update.GetNewValue((int)Fields.KEY));
                    if (tradeBoxes.Keys.Contains(box.tradeBoxID))
                    {
                        // box now holds the removed box with its full data, and that box is what
                        // listeners receive.
                        tradeBoxes.TryRemove(box.tradeBoxID, out box);
                        if (listeners.Count > 0) informListeners(box, itemName, LSAction.DELETE);
                    }
                }
            }
            catch (Exception e)
            {
                ZalteZa.Logger.LogError(TAG + "updateLightstreamerItem error", e);
            }
        }

        /// <summary>
        /// Fills the given box from an update. KEY and OPTION_INSTANCE_ID are parsed without null
        /// checks and throw when missing. Optional numeric fields fall back to defaults: ROW to 0,
        /// RETURN_RATE to 0, PIP_SIZE to "1", and PROTECTION_RATE is left as it was.
        /// </summary>
        public TradeBox returnTradeBoxFromArgs(IUpdateInfo info, TradeBox box)
        {

            box.tradeBoxID = Int32.Parse(info.GetNewValue((int)Fields.KEY));
            box.strike = info.GetNewValue((int)Fields.STRIKE);
            box.ticker = info.GetNewValue((int)Fields.TICKER);

            if (info.GetNewValue((int)Fields.PROTECTION_RATE) != null)
                box.protectionRate = Int32.Parse(info.GetNewValue((int)Fields.PROTECTION_RATE));

            box.status = info.GetNewValue((int)Fields.STATUS);
            box.position = info.GetNewValue((int)Fields.ROW) == null ? 0 : Int32.Parse(info.GetNewValue((int)Fields.ROW));
            box.optionInstanceID = Int32.Parse(info.GetNewValue((int)Fields.OPTION_INSTANCE_ID));
            box.expirationValue = info.GetNewValue((int)Fields.EXPIRATION_VALUE);
            box.optionType = info.GetNewValue((int)Fields.OPTION_TYPE);
            box.ExpirationType = info.GetNewValue((int)Fields.EXPIRATION_TYPE);
            box.FixedDurationTime = info.GetNewValue((int)Fields.FIXED_DURATION_VALUE);

            // Ask and Bid are read only under CySec regulation and only when the update has
            // exactly as many fields as Fields, e.g. 26 of 26. With 24 fields they stay unset.
            if (isCySecRegulated && fieldsCount == info.NumFields) // means that update contains Ask & Bid info
            {
                box.Ask = info.GetNewValue((int)Fields.ASK);
                box.Bid = info.GetNewValue((int)Fields.BID);
            }

            string pipSize = info.GetNewValue((int)Fields.PIP_SIZE);
            if (pipSize != null)
                box.PipSize = info.GetNewValue((int)Fields.PIP_SIZE);
            else
                box.PipSize = "1";

            if (info.GetNewValue((int)Fields.RETURN_RATE) != null)
                box.returnRate = Int32.Parse(info.GetNewValue((int)Fields.RETURN_RATE));
            else
                box.returnRate = 0;

            //converting datetime strings into DateTime object

            box.timeStamp = ApplicationContext.Current.Settings.CurrentTime.Ticks;

            String fieldValue = info.GetNewValue((int)Fields.ASSET_NAME);
            box.assetName = fieldValue;

            try
            {
                // OPEN_TIME, EXPIRATION_TIME and STOP_TIME are read as DateTime tick counts. Each
                // one that fails to convert is logged on its own and leaves the default DateTime
                // in place.
                fieldValue = info.GetNewValue((int)Fields.OPEN_TIME);
                if (fieldValue != null)
                    box.openTime = new DateTime(Convert.ToInt64(fieldValue));
            }
            catch (Exception e)
            {
                ZalteZa.Logger.LogError(TAG + " updateLightstreamerItem error " + e.Message, e);
            }

            try
            {

                fieldValue = info.GetNewValue((int)Fields.EXPIRATION_TIME);
                if (fieldValue != null)
                    box.expirationTime = new DateTime(Convert.ToInt64(fieldValue));
            }
            catch (Exception e)
            {
                ZalteZa.Logger.LogError(TAG + " expiration time error " + e.Message, e);
            }

            try
            {
                fieldValue = info.GetNewValue((int)Fields.STOP_TIME);
                if (fieldValue != null)
                    box.stopTime = new DateTime(Convert.ToInt64(fieldValue));
            }
            catch (Exception e)
            {
                ZalteZa.Logger.LogError(TAG + " Stop time error " + e.Message, e);
            }
            

            try
            {
                // Duration is the TimeSpan text of expiration minus open, e.g. times five minutes
                // apart give "00:05:00". If neither time was set it is "00:00:00".
                var timeSpan = box.expirationTime - box.openTime;

                box.duration = timeSpan.ToString();
            }
            catch (Exception e)
            {
                ZalteZa.Logger.LogError(TAG + e.Message + " Duration error", e);
            }


            //boundary
            if (box.optionType.ToLower() == "OneTouchIntraDay".ToLower()
                || box.optionType.ToLower() == "RangeHighLow".ToLower()
                || box.optionType.ToLower() == "FixedPayoutHL".ToLower())
            {
                try
                {

                    box.boundryAbove = info.GetNewValue((int)Fields.BOUNDARY_ABOVE);
                    box.boundryBelow = info.GetNewValue((int)Fields.BOUNDARY_BELOW);
                }
                catch (Exception e)
                {
                    ZalteZa.Logger.LogError(TAG + e.Message + " One touch set boundry error", e);
                }
            }

            box.Group = info.GetNewValue((int)Fields.GROUP);

            return box;
        }

        /// <summary>
        /// Rebuilds item names from the configured page keys, so the configuration must still hold
        /// the pages that were subscribed. Stored boxes and the page counter are left as they are.
        /// </summary>
        public void UnsubscribeAll()
        {
            var pages = ZalreLioController.ConfigData.ZalreLioTradeBoxPages.Keys.ToArray();
            foreach(var page in pages)
            {
                Unsubscribe(page.Split(':')[0]);
            }
        }

        public void Unsubscribe(String tradeBoxGroup)
        {
            ZalreLioController.LSClient.RemoveTable(tradeBoxGroup);
        }
        #endregion
    }
}
