using System.Collections.Generic;

namespace Model
{
    /// <summary>
    /// Provider configuration data
    /// </summary>
    public class ProviderConfigurationData
    {
        /// <summary>
        /// Provider Url
        /// (not configurable)
        /// </summary>
        public string ProviderUrl { get; set; } // ProviderUrl

        /// <summary>
        /// Candles history fetch enabled
        /// </summary>
        public bool IsCandlesHistoryFetchEnabled { get; set; } // adsn - Asset Data Server Enable
        /// <summary>
        /// Candle widths in seconds
        /// Key - seconds in candle
        /// Value - width visualisation
        /// </summary>
        public Dictionary<int, string> CandleWidths { get; set; } // cw
        /// <summary>
        /// Candle width chosen by default
        /// </summary>
        public int DefaultCandleWidth { get; set; } // defcw
        /// <summary>
        /// Number of candles appearing on the graphs (widgets)
        /// </summary>
        public int NumberOfCandlesOnGraph { get; set; } // noc
        /// <summary>
        /// Asset data (candles history) server URL
        /// </summary>
        public string CandlesHistoryServerUrl { get; set; } // asdsu

        /// <summary>
        /// Show bonus tab flag
        /// </summary>
        public bool IsShowBonus { get; set; } // shbt
        /// <summary>
        /// Show porfolio tab flag
        /// </summary>
        public bool IsShowVIP { get; set; } // shvtp
        /// <summary>
        /// Go live URL
        /// </summary>
        public string GoLiveUrl { get; set; } // GLURL
        /// <summary>
        /// Wallet URL
        /// </summary>
        public string WalletUrl { get; set; } // wu

        /// <summary>
        /// Languages supported by init server, not applicable
        /// </summary>
        public string[] Languages { get; set; } // langs
        /// <summary>
        /// Blocked asses not to be shown in app
        /// </summary>
        public string[] BlockedAssets { get; set; } // badi
        /// <summary>
        /// Timeouts to load web
        /// </summary>
        public int Timeouts { get; set; } // timeouts

        /// <summary>
        /// Use multioption mode
        /// </summary>
        public bool UseMultiOptionMode { get; set; } // umom
        /// <summary>
        /// Demo popup interval in seconds
        /// </summary>
        public int DemoPopupInterval { get; set; } // dpi
        /// <summary>
        /// Payout display mode (amount or %)
        /// </summary>
        public int PayoutDisplayMode { get; set; } // payoutmode
        /// <summary>
        /// List of tabs to show in app
        /// </summary>
        public string[] OptionTabsList { get; set; } // otlist
        /// <summary>
        /// Mapping of tabs for MultiOption mode
        /// </summary>
        public string[] MpOptionCategoriesList { get; set; } // mpotlist

        /// <summary>
        /// Key/value string pairs read from the server under the "mappings" field.
        /// </summary>
        public Dictionary<string, string> Mappings { get; set; } // mappings

        /// <summary>
        /// Number of attempts to restore connection before trying to fall back to another server
        /// </summary>
        public int MaxReconnectionAttempts { get; set; } // irt
        /// <summary>
        /// Number of attemps to subscribe to lightstreamer data table before trying to fall back to another server
        /// </summary>
        public int MaxTableSubscribesAttempts { get; set; } // itt
        /// <summary>
        /// Delay in millis before fall back reconnection attemps
        /// </summary>
        public int DelayBetweenReconnectionsMillis { get; set; } // itf
    }

}
