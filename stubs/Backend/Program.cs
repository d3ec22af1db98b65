// Stand-in for the trading back end: one console program that answers, on
// http://127.0.0.1:{port}/, the calls the client makes to its back end (the SWS API at the root, the
// provider API under provider/ and marketing/, candle history at Candles/Get, trend signals at
// Signals/Get, the live push feed under push/ and the server clock at time), keeping accounts,
// sessions and trades in memory. The accounts come from backend.json beside the program (or the file
// given as the second argument).
//   mono SyriNex.Backend.exe 8085 [backend.json]
using System;
using System.IO;
using System.Threading;

namespace SyriNex.Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: SyriNex.Backend.exe <port> [data file]");
                return 2;
            }
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "backend.json");
            using (var server = new BackendServer(port, dataFile))
            {
                server.Start();
                Console.WriteLine("SyriNex back end stand-in listening on {0} (ServerUrl), accounts from {1}", server.BaseUrl, dataFile);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
