/*
 * Lists the numeric error codes a reply can report, grouped by range: single digits for
 * authentication and tokens, 101 to 103 for validation, the 200s for trade actions, the 300s for
 * reports, the 400s for money transfers, 501 for passwords, the 600s for accounts and 999 for a
 * general failure.
 */
namespace TORDALOR.ZalteZa.Models
{
    public enum ErrorCode
    {
        /// <summary>
        /// Zero is the default value of the enum, so an errorCode that is never set reads as
        /// NoError.
        /// </summary>
        NoError = 0,
        AutAccountIPBlocked = 1,
        AutAccountLocked = 2,
        AutAccountInvalidUsernamePassword = 3,
        AutSessionIDCreationError = 4,
        AutInvalidSessionID = 5,
        AuNotFound = 6,
        AuErrorCreatingToken = 7,
        AuErrorVerifyingToken = 8,
        AuInvalidSecurityInformation = 9,
        ValRequiredFieldMissingResult = 101,
        ValSignatureValidationFailed = 102,
        ValInvalidValue = 103,
        TAInvalidOptionInstance = 201,
        TAExceedMaxTradeActions = 202,
        TAInvestmentOutOfRange = 203,
        TAExceedMaxProfits = 204,
        TAExceedMaxLosses= 205,
        TAAddTradeActionFailed= 206,
        TANotEnoughMoney= 207,
        TAInvestAmountTooHigh= 208,
        TAInvestAmountTooLow= 209,
        TAExceedMaxTradeVolume= 210,
        TAInvalidTradingStrike = 211,
        TAExceedMaxTraderExposure = 212,
        TAExceedMaxMarginToAllowTrade = 213,
        TAMinMarginTimeToAllowTrade = 214,
        TAInvalidTradeActionID = 215,
        TATradingNotAllowed = 216,
        TASellPriceIsInvalid = 217,
        MaxLossPerDayExceeded = 218,
        RepInvalidReportName = 301,
        RepUnsupportedColumn = 302,
        RepRequiredFilterMissing = 303,
        RepUnsupportedFilter = 304,
        RepUnexpectedException = 305,
        RepDeprecatedNotAllowed = 306,
        TransMoneyTransferNotAllowed = 401,
        TransTransactionInProgress = 402,
        TransNotEnoughMoney = 403,
        PassNotMatching = 501,
        AccInvalidCurrency = 601,
        AccCurrencyNotSupported = 602,
        AccAccountAlreadyExist = 603,
        AccInvalidData = 604,
        AccPlayerIsSuspended = 605,
        GeneralError = 999,
        /// <summary>
        /// These two are declared after GeneralError, yet their values, 223 and 222, fall in the
        /// trade action range; a code's meaning comes from its number, not its position in the
        /// list.
        /// </summary>
        UnExpectedCancellationFee = 223,
        TradeActionNotCancellable= 222      
    }         
}
