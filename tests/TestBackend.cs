using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using CA.Framework;
using CA.Framework.Logging;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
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
        /// The logger the program's classes resolve (PELDEVIA.ZalteZa's ZalteZa.Logger,
        /// SWSConnector's), writing to the local log; registered once for all tests.
        /// </summary>
        public static void RegisterLogger()
        {
            if (IoC.GetContainer() == null || !IoC.GetContainer().Kernel.HasComponent(typeof(ILoggerProvider)))
                IoC.RegisterContainer(new WindsorContainer().Register(Component.For<ILoggerProvider>().ImplementedBy<LocalLoggerProvider>()));
        }

        public class LocalLoggerProvider : ILoggerProvider
        {
            public ILogger DefaultLogger
            {
                get { return new LocalLogger("tests"); }
            }

            public ILogger GetLogger(string name)
            {
                return new LocalLogger(name);
            }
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
