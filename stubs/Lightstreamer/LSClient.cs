// Stand-in for the legacy Lightstreamer .NET client library. It
// connects to NO push server: OpenConnection checks the connection data and reports the session as
// started, SubscribeTable accepts and keeps tables while the connection is open, and no update is
// ever delivered, because there is no server to send one.
using System;
using System.Collections.Generic;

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
        private readonly object sync = new object();
        private readonly Dictionary<SubscribedTableKey, ExtendedTableInfo> tables = new Dictionary<SubscribedTableKey, ExtendedTableInfo>();
        private IConnectionListener connectionListener;

        public void OpenConnection(ConnectionInfo info, IConnectionListener listener)
        {
            Uri server;
            if (info == null || !Uri.TryCreate(info.PushServerUrl, UriKind.Absolute, out server))
                throw new PushConnException("Invalid push server address: " + (info == null ? null : info.PushServerUrl));
            if (string.IsNullOrEmpty(info.Adapter))
                throw new PushUserException("No adapter set given");

            CloseConnection();
            lock (sync)
            {
                connectionListener = listener;
            }
            listener.OnSessionStarted(false);
        }

        public void CloseConnection()
        {
            IConnectionListener closed;
            lock (sync)
            {
                closed = connectionListener;
                connectionListener = null;
                tables.Clear();
            }
            if (closed != null)
                closed.OnClose();
        }

        public SubscribedTableKey SubscribeTable(ExtendedTableInfo table, IHandyTableListener listener, bool commandLogic)
        {
            if (table == null || listener == null)
                throw new SubscrException("A table and its listener are required");
            lock (sync)
            {
                if (connectionListener == null)
                    throw new SubscrException("Connection closed");
                var key = new SubscribedTableKey();
                tables.Add(key, table);
                return key;
            }
        }

        public void UnsubscribeTable(SubscribedTableKey key)
        {
            lock (sync)
            {
                if (connectionListener == null)
                    throw new SubscrException("Connection closed");
                if (!tables.Remove(key))
                    throw new SubscrException("Table not subscribed");
            }
        }
    }
}
