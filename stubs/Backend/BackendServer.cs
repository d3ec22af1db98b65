// Part of the stand-in trading back end (stubs/Backend). The HTTP side: an HttpListener on
// http://127.0.0.1:{port}/ that hands each call to the SWS API (at the root), the provider API (under
// provider/ and marketing/), the candle history (Candles/Get), the signal feed (Signals/Get), the
// news feed (News/Rss), the push feed (push/), the server clock (time) or the remote log (logs/...,
// the client's ExternalLogUrl), and writes the reply as JSON (the news as RSS, a Content as it is).
// Start and Stop let tests run it inside their own process.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Model;
using Newtonsoft.Json;

namespace SyriNex.Backend
{
    /// <summary>
    /// One incoming call as the handlers see it.
    /// </summary>
    public class Call
    {
        public string Body { get; set; }
        public NameValueCollection Query { get; set; }
        /// <summary>
        /// The address the call came in on, e.g. "http://127.0.0.1:8085/", from which the URLs
        /// handed to clients are built.
        /// </summary>
        public string BaseUrl { get; set; }

        public T Read<T>()
        {
            var value = JsonConvert.DeserializeObject<T>(Body);
            if (value == null)
            {
                throw new JsonSerializationException("The call carries no body");
            }
            return value;
        }
    }

    /// <summary>
    /// A reply that is not JSON: its bytes as they are sent, with their content type.
    /// </summary>
    public class Content
    {
        public Content(string type, byte[] bytes)
        {
            Type = type;
            Bytes = bytes;
        }

        public string Type { get; }
        public byte[] Bytes { get; }
    }

    public sealed class BackendServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Func<Call, object>> routes = new Dictionary<string, Func<Call, object>>(StringComparer.OrdinalIgnoreCase);
        private Thread loop;

