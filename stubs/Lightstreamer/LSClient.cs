// Stand-in for the legacy Lightstreamer .NET client library. It talks to the push server at
// PushServerUrl as the stand-in back end serves it (stubs/Backend, PushFeed): OpenConnection opens a
// session under push/Open, SubscribeTable adds a table under push/Subscribe, and a worker thread asks
// push/Poll every second for what changed and hands each row to the table's listener: the
// snapshot's rows with Snapshot set, then OnSnapshotEnd, then the changes. Tables are in COMMAND mode
// with a snapshot, the one kind the program subscribes. A server that stops answering ends the
// session through IConnectionListener.OnClose.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Lightstreamer.DotNet.Client
{
    public class ConnectionInfo
    {
        public string PushServerUrl { get; set; }
        public string Adapter { get; set; }
    }

    public interface IConnectionListener
    {
        void OnSessionStarted(bool isPolling);
        void OnClose();
    }

    public class LSClient
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);
        private const int TimeoutMilliseconds = 10000;

        private readonly object sync = new object();
        private readonly Dictionary<int, IHandyTableListener> tables = new Dictionary<int, IHandyTableListener>();
        private IConnectionListener connectionListener;
        private string server;
        private string session;

        public void OpenConnection(ConnectionInfo info, IConnectionListener listener)
        {
            Uri address;
            if (info == null || !Uri.TryCreate(info.PushServerUrl, UriKind.Absolute, out address))
                throw new PushConnException("Invalid push server address: " + (info == null ? null : info.PushServerUrl));
            if (string.IsNullOrEmpty(info.Adapter))
                throw new PushUserException("No adapter set given");

            CloseConnection();
            var url = info.PushServerUrl.TrimEnd('/') + "/push/";
            string opened;
            try
            {
                opened = Send(url + "Open", JsonConvert.SerializeObject(new { AdapterSet = info.Adapter }));
            }
            catch (WebException ex)
            {
                throw new PushConnException("The push server does not answer: " + ex.Message);
            }
            lock (sync)
            {
                server = url;
                session = opened;
                connectionListener = listener;
            }
            listener.OnSessionStarted(false);
            new Thread(() => Poll(opened)) { IsBackground = true, Name = "Lightstreamer poll" }.Start();
        }

        public void CloseConnection()
        {
            string closing;
            lock (sync)
            {
                closing = session;
            }
            if (closing != null)
            {
                try
                {
                    Send(server + "Close", JsonConvert.SerializeObject(new { Session = closing }));
                }
                catch (WebException)
                {
                    // A server that is gone has closed the session already.
                }
            }
            End(closing);
        }

        /// <summary>
        /// commandLogic is ignored in this stub. The Lightstreamer client uses it to switch on its
        /// COMMAND-mode handling of the key and command fields.
        /// </summary>
        public SubscribedTableKey SubscribeTable(ExtendedTableInfo table, IHandyTableListener listener, bool commandLogic)
        {
            if (table == null || listener == null)
                throw new SubscrException("A table and its listener are required");
            lock (sync)
            {
                if (session == null)
                    throw new SubscrException("Connection closed");
                int id;
                try
                {
                    id = int.Parse(Send(server + "Subscribe", JsonConvert.SerializeObject(new { Session = session, Item = table.Group, table.DataAdapter, table.Fields })));
                }
                catch (WebException ex)
                {
                    throw new SubscrException("Subscription to " + table.Group + " refused: " + ex.Message);
                }
                tables.Add(id, listener);
                return new SubscribedTableKey { Table = id };
            }
        }

        public void UnsubscribeTable(SubscribedTableKey key)
        {
            lock (sync)
            {
                if (session == null)
                    throw new SubscrException("Connection closed");
                if (!tables.Remove(key.Table))
                    throw new SubscrException("Table not subscribed");
                try
                {
                    Send(server + "Unsubscribe", JsonConvert.SerializeObject(new { Session = session, key.Table }));
                }
                catch (WebException ex)
                {
                    throw new SubscrException("Unsubscription refused: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Asks for the session's changes each second while it lasts. The ask is made under the lock,
        /// so a table is known here before its first rows arrive; the rows are handed on outside it.
        /// </summary>
        private void Poll(string polled)
        {
            while (true)
            {
                Thread.Sleep(PollInterval);
                List<Update> updates;
                lock (sync)
                {
                    if (session != polled)
                        return;
                    try
                    {
                        updates = JsonConvert.DeserializeObject<List<Update>>(Send(server + "Poll?session=" + Uri.EscapeDataString(polled), null));
                    }
                    catch (WebException)
                    {
                        updates = null;
                    }
                }
                if (updates == null)
                {
                    End(polled);
                    return;
                }
                foreach (var update in updates)
                {
                    IHandyTableListener listener;
                    lock (sync)
                    {
                        if (session != polled)
                            return;
                        if (!tables.TryGetValue(update.Table, out listener))
                            continue;
                    }
                    foreach (var row in update.Rows)
                        listener.OnUpdate(1, update.Item, new UpdateInfo(row, update.Snapshot));
                    if (update.Snapshot)
                        listener.OnSnapshotEnd(1, update.Item);
                }
            }
        }

        /// <summary>
        /// Ends the session if it is still the current one and tells the connection's listener.
        /// </summary>
        private void End(string ended)
        {
            IConnectionListener closed;
            lock (sync)
            {
                if (ended == null || session != ended)
                    return;
                closed = connectionListener;
                connectionListener = null;
                session = null;
                tables.Clear();
            }
            closed.OnClose();
        }

        private static string Send(string url, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = TimeoutMilliseconds;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private class Update
        {
            public int Table { get; set; }
            public string Item { get; set; }
            public bool Snapshot { get; set; }
            public List<string[]> Rows { get; set; }
        }

        private class UpdateInfo : IUpdateInfo
        {
            private readonly string[] values;

            public UpdateInfo(string[] values, bool snapshot)
            {
                this.values = values;
                Snapshot = snapshot;
            }

            public string GetNewValue(int fieldPos)
            {
                if (fieldPos < 1 || fieldPos > values.Length)
                    throw new ArgumentOutOfRangeException("fieldPos");
                return values[fieldPos - 1];
            }

            public bool Snapshot { get; private set; }

            public int NumFields
            {
                get { return values.Length; }
            }
        }
    }
}
