using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Lightstreamer.DotNet.Client;
using Microsoft.Practices.TransientFaultHandling;
using PELDEVIA.ZalteZa.TransientErrorDetectionStrategies;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Owns the one connection to the Lightstreamer server and the tables subscribed on it, kept by
    /// group (item) name. Once the session has started, ZalreLioController.OnClientConnected
    /// subscribes the managers. Every change of the connection status goes to
    /// ZalreLioController.StatusListener as an EConnectionStatus value.
    /// </summary>
    public class LightStreamerClient
    {
        private readonly LSClient client = new LSClient();
        private readonly ConnectionInfo connectionInfo;
        /// <summary>
        /// Data adapter of a table that names none.
        /// </summary>
        private readonly string adapter;
        private readonly ConcurrentDictionary<string, LightStreamerTableListener> tables = new ConcurrentDictionary<string, LightStreamerTableListener>();

        public LightStreamerClient(string adapterSet, string server, string adapter)
        {
            connectionInfo = new ConnectionInfo { PushServerUrl = server, Adapter = adapterSet };
            this.adapter = adapter;
        }

        /// <summary>
        /// Returns at once; the connection is opened on a worker thread. Opening is tried again,
        /// after 2, 3 and 4 seconds, on the errors LightstreamerTransientErrorDetectionStrategy calls
        /// transient.
        /// </summary>
        public void start()
        {
            OnStatusChange(EConnectionStatus.CONNECTING);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var retry = new RetryPolicy<LightstreamerTransientErrorDetectionStrategy>(new Incremental(3, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(1)));
                    retry.ExecuteAction(() => client.OpenConnection(connectionInfo, new ConnectionListener(this)));
                }
                catch (Exception ex)
                {
                    ZalteZa.Logger.LogError("LS - connection failed: " + connectionInfo.PushServerUrl, ex);
                    OnStatusChange(EConnectionStatus.DISCONNECTED);
                }
            });
        }

        /// <summary>
        /// Closes the connection; its tables go with it.
        /// </summary>
        public void stop()
        {
            client.CloseConnection();
        }

        public void AddTable(ExtendedTableInfo table, IHandyTableListener listener, bool commandLogic)
        {
            if (table.DataAdapter == null)
                table.DataAdapter = adapter;

            var tableListener = new LightStreamerTableListener(table, listener);
            tableListener.Key = client.SubscribeTable(table, listener, commandLogic);
            tables[tableListener.GroupName] = tableListener;
        }

        /// <summary>
        /// A name with no table makes no server call.
        /// </summary>
        public void RemoveTable(string groupName)
        {
            LightStreamerTableListener tableListener;
            if (tables.TryRemove(groupName, out tableListener))
                client.UnsubscribeTable(tableListener.Key);
        }

        private void OnStatusChange(EConnectionStatus status)
        {
            var statusListener = ZalreLioController.StatusListener;
            if (statusListener != null)
                statusListener.onStatusChange((int)status);
        }

        private class ConnectionListener : IConnectionListener
        {
            private readonly LightStreamerClient owner;

            public ConnectionListener(LightStreamerClient owner)
            {
                this.owner = owner;
            }

            public void OnSessionStarted(bool isPolling)
            {
                owner.OnStatusChange(isPolling ? EConnectionStatus.POLLING : EConnectionStatus.STREAMING);
                try
                {
                    ZalreLioController.OnClientConnected();
                }
                catch (Exception ex)
                {
                    ZalteZa.Logger.LogError("LS - subscribing after connect failed", ex);
                }
            }

            public void OnClose()
            {
                owner.tables.Clear();
                owner.OnStatusChange(EConnectionStatus.DISCONNECTED);
            }
        }
    }
}
