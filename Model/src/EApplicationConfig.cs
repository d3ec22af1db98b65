namespace Model
{
    /// <summary>
    /// Numeric server configuration keys; explicit values break the implicit sequence, so each
    /// member's number must be kept when editing.
    /// </summary>
    public enum EApplicationConfig
    {
        /// <summary>
        /// Indicated as position 1 .
        /// </summary>
        LeftUpperDefaultAssetName = 1,
        /// <summary>
        /// Indicated as position 2 .
        /// </summary>
        RightUpperDefaultAssetName,
        /// <summary>
        /// Indicated as position 3
        /// </summary>
        LeftLowerDefaultAssetName,
        /// <summary>
        /// Indicated as position 4
        /// </summary>
        RightLowerDefaultAssetName,
        /// <summary>
        /// Continues from 4, so this is 5.
        /// </summary>
        CandlesHistoryServerUrl,
        IsCandlesHistoryFetchEnabled,
        CandleWidths,
        CandleWidthNames,
        DefaultCandleWidth,
        NumberOfCandlesOnGraph,
        ProviderServerUrl,
        ProviderOperatorName,
        /// <summary>
        /// 21, while ProviderSecretKey restarts at 13 and the next members follow from 13.
        /// </summary>
        ProviderOperatorId = 21,
        ProviderSecretKey = 13,
        ProviderVersion,
        AppUpdateEnabled,
        AppUpdateVersion,
        AppUpdateUrl,
        /// <summary>
        /// Keys from 1040 onward share range with EZalteZaConfigs, so values must stay
        /// distinct between them.
        /// </summary>
        AppUpdateSuggestionFrequencyInMinutes = 1040,
        VersionsDontIncludeUpdate = 1053,
        /// <summary>
        /// Restarts at 18; the next two members take 19 and 20.
        /// </summary>
        RssUrl = 18,
        GoogleAnalyticsAccount,
        GoogleAnalyticsDomain,
        /// <summary>
        /// 22; the following members count on from here.
        /// </summary>
        MarketingAPIUrl = 22,
        MarketingAPISecretKey,
        HistoryPageSize,
        SignalSubscriptionExpirationAlert,
    /// <summary>
    /// Configuration for GetBalance intervals
    /// </summary>
        GetBalanceIntervalSeconds,
    /// <summary>
    /// Configuration for GetVip intervals
    /// </summary>
        GetVipIntervalSeconds,
        ProviderMode
    }
}
