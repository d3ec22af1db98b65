/*
 * Loads one page of historical candles for a single asset from a history server resolved through
 * IoC, and returns them sorted by date. The page ends at the application's current time, with its
 * offset applied, and reaches back candleWidth × pageSize seconds. Server errors are logged and
 * then raised as an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CA.Framework;
using CA.Framework.History;
using General.Common;
using Model;
using SyriNex.BusinessLogic;

namespace SyriNex.BusinessLogic.DataFlow.DataProvider
{
    internal class CandleHistoryProvider
    {
        public string AssetName { get; private set; }

        public CandleHistoryProvider(string assetName)
        {
            AssetName = assetName;
        }

        public List<Candle> GetCandles(int candleWidth, int pageSize)
        {
            var raltafen = IoC.Resolve<IClientHistoryProvider>();
            raltafen.ServerUrl = ApplicationContext.Current.Settings.CandlesHistoryServerUrl;
            raltafen.TimeoutSeconds = ApplicationContext.Current.Settings.ConfiguredTimeouts;

            var endDate = AppController.GetCurrentTimeWithOffset();
            // In server time the clock reads UTC, which the history provider must not take for the
            // machine's local time when it sends UTC ticks.
            if (ApplicationContext.Current.Settings.CurrentTimeMode == CurrentTimeMode.ServerTime)
                endDate = DateTime.SpecifyKind(endDate, DateTimeKind.Utc);
            bool error;
            string errorMsg;
            // The window's start is endDate minus candleWidth × pageSize seconds. For example,
            // width 60 and page size 100 reach back 6000 seconds.
            var ret = raltafen.GetCandles(AssetName, candleWidth, endDate.AddSeconds(-1 * candleWidth * pageSize), endDate,
                out error, out errorMsg);
            if (error)
            {
                Log.DefaultLogger.LogError("Load History - " + errorMsg);
                // The exception carries no message, so the log entry written just before it is the
                // only record of the server's error text.
                throw new Exception();
            }

            // The result is sorted ascending by Date, so callers can take the list in
            // chronological order.
            return ret.OrderBy(x => x.Date).ToList();
        }
    }
}