        public BackendServer(int port, string dataFile)
        {
            Port = port;
            Desk = new TradingDesk(dataFile);
            new SwsApi(Desk).AddRoutes(routes);
            new ProviderApi(Desk).AddRoutes(routes);
            new PushFeed(Desk).AddRoutes(routes);
            // The remote logger's events (stubs/Loggly posts each to {ExternalLogUrl}{key}/tag/{operator}/).
            routes["logs/*"] = call => { Console.WriteLine("Remote log {0}", call.Body); return null; };
            routes["Candles/Get"] = GetCandles;
            routes["Signals/Get"] = GetSignals;
            routes["News/Rss"] = GetNews;
            routes["time"] = call => (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            listener.Prefixes.Add(BaseUrl);
        }

        public int Port { get; }
        public TradingDesk Desk { get; }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public void Start()
        {
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true, Name = "SyriNex.Backend" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                try
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(state => Answer(context));
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    return;
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                Reply(context.Request, context.Response);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0} {1}: {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, ex.Message);
                try
                {
                    // A call the stand-in cannot read is the caller's fault; anything else is its own.
                    context.Response.StatusCode = ex is JsonException || ex is FormatException || ex is ArgumentException || ex is OverflowException ? 400 : 500;
                }
                catch (ObjectDisposedException)
                {
                    // The listener has already answered (e.g. 411 for a POST without a length).
                }
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private void Reply(HttpListenerRequest request, HttpListenerResponse response)
        {
            Func<Call, object> handler;
            var path = request.Url.AbsolutePath.Trim('/');
            // A route ending in "/*" takes every path below its first segment.
            if (!routes.TryGetValue(path, out handler) && !routes.TryGetValue(path.Split('/')[0] + "/*", out handler))
            {
                response.StatusCode = 404;
                return;
            }
            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var reply = handler(new Call { Body = body, Query = request.QueryString, BaseUrl = "http://" + request.Url.Authority + "/" });
            if (reply != null)
            {
                var content = reply as Content ?? new Content("application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply as string ?? JsonConvert.SerializeObject(reply)));
                response.ContentType = content.Type;
                response.ContentLength64 = content.Bytes.Length;
                response.OutputStream.Write(content.Bytes, 0, content.Bytes.Length);
            }
        }

        /// <summary>
        /// GET Candles/Get?assetName=&amp;timeFrame=&amp;timeFrameDuration=&amp;startDateTicks=&amp;endDateTicks=&amp;numOfCandlesLimit=
        /// The width is timeFrameDuration units of timeFrame (7 second, 1 minute, 2 hour, 3 day);
        /// the ticks are UTC. The reply is a JSON array of candles.
        /// </summary>
        private static object GetCandles(Call call)
        {
            int unitSeconds;
            switch (int.Parse(call.Query["timeFrame"]))
            {
                case 7: unitSeconds = 1; break;
                case 1: unitSeconds = 60; break;
                case 2: unitSeconds = 3600; break;
                case 3: unitSeconds = 86400; break;
                default: throw new ArgumentException("Unsupported timeFrame " + call.Query["timeFrame"]);
            }
            int width = unitSeconds * int.Parse(call.Query["timeFrameDuration"]);
            if (width <= 0)
            {
                throw new ArgumentException("timeFrameDuration must be positive");
            }
            double limit;
            double.TryParse(call.Query["numOfCandlesLimit"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out limit);
            var candles = CandleSource.Compute(
                call.Query["assetName"],
                width,
                new DateTime(long.Parse(call.Query["startDateTicks"]), DateTimeKind.Utc),
                new DateTime(long.Parse(call.Query["endDateTicks"]), DateTimeKind.Utc),
                (int)Math.Ceiling(limit));
            // Bound by fields like the client's [Serializable] candle, so the keys are the backing
            // fields' names.
            var settings = new JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver { IgnoreSerializableAttribute = false } };
            return JsonConvert.SerializeObject(candles, settings);
        }

        /// <summary>
        /// GET Signals/Get?since= (UTC ticks): the trend signals issued after since, oldest first,
        /// of those still running. At each minute's start, every asset whose last one-minute candle
        /// turned against the one before gets a signal in the new direction, lasting as long as a
        /// trade (TradingDesk.ExpiryMinutes).
        /// </summary>
        private object GetSignals(Call call)
        {
            int length = TradingDesk.ExpiryMinutes * 60;
            var now = DateTime.UtcNow;
            long since = Math.Max(long.Parse(call.Query["since"]), now.AddSeconds(-length).Ticks);
            var signals = new List<TrendSignal>();
            for (var at = new DateTime(since - since % TimeSpan.TicksPerMinute, DateTimeKind.Utc).AddMinutes(1); at <= now; at = at.AddMinutes(1))
            {
                foreach (var asset in Desk.Assets)
                {
                    var candles = CandleSource.Compute(asset, 60, at.AddMinutes(-2), at, 2);
                    bool up = candles[1].Close > candles[1].Open;
                    if (up != candles[0].Close > candles[0].Open)
                    {
                        signals.Add(new TrendSignal { AssetName = asset, Type = up ? TrendSignalType.Up : TrendSignalType.Down, ExpirationTime = at.AddSeconds(length), SignalLength = length });
                    }
                }
            }
            return signals;
        }

        /// <summary>
        /// GET News/Rss: an RSS 2.0 feed with a headline per asset on its move in the current hour,
        /// read from its one-hour candle; each item links to that hour's five-minute candles.
        /// </summary>
        private object GetNews(Call call)
        {
            var now = DateTime.UtcNow;
            var channel = new XElement("channel",
                new XElement("title", "Market moves"),
                new XElement("link", call.BaseUrl),
                new XElement("description", "The assets' moves in the current hour"));
            foreach (var asset in Desk.Assets)
            {
                var hour = CandleSource.Compute(asset, 3600, now, now.AddSeconds(1), 1).Last();
                double change = (hour.Close - hour.Open) / hour.Open * 100;
                channel.Add(new XElement("item",
                    new XElement("title", string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:0.00}% to {3}", asset, change < 0 ? "down" : "up", Math.Abs(change), hour.Close)),
                    new XElement("description", string.Format(CultureInfo.InvariantCulture, "Since {0:HH:mm} UTC: open {1}, high {2}, low {3}, last {4}.", hour.StartTimestampUtc, hour.Open, hour.High, hour.Low, hour.Close)),
                    new XElement("link", string.Format(CultureInfo.InvariantCulture, "{0}Candles/Get?assetName={1}&timeFrame=1&timeFrameDuration=5&startDateTicks={2}&endDateTicks={3}&numOfCandlesLimit=12", call.BaseUrl, asset, hour.StartTimestampUtc.Ticks, now.Ticks)),
                    new XElement("pubDate", now.ToString("r", CultureInfo.InvariantCulture))));
            }
            return new XDocument(new XElement("rss", new XAttribute("version", "2.0"), channel)).ToString();
        }
    }
}
