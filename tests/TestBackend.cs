using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SyriNex.Backend;

namespace SyriNex.Tests
{
    public static class TestBackend
    {
        /// <summary>
        /// A fresh stand-in back end, started on a free loopback port with the accounts of
        /// backend.json.
        /// </summary>
        public static BackendServer Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new BackendServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "backend.json"));
            server.Start();
            return server;
        }
    }
}
