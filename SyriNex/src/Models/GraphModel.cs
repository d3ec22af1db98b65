using System;
using System.ComponentModel;
using Model;

namespace SyriNex.Models
{
    /// <summary>
    /// One graph of the main window: where it sits, the trade box it shows and how it draws it.
    /// Its candle width, drawing mode and asset are kept in the user's settings for the position.
    /// </summary>
    public class GraphModel : INotifyPropertyChanged
    {
        private readonly GraphSettings settings;
        private TradeBoxBasic tradeBox;
        private bool isMaximized;
        private double currentPayout;

        public GraphModel(EWindowViewMode graphLocation, GraphSettings settings)
        {
            GraphLocation = graphLocation;
            this.settings = settings;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public EWindowViewMode GraphLocation { get; private set; }

        /// <summary>
        /// When the current trade box was assigned; MinValue while none ever was.
        /// </summary>
        public DateTime InitTime { get; private set; }

        public TradeBoxBasic TradeBox
        {
            get { return tradeBox; }
            set
            {
                tradeBox = value;
                if (value != null)
                {
                    InitTime = DateTime.Now;
                    settings.AssetName = value.AssetName;
                    settings.TradeBoxType = value.TradeBoxType;
                }

                RaisePropertyChanged("TradeBox");
            }
        }

        /// <summary>
        /// The option instance of the trade box; 0 without one.
        /// </summary>
        public int OptionInstanceId
        {
            get { return tradeBox == null ? 0 : tradeBox.OptionInstanceID; }
        }

        public int CandleWidth
        {
            get { return settings.CandlesWidth; }
            set
            {
                settings.CandlesWidth = value;
                RaisePropertyChanged("CandleWidth");
            }
        }

        public bool IsMountainMode
        {
            get { return settings.IsMountainMode; }
            set
            {
                settings.IsMountainMode = value;
                RaisePropertyChanged("IsMountainMode");
            }
        }

        public bool IsMaximized
        {
            get { return isMaximized; }
            set
            {
                isMaximized = value;
                RaisePropertyChanged("IsMaximized");
            }
        }

        public double CurrentPayout
        {
            get { return currentPayout; }
            set
            {
                currentPayout = value;
                RaisePropertyChanged("CurrentPayout");
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
