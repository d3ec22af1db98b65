/*
 * Keeps one Lightstreamer COMMAND-mode subscription per option instance ID and routes its updates
 * to listeners that registered for that ID. Subscribe adds a table whose OptionInstanceListener
 * carries the ID, so incoming updates and snapshot ends come back to updateLightstreamerItem and
 * OnSnapshotEnd with that ID. Those methods turn each update into a Strike and an LSAction and
 * pass them to informListeners. informListeners calls only the listeners whose getOptionInstanceID
 * matches. The optionInstances dictionary records which IDs have a live table, and the shared flag
 * ZalreLioController.IsRecoverModeOI makes the next UPDATE reset every instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using Lightstreamer.DotNet.Client;
using System.Linq;
using SyriNex;
using System.Threading;

namespace PELDEVIA.ZalteZa
{
    public class OptionInstanceManager
    {
        private readonly string TAG = "optionInstanceManager";
        /// <summary>
        /// Prepended to the option instance ID to form the Lightstreamer item name, e.g. ID 42
        /// gives "ois_42". Subscribe, Unsubscribe and UnsubscribeAll must build the same name so
        /// that RemoveTable finds the table AddTable created.
        /// </summary>
        private readonly string OI_LS_PREFIX = "ois_";
        /// <summary>
        /// Keyed by option instance ID. Having an entry here is what tells Subscribe that a table
        /// already exists and what lets Unsubscribe and the update paths act on an ID.
        /// </summary>
        ConcurrentDictionary<int, OptionInstance> optionInstances = new ConcurrentDictionary<int, OptionInstance>();
        // I couldn't get rid of the old List implementation
        List<IOnChangeOIListener> listeners = new List<IOnChangeOIListener>();
        /// <summary>
        /// Several inform calls can read the listener list at once, while register and unregister
        /// take it exclusively.
        /// </summary>
        ReaderWriterLockSlim listenersLock = new ReaderWriterLockSlim();

        /// <summary>
        /// 1-based positions of the values in the configured option instance schema, as read by
        /// GetNewValue, so the schema's order must match these numbers.
        /// </summary>
        public enum Fields
        {
            KEY = 1,
            COMMAND = 2,
            SLOT = 3,
            TIMESTAMP = 4,
            STRIKE = 5
        }

        /// <summary>
        /// Returns true only when a new table was added. An ID already in optionInstances returns
        /// false with no new table, and a SubscrException is logged and also gives false.
        /// </summary>
        public bool Subscribe(int optionInstanceID)
        {
            try
            {
                ExtendedTableInfo optionInstanceTableInfo = null;

                // create option instance first
                OptionInstance newOI;
                if(!optionInstances.TryGetValue(optionInstanceID, out newOI))
                { 
                    // The entry is added before the table so that updates arriving right after
                    // AddTable find their instance in updateLightstreamerItem.
                    optionInstances.TryAdd(optionInstanceID, new OptionInstance(optionInstanceID));

                    // prepare table item
                    var itemArray = new[] { OI_LS_PREFIX + optionInstanceID };

                    var mpSchema = ZalreLioController.ConfigData.ZalreLioOptionInstanceSchema;
                    // The configured schema is a space-separated list of field names; its order
                    // must agree with Fields.
                    var schema = mpSchema.Split(' ');

                    // COMMAND mode with snapshot requested, so the server first sends the current
                    // rows and then signals snapshot end to OnSnapshotEnd.
                    optionInstanceTableInfo = new ExtendedTableInfo(itemArray, "COMMAND", schema, true);
                    optionInstanceTableInfo.DataAdapter = ZalreLioController.QuotesAdapterName;
                    // Caps the server at one update per second for this item.
                    optionInstanceTableInfo.RequestedMaxFrequency = 1d;
                    ZalreLioController.LSClient.AddTable(optionInstanceTableInfo, new OptionInstanceListener(this, optionInstanceID), false);
                    return true;
                }
            }
            catch (SubscrException ex)
            {
                ZalteZa.Logger.LogError("OI LS - Subscribe Error: " + optionInstanceID, ex);
            }

        return false;
        }


        /// <summary>
        /// Does nothing for an ID that was never subscribed. Listeners are not touched here; the
        /// controller unregisters them separately.
        /// </summary>
        public void Unsubscribe(int optionInstanceID)
        {
            OptionInstance oi;
            if (optionInstances.TryGetValue(optionInstanceID, out oi))
            {
                ZalreLioController.LSClient.RemoveTable(OI_LS_PREFIX + optionInstanceID);
                optionInstances.TryRemove(optionInstanceID, out oi);

            }

        }
        /// <summary>
        /// Removes every table by its rebuilt item name, then empties the dictionary. Registered
        /// listeners stay in place.
        /// </summary>
        public void UnsubscribeAll()
        {
            foreach (OptionInstance oi in optionInstances.Values)
            {
                ZalreLioController.LSClient.RemoveTable(OI_LS_PREFIX + oi.OptionInstanceID);
            }

            optionInstances.Clear();
        }

        /// <summary>
        /// Marks the instance as fully loaded and raises SNAPSHOT with a null strike. Snapshot ends
        /// for IDs no longer in the dictionary are dropped.
        /// </summary>
        public void OnSnapshotEnd(int itemPos, String itemName, int optionInstanceID)
        {
            OptionInstance oi;
            
            if (optionInstances.TryGetValue(optionInstanceID, out oi))
            {
                oi.IsEndOfSnapshot = true;
                informListeners(oi, null, LSAction.SNAPSHOT);
            }
        }



        public void updateLightstreamerItem(int optionInstanceID, IUpdateInfo update)
        {
            try
            {
                var action = update.GetNewValue((int)Fields.COMMAND);
                // The command text must match an LSAction name exactly. Any other value throws, is
                // caught below and logged, and the update is lost.
                LSAction lsAction = (LSAction)Enum.Parse(typeof(LSAction), action);
                OptionInstance oi;
                // Updates for IDs that have already been unsubscribed are ignored.
                if (optionInstances.TryGetValue(optionInstanceID, out oi))
                {
                    // The first UPDATE after recover mode is set clears the cached strikes of every
                    // instance and raises RECOVER for each before the update itself is passed on.
                    if (lsAction == LSAction.UPDATE && ZalreLioController.IsRecoverModeOI)
                    {
                        // The flag is cleared first so that only this one UPDATE triggers the
                        // reset, even though every instance is reset, not just the one being
                        // updated.
                        ZalreLioController.IsRecoverModeOI = false;
                        foreach (OptionInstance recoverOI in optionInstances.Values)
                        {
                            recoverOI.IsEndOfSnapshot = false;
                            recoverOI.ClearStrikes();

                            informListeners(recoverOI, null, LSAction.RECOVER);
                        }

                    }
                    // May be null when the update has no timestamp or its numbers do not parse;
                    // listeners get the action anyway.
                    Strike updatedStrike = getStrikeFromLSItem(update);
                    informListeners(oi, updatedStrike, lsAction);
                }
            }
            catch (Exception e)
            {
                ZalteZa.Logger.LogError(e.Message, e);
            }
        }

        /// <summary>
        /// Returns null instead of throwing. Parse errors are swallowed by the empty catch, and a
        /// missing TIMESTAMP skips building the strike altogether.
        /// </summary>
        private Strike getStrikeFromLSItem(IUpdateInfo itemInfo)
        {
            Strike tempStrike = null;
            try
            {
                if (itemInfo != null && itemInfo.GetNewValue((int)Fields.TIMESTAMP) != null)
                {
                    var timestamp = Int64.Parse(itemInfo.GetNewValue((int)Fields.TIMESTAMP));
                    // The strike is parsed with the invariant culture, so "1.25" reads as 1.25
                    // whatever the machine's locale.
                    tempStrike = new Strike(Double.Parse(itemInfo.GetNewValue((int)Fields.STRIKE), CultureInfo.InvariantCulture), timestamp);
                }

            }
            catch (Exception)
            {
            }
            return tempStrike;
        }



        #region listener stuff

        /// <summary>
        /// Adding the same listener twice is ignored, so it is called at most once per event.
        /// </summary>
        public void registerListener(IOnChangeOIListener listener)
        {
            listenersLock.EnterWriteLock();
            try
            {
                if (!listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
            finally { listenersLock.ExitWriteLock(); }
        }

        public void unregisterListener(IOnChangeOIListener listener)
        {
            listenersLock.EnterWriteLock();
            try
            {
                if (listeners.Contains(listener))
                {
                    listeners.Remove(listener);
                }
            }
            finally { listenersLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Runs listener callbacks while holding the read lock. A callback that calls
        /// registerListener or unregisterListener on the same thread would ask for the write lock
        /// while holding the read lock, which ReaderWriterLockSlim rejects with its default
        /// no-recursion policy.
        /// </summary>
        public void informListeners(OptionInstance oiToInform, Strike updatedStrike, LSAction action)
        {

            listenersLock.EnterReadLock();
            try
            {
                foreach (IOnChangeOIListener listener in listeners)
                {
                    // Only listeners for the instance's own ID are called, so one shared list
                    // serves every subscription.
                    if (listener.getOptionInstanceID() == oiToInform.OptionInstanceID)
                        listener.OnOptionInstanceChange(oiToInform, updatedStrike, action);
                }
            }
            finally { listenersLock.ExitReadLock(); }
        }

        #endregion
    }
}
