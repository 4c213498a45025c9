// Stand-in for the platform's web server and room server (loopback only, no game logic):
// HTTP answers each path with a file of the data folder, the room relay passes each line to the other clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServerStub
{
    public class GameServer
    {
        readonly string dataDir;
        readonly List<string> log = new List<string>();
        readonly List<RoomClient> clients = new List<RoomClient>();
        HttpListener http;
        TcpListener room;
        int clientCount;
        volatile bool running;

        public int HttpPort { get; private set; }
        public int RoomPort { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + HttpPort + "/"; } }

        // Raised for each logged line, in log order
        public event Action<string> Logged;

        // A copy of the lines logged so far
        public List<string> Log
        {
            get { lock (log) return new List<string>(log); }
        }

        class RoomClient
        {
            public int number;
            public TcpClient tcp;
            public Stream stream;
        }

        public GameServer(string dataDir)
        {
            this.dataDir = Path.GetFullPath(dataDir);
        }

        public void Start(int httpPort = 8080, int roomPort = 9090)
        {
            running = true;
            try
            {
                StartHttp(httpPort);
                room = new TcpListener(IPAddress.Loopback, roomPort);
                room.Start();
                RoomPort = ((IPEndPoint)room.LocalEndpoint).Port;
            }
            catch (Exception)
            {
                Stop();
                throw;
            }
            StartThread(HttpLoop);
            StartThread(AcceptLoop);
        }

        public void Stop()
        {
            if (!running)
                return;
            running = false;
            try { http?.Close(); } catch (Exception) { }
            try { room?.Stop(); } catch (Exception) { }
            lock (clients)
            {
                foreach (RoomClient c in clients)
                    c.tcp.Close();
            }
        }

        void WriteLog(string line)
        {
            lock (log)
            {
                log.Add(line);
                Logged?.Invoke(line);
            }
        }

        static void StartThread(ThreadStart loop)
        {
            new Thread(loop) { IsBackground = true }.Start();
        }

        void StartHttp(int port)
        {
            if (port == 0)
            {
                // Find a free port, release it and hope it is still free for HttpListener
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            HttpPort = port;
        }

        void HttpLoop()
        {
            // One request at a time, so the log keeps the order of the requests
            while (running)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(ctx);
                }
                catch (Exception e)
                {
                    WriteLog("HTTP error " + e.Message);
                }
                finally
                {
                    try { ctx.Response.Close(); } catch (Exception) { }
                }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            string fields;
            using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
                fields = reader.ReadToEnd();
            if (fields.Length == 0)
                fields = req.Url.Query.TrimStart('?');
            fields = WebUtility.UrlDecode(fields).Replace("\r", "\\r").Replace("\n", "\\n");
            WriteLog(fields.Length > 0 ? "HTTP " + path + " " + fields : "HTTP " + path);

            string file = Path.Combine(dataDir, path.TrimStart('/'));
            if (File.Exists(file + ".json"))
            {
                Reply(ctx, 200, "application/json; charset=utf-8", File.ReadAllBytes(file + ".json"));
            }
            else if (File.Exists(file))
            {
                Reply(ctx, 200, "application/octet-stream", File.ReadAllBytes(file));
            }
            else
            {
                Reply(ctx, 404, "application/json", Error("no data for " + path));
            }
        }

        static byte[] Error(string message)
        {
            return Encoding.UTF8.GetBytes("{\"success\":false,\"error_message\":\"" + message.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}");
        }

        static void Reply(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }

        void AcceptLoop()
        {
            while (running)
            {
                RoomClient c = new RoomClient();
                try
                {
                    c.tcp = room.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                c.tcp.NoDelay = true;
                c.stream = c.tcp.GetStream();
                lock (clients)
                {
                    c.number = ++clientCount;
                    clients.Add(c);
                    WriteLog("ROOM " + c.number + " connected");
                }
                StartThread(() => ReadLoop(c));
            }
        }

        void ReadLoop(RoomClient c)
        {
            try
            {
                StreamReader reader = new StreamReader(c.stream, new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
                    // Log and relay under one lock, so every client gets the lines in log order
                    lock (clients)
                    {
                        WriteLog("ROOM " + c.number + " " + line);
                        foreach (RoomClient other in clients)
                        {
                            if (other == c)
                                continue;
                            try
                            {
                                other.stream.Write(bytes, 0, bytes.Length);
                            }
                            catch (Exception)
                            {
                                // Its own reader notices the broken connection
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (clients)
            {
                clients.Remove(c);
                c.tcp.Close();
                WriteLog("ROOM " + c.number + " closed");
            }
        }
    }
}
