/*
 * Result codes for a buy. Zero is success, and each failure is a distinct negative number from -1
 * to -20, so any value below zero marks an error. GeneralError (-1) matches the general code in
 * the other error enums.
 */
namespace Model
{
    public enum EErrorBuy
    {
        NoError = 0,
        GeneralError = -1,
        AutInvalidSessionID = -2,
        InvalidOptionInstance = -3,
        ExceedMaxTradeActions = -4,
        InvestmentOutOfRange = -5,
        ExceedMaxProfits = -6,
        ExceedMaxLosses = -7,
        AddTradeActionFailed = -8,
        NotEnoughMoney = -9,
        InvestAmountTooHigh = -10,
        InvestAmountTooLow = -11,
        ExceedMaxTradeVolume = -12,
        InvalidTradingStrike = -13,
        ExceedMaxTraderExposure = -14,
        ExceedMaxMarginToAllowTrade = -15,
        MinMarginTimeToAllowTrade = -16,
        InvalidTradeActionID = -17,
        TradingNotAllowed = -18,
        MaxLossPerDayExceeded = -19,
        AccPlayerIsSuspended = -20
    }
}
