/*
 * Result codes for cancelling a trade action: zero means success, -1 is a general error, and the
 * other fixed numbers mark specific failures.
 */
namespace Model
{
    public enum ECancelTradeActionError
    {
        NoError = 0,
        GeneralError = -1,
        AutInvalidSessionID = 5,
        UnExpectedCancellationFee = 223,
        TAInvalidTradeActionID = 215,
        TradeActionNotCancellable = 222,
        TATradingNotAllowed = 216
    }
}
