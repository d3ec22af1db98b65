/*
 * Bindable state for one SoiId: strike, call and put prices, bid prices, ratios, whether each side
 * is enabled and which side is selected. Every setter except the SoiId auto-property calls
 * RaisePropertyChanged from Notifier, and only IsInitialized skips that call when the value is
 * unchanged. Disabling a side clears that side's selection, and SelectedPrice reads the selection
 * to pick CallPrice or PutPrice. Copy builds a detached twin, while Update overwrites this
 * instance in place from another through the setters, so existing bindings see each change.
 */
namespace Model.ClientModels
{
    public class SoiModel : Notifier
    {
        private bool isInitialized;
        private double strike;
        private double callPrice;
        private double putPrice;
        private double bidCallPrice;
        private double bidPutPrice;
        private bool highSelected;
        private bool callEnabled;
        private double callRatio;        
        private bool lowSelected;
        private double putRatio;
        private bool putEnabled;

        public int SoiId { get; set; }

        public bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }

            set
            {
                // Returning early keeps repeated assignments of the same value from raising
                // IsInitialized notifications; every other setter notifies on each assignment,
                // even when the value is unchanged.
                if (this.isInitialized == value)
                {
                    return;
                }

                this.isInitialized = value;
                this.RaisePropertyChanged("IsInitialized");
            }
        }

        public double Strike
        {
            get
            {
                return this.strike;
            }

            set
            {
                this.strike = value;
                this.RaisePropertyChanged("Strike");
            }
        }

        public bool CallEnabled
        {
            get
            {
                return this.callEnabled;
            }

            set
            {
                this.callEnabled = value;
                // Clearing goes through the HighSelected setter, so a HighSelected notification is
                // raised before the CallEnabled one; setting true leaves any existing selection as
                // it is.
                if (!this.callEnabled && this.HighSelected)
                {
                    this.HighSelected = false;
                }

                this.RaisePropertyChanged("CallEnabled");
            }
        }

        public double CallPrice
        {
            get
            {
                return this.callPrice;
            }

            set
            {
                this.callPrice = value;
                this.RaisePropertyChanged("CallPrice");
            }
        }

        public bool PutEnabled
        {
            get
            {
                return this.putEnabled;
            }

            set
            {
                this.putEnabled = value;
                // Mirrors CallEnabled: a false value clears LowSelected, and its notification
                // fires before PutEnabled's.
                if (!this.putEnabled && this.LowSelected)
                {
                    this.LowSelected = false;
                }

                this.RaisePropertyChanged("PutEnabled");
            }
        }

        public double PutPrice
        {
            get
            {
                return this.putPrice;
            }

            set
            {
                this.putPrice = value;
                this.RaisePropertyChanged("PutPrice");
            }
        }

        public double BidCallPrice
        {
            get
            {
                return this.bidCallPrice;
            }

            set
            {
                this.bidCallPrice = value;
                this.RaisePropertyChanged("BidCallPrice");
            }
        }

        public double BidPutPrice
        {
            get
            {
                return this.bidPutPrice;
            }

            set
            {
                this.bidPutPrice = value;
                this.RaisePropertyChanged("BidPutPrice");
            }
        }

        public bool HighSelected
        {
            get
            {
                return this.highSelected;
            }

            set
            {
                this.highSelected = value;
                this.RaisePropertyChanged("HighSelected");
            }
        }

        /// <summary>
        /// HighSelected is checked first, so when both flags are true the result is CallPrice; with
        /// neither set the result is 0. No setter raises a notification for SelectedPrice itself.
        /// </summary>
        public double SelectedPrice
        {
            get
            {
                if (this.HighSelected)
                {
                    return this.CallPrice;
                }

                if (this.LowSelected)
                {
                    return this.PutPrice;
                }

                return 0;
            }
        }

        public bool LowSelected
        {
            get
            {
                return this.lowSelected;
            }

            set
            {
                this.lowSelected = value;
                this.RaisePropertyChanged("LowSelected");
            }
        }

        public double CallRatio
        {
            get
            {
                return this.callRatio;
            }

            set
            {
                this.callRatio = value;
                this.RaisePropertyChanged("CallRatio");
            }
        }

        public double PutRatio
        {
            get
            {
                return this.putRatio;
            }

            set
            {
                this.putRatio = value;
                this.RaisePropertyChanged("PutRatio");
            }
        }        

        /// <summary>
        /// HighSelected and LowSelected are not copied, so the copy starts with both false, and
        /// CallEnabled and PutEnabled, set last, have no selection to clear.
        /// </summary>
        public SoiModel Copy()
        {
            return new SoiModel()
            {
                IsInitialized = this.IsInitialized,
                SoiId = this.SoiId,
                Strike = this.Strike,
                CallPrice = this.CallPrice,
                PutPrice = this.PutPrice,
                BidCallPrice = this.BidCallPrice,
                BidPutPrice = this.BidPutPrice,
                CallRatio = this.CallRatio,
                PutRatio = this.PutRatio,
                CallEnabled = this.CallEnabled,
                PutEnabled = this.PutEnabled
            };
        }

        /// <summary>
        /// Assigns through the setters, so each property notifies (SoiId never, IsInitialized only
        /// on change). Selection flags are left alone, except that a source with CallEnabled false
        /// clears a true HighSelected here, and likewise PutEnabled false clears LowSelected. A
        /// null soi throws NullReferenceException on the first read.
        /// </summary>
        public void Update(SoiModel soi)
        {
            this.IsInitialized = soi.IsInitialized;
            this.SoiId = soi.SoiId;
            this.Strike = soi.Strike;
            this.CallPrice = soi.CallPrice;
            this.PutPrice = soi.PutPrice;
            this.BidCallPrice = soi.BidCallPrice;
            this.BidPutPrice = soi.BidPutPrice;
            this.CallRatio = soi.CallRatio;
            this.PutRatio = soi.PutRatio;
            this.CallEnabled = soi.CallEnabled;
            this.PutEnabled = soi.PutEnabled;
        }
    }
}
