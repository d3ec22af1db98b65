/*
 * Numeric configuration keys that start at 1000 and count up by one, except where a value is
 * pinned, so each key maps to a fixed integer.
 */
namespace Model
{
    public enum EZalteZaConfigs
    {
        //Streamer
        MPLightStreamerUrl = 1000,
        MPLightStreamerAdapter,
        MPLightStreamerQuotesAdapter,

        //TradeBox
        MPTradeBoxPages,
        MPTradeBoxPagesCategories,
        MPTradeBoxFields,

        MPTradeActionsFields,
        MPOptionInstanceSchema,
        MPTradeActionsGroupPrefix,
        MPIsShowBonus,
        MPIsShowVIP,

        MPSoiSchema,
        MPSoiDSSchema,
        MPSoiSpecificSchema,

        MPDemoProviderId,
        MPDemoAccountUserName,
        MPDemoAccountPassword,

        MPGoLiveUrl,
        MPWalletUrl,

        Languages,

        BlockedAssets,
        MPTimeouts,

        MPUseMultiOptionMode,
        MPDemoPopupInterval,

        MPQuickDemoCurrency,
        /// <summary>
        /// Pinned to 1026, which leaves 1025 without a member; the next two keys are 1027 and 1028.
        /// </summary>
        MPPayoutDisplayMode = 1026,

        MPOptionTabsList,
        MpOptionCategoriesList,

        /// <summary>
        /// Pinned to 1035, so the two keys after it are 1036 and 1037, staying below
        /// EApplicationConfig's 1040 and 1053.
        /// </summary>
        MaxReconnectionAttempts = 1035,
        MaxTableSubscribesAttempts,
        DelayBetweenReconnectionsMillis,
    }
}
