/*
 * Login reply that holds the session and trader ids, provider and currency details, investment
 * limits, service URLs, polling intervals, default graph layout, and update, plugin and signal
 * settings, together with ResponseData's error code and message. The factories mark the outcome
 * through that code: GeneralSuccess carries 0 with an empty message, and GeneralError carries -1.
 * The constructors differ only in which base values and ids they set.
 */
using System;
using System.Collections.Generic;

namespace Model.Responses
{
    public class LoginResponse : ResponseData
    {
        public Guid ProviderId { get; set; }
        public int OperatorExternalId { get; set; }
        public EProviderMode ProviderMode { get; set; }
        public string SessionID { get; set; }
        public string TraderID { get; set; }
        public string TraderFirstName { get; set; }
        public string TraderLastName { get; set; }
        public int CurrencyID { get; set; }
        public string CurrencySymbol { get; set; }
        public string CurrencyText { get; set; }
        public double LotAmount { get; set; }
        public int MaxInvestmentAmount { get; set; }
        public int MinInvestmentAmount { get; set; }
        public int InvestmentIntervalAmount { get; set; }
        public string RssUrl { get; set; }
        public string GoogleAnalyticsAccount { get; set; }
        public string GoogleAnalyticsDomain { get; set; }
        public string TrackerBirdCallhomeURL { get; set; }
        public string TrackerBirdProductId { get; set; }
        public string MarketingAPIUrl { get; set; }
        public int GetBalanceIntervalSeconds { get; set; }
        public int GetVipIntervalSeconds { get; set; }
        public List<AssetsGraphLocation> DefaultAssetsGraphLocations { get; set; }
        public ProviderConfigurationData ProviderConfigurationData { get; set; }
        public ApplicationUpdateInfo UpdateInfo { get; set; }
        public int HistoryPageSize { get; set; }
        public List<PluginData> PluginsConfiguration { get; set; }
        public List<SignalProviderInfo> SignalProviders { get; set; }
        public int SignalSubscriptionExpirationDays { get; set; }
        public Dictionary<int, string> OperatorConfigs { get; set; }
        public string TimeSyncURL { get; set; }
    /// <summary>
    /// Builds a new instance on every read, so changing the result does not affect later reads.
    /// </summary>
    public static LoginResponse GeneralSuccess
        {
            get { return new LoginResponse(0, string.Empty); }
        }

        /// <summary>
        /// Also built fresh on each read; code -1 matches the general error value used by
        /// GetBalanceResponse and the error enums.
        /// </summary>
        public static LoginResponse GeneralError
        {
            get { return new LoginResponse(-1, "General Error"); }
        }

        /// <summary>
        /// Every constructor sets ProviderConfigurationData to a new ZalreLioConfigurationData so
        /// it starts non-null; lists and dictionaries start null.
        /// </summary>
        public LoginResponse()
        {
            ProviderConfigurationData = new ZalreLioConfigurationData();
        }

        /// <summary>
        /// Sets only the error code and message; the session and trader ids remain null.
        /// </summary>
        public LoginResponse(int errCode, string errMessage)
            : base(errCode, errMessage)
        {
            ProviderConfigurationData = new ZalreLioConfigurationData();
        }

        /// <summary>
        /// Success shape with code 0, an empty message and the session and trader ids filled in;
        /// other fields keep their defaults, for example intervals at 0.
        /// </summary>
        public LoginResponse(string sessionID, string traderID)
            : base(0, string.Empty)
        {
            ProviderConfigurationData = new ZalreLioConfigurationData();
            SessionID = sessionID;
            TraderID = traderID;
        }
    }
}
