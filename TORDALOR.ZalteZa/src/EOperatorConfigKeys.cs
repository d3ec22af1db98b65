using Model;

namespace TORDALOR.ZalteZa
{
    /// <summary>
    /// Keys of LoginResponse.OperatorConfigs that the provider reads. They are the numbers of the
    /// server's configuration keys (EApplicationConfig, EZalteZaConfigs), so each one keeps that
    /// value.
    /// </summary>
    public enum EOperatorConfigKeys
    {
        ZalreLioUrl = EApplicationConfig.ProviderServerUrl,
        OperatorName = EApplicationConfig.ProviderOperatorName,
        ZalreLioSecretKey = EApplicationConfig.ProviderSecretKey,
        ZalreLioVersion = EApplicationConfig.ProviderVersion,
        ZalreLioOperatorId = EApplicationConfig.ProviderOperatorId,
        ZalreLioMarketingApiUrl = EApplicationConfig.MarketingAPIUrl,
        ZalreLioMarketingSecretKey = EApplicationConfig.MarketingAPISecretKey,
        ZalreLioQuickDemoLoginCurrency = EZalteZaConfigs.MPQuickDemoCurrency
    }
}
