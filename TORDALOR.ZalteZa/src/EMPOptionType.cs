namespace TORDALOR.ZalteZa
{
    /// <summary>
    /// Option families of the provider; BuyProperties.OptionType carries one of these, and the
    /// family picks the trade action type of a buy.
    /// </summary>
    public enum EMPOptionType
    {
        Regular = 1,
        Multiple = 2,
        Perpetual = 3,
        Life = 4
    }
}
