/*
 * Holds one tradable option offer as a bindable model: asset, strike, boundaries, bid and ask,
 * status and timing, with PropertyChanged raised by most setters. For spread types the Strike
 * getter derives a midpoint from the two boundaries. SetDelta turns the boundary gap into the
 * DeltaAbove and DeltaBelow labels. CopyFrom refreshes an instance from another and then
 * recomputes the deltas. Setting OptionStatus also raises a change on Data, which returns the
 * object itself, so bindings to the whole object re-evaluate. The IEditableObject members only
 * toggle IsInEditMode.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace Model
{
    public class TradeBoxBasic : INotifyPropertyChanged, IEditableObject
    {
        public const string INACTIVE_OPTION_TEXT = "Not Active";

        public int TradeBoxID { get; set; }

        public int OptionInstanceID { get; set; }

        public string AssetName
        {
            // Spaces and hyphens are trimmed from both ends and the text is uppercased. Unlike the
            // trade model, a null name stays null here.
            get { return assetName != null ? assetName.Trim(new[] { ' ', '-' }).ToUpper() : assetName; }
            set { assetName = value == null ? null : value.Trim(new[] { ' ', '-' }).ToUpper(); }
        }

        public string Ticker { get; set; }

        private string _Strike;
        private EStrikeTrend _Trend;

        public int PercentagePayout { get; set; }

        private TimeSpan _Duration;

        private EOptionStatus _OptionStatus;

        public DateTime OpenTime { get; set; }

        public ETradeBoxCategory Category { get; set; }

        public DateTime StopTime { get; set; }

        private DateTime _ExpirationTime;

        public EDurationType DurationType { get; set; }

        public TimeSpan? FixedDuration { get; set; }

        private bool _IsFavorite;
        private string _BoundaryAbove;
        private string _BoundaryBelow;

        private ETradeBoxType _TradeBoxType;
        private decimal _PipSize;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public DateTime ExpirationTime
        {
            get { return _ExpirationTime; }
            set
            {
                _ExpirationTime = value;
                NotifyPropertyChanged("ExpirationTime");
            }
        }

        private Visibility visibility;
        private string assetName;

        public Visibility Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                NotifyPropertyChanged("Visibility");
            }
        }

        public ETradeBoxType TradeBoxType
        {
            get { return _TradeBoxType; }
            set
            {
                _TradeBoxType = value;
                NotifyPropertyChanged("TradeBoxType");
            }
        }

        public bool IsFavorite
        {
            get { return _IsFavorite; }
            set
            {
                _IsFavorite = value;
                NotifyPropertyChanged("IsFavorite");
            }
        }

        public string Strike
        {
            get
            {
                // For Spread and SpreadOOD the strike is the midpoint of the boundaries: 1.2 and
                // 1.1 give "1.15". The boundaries are parsed with the current culture and written
                // out with the invariant culture. If either boundary is missing or not numeric,
                // the stored strike is used.
                if (TradeBoxType == ETradeBoxType.Spread || TradeBoxType == ETradeBoxType.SpreadOOD)
                {
                    decimal boundaryAbove, boundaryBelow;
                    if (!decimal.TryParse(BoundaryAbove, out boundaryAbove))
                    {
                        return _Strike;
                    }
                    if (!decimal.TryParse(BoundaryBelow, out boundaryBelow))
                    {
                        return _Strike;
                    }

                    return ((boundaryAbove + boundaryBelow)/2).ToString(CultureInfo.InvariantCulture);
                }
                return _Strike;
            }
            set
            {
                _Strike = value;
                NotifyPropertyChanged("Strike");
            }
        }
        public string BoundaryAbove
        {
            get { return _BoundaryAbove; }
            set
            {
                // Setting a boundary raises no change for Strike, even though Strike is derived
                // from it on spread types.
                _BoundaryAbove = value;
                NotifyPropertyChanged("BoundaryAbove");
            }
        }
        public string BoundaryBelow
        {
            get { return _BoundaryBelow; }
            set
            {
                _BoundaryBelow = value;
                NotifyPropertyChanged("BoundaryBelow");
            }
        }

        public string DeltaAbove
        {
            get { return _DeltaAbove; }
            set
            {
                _DeltaAbove = value;
                NotifyPropertyChanged("DeltaAbove");
            }
        }
        public string DeltaBelow
        {
            get { return _DeltaBelow; }
            set
            {
                _DeltaBelow = value;
                NotifyPropertyChanged("DeltaBelow");
            }
        }

        public decimal PipSize
        {
            get { return _PipSize; }
            set
            {
                _PipSize = value;
                NotifyPropertyChanged("PipSize");
            }
        }

        public EStrikeTrend Trend
        {
            get { return _Trend; }
            set
            {
                _Trend = value;
                NotifyPropertyChanged("Trend");
            }
        }

        public TimeSpan Duration
        {
            get { return _Duration; }
            set
            {
                _Duration = value;
                NotifyPropertyChanged("Duration");
            }
        }

        public EOptionStatus OptionStatus
        {
            get { return _OptionStatus; }
            set
            {
                _OptionStatus = value;
                NotifyPropertyChanged("OptionStatus");
                // Also raises "Data", so any binding on the whole object is refreshed when the
                // status changes.
                NotifyPropertyChangedVisual();
            }
        }

        private decimal _Bid;
        public decimal Bid
        {
            get { return _Bid; }
            set
            {
                _Bid = value;
                NotifyPropertyChanged("Bid");
            }
        }

        private decimal _Ask;
        public decimal Ask
        {
            get { return _Ask; }
            set
            {
                _Ask = value;
                NotifyPropertyChanged("Ask");
            }
        }

        private bool _HaveBidAndAskValues;
        public bool HaveBidAndAskValues
        {
            get { return _HaveBidAndAskValues; }
            set
            {
                // Raises a notification only when the value actually changes, unlike most setters
                // here.
                if (value == _HaveBidAndAskValues)
                    return;

                _HaveBidAndAskValues = value;
                NotifyPropertyChanged("HaveBidAndAskValues");
            }
        }


        public bool IsAvailable()
        {
            // Closed still counts as available here. IsAvailableNotClosed below excludes it as
            // well.
            return OptionStatus != EOptionStatus.Cancelled && OptionStatus != EOptionStatus.Suspended &&
                   OptionStatus != EOptionStatus.Unknown;
        }

        public bool IsAvailableNotClosed()
        {
            return OptionStatus != EOptionStatus.Cancelled && OptionStatus != EOptionStatus.Suspended &&
                   OptionStatus != EOptionStatus.Unknown && OptionStatus != EOptionStatus.Closed;
        }


        private string _Delta;
        private string _DeltaAbove;
        private string _DeltaBelow;

        public void SetDelta()
        {
            // A missing or non-numeric value leaves the delta empty, so the results read "+" and "-".
            decimal boundaryAbove, boundaryBelow;
            // The Strike check goes through the getter, but only the boundary fields are parsed
            // for the delta.
            if (BoundaryAbove == null || BoundaryBelow == null || Strike == null
                || !decimal.TryParse(_BoundaryAbove, out boundaryAbove)
                || !decimal.TryParse(_BoundaryBelow, out boundaryBelow))
            {
                _Delta = string.Empty;
            }
            else if (_PipSize == 0)
            {
                _Delta = string.Format("{0:0.00}", ((boundaryAbove - boundaryBelow) / 2));
            }
            else
            {
                // The delta is half the boundary gap expressed in pips: 1.2050 and 1.2000 with
                // PipSize 0.0001 give 25, shown as "25.00". A PipSize of zero keeps the raw
                // half-gap instead, avoiding a division by zero. The format uses the current
                // culture.
                _Delta = string.Format("{0:0.00}", ((boundaryAbove - boundaryBelow) / 2 / _PipSize));

            }
            // Written through the setters so both labels raise PropertyChanged.
            DeltaAbove = "+" + _Delta;
            DeltaBelow = "-" + _Delta;
        }




        public void CopyFrom(TradeBoxBasic tradeBox)
        {
            TradeBoxID = tradeBox.TradeBoxID;
            OptionInstanceID = tradeBox.OptionInstanceID;
            AssetName = tradeBox.AssetName;
            Ticker = tradeBox.Ticker;
            Trend = tradeBox.Trend;
            PercentagePayout = tradeBox.PercentagePayout;
            OptionStatus = tradeBox.OptionStatus;
            OpenTime = tradeBox.OpenTime;
            Category = tradeBox.Category;
            StopTime = tradeBox.StopTime;
            ExpirationTime = tradeBox.ExpirationTime;
            DurationType = tradeBox.DurationType;
            FixedDuration = tradeBox.FixedDuration;
            // TradeBoxType and the boundaries are copied before Strike. For spreads, the source
            // Strike getter returns the computed midpoint, so the stored strike receives that
            // midpoint.
            TradeBoxType = tradeBox.TradeBoxType;
            BoundaryAbove = tradeBox.BoundaryAbove;
            BoundaryBelow = tradeBox.BoundaryBelow;
            Strike = tradeBox.Strike;
            IsFavorite = tradeBox.IsFavorite;
            PipSize = tradeBox.PipSize;
            Duration = tradeBox.Duration;
            Ask = tradeBox.Ask;
            Bid = tradeBox.Bid;
            HaveBidAndAskValues = tradeBox.HaveBidAndAskValues;
            // The deltas are not copied. They are recomputed from the copied boundaries and
            // PipSize, so that both values are already in place when this runs.
            SetDelta();
        }

        private bool isInEditMode;

        public TradeBoxBasic Data
        {
            // Returns the object itself, so raising "Data" makes bindings on this path pick up
            // every change at once.
            get { return this; }
        }
        public void NotifyPropertyChangedVisual()
        {
            NotifyPropertyChanged("Data");
        }
        public bool IsInEditMode
        {
            get { return isInEditMode; }
            private set
            {
                if (isInEditMode != value)
                {
                    isInEditMode = value;
                    NotifyPropertyChanged("IsInEditMode");
                }
            }
        }

        /// <summary>
        /// Only the edit flag changes. No snapshot is kept, so CancelEdit leaves any edited values
        /// in place.
        /// </summary>
        public void BeginEdit()
        {
            IsInEditMode = true;
        }

        public void CancelEdit()
        {
            IsInEditMode = false;
        }

        public void EndEdit()
        {
            IsInEditMode = false;
        }
    }
}
