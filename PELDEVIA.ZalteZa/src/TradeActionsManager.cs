/*
 * Turns the COMMAND-mode updates of the trader's trade action table into TradeAction objects and
 * hands each one to every registered listener. Subscribe builds the item name from the configured
 * prefix and the trader id, stores it in ZalreLioController.traderGroupName and adds the table
 * with a TableUpdatesListener that routes updates to updateLightstreamerItem and the snapshot end
 * to OnSnapshotEnd. UnsubscribeAll removes the table by that stored name. Registration and
 * notification share one lock, so listeners run while it is held.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Lightstreamer.DotNet.Client;
using Model;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Subscribes the trader's trade actions: one COMMAND table whose item is the configured group
    /// prefix followed by the trader id, with the configured trade action fields.
    /// </summary>
    public class TradeActionsManager
    {
        private readonly string TAG = "TradeActionsMng";
        /// <summary>
        /// Kept in registration order and called in that order; registering the same listener twice
        /// makes it receive every change twice.
        /// </summary>
        List<IOnChangeTAListener> listeners = new List<IOnChangeTAListener>();
        private object lockListeners = new object();

        /// <summary>
        /// Trade action fields sent from the adapter, numbered from 1 in the order of the
        /// configured ZalreLioTradeActionsFields.
        /// </summary>
        public enum Fields
        {
            /// <summary>
            /// Values are 1-based positions passed to GetNewValue, so the configured field list
            /// must keep this order: the fourth word of ZalreLioTradeActionsFields is read as
            /// ASSET_ID whatever it is named.
            /// </summary>
            KEY = 1,
            COMMAND = 2,
            OPTION_INSTANCE_ID = 3,
            ASSET_ID = 4,
            ASSET_NAME = 5,
            STATUS = 6,
            TRADING_STRIKE = 7,
            ADDITIONAL_STRIKE = 8,
            TRADING_TYPE = 9,
            TRADING_TIME = 10,
            EXPIRATION_TIME = 11,
            MONEY_INVESTMENT = 12,
            RETURN_RATE = 13,
            EXPIRATION_TYPE = 14,
            PROTECTION_RATE = 15,
            TRADER_INCOME = 16,
            STRIKE = 17,
            CAN_SELL = 18,
            SELL_PRICE = 19,
            OPTION_DURATION = 20,
            OPTION_CATEGORY = 21,
            SUB_OPTION_INSTANCE_ID = 22,
            MARKET_RATE = 23,
            LOT_AMOUNT = 24,
            LOT_PREMIUM = 25
        }

        public void registerListener(IOnChangeTAListener tal)
        {
            lock (lockListeners)
            {
                listeners.Add(tal);
            }
        }

        /// <summary>
        /// The lock is held during the callbacks, so a listener that registers another listener
        /// from inside its callback changes the list during the foreach, which throws; from
        /// updateLightstreamerItem that exception is caught and logged.
        /// </summary>
        private void informListeners(TradeAction ta, LSAction action)
        {
            lock (lockListeners)
            {
                foreach (IOnChangeTAListener listener in listeners)
                {
                    if (listener != null)
                        listener.OnTradeActionChange(ta, action);
                }
            }
        }

        /// <summary>
        /// The group name is kept in ZalreLioController.traderGroupName, so UnsubscribeAll removes
        /// the same table.
        /// </summary>
        public void Subscribe()
        {
            try
            {
                // Stored before the table is added, so the name is kept even if AddTable throws.
                ZalreLioController.traderGroupName = ZalreLioController.ConfigData.ZalreLioTradeActionsGroupPrefix + ZalreLioController.traderID;
                var schema = ZalreLioController.ConfigData.ZalreLioTradeActionsFields.Split(' ');

                // The last argument requests the snapshot, which is what later produces
                // OnSnapshotEnd.
                var tableInfo = new ExtendedTableInfo(new[] { ZalreLioController.traderGroupName }, "COMMAND", schema, true);
                tableInfo.DataAdapter = ZalreLioController.AdapterName;
                ZalreLioController.LSClient.AddTable(tableInfo, new TableUpdatesListener(updateLightstreamerItem, OnSnapshotEnd), false);
            }
            catch (Exception ex)
            {
                // The error is only logged; the caller is not told that no subscription exists.
                ZalteZa.Logger.LogError(TAG + " Subscribe error: " + ex.Message, ex);
            }
        }

        public void UnsubscribeAll()
        {
            // Without a stored group name there is nothing to remove.
            if (ZalreLioController.traderGroupName != null)
                ZalreLioController.LSClient.RemoveTable(ZalreLioController.traderGroupName);
        }

        public void OnSnapshotEnd(string itemName)
        {
            // Listeners must accept a null trade action here; itemName is ignored since the table
            // has only one item.
            informListeners(null, LSAction.SNAPSHOT);
        }

        /// <summary>
        /// A DELETE carries only the key, so listeners get a trade action with its id alone.
        /// </summary>
        public void updateLightstreamerItem(string itemName, IUpdateInfo update)
        {
            try
            {
                // Enum.Parse is case-sensitive, so the command text must match an LSAction member
                // name exactly; anything else throws, and the update is logged and dropped.
                var action = (LSAction)Enum.Parse(typeof(LSAction), update.GetNewValue((int)Fields.COMMAND));
                // Example: COMMAND "DELETE" with KEY "1234" yields a TradeAction whose
                // tradeActionID is 1234 and whose other fields keep their defaults.
                var ta = new TradeAction { tradeActionID = Int32.Parse(update.GetNewValue((int)Fields.KEY)) };
                if (action != LSAction.DELETE)
                    returnTradeActionFromArgs(update, ta);

                informListeners(ta, action);
            }
            catch (Exception e)
            {
                ZalteZa.Logger.LogError(TAG + " updateLightstreamerItem error", e);
            }
        }

        /// <summary>
        /// Numbers are invariant-culture text, times are DateTime ticks as in the trade box table,
        /// enums are member names or numbers. A missing number is 0, a missing lot value null.
        /// </summary>
        private static void returnTradeActionFromArgs(IUpdateInfo info, TradeAction ta)
        {
            // Unlike the sub-option id this field is required: a null or non-numeric value throws,
            // and the caller drops the whole update.
            ta.optionInstanceID = Int32.Parse(info.GetNewValue((int)Fields.OPTION_INSTANCE_ID));
            // Read through getNumber, so a missing id becomes 0 and "12.0" is accepted, with any
            // fraction cut off by the cast.
            ta.assetID = (int)getNumber(info, Fields.ASSET_ID);
            ta.assetName = info.GetNewValue((int)Fields.ASSET_NAME);
            ta.status = info.GetNewValue((int)Fields.STATUS);
            ta.tradingStrike = info.GetNewValue((int)Fields.TRADING_STRIKE);
            ta.additionalStrike = info.GetNewValue((int)Fields.ADDITIONAL_STRIKE);
            ta.tradingType = getEnum<TradeAction.TradeActionType>(info, Fields.TRADING_TYPE);
            ta.tradingTime = getTime(info, Fields.TRADING_TIME);
            ta.expirationTime = getTime(info, Fields.EXPIRATION_TIME);
            ta.moneyInvestment = getNumber(info, Fields.MONEY_INVESTMENT);
            ta.returnRate = getNumber(info, Fields.RETURN_RATE);
            ta.expirationType = getEnum<EMPExpirationType>(info, Fields.EXPIRATION_TYPE);
            ta.protectionRate = getNumber(info, Fields.PROTECTION_RATE);
            ta.traderIncome = getNumber(info, Fields.TRADER_INCOME);
            ta.strike = info.GetNewValue((int)Fields.STRIKE);
            // Null gives false; otherwise Boolean.Parse accepts "true" or "false" in any case and
            // throws on other text.
            ta.canSell = info.GetNewValue((int)Fields.CAN_SELL) != null && Boolean.Parse(info.GetNewValue((int)Fields.CAN_SELL));
            ta.sellPrice = getNumber(info, Fields.SELL_PRICE);
            ta.optionDuration = info.GetNewValue((int)Fields.OPTION_DURATION);
            ta.optionCategory = getEnum<TradeAction.OptionCategory>(info, Fields.OPTION_CATEGORY);
            ta.marketRate = info.GetNewValue((int)Fields.MARKET_RATE);

            // These fields are set only when present, so an absent value leaves whatever the
            // TradeAction holds from construction.
            if (info.GetNewValue((int)Fields.SUB_OPTION_INSTANCE_ID) != null)
                ta.subOptionInstanceID = Int32.Parse(info.GetNewValue((int)Fields.SUB_OPTION_INSTANCE_ID));
            if (info.GetNewValue((int)Fields.LOT_AMOUNT) != null)
                ta.lotAmount = Int32.Parse(info.GetNewValue((int)Fields.LOT_AMOUNT));
            if (info.GetNewValue((int)Fields.LOT_PREMIUM) != null)
                ta.lotPremium = getNumber(info, Fields.LOT_PREMIUM);
        }

        private static double getNumber(IUpdateInfo info, Fields field)
        {
            var value = info.GetNewValue((int)field);
            // Example: "12.5" gives 12.5 in any machine culture; null gives 0, but an empty string
            // throws FormatException.
            return value == null ? 0 : Double.Parse(value, CultureInfo.InvariantCulture);
        }

        private static DateTime getTime(IUpdateInfo info, Fields field)
        {
            var value = info.GetNewValue((int)field);
            // A null value gives DateTime.MinValue; the result has DateTimeKind.Unspecified.
            return value == null ? default(DateTime) : new DateTime(Convert.ToInt64(value));
        }

        private static T getEnum<T>(IUpdateInfo info, Fields field)
        {
            var value = info.GetNewValue((int)field);
            // Enum.Parse accepts member names or numeric text, and numeric text outside the
            // defined members still parses to that value.
            return value == null ? default(T) : (T)Enum.Parse(typeof(T), value);
        }
    }
}
