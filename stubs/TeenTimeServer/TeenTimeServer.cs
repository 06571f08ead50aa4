// Stand-in for the teen play-time server: on 127.0.0.1, "GET /?gameAppId=ID" answers the schedule it was given for
// that game (200, the text as is); a game it was not given gets 404, any other request 400.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TeenTimeServer
{
    public sealed class TeenTimeServer : IDisposable
    {
        private readonly IDictionary<string, string> _Schedules;
        private readonly TcpListener _Listener;
        private readonly CancellationTokenSource _Stop = new CancellationTokenSource();

        public TeenTimeServer(IDictionary<string, string> schedulesByGameAppId, int port = 0)
        {
            _Schedules = new Dictionary<string, string>(schedulesByGameAppId);
            _Listener = new TcpListener(IPAddress.Loopback, port);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public int Port { get; }

        public string Uri => $"http://127.0.0.1:{Port}/";

        private async Task AcceptLoop()
        {
            while (!_Stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _Listener.AcceptTcpClientAsync(_Stop.Token);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var reader = new StreamReader(stream, Encoding.ASCII, false, 1, true);
                    var parts = (await reader.ReadLineAsync())?.Split(' ');
                    while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
                    {
                    }

                    string gameAppId = null;
                    if (parts != null && parts.Length >= 2 && parts[0] == "GET")
                    {
                        var query = parts[1].Split(new[] { '?' }, 2);
                        if (query.Length == 2 && query[1].StartsWith("gameAppId="))
                            gameAppId = System.Uri.UnescapeDataString(query[1].Substring("gameAppId=".Length));
                    }

                    if (gameAppId == null)
                        await Write(stream, "400 Bad Request", string.Empty);
                    else if (_Schedules.TryGetValue(gameAppId, out var schedule))
                        await Write(stream, "200 OK", schedule);
                    else
                        await Write(stream, "404 Not Found", string.Empty);
                }
                catch (IOException)
                {
                }
            }
        }

        private static Task Write(Stream stream, string status, string body)
        {
            var content = Encoding.UTF8.GetBytes(body);
            var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {content.Length}\r\nContent-Type: text/plain; charset=utf-8\r\nConnection: close\r\n\r\n");
            var all = new byte[head.Length + content.Length];
            head.CopyTo(all, 0);
            content.CopyTo(all, head.Length);
            return stream.WriteAsync(all, 0, all.Length);
        }

        public void Dispose()
        {
            _Stop.Cancel();
            _Listener.Stop();
        }
    }
}
