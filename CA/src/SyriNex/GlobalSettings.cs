/*
 * Holds the client's settings from two sources: the constructor reads static values from the
 * application configuration through CommonServices, and Initialize overlays values taken from a
 * LoginResponse when a session starts. ApplicationContext creates one instance at startup, calls
 * Initialize from StartSession and replaces the instance on EndSession, so login-derived
 * properties are null or zero until a login has happened. Several properties keep public setters
 * so other code can change them at runtime, such as the time offset and clock values. Parsing in
 * the constructor is strict for some keys and lenient for others, so a bad configuration value
 * either throws here or quietly falls back to a default.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using General.Common;
using Model;
using Model.Responses;

#endregion

namespace SyriNex
{
    public class GlobalSettings
    {
        #region Constants

        /// <summary>
        /// Configuration keys, one for each setting the constructor reads; each is passed to
        /// CommonServices.GetValueFromConfig.
        /// </summary>
        private const string ConfigAppVersion = "ApplicationVersion";
        private const string ClockSynchronizationFrequencyKey = "ClockSynchronizationFrequency";
        private const string CurrentTimeModeKey = "CurrentTimeMode";
        private const string CONFIG_SERVER_URL_KEY = "ServerUrl";
        private const string CONFIG_OPERATOR_ID = "ProviderID";
        private const string CONFIG_OPERATOR_NAME = "Operator";
        private const string CONFIG_TRANSLATIONS = "Translations";
        private const string CONFIG_NHL = "UseNHL";
        private const string CONFIG_ONE_CLICK_INVEST = "UseOneClickInvest";
        private const string CONFIG_DEMO_MODE = "DemoMode";
        private const string CONFIG_DEFAULT_LANGUAGE = "DefaultLanguage";
        private const string SellModeKey = "SellMode";
        private const string GreetingNameKey = "GreetingName";
        private const string TradeActionTableColumnsToDisplayKey = "TradeActionTableColumnsToDisplay";
        private const string ReportTableColumnsToDisplayKey = "ReportTableColumnsToDisplay";
        private const string CONFIG_ConectionLostRetryDelay = "ConectionLostRetryDelay";
        private const string DefaultGraphsViewModeKey = "DefaultGraphsViewMode";
        private const string ChartIndicatorsToDisplay = "ChartIndicatorsToDisplay";
        private const string CONFIG_SIGNUP_URL = "SignUpPageUrl";
        private const string CONFIG_IsCySecRegulated = "IsCySecRegulated";
        private const string CONFIG_WindowTitle = "WindowsTitle";

        #endregion

        /// <summary>
        /// Read strictly with Int32.Parse in the constructor but settable afterwards.
        /// </summary>
        public int ConectionLostRetryDelay { get; set; }

        public string AppVersion { get; private set; }
        /// <summary>
        /// Starts as the configured ProviderID and is replaced by the login response's ProviderId
        /// in Initialize.
        /// </summary>
        public Guid OperatorId { get; private set; }
        public int OperatorExternalId { get; private set; }
        public string OperatorName { get; private set; }
        public string Translations { get; private set; }
        public bool IsNhlModeEnabled { get; private set; }
        public bool UseOneClickInvest { get; private set; }
        /// <summary>
        /// Null until Initialize, which substitutes an empty dictionary when the response has no
        /// mappings.
        /// </summary>
        public Dictionary<string, string> ProviderAssetMappings { get; private set; }
        public string ServerUrl { get; private set; }
        public string ExternalServerUrl { get; private set; }
        public bool UseExternalServer { get; private set; }
        public string CandlesHistoryServerUrl { get; private set; }
        public string GoLiveUrl { get; private set; }
        public IEnumerable<string> Languages { get; private set; }
        public string DefaultLanguage { get; private set; }
        public int HistoryPageSize { get; private set; }
        public List<PluginData> PluginsConfiguration { get; private set; }
        public List<SignalProviderInfo> SignalProviders { get; private set; }
        public int SignalSubscriptionExpirationDays { get; private set; }
        public int GetBalanceIntervalSeconds { get; private set; }
        public int GetVipIntervalSeconds { get; private set; }
        public bool MarketingInfoEnabled
        {
            // True only after a login that supplied a positive interval, e.g. 30 gives true while
            // 0 or a negative value gives false.
            get { return GetVipIntervalSeconds > 0; }
        }

        public DemoMode DemoModeToUse { get; private set; }
        public IEnumerable<string> BlockedAssets { get; private set; }

        public int ConfiguredTimeouts { get; private set; }

        public int DemoPopupIntervalMinutes { get; private set; }

        public bool MultiOptionModeEnabled { get; private set; }

        public EPayoutDisplayMode PayoutDisplayMode { get; private set; }

        public string[] OptionTabsList { get; private set; }

        public string[] MpOptionCategoriesList { get; private set; }

        /// <summary>
        /// Set through ApplicationContext.SetTimeOffset; starts at 0 on every new instance.
        /// </summary>
        public long TimeOffsetMilliseconds { get; set; }

        public string CurrentTimeUrl { get; set; }

        public long ClockSynchronizationFrequency { get; set; }
        public CurrentTimeMode CurrentTimeMode { get; set; }

        public DateTime CurrentTime { get; set; }

        public MaintenanceMode MaintenanceMode { get; set; }

        public bool LightstreamerIsOn { get; set; }

        public int MaxReconnectionAttempts { get; set; }
        public int MaxTableSubscribesAttempts { get; set; }
        public int DelayBetweenReconnectionsMillis { get; set; }
        public SellMode SellMode { get; set; }
        public GreetingName GreetingName { get; set; }
        public List<string> TradeActionTableColumnsToDisplay { get; set; }
        public List<string> ReportTableColumnsToDisplay { get; set; }
        public EWindowViewMode? DefaultGraphsViewMode { get; set; }
        public List<string> ChartIndicators { get; set; }
        public string SignUpPageUrl { get; set; }
        /// <summary>
        /// Computed once from SignUpPageUrl in the constructor; assigning SignUpPageUrl later does
        /// not update it.
        /// </summary>
        public Visibility ShowSignUpPageUrl { get; set; }
        public bool IsCySecRegulated { get; set; }
        public string WindowsTitle { get; set; }

        public GlobalSettings()
        {
            ServerUrl = CommonServices.GetValueFromConfig(CONFIG_SERVER_URL_KEY);
            // Guid.Parse throws if ProviderID is missing or malformed; because this constructor
            // runs from the ApplicationContext.Current initializer, such a failure surfaces as a
            // TypeInitializationException on first access to ApplicationContext.
            OperatorId = Guid.Parse(CommonServices.GetValueFromConfig(CONFIG_OPERATOR_ID));
            OperatorName = CommonServices.GetValueFromConfig(CONFIG_OPERATOR_NAME);
            Translations = CommonServices.GetValueFromConfig(CONFIG_TRANSLATIONS);
            AppVersion = CommonServices.GetValueFromConfig(ConfigAppVersion);
            DefaultLanguage = CommonServices.GetValueFromConfig(CONFIG_DEFAULT_LANGUAGE);

            // Enum.Parse and Int64.Parse throw on an absent or unknown value; Enum.Parse is
            // case-sensitive here and also accepts numeric text.
            CurrentTimeMode = (CurrentTimeMode)Enum.Parse(typeof(CurrentTimeMode), CommonServices.GetValueFromConfig(CurrentTimeModeKey));
            ClockSynchronizationFrequency = Int64.Parse(CommonServices.GetValueFromConfig(ClockSynchronizationFrequencyKey));
            SellMode = (SellMode)Enum.Parse(typeof(SellMode), CommonServices.GetValueFromConfig(SellModeKey));
            GreetingName = (GreetingName)Enum.Parse(typeof(GreetingName), CommonServices.GetValueFromConfig(GreetingNameKey));

            bool isNhlModeEnabled;
            // Lenient: a missing or unrecognised value leaves the flag false, so the feature is
            // off rather than startup failing.
            Boolean.TryParse(CommonServices.GetValueFromConfig(CONFIG_NHL), out isNhlModeEnabled);
            IsNhlModeEnabled = isNhlModeEnabled;

            bool useOneClickInvest;
            Boolean.TryParse(CommonServices.GetValueFromConfig(CONFIG_ONE_CLICK_INVEST), out useOneClickInvest);
            UseOneClickInvest = useOneClickInvest;

            int demoMode;
            // A missing or non-numeric value yields 0, cast to DemoMode; a number such as 2
            // becomes (DemoMode)2 whether or not a member with that value is named.
            int.TryParse(CommonServices.GetValueFromConfig(CONFIG_DEMO_MODE), out demoMode);
            DemoModeToUse = (DemoMode)demoMode;

            // Comma-separated list: empty entries are dropped, then each is trimmed, so " Date,
            // Amount,,Status" gives Date, Amount and Status; a whitespace-only entry survives the
            // split and trims to an empty string.
            var tableColumnsString = CommonServices.GetValueFromConfig(ReportTableColumnsToDisplayKey).Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
            ReportTableColumnsToDisplay = tableColumnsString.Select(x => x.Trim()).ToList();

            tableColumnsString = CommonServices.GetValueFromConfig(TradeActionTableColumnsToDisplayKey).Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
            TradeActionTableColumnsToDisplay = tableColumnsString.Select(x => x.Trim()).ToList();

            // Int32.Parse throws when the value is missing or not an integer.
            ConectionLostRetryDelay = Int32.Parse(CommonServices.GetValueFromConfig(CONFIG_ConectionLostRetryDelay));

            // Split like the column lists but not trimmed, so "A, B" gives "A" and " B".
            ChartIndicators = CommonServices.GetValueFromConfig(ChartIndicatorsToDisplay).Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).ToList();

            // The literal text null selects no default view mode; any other value must name an
            // EWindowViewMode member or Enum.Parse throws.
            if (CommonServices.GetValueFromConfig(DefaultGraphsViewModeKey) == "null")
            {
                DefaultGraphsViewMode = null;
            }
            else
            {
                DefaultGraphsViewMode = (EWindowViewMode?)Enum.Parse(typeof(EWindowViewMode), CommonServices.GetValueFromConfig(DefaultGraphsViewModeKey));
            }

            SignUpPageUrl = CommonServices.GetValueFromConfig(CONFIG_SIGNUP_URL);
            // A missing or empty URL collapses the sign-up link; any other text shows it.
            ShowSignUpPageUrl = string.IsNullOrEmpty(SignUpPageUrl) ? Visibility.Collapsed : Visibility.Visible;
            // Boolean.Parse accepts only true or false, ignoring case and surrounding whitespace,
            // and throws otherwise.
            IsCySecRegulated = Boolean.Parse(CommonServices.GetValueFromConfig(CONFIG_IsCySecRegulated));
            WindowsTitle = CommonServices.GetValueFromConfig(CONFIG_WindowTitle);
        }

        public void Initialize(LoginResponse loginResponse)
        {
            // ExternalServerUrl is only assigned in CySec mode; in other modes it keeps whatever
            // it held, null on a fresh instance.
            UseExternalServer = loginResponse.ProviderMode == EProviderMode.CySec;
            if (UseExternalServer)
            {
                ExternalServerUrl = loginResponse.ProviderConfigurationData.ProviderUrl;
            }

            OperatorId = loginResponse.ProviderId;
            OperatorExternalId = loginResponse.OperatorExternalId;
            // Languages, BlockedAssets and ProviderAssetMappings fall back to empty collections
            // when the response omits them, while SignalProviders, OptionTabsList,
            // MpOptionCategoriesList and the URLs are copied as given and may be null.
            Languages = loginResponse.ProviderConfigurationData.Languages ?? new string[0];

            SignalProviders = loginResponse.SignalProviders;

            BlockedAssets = loginResponse.ProviderConfigurationData.BlockedAssets ?? new string[0];


            MultiOptionModeEnabled = loginResponse.ProviderConfigurationData.UseMultiOptionMode;

            ProviderAssetMappings = loginResponse.ProviderConfigurationData.Mappings ?? new Dictionary<string, string>();

            CandlesHistoryServerUrl = loginResponse.ProviderConfigurationData.CandlesHistoryServerUrl;
            GoLiveUrl = loginResponse.ProviderConfigurationData.GoLiveUrl;
            DemoPopupIntervalMinutes = loginResponse.ProviderConfigurationData.DemoPopupInterval;


            // Rebuilt on every Initialize with a single news plugin entry whose RssUrl comes from
            // the login response.
            PluginsConfiguration = new List<PluginData>
                                   {
                                       new PluginData
                                       {
                                           Name = "com.10trader.plugins.news",
                                           Configs = new Dictionary<string, string>
                                                     {
                                                         {"RssUrl", loginResponse.RssUrl}
                                                     }
                                       }
                                   };

            // Interval and page-size values are copied unchecked, so zero or negative values pass
            // through to the code that uses them.
            GetBalanceIntervalSeconds = loginResponse.GetBalanceIntervalSeconds;
            GetVipIntervalSeconds = loginResponse.GetVipIntervalSeconds;
            HistoryPageSize = loginResponse.HistoryPageSize;
            SignalSubscriptionExpirationDays = loginResponse.SignalSubscriptionExpirationDays;

            // Zero falls back to 10, e.g. Timeouts 0 gives 10 and 25 stays 25; negative values are
            // kept.
            ConfiguredTimeouts = loginResponse.ProviderConfigurationData.Timeouts != default(int) ? loginResponse.ProviderConfigurationData.Timeouts : 10;
            // Integer cast without validation: a value with no named EPayoutDisplayMode member is
            // stored as is.
            PayoutDisplayMode = (EPayoutDisplayMode)loginResponse.ProviderConfigurationData.PayoutDisplayMode;
            OptionTabsList = loginResponse.ProviderConfigurationData.OptionTabsList;
            MpOptionCategoriesList = loginResponse.ProviderConfigurationData.MpOptionCategoriesList;
            MaxReconnectionAttempts = loginResponse.ProviderConfigurationData.MaxReconnectionAttempts;
            MaxTableSubscribesAttempts = loginResponse.ProviderConfigurationData.MaxTableSubscribesAttempts;
            DelayBetweenReconnectionsMillis = loginResponse.ProviderConfigurationData.DelayBetweenReconnectionsMillis;
            // The time-sync URL comes only from the login response; before Initialize
            // CurrentTimeUrl is null unless set elsewhere.
            CurrentTimeUrl = loginResponse.TimeSyncURL;
        }

        public string GetOperatorContentDirectory()
        {
            // Relative path built from the configured operator name, e.g. Op gives Content/Op.
            return "Content/" + OperatorName;
        }
    }
}
