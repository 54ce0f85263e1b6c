// Stand-in for the published spreadsheet: answers GET ...?gid=N with <folder>/N.tsv on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SheetServer
{
    /// <summary>Tiny HTTP server for tab-separated sheets; usable in-process by tests.</summary>
    public sealed class Server : IDisposable
    {
        readonly TcpListener listener;
        readonly string folder;

        public int Port { get; }

        /// <summary>Base address, e.g. http://127.0.0.1:8765 (what UNITY_WWW_HOST takes).</summary>
        public string Url => "http://127.0.0.1:" + Port;

        Server(string folder, TcpListener listener)
        {
            this.folder = folder;
            this.listener = listener;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Starts serving the folder; port 0 picks a free port (see Port/Url).</summary>
        public static Server Start(string folder, int port = 0)
        {
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            var s = new Server(Path.GetFullPath(folder), l);
            _ = s.AcceptLoop();
            return s;
        }

        public void Stop() => listener.Stop();

        public void Dispose() => Stop();

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(client));
            }
        }

        void Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string requestLine = reader.ReadLine() ?? "";
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    var (status, body) = Answer(requestLine);
                    var head = "HTTP/1.1 " + status + "\r\nContent-Type: text/tab-separated-values; charset=utf-8\r\nContent-Length: "
                        + body.Length + "\r\nConnection: close\r\n\r\n";
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (Exception) { }
            }
        }

        /// <summary>GET with gid=N in the query gives N.tsv; anything else is an error status.</summary>
        (string, byte[]) Answer(string requestLine)
        {
            var parts = requestLine.Split(' ');
            if (parts.Length < 2 || parts[0] != "GET")
                return ("405 Method Not Allowed", Encoding.ASCII.GetBytes("GET only"));
            int q = parts[1].IndexOf('?');
            if (q >= 0)
                foreach (var pair in parts[1].Substring(q + 1).Split('&'))
                    if (pair.StartsWith("gid=") && int.TryParse(pair.Substring(4), out int gid) && gid >= 0)
                    {
                        var file = Path.Combine(folder, gid + ".tsv");
                        return File.Exists(file)
                            ? ("200 OK", File.ReadAllBytes(file))
                            : ("404 Not Found", Encoding.ASCII.GetBytes("no sheet " + gid));
                    }
            return ("404 Not Found", Encoding.ASCII.GetBytes("no gid"));
        }
    }
}
