/*
 * Fetches candles for one asset from an HTTP history server. GetCandles builds a query URL from
 * ServerUrl, maps the candle width to a TimeFrame and duration, and sends a GET bounded by
 * TimeoutSeconds. It then deserializes the JSON into Candlestick objects, maps them to Candle
 * objects in the configured time mode, and checks that enough came back. Failures are reported
 * through the out parameters: a non-OK status yields an empty list, while any exception yields
 * null. GetCandlesTemp needs no server: it builds a candle series by cycling through a list passed
 * in.
 */
namespace RALTAFEN.ClientHistoryProvider
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    using CA.Framework;
    using CA.Framework.History;
    using CA.Framework.Logging;

    using General.Common;

    using Model;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    using SyriNex;

    /// <summary>
    /// Provides candle data from a historic server.
    /// </summary>
    public class MPClientHistoryProvider : IClientHistoryProvider
    {
        /// <summary>
        /// Resolved from the IoC container when the type is first initialised, so a logger provider
        /// must already be registered by then.
        /// </summary>
        public static readonly ILogger Logger = IoC.Resolve<ILoggerProvider>().GetLogger("ClientHistoryProvider");

        /// <summary>
        /// Gets or sets the historic server url.
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Gets or sets the timeout for retrieving historical candles.
        /// </summary>
        /// <value>The timeout in seconds.</value>
        public int TimeoutSeconds { get; set; }

        /// <summary>
        /// Gets the requested historical source data. The source data need to be sorted by date.
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="candleWidthInSeconds"></param>
        /// <param name="dtStartPoint"></param>
        /// <param name="dtEndPoint"></param>
        /// <param name="isError"></param>
        /// <param name="errorMessage"></param>
        /// <returns>Returns the source data, or null if the fetch failed.</returns>
        public List<Candle> GetCandles(string assetName, int candleWidthInSeconds, DateTime dtStartPoint, DateTime dtEndPoint, out bool isError, out string errorMessage)
        {
            try
            {
                isError = false;
                errorMessage = string.Empty;

                int timeDuration = 0;
                // Expected candle count, possibly fractional: a one-hour range with 60-second
                // candles gives 60, and a range of 90 seconds gives 1.5.
                double numOfcandles = (dtEndPoint - dtStartPoint).TotalSeconds / candleWidthInSeconds;
                // The width is passed as seconds despite the parameter name; timeDuration receives
                // the count of TimeFrame units.
                TimeFrame timeFrame = this.ConvertMillisecondsToTimeFrame(candleWidthInSeconds, out timeDuration);

                // "Candles/Get" is appended with no separator added, so ServerUrl must already end
                // with one.
                string url = this.ServerUrl + "Candles/Get";
                // The asset name is upper-cased and stripped of both slash kinds, so "eur/usd" is
                // sent as "EURUSD".
                url += "?assetName=" + assetName.ToUpper().Replace("\\", string.Empty).Replace("/", string.Empty);
                url += "&timeFrame=" + (int)timeFrame;
                url += "&timeFrameDuration=" + timeDuration;
                // Both bounds are sent as UTC tick counts, whatever the Kind of the DateTime
                // values passed in.
                url += "&startDateTicks=" + dtStartPoint.ToUniversalTime().Ticks;
                url += "&endDateTicks=" + dtEndPoint.ToUniversalTime().Ticks;
                url += "&numOfCandlesLimit=" + numOfcandles;

                var request = (HttpWebRequest)WebRequest.Create(url);
                // Converts the configured seconds to the milliseconds HttpWebRequest expects.
                request.Timeout = this.TimeoutSeconds * 1000;
                request.ContentType = "application/json";
                request.Method = "GET";

                var response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    isError = true;

                    errorMessage = response.StatusCode + "-" + this.TryGetWebErrorMessage(response);

                    return new List<Candle>();
                }

                var responseStream = response.GetResponseStream();
                using (var reader = new StreamReader(responseStream))
                {
                    string json = reader.ReadToEnd();

                    var settings = new JsonSerializerSettings();
                    // With IgnoreSerializableAttribute off, Json.NET reads [Serializable] types
                    // such as Candlestick through their fields rather than their public
                    // properties.
                    settings.ContractResolver = new DefaultContractResolver{ IgnoreSerializableAttribute = false };

                    var candleSticks = JsonConvert.DeserializeObject<List<Candlestick>>(json, settings);
                    var candles = this.ConvertToLocalCandles(candleSticks);

                    // A short result is treated as an error: the exception is caught below, so the
                    // caller gets null and this message.
                    if (candles.Count < numOfcandles)
                    {
                        throw new Exception("Requested candles amount: " + numOfcandles + ". Candles amount returned from historic server: " + candles.Count);
                    }

                    return candles;
                }
            }
            catch (Exception e)
            {
                isError = true;
                errorMessage = e.Message;

                // Appends the inner exception's message, for example the cause behind a wrapped
                // web or JSON failure.
                if (e.InnerException != null)
                {
                    errorMessage += " - " + e.InnerException.Message;
                }

                return null;
            }
        }

        /// <summary>
        /// Try to get the error message from the web server response. There might be information about the issue.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private string TryGetWebErrorMessage(HttpWebResponse response)
        {
            try
            {
                var responseStream = response.GetResponseStream();

                if (responseStream == null)
                {
                    return string.Empty;
                }

                using (var reader = new StreamReader(responseStream))
                {
                    return reader.ReadToEnd();
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Converts the candles into local time zone
        /// </summary>
        /// <param name="candleSticks"></param>
        /// <returns></returns>
        private List<Candle> ConvertToLocalCandles(List<Candlestick> candleSticks)
        {
            // Handles a JSON body that deserializes to null by returning an empty list.
            if (candleSticks == null)
            {
                return new List<Candle>();
            }

            var localCandles = new List<Candle>();
            foreach (var source in candleSticks)
            {
                // In ServerTime mode the server's UTC timestamp is kept as is; otherwise it is
                // converted to the machine's local time zone.
                var target = new Candle
                {
                    Date = SyriNex.ApplicationContext.Current.Settings.CurrentTimeMode == CurrentTimeMode.ServerTime ? source.StartTimestampUtc : TimeZone.CurrentTimeZone.ToLocalTime(source.StartTimestampUtc)
                };

                target.End = SyriNex.ApplicationContext.Current.Settings.CurrentTimeMode == CurrentTimeMode.ServerTime ? source.LastTickTime : TimeZone.CurrentTimeZone.ToLocalTime(source.LastTickTime);
                // Start is always the same as Date, so both carry the same mode-adjusted value.
                target.Start = target.Date;

                target.Close = source.Close;
                target.Open = source.Open;
                target.High = source.High;
                target.Low = source.Low;

                localCandles.Add(target);
            }

            return localCandles;
        }

        /// <summary>
        /// Converts the candle width in seconds to time frame -enumeration type
        /// </summary>
        /// <param name="candleWidthInMilliseconds"></param>
        /// <returns></returns>
        private TimeFrame ConvertMillisecondsToTimeFrame(int candleWidthInMilliseconds, out int timeDuration)
        {
            // Checks run from largest unit to smallest, so 86400 gives Day with duration 1, not
            // Hour with 24. Each duration is truncated: 5400 gives Hour with 1, 90 gives Minute
            // with 1, and 30 gives Second with 30.
            var candleWidthTimeSpan = TimeSpan.FromSeconds(candleWidthInMilliseconds);

            if (candleWidthTimeSpan.TotalDays >= 1)
            {
                timeDuration = (int)candleWidthTimeSpan.TotalDays;

                return TimeFrame.Day;
            }

            if (candleWidthTimeSpan.TotalHours >= 1)
            {
                timeDuration = (int)candleWidthTimeSpan.TotalHours;

                return TimeFrame.Hour;
            }

            if (candleWidthTimeSpan.TotalMinutes >= 1)
            {
                timeDuration = (int)candleWidthTimeSpan.TotalMinutes;

                return TimeFrame.Minute;
            }

            timeDuration = (int)candleWidthTimeSpan.TotalSeconds;

            return TimeFrame.Second;
        }

        /// <summary>
        /// Builds one candle per width step from the rounded start to the rounded end, inclusive,
        /// taking prices and volume from candles in order. It needs at least one input candle,
        /// because candles[0] is read on the first step.
        /// </summary>
        public List<Candle> GetCandlesTemp(List<Candle> candles, int candleWidthInMilliseconds, DateTime dtStartPoint, DateTime dtEndPoint)
        {
            System.Threading.Thread.Sleep(1000);
            
            var newCandles = new List<Candle>();

            // Both ends are snapped to the candle width by the Round extension. With a width of
            // 60, a start of 10:00 and an end of 10:03, the loop yields four candles.
            DateTime rStart = dtStartPoint.Round(TimeSpan.FromSeconds(candleWidthInMilliseconds));
            DateTime rEnd = dtEndPoint.Round(TimeSpan.FromSeconds(candleWidthInMilliseconds));

            int i = 0;

            while (rStart <= rEnd)
            {
                // Date, Start and End all carry the slot time, so each new candle has zero length.
                var newCandle = new Candle
                {
                    Date = rStart,
                    Start = rStart,
                    End = rStart,
                    High = candles[i].High,
                    Low = candles[i].Low,
                    Open = candles[i].Open,
                    Close = candles[i].Close,
                    Volume = candles[i].Volume                    
                };
                
                newCandles.Add(newCandle);

                rStart = rStart.Add(TimeSpan.FromSeconds(candleWidthInMilliseconds));

                // Wraps the index back to the first candle once the last is used: with two input
                // candles, the indices run 0, 1, 0, 1 and so on.
                if (candles.Count > i + 1)
                {
                    i++;
                }
                else
                {
                    i = 0;
                }
            }

            return newCandles;
        }
    }
}
