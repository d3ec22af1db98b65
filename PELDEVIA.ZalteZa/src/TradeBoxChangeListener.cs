namespace PELDEVIA.ZalteZa
{
    using Model; using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Threading.Tasks; using System.Collections; using System.Globalization;

    /// <summary>
    /// Converts feed trade box changes into TradeBoxBasic models and forwards them to the provider
    /// as Add, Update, Delete or Snapshot.
    /// </summary>
    public class TradeBoxChangeListener : IOnChangeAllTBListener
    {
        /// <summary>
        /// Gets / sets the provider.
        /// </summary>
        private ZalteZa Provider { get; set; }

        public TradeBoxChangeListener(ZalteZa provider)
        {
            Provider = provider;
        }

        /// <summary>
        /// This method should contain all trade box update logic
        /// </summary>
        /// <param name="box">TradeBox</param>
        /// <param name="action">Action</param>
        public void OnTradeBoxChange(TradeBox box, string itemName, LSAction action)
        {
            try
            {
                #region Updating Trade box
                // The snapshot end goes on as Snapshot (all boxes loaded) and returns before the null
                // check, so the box passed with it is never converted or inserted.
                if (action == LSAction.SNAPSHOT)
                {
                    Provider.UpdateTradeBoxes(null, EAction.Snapshot);
                    return;
                }

                if (box == null)
                {
                    return;
                }

                // No return follows. The box is still converted below and passed on a second time
                // with Delete, unless its option type is unrecognised.
                if (action == LSAction.DELETE)
                {
                    Provider.UpdateTradeBoxes(new TradeBoxBasic { TradeBoxID = box.tradeBoxID }, EAction.Delete);
                }
                // info for active trade box
                var tradeBox = new TradeBoxBasic
                {
                    TradeBoxID = box.tradeBoxID,
                    OptionInstanceID = box.optionInstanceID,
                    AssetName = box.assetName,
                    Ticker = box.ticker,
                    BoundaryAbove = box.boundryAbove,
                    BoundaryBelow = box.boundryBelow,
                    Strike = box.strike,
                    PercentagePayout = box.returnRate,
                    Trend = EStrikeTrend.None,
                    Duration = box.duration != null ? TimeSpan.Parse(box.duration) : TimeSpan.Zero,
                    OpenTime = SyriNex.ApplicationContext.Current.Settings.CurrentTimeMode == CurrentTimeMode.ServerTime ?
                                box.openTime : TimeZone.CurrentTimeZone.ToLocalTime(box.openTime),
                    StopTime = SyriNex.ApplicationContext.Current.Settings.CurrentTimeMode == CurrentTimeMode.ServerTime ?
                                box.stopTime : TimeZone.CurrentTimeZone.ToLocalTime(box.stopTime),
                    ExpirationTime = SyriNex.ApplicationContext.Current.Settings.CurrentTimeMode == CurrentTimeMode.ServerTime ?
                                box.expirationTime : TimeZone.CurrentTimeZone.ToLocalTime(box.expirationTime),
                };

                // Prices are set only when both are present. The invariant culture makes "1.2345"
                // parse with a dot separator under any machine culture. Unparsable text throws and
                // drops the change.
                if (!string.IsNullOrEmpty(box.Bid) && !string.IsNullOrEmpty(box.Ask))
                {
                    tradeBox.HaveBidAndAskValues = true;
                    tradeBox.Ask = decimal.Parse(box.Ask, CultureInfo.InvariantCulture);
                    tradeBox.Bid = decimal.Parse(box.Bid, CultureInfo.InvariantCulture);
                }

                // Only null is skipped here. An empty PipSize string throws.
                if (box.PipSize != null)
                {
                    tradeBox.PipSize = Decimal.Parse(box.PipSize, CultureInfo.InvariantCulture);
                }

                switch (box.optionType)
                {
                    case "ChangingStrike":
                        tradeBox.TradeBoxType = ETradeBoxType.HighLow;
                        break;
                    case "CompositeHighLow":
                        tradeBox.TradeBoxType = ETradeBoxType.NewHighLow;
                        break;
                    case "RangeHighLow":
                        tradeBox.TradeBoxType = ETradeBoxType.RangeHighLow;
                        break;
                    case "OneTouchIntraDay":
                        tradeBox.TradeBoxType = ETradeBoxType.OneTouch;
                        break;
                    case "FixedPayoutHL":
                        tradeBox.TradeBoxType = ETradeBoxType.Spread;
                        break;
                    // An unrecognised option type drops the change silently, with no provider
                    // call.
                    default:
                        return;
                }

                // This overrides the type chosen above. FixedPayoutHL becomes
                // SpreadOOD and every other type becomes OnDemand. TimeSpan.Parse
                // throws on a null or malformed FixedDurationTime, which drops the whole change.
                // For example, "00:05:00" gives five minutes.
                if (box.ExpirationType == "FixedDuration") //fixed time
                {
                    tradeBox.TradeBoxType = (box.optionType == "FixedPayoutHL") ? ETradeBoxType.SpreadOOD : ETradeBoxType.OnDemand;
                    tradeBox.FixedDuration = TimeSpan.Parse(box.FixedDurationTime);
                }
                else
                {
                    tradeBox.DurationType = EDurationType.FixedExpiration;
                    tradeBox.FixedDuration = null;
                }

                // Unrecognised status strings map to Unknown rather than dropping the box.
                switch (box.status)
                {
                    case "Opened":
                        tradeBox.OptionStatus = EOptionStatus.Opened;
                        break;
                    case "Stopped":
                        tradeBox.OptionStatus = EOptionStatus.Stopped;
                        break;
                    case "Closed":
                        tradeBox.OptionStatus = EOptionStatus.Closed;
                        break;
                    case "Displayed":
                        tradeBox.OptionStatus = EOptionStatus.Displayed;
                        break;
                    case "Cancelled":
                        tradeBox.OptionStatus = EOptionStatus.Cancelled;
                        break;
                    case "Suspended":
                        tradeBox.OptionStatus = EOptionStatus.Suspended;
                        break;
                    case "Unknown":
                        tradeBox.OptionStatus = EOptionStatus.Unknown;
                        break;
                    default:
                        tradeBox.OptionStatus = EOptionStatus.Unknown;
                        break;
                }

                // assign category according to ZalreLio item name

                tradeBox.Category = ETradeBoxCategory.None;
                
                // Enum.Parse is case-sensitive. A configured page value that is not an
                // ETradeBoxCategory member name throws, and the change is lost. A null or unknown
                // item name keeps None.
                if ((itemName != null) && ZalreLioController.ConfigData.ZalreLioTradeBoxPages.ContainsKey(itemName))
                {
                    tradeBox.Category =
                        (ETradeBoxCategory)
                        Enum.Parse(typeof(ETradeBoxCategory),
                                   ZalreLioController.ConfigData.ZalreLioTradeBoxPages[itemName]);
                }


                // Any other trend value keeps the None set in the initializer.
                switch (box.trend)
                {
                    case TradeBox.StrikeTrend.NONE:
                        tradeBox.Trend = EStrikeTrend.None;
                        break;
                    case TradeBox.StrikeTrend.UP:
                        tradeBox.Trend = EStrikeTrend.Up;
                        break;
                    case TradeBox.StrikeTrend.DOWN:
                        tradeBox.Trend = EStrikeTrend.Down;
                        break;
                }

                EAction eAction = EAction.Update;
                switch (action)
                {
                    case LSAction.ADD:
                        eAction = EAction.Add;
                        break;
                    case LSAction.DELETE:
                        eAction = EAction.Delete;
                        break;
                    case LSAction.UPDATE:
                        eAction = EAction.Update;
                        break;
                    case LSAction.SNAPSHOT:
                        eAction = EAction.Snapshot;
                        break;
                    // RECOVER keeps the initial Update.
                    case LSAction.RECOVER:
                        break;
                    default:
                        eAction = EAction.Update;
                        break;
                }
                Provider.UpdateTradeBoxes(tradeBox, eAction);

                #endregion Updating Trade box
            }
            catch (Exception ex)
            {
                // Any parse or provider failure is logged and swallowed. That one change is lost,
                // but the exception never reaches the feed caller.
                ZalteZa.Logger.LogError(ex.Message, ex);
            }
        }

    }
}
