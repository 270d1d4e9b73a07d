// Stands in for the game's server: the console program. Serves the game's TCP messages and its HTTP
// pages on loopback until Ctrl+C. Arguments: --port N (TCP, default 9320) --http-port M (default 5500)
// --version V (the client version served, default the game's own current one).
using System;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 9320;
            int httpPort = 5500;
            string version = World.GameVersion;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[++i]);
                else if (args[i] == "--http-port")
                    httpPort = int.Parse(args[++i]);
                else if (args[i] == "--version")
                    version = args[++i];
            }

            using (Server server = new Server(port, httpPort, version))
            {
                server.Start();
                Console.WriteLine("Game server stand-in: TCP 127.0.0.1:" + port + ", HTTP 127.0.0.1:" + httpPort + ", client version " + version);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
