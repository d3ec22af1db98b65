/*
 * Holds one trade as a bindable model that raises PropertyChanged so views can follow its state.
 * Setters store the value and also announce derived values such as FloatingPl, SellPayout and
 * OptionPlaying, since those are computed on each read. UpdateExpirationTimer is called with the
 * current time and a millisecond offset to refresh the remaining time, and it moves an opened
 * trade to Closed once the time runs out. Status changes also set CanSell and IsVisible. CopyFrom
 * refreshes an existing instance from another one through the setters, so listeners are notified.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Model
{
    public class TradeActionBasic : INotifyPropertyChanged
    {
        /// <summary>
        /// The public underscore fields back the properties below, and writing them directly raises
        /// no PropertyChanged.
        /// </summary>
        public int _TradeActionID;

        /// <summary>
        /// A trade counts as expiring (IsExpiring) when less than this much time remains.
        /// </summary>
        private static readonly TimeSpan ExpiringTime = TimeSpan.FromSeconds(30);

        public string _AssetName;

        public ETradeBoxType _OptionType;

        public ETradeOpenStatus _Status;
        public string _TradingStrike;
        public string _ClosingStrike;
        public string _AdditionalStrike;
        public EInvestType _InvestType;

        public DateTime _TradingTime;

        public DateTime _ExpirationTime;
        public EMPExpirationType _ExpirationType;

        public double _Amount;
        public double _IncomeAmount;

        public int _LotAmount;

        public double _LotPremium;

        public bool _CanSell;
        public bool _SellInProgress;
        public double _SellPrice;
        public double _ReturnRate;

        public int _OptionInstanceID;

        public TimeSpan optionPlaying;
        /// <summary>
        /// Null while the trade is not opened, as set by UpdateExpirationTimer; otherwise it holds
        /// the remaining time, clamped at zero.
        /// </summary>
        private TimeSpan? _expiration;

        public bool _IsSellFailed;
        public bool _IsSellSuccess;
        private double _LotSize;
        public decimal timeRemainingInPercents { get; set; }

        public bool isVisible = true;
        private string _MarketRate;
        private DateTime _OptionInstanceOpenTime;

        /// <summary>
        /// Only even indexes 0 to 22 are filled, one for each pair of UTC hours, and SerialNumber
        /// reads only those indexes.
        /// </summary>
        private readonly int[] serialNumbers = new int[100];

        public TradeActionBasic()
        {
            // Index i*2 receives i+2, wrapping past 12: i=0 puts 2 at index 0, i=10 puts 12 at
            // index 20, and i=11 puts 1 at index 22.
            for (int i = 0; i < 12; ++i)
            {
                serialNumbers[i * 2] = i + 2 <= 12 ? i + 2 : (i + 2) - 12;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public int TradeActionID
        {
            get { return _TradeActionID; }
            set
            {
                _TradeActionID = value;
                NotifyPropertyChanged("TradeActionID");
            }
        }

        public string AssetName
        {
            get
            {
                // Spaces and hyphens are trimmed from both ends only and the text is uppercased,
                // so " eur-usd- " reads "EUR-USD". A null name reads as an empty string.
                return _AssetName != null ? _AssetName.Trim(new[] { ' ', '-' }).ToUpper() : string.Empty;
            }
            set
            {
                _AssetName = value == null ? null : value.Trim(new[] { ' ', '-' }).ToUpper();
                NotifyPropertyChanged("AssetName");
            }
        }

        public string MarketRate
        {
            get { return _MarketRate; }
            set
            {
                _MarketRate = value;
                NotifyPropertyChanged("MarketRate");
            }
        }

        public string SerialNumber
        {
            get
            {
                // An odd UTC hour is rounded down to the even index before it, so an open time of
                // 13:xx or 12:xx UTC both read index 12 and give "#8".
                return "#" + serialNumbers[OptionInstanceOpenTime.ToUniversalTime().Hour % 2 == 0
                ? OptionInstanceOpenTime.ToUniversalTime().Hour
                : OptionInstanceOpenTime.ToUniversalTime().Hour - 1];
            }
        }

        public string BoundaryAbove
        {
            get
            {
                // decimal.Parse uses the current culture and throws FormatException on non-numeric
                // strike text.
                if (AdditionalStrike == null || AdditionalStrike == null || TradingStrike == null)
                {
                    return string.Empty;
                }
                // The additional strike is chosen only when it is positive and above the trading
                // strike. Otherwise the trading strike is the upper boundary.
                return decimal.Parse(AdditionalStrike) > 0 && decimal.Parse(AdditionalStrike) > decimal.Parse(TradingStrike)
                ? AdditionalStrike : TradingStrike;
            }
        }

        public string FloatingPl
        {
            get
            {
                // Formatted with the invariant culture: SellPrice 2.5, LotPremium 1.5 and
                // LotAmount 10 give "10".
                return ((SellPrice - LotPremium) * LotAmount).ToString(CultureInfo.InvariantCulture);
            }
        }

        public string BoundaryBelow
        {
            get
            {
                if (AdditionalStrike == null || AdditionalStrike == null || TradingStrike == null)
                {
                    return string.Empty;
                }
                // Mirrors BoundaryAbove: the additional strike is chosen only when it is positive
                // and below the trading strike.
                return decimal.Parse(AdditionalStrike) > 0 && decimal.Parse(AdditionalStrike) < decimal.Parse(TradingStrike)
                ? AdditionalStrike : TradingStrike;
            }
        }

        public ETradeBoxType OptionType
        {
            get { return _OptionType; }
            set
            {
                _OptionType = value;
                NotifyPropertyChanged("OptionType");
            }
        }

        public ETradeOpenStatus Status
        {
            get { return _Status; }
            set
            {
                _Status = value;
                // Sold clears CanSell. Sold or Closed also hides the trade. Any other status
                // leaves both flags as they were, so setting it does not make a hidden trade
                // visible again.
                if (value == ETradeOpenStatus.Sold)
                {
                    CanSell = false;
                }
                if(value == ETradeOpenStatus.Sold || value == ETradeOpenStatus.Closed)
                {
                    IsVisible = false;
                }
                NotifyPropertyChanged("Status");
                NotifyPropertyChanged("IsVisible");
            }
        }

        public string TradingStrike
        {
            get { return _TradingStrike; }
            set
            {
                _TradingStrike = value;
                NotifyPropertyChanged("TradingStrike");
            }
        }

        public string ClosingStrike
        {
            get { return _ClosingStrike; }
            set
            {
                _ClosingStrike = value;
                NotifyPropertyChanged("ClosingStrike");
            }
        }

        public string AdditionalStrike
        {
            get { return _AdditionalStrike; }
            set
            {
                _AdditionalStrike = value;
                NotifyPropertyChanged("AdditionalStrike");
            }
        }

        public EInvestType InvestType
        {
            get { return _InvestType; }
            set
            {
                _InvestType = value;
                NotifyPropertyChanged("InvestType");
            }
        }

        public DateTime TradingTime
        {
            get { return _TradingTime; }
            set
            {
                _TradingTime = value;
                NotifyPropertyChanged("TradingTime");
                NotifyPropertyChanged("OptionPlaying");
            }
        }

        public DateTime OptionInstanceOpenTime
        {
            get { return _OptionInstanceOpenTime; }
            set
            {
                _OptionInstanceOpenTime = value;
                NotifyPropertyChanged("OptionInstanceOpenTime");
            }
        }

        public TimeSpan OptionPlaying
        {
            get
            {
                // Computed as the whole span from trade to expiry. The setter stores into
                // optionPlaying, which this getter does not read.
                return ExpirationTime - TradingTime;
            }
            set
            {
                optionPlaying = value;
                NotifyPropertyChanged("OptionPlaying");
                NotifyPropertyChanged("TimeRemainingInPercents");
            }
        }

        public decimal TimeRemainingInPercents
        {
            get
            {
                // Remaining time as a share of the whole span: a trade placed at 10:00 that
                // expires at 10:05, with one minute left, gives 60/300*100 = 20. A non-zero
                // Expiration with ExpirationTime equal to TradingTime makes the decimal division
                // throw.
                return Expiration == null || Expiration == TimeSpan.Zero
                    ? 0
                    : Expiration.Value.Ticks / (decimal)OptionPlaying.Ticks * 100;
            }
            set
            {
                timeRemainingInPercents = value;
                NotifyPropertyChanged("TimeRemainingInPercents");
            }
        }

        public DateTime ExpirationTime
        {
            get { return _ExpirationTime; }
            set
            {
                _ExpirationTime = value;
                NotifyPropertyChanged("ExpirationTime");
                NotifyPropertyChanged("OptionPlaying");
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                NotifyPropertyChanged("IsVisible");
            }
        }

        public EMPExpirationType ExpirationType
        {
            get { return _ExpirationType; }
            set { _ExpirationType = value; }
        }

        public TimeSpan? Expiration
        {
            get { return _expiration; }
            set
            {
                _expiration = value;
                NotifyPropertyChanged("Expiration");
                NotifyPropertyChanged("TimeRemainingInPercents");
            }
        }

        public bool IsExpiring
        {
            // A null Expiration, as on a trade that is not opened, never counts as expiring.
            get { return Expiration.HasValue && Expiration < ExpiringTime; }
        }

        public double Amount
        {
            get
            {
                return _Amount;
            }
            set
            {
                _Amount = value;
                NotifyPropertyChanged("Amount");
                NotifyPropertyChanged("SellPayout");
                NotifyPropertyChanged("SellReturnRate");
                NotifyPropertyChanged("IncomeAmountPlusInvestment");
            }
        }

        public int LotAmount
        {
            get { return _LotAmount; }
            set
            {
                _LotAmount = value;
                NotifyPropertyChanged("LotAmount");
                NotifyPropertyChanged("Amount");
                NotifyPropertyChanged("FloatingPl");
            }
        }

        public double LotPremium
        {
            get { return _LotPremium; }
            set
            {
                _LotPremium = value;
                NotifyPropertyChanged("LotPremium");
                NotifyPropertyChanged("Amount");
                NotifyPropertyChanged("FloatingPl");
            }
        }

        public double LotSize
        {
            get { return _LotSize; }
            set
            {
                _LotSize = value;
                NotifyPropertyChanged("LotSize");
            }
        }

        public double IncomeAmount
        {
            get
            {
                return _IncomeAmount;
            }
            set
            {
                _IncomeAmount = value;
                NotifyPropertyChanged("IncomeAmount");
                NotifyPropertyChanged("IncomeAmountPlusInvestment");
            }
        }

        public double IncomeAmountPlusInvestment
        {
            get { return _IncomeAmount + _Amount; }
        }

        public int OptionInstanceID
        {
            get { return _OptionInstanceID; }
            set
            {
                _OptionInstanceID = value;
                NotifyPropertyChanged("OptionInstanceID");
            }
        }

        public bool CanSell
        {
            get
            {
                return _CanSell;
            }
            set
            {
                _CanSell = value;
                NotifyPropertyChanged("CanSell");
            }
        }

        public bool SellInProgress
        {
            get
            {
                return _SellInProgress;
            }
            set
            {
                _SellInProgress = value;
                NotifyPropertyChanged("SellInProgress");
            }
        }

        public bool IsSellFailed
        {
            get { return _IsSellFailed; }
            set
            {
                _IsSellFailed = value;
                NotifyPropertyChanged("IsSellFailed");
            }
        }

        public bool IsSellSuccess
        {
            get { return _IsSellSuccess; }
            set
            {
                _IsSellSuccess = value;
                NotifyPropertyChanged("IsSellSuccess");
            }
        }


        public double SellPrice
        {
            get { return _SellPrice; }
            set
            {
                _SellPrice = value;
                NotifyPropertyChanged("SellPrice");
                NotifyPropertyChanged("SellPayout");
                NotifyPropertyChanged("SellReturnRate");
                NotifyPropertyChanged("FloatingPl");
            }
        }

        public double ReturnRate
        {
            get { return _ReturnRate; }
            set
            {
                _ReturnRate = value;
                NotifyPropertyChanged("ReturnRate");
            }
        }

        public double SellPayout
        {
            get
            {
                // With no positive lot amount, the sell price itself is taken as the payout.
                return LotAmount > 0 ? SellPrice * LotAmount : SellPrice;
            }
        }

        public string SellReturnRate
        {
            get
            {
                // Gives the payout as a percentage of Amount: SellPrice 12, LotAmount 10 and
                // Amount 100 give 120. An Amount of zero gives an infinite or NaN ratio.
                double ratio = LotAmount > 0 ? 100 * (SellPrice * LotAmount / (double) Amount) : 100 * (SellPrice / (double) Amount);
                // The interpolated "f2" format uses the current culture, so the decimal separator
                // can vary, unlike FloatingPl.
                return $"{ratio:f2}";
            }
        }

        public void UpdateExpirationTimer(DateTime currentTime, long offsetMiliseconds)
        {
            // For a trade that is not opened, the field is cleared directly without the setter.
            // The notifications at the end of the method still tell listeners about it.
            if (Status != ETradeOpenStatus.Opened)
            {
                _expiration = null;
            }
            else
            {
                // The offset moves the supplied clock, for example to match server time: a current
                // time of 12:00:00 with offset 5000 gives 12:00:05. Against an expiry of 12:00:30
                // that leaves 25 seconds, so IsExpiring becomes true.
                var now = currentTime.AddMilliseconds(offsetMiliseconds);
                Expiration = now > ExpirationTime ? TimeSpan.Zero : (ExpirationTime - now);

                // Reaching zero closes the trade through the Status setter, which also sets
                // IsVisible to false. Later calls then take the not-opened branch.
                if (Expiration == TimeSpan.Zero)
                {
                    Status = ETradeOpenStatus.Closed;
                }
            }

            // Raised on both branches so bindings refresh even when only the field was cleared
            // above. IsExpiring has no setter of its own to raise it.
            NotifyPropertyChanged("Expiration");
            NotifyPropertyChanged("TimeRemainingInPercents");
            NotifyPropertyChanged("IsExpiring");
        }

        /// <summary>
        /// Copies only the members listed here, through their setters. TradingStrike,
        /// AdditionalStrike, LotAmount, LotPremium, Expiration and the sell-progress flags keep
        /// their current values.
        /// </summary>
        public void CopyFrom(TradeActionBasic tradeAction)
        {
            TradeActionID = tradeAction.TradeActionID;
            // The source getter already returns normalised text, and the setter normalises it
            // again, which leaves it unchanged.
            AssetName = tradeAction.AssetName;
            OptionType = tradeAction.OptionType;
            // Status is copied before CanSell, so the copied CanSell overrides the false value
            // that a Sold status sets.
            Status = tradeAction.Status;
            ClosingStrike = tradeAction.ClosingStrike;
            InvestType = tradeAction.InvestType;
            TradingTime = tradeAction.TradingTime;
            ExpirationTime = tradeAction.ExpirationTime;
            Amount = tradeAction.Amount;
            IncomeAmount = tradeAction.IncomeAmount;
            CanSell = tradeAction.CanSell;
            SellPrice = tradeAction.SellPrice;
            ReturnRate = tradeAction.ReturnRate;
            OptionInstanceID = tradeAction.OptionInstanceID;
            LotSize = tradeAction.LotSize;
        }
    }
}
