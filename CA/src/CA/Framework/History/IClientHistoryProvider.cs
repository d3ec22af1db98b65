#region

using System;
using System.Collections.Generic;
using Model;

#endregion

namespace CA.Framework.History
{
    /// <summary>
    /// GetCandles reports failure through isError and errorMessage, so callers should check isError
    /// before using the returned list.
    /// </summary>
    public interface IClientHistoryProvider
    {
        /// <summary>
        /// Defines a member containing the Baseaddress of the CHS service.
        /// </summary>
        string ServerUrl { get; set; }

        /// <summary>
        /// TimeOut which is used to give up querying for new candles.
        /// </summary>
        int TimeoutSeconds { get; set; }

        /// <summary>
        /// This method loads a series of candles.
        /// </summary>
        /// <param name="isError">parameter which informs if the operation resolved with an error</param>
        /// <param name="errorMessage">describes the cause of the error</param>
        List<Candle> GetCandles(string assetName, int candleWidthInMilliseconds, DateTime dtStartPoint, DateTime dtEndPoint, out bool isError, out string errorMessage);

        /// <summary>
        /// Takes an existing candle list plus a width and range. It has no error out parameters.
        /// </summary>
        List<Candle> GetCandlesTemp(List<Candle> candles, int candleWidthInMilliseconds, DateTime dtStartPoint, DateTime dtEndPoint);
    }
}
