// Stand-in for the trading server (not available here): answers TelreVik's requests, written from its callers.
// mono TradeServer.exe [port]: listens on 127.0.0.1 at the port given, else at the [trade] port of
// config.ini beside it, until killed.
using System;
using System.Threading;

namespace TradeServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : Server.ConfiguredPort();
            if (port <= 0)
            {
                Console.Error.WriteLine("no port: give one, or put [trade] port in config.ini beside TradeServer.exe");
                return 1;
            }
            Server server = new Server();
            server.Start(port);
            Console.WriteLine("TradeServer listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
