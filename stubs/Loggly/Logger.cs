// Stand-in for the Loggly client library. It holds only the members
// that CA's RemoteLogger calls and posts each event as JSON to "{url}{key}", the address RemoteLogger
// builds from ExternalLogUrl and a key that carries its "/tag/..." suffix.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Loggly
{
    public class Logger
    {
        private readonly string inputKey;
        private readonly string url;

        public Logger(string inputKey, string url)
        {
            this.inputKey = inputKey;
            this.url = url;
        }

        public void Log(string message, string category, Dictionary<string, object> data)
        {
            Send(message, category, null, data);
        }

        public void LogError(string message, Exception ex, Dictionary<string, object> data)
        {
            Send(message, "error", ex, data);
        }

        /// <summary>
        /// Posts in the background; a failed post is dropped, as logging must not fail the caller.
        /// </summary>
        private void Send(string message, string category, Exception ex, Dictionary<string, object> data)
        {
            var entry = new Dictionary<string, object>(data ?? new Dictionary<string, object>())
            {
                ["message"] = message,
                ["category"] = category,
                ["timestamp"] = DateTime.UtcNow.ToString("o")
            };
            if (ex != null)
            {
                entry["exception"] = ex.ToString();
            }

            var body = JsonConvert.SerializeObject(entry);
            var address = url + inputKey;
            Task.Run(() =>
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        client.UploadString(address, body);
                    }
                }
                catch (WebException)
                {
                }
            });
        }
    }
}
