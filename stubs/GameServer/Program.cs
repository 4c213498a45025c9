// Stand-in for the platform's web server and room server: the console program around GameServer (no game logic).
// dotnet run --project stubs/GameServer -- --data DIR [--http-port 8080] [--room-port 9090]
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            int httpPort = 8080, roomPort = 9090;
            bool ok = true;
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": data = next; i++; break;
                    case "--http-port": ok &= int.TryParse(next, out httpPort); i++; break;
                    case "--room-port": ok &= int.TryParse(next, out roomPort); i++; break;
                    default: ok = false; break;
                }
            }
            if (!ok || data == null || !Directory.Exists(data))
            {
                Console.Error.WriteLine("usage: GameServer --data DIR [--http-port 8080] [--room-port 9090]  (DIR must exist; port 0 = any free port)");
                return 2;
            }

            GameServer server = new GameServer(data);
            server.Logged += Console.WriteLine;
            try
            {
                server.Start(httpPort, roomPort);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cannot start: " + e.Message);
                return 1;
            }
            Console.WriteLine("HTTP " + server.BaseUrl);
            Console.WriteLine("ROOM 127.0.0.1:" + server.RoomPort);

            // Stop on Ctrl+C or SIGTERM
            ManualResetEventSlim quit = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; quit.Set(); });
            quit.Wait();
            server.Stop();
            return 0;
        }
    }
}
