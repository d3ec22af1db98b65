/*
 * Receives trade action change notifications through the IOnChangeTAListener callback and turns
 * each non-null trade action into a TradeActionBasic. Each record goes to the ZalteZa provider
 * given to the constructor, through UpdateTradeActions. DELETE sends a record that carries only
 * the ID. Every other action except SNAPSHOT sends a fully populated record, whose direction and
 * box type two private helpers work out from the trading type and the option category. SNAPSHOT
 * notifications and null trade actions lead to no provider call. Any exception raised while
 * mapping or forwarding is logged and swallowed, so a record that cannot be mapped is dropped and
 * not passed back to the feed.
 */
using System;
using Model;
using SyriNex;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Turns feed notifications about trade actions into TradeActionBasic records and passes them
    /// to the ZalteZa provider.
    /// </summary>
    public class TradeActionsChangeListener : IOnChangeTAListener
    {
        /// <summary>
        /// Set once by the constructor and used for every forwarded record; the listener keeps no
        /// other state.
        /// </summary>
        private ZalteZa Provider { get; set; }
        public TradeActionsChangeListener(ZalteZa provider)
        {
            this.Provider = provider;
        }

        /// <summary>
        /// Runs once per feed notification and works only by side effect: at most one
        /// UpdateTradeActions call, with nothing returned or rethrown to the caller.
        /// </summary>
        public void OnTradeActionChange(TradeAction ta, LSAction action)
        {
            try
            {
                Model.EAction eAction;
                // SNAPSHOT is tested before the null check on ta, so it takes this branch even
                // when ta is null, and no record is built or forwarded for it.
                if (action == LSAction.SNAPSHOT)
                {
                    eAction = Model.EAction.Snapshot;
                }
                else if (ta != null)
                {
                    if (action == LSAction.DELETE)
                    {
                        // A delete needs only the ID to identify the record; every other field
                        // keeps its default value.
                        var atMinSyncTradeAction = new TradeActionBasic
                        {
                            TradeActionID = ta.tradeActionID,
                        };

                        Provider.UpdateTradeActions(atMinSyncTradeAction, Model.EAction.Delete);
                    }
                    else
                    {
                        // IncomeAmount is net of the stake: traderIncome 150 with moneyInvestment
                        // 100 gives 50. Missing lot values become 0. Expiration stays as received
                        // in ServerTime mode and is otherwise converted to local time.
                        var atMinSyncTradeAction = new TradeActionBasic
                        {
                            OptionInstanceID = ta.optionInstanceID,
                            Amount = ta.moneyInvestment,
                            AssetName = ta.assetName,
                            CanSell = ta.canSell,
                            ExpirationTime = ApplicationContext.Current.Settings.CurrentTimeMode == Model.CurrentTimeMode.ServerTime ? ta.expirationTime :  TimeZone.CurrentTimeZone.ToLocalTime(ta.expirationTime),
                            IncomeAmount = ta.traderIncome - ta.moneyInvestment,
                            LotAmount = ta.lotAmount == null ? 0 : ta.lotAmount.Value,
                            LotPremium = ta.lotPremium == null ? 0 : ta.lotPremium.Value,
                            InvestType = GetInvestType(ta),
                            ExpirationType = ta.expirationType,
                            OptionType = GetOptionType(ta.tradingType, ta.optionCategory),
                            SellPrice = ta.sellPrice,
                            MarketRate = ta.marketRate
                        };

                        // Status matching is exact and case-sensitive. Any other value, including
                        // null, is treated as Opened.
                        if (ta.status == "Closed")
                        {
                            atMinSyncTradeAction.Status = ETradeOpenStatus.Closed;
                        }
                        else if (ta.status == "Sold")
                        {
                            atMinSyncTradeAction.Status = ETradeOpenStatus.Sold;
                        }
                        else
                        {
                            atMinSyncTradeAction.Status = ETradeOpenStatus.Opened;
                        }

                        // These fields are set after the initializer. ClosingStrike takes the same
                        // ta.strike text that GetInvestType parses for Range trades.
                        atMinSyncTradeAction.TradeActionID = ta.tradeActionID;
                        atMinSyncTradeAction.ClosingStrike = ta.strike;
                        atMinSyncTradeAction.AdditionalStrike = ta.additionalStrike;
                        atMinSyncTradeAction.TradingStrike = ta.tradingStrike;
                        // TradingTime follows the same ServerTime or local rule as ExpirationTime, so
                        // both times shown for one trade agree.
                        atMinSyncTradeAction.TradingTime = ApplicationContext.Current.Settings.CurrentTimeMode == Model.CurrentTimeMode.ServerTime ? ta.tradingTime : TimeZone.CurrentTimeZone.ToLocalTime(ta.tradingTime);
                        atMinSyncTradeAction.ReturnRate = ta.returnRate;


                        // Every action other than UPDATE is forwarded as Add.
                        eAction = Model.EAction.Add;
                        switch (action)
                        {
                            case LSAction.ADD:
                                eAction = Model.EAction.Add;
                                break;
                            case LSAction.UPDATE:
                                eAction = Model.EAction.Update;
                                break;
                        }

                        // Status, strikes, trading time and return rate are all set before this
                        // call, so the provider receives the finished record.
                        Provider.UpdateTradeActions(atMinSyncTradeAction, eAction);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the helpers, from double.Parse or from the provider are logged
                // with their message and not rethrown, so only this notification is lost and later
                // ones still run.
                ZalteZa.Logger.LogError(e.Message, e);
            }
        }


        /// <summary>
        /// Always returns 0 and reads no state.
        /// </summary>
        public int getRelevatOptionInstanceID()
        {
            return 0;
        }

        /// <summary>
        /// Groups trading types by direction: the four call-like types give Up, the four put-like
        /// types give Down, and Range decides from its two strikes.
        /// </summary>
        private Model.EInvestType GetInvestType(TradeAction tradeAction)
        {
            switch (tradeAction.tradingType)
            {
                case TradeAction.TradeActionType.Call:
                case TradeAction.TradeActionType.OneTouchAbove:
                case TradeAction.TradeActionType.FixedStrikeCall:
                case TradeAction.TradeActionType.FixedPayoutCall:
                    return Model.EInvestType.Up;
                case TradeAction.TradeActionType.Put:
                case TradeAction.TradeActionType.OneTouchBelow:
                case TradeAction.TradeActionType.FixedStrikePut:
                case TradeAction.TradeActionType.FixedPayoutPut:
                    return Model.EInvestType.Down;
                case TradeAction.TradeActionType.Range:
                    // Range direction comes from the two strikes: additionalStrike 1.35 over
                    // strike 1.30 gives Up, and equal strikes give Down.
                    // double.Parse throws on null or non-numeric text.
                    if (double.Parse(tradeAction.additionalStrike, System.Globalization.CultureInfo.InvariantCulture) > double.Parse(tradeAction.strike, System.Globalization.CultureInfo.InvariantCulture))
                        return Model.EInvestType.Up;
                    else
                        return Model.EInvestType.Down;
                default:
                    // OnTradeActionChange catches this exception and logs it, so a trade with an
                    // unlisted type is not forwarded.
                    throw new Exception("The trade action type is not supported: " + tradeAction.tradingType);
            }
        }

        /// <summary>
        /// Picks the box type mainly from the trading type. The option category matters only for
        /// Put/Call and for the fixed payout pair.
        /// </summary>
        private Model.ETradeBoxType GetOptionType(TradeAction.TradeActionType tradeActionType, TradeAction.OptionCategory optionCategory)
        {
            switch (tradeActionType)
            {
                case TradeAction.TradeActionType.Put:
                case TradeAction.TradeActionType.Call:
                    // Example: a Call with category ChangingStrikeOOD gives OnDemand, while a Call
                    // in any other category gives HighLow.
                    if (optionCategory == TradeAction.OptionCategory.ChangingStrikeOOD)
                        return Model.ETradeBoxType.OnDemand;
                    else
                        return Model.ETradeBoxType.HighLow;
                case TradeAction.TradeActionType.FixedStrikePut:
                case TradeAction.TradeActionType.FixedStrikeCall:
                    return Model.ETradeBoxType.NewHighLow;
                case TradeAction.TradeActionType.OneTouchAbove:
                case TradeAction.TradeActionType.OneTouchBelow:
                    return Model.ETradeBoxType.OneTouch;
                case TradeAction.TradeActionType.Range:
                    return Model.ETradeBoxType.RangeHighLow;
                case TradeAction.TradeActionType.FixedPayoutCall:
                case TradeAction.TradeActionType.FixedPayoutPut:
                    // Only FixedPayoutHighLowODD switches the fixed payout types to SpreadOOD;
                    // every other category gives Spread.
                    if (optionCategory == TradeAction.OptionCategory.FixedPayoutHighLowODD)
                        return Model.ETradeBoxType.SpreadOOD;
                    else
                        return Model.ETradeBoxType.Spread;
                default:
                    // Both helpers accept the same nine trading types, and GetInvestType runs
                    // first in the initializer. So an unsupported type makes GetInvestType throw
                    // before this line is reached, and either exception ends in the same logged
                    // catch.
                    throw new Exception("The trade action type is not supported: " + tradeActionType);
            }
        }
    }
}
