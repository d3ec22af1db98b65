using System.Collections.Generic;
using System.Linq;

namespace Model
{
    /// <summary>
    /// ZalteZa configuration data
    /// </summary>
    public class ZalreLioConfigurationData : ProviderConfigurationData
    {
        #region LightStreamer-specific data
        /// <summary>
        /// ZalreLio LightStreamer base url
        /// </summary>
        public string ZalreLioLightStreamerUrl { get; set; } // mplsurl
        /// <summary>
        /// ZalreLio LightStreamer adapter
        /// </summary>
        public string ZalreLioLightStreamerAdapter { get; set; } // mplsa
        /// <summary>
        /// ZalreLio LightStreamer quotes adapter 
        /// </summary>
        public string ZalreLioLightStreamerQuotesAdapter { get; set; } // mplsqa
        /// <summary>
        /// Mapping of fields for TradeBox on different pages of application from TD app
        /// </summary>
        public Dictionary<string, string> ZalreLioTradeBoxPages { get; set; } // mptbp

        /// <summary>
        /// TradeBox LightStreamer fields
        /// </summary>
        public string ZalreLioTradeBoxFields { get; set; } // mptbf
        /// <summary>
        /// LightStreamer fields for TradeActions
        /// </summary>
        public string ZalreLioTradeActionsFields { get; set; } // mptaf
        /// <summary>
        /// LightStreamer DB schema for option instance group
        /// </summary>
        public string ZalreLioOptionInstanceSchema { get; set; } // mpois
        /// <summary>
        /// LightStreamer trade actions prefix for proper schema
        /// </summary>
        public string ZalreLioTradeActionsGroupPrefix { get; set; } // mptagp
        /// <summary>
        /// LightStreamer TradeBox info schema fields
        /// </summary>
        public string ZalreLioSoiSchema { get; set; } // mpsois
        /// <summary>
        /// LightStreamer DB schema for TradeBox instance fields
        /// </summary>
        public string ZalreLioSoiDSSchema { get; set; } // mpsoids
        /// <summary>
        /// LightStreamer asset mapping (instrument, category, extId, inAssetName, price accuracy, scale, shortName, type)
        /// </summary>
        public string ZalreLioSoiSpecificSchema { get; set; } // mp-instr-spec
        #endregion
    }
}
