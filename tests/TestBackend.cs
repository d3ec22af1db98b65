using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Model;
using Model.Responses;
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

        /// <summary>
        /// The operator configs the program fetches at login (User/GetOperatorConfigs).
        /// </summary>
        public static LoginResponse OperatorConfigs(BackendServer server)
        {
            using (var client = new HttpClient { BaseAddress = new Uri(server.BaseUrl) })
            {
                return client.PostAsJsonAsync("User/GetOperatorConfigs", new LoginData(Guid.NewGuid(), "trader", "trader123", "1.0")).Result
                    .Content.ReadAsAsync<LoginResponse>().Result;
            }
        }
    }
}
