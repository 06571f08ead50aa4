// Stand-in for the US4 HTTP file repository: serves the files of a folder over HTTP/1.1 on
// 127.0.0.1 (GET and HEAD, "Range: bytes=N-" answered 206, missing files 404), and records which
// paths were fetched. ChunkDelay slows the body down so a download can be caught in the middle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace US4UpdateServer
{
    public sealed class US4RepositoryServer : IDisposable
    {
        private const int ChunkSize = 4096;
        private readonly string _Folder;
        private readonly TcpListener _Listener;
        private readonly CancellationTokenSource _Stop = new CancellationTokenSource();
        private readonly ConcurrentQueue<string> _Fetched = new ConcurrentQueue<string>();

        public US4RepositoryServer(string folder, int port = 0)
        {
            _Folder = Path.GetFullPath(folder);
            _Listener = new TcpListener(IPAddress.Loopback, port);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public int Port { get; }

        public string Address => $"127.0.0.1:{Port}";

        public TimeSpan ChunkDelay { get; set; }

        /// <summary>
        /// Paths (as requested) of the GET requests answered with file content.
        /// </summary>
        public IReadOnlyList<string> Fetched => _Fetched.ToList();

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
                    var requestLine = await reader.ReadLineAsync();
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                    {
                        var colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }

                    var parts = requestLine?.Split(' ');
                    if (parts == null || parts.Length < 2 || (parts[0] != "GET" && parts[0] != "HEAD"))
                    {
                        await WriteHead(stream, "405 Method Not Allowed", 0, null);
                        return;
                    }

                    var path = Uri.UnescapeDataString(parts[1].Split('?')[0]);
                    var file = Path.GetFullPath(Path.Combine(_Folder, path.TrimStart('/')));
                    if (!file.StartsWith(_Folder + Path.DirectorySeparatorChar) || !File.Exists(file))
                    {
                        await WriteHead(stream, "404 Not Found", 0, null);
                        return;
                    }

                    using (var content = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        long from = 0;
                        if (headers.TryGetValue("Range", out var range) && range.StartsWith("bytes=") &&
                            long.TryParse(range.Substring(6).Split('-')[0], out from) && from > 0)
                        {
                            if (from >= content.Length)
                            {
                                await WriteHead(stream, "416 Range Not Satisfiable", 0, $"Content-Range: bytes */{content.Length}\r\n");
                                return;
                            }
                            await WriteHead(stream, "206 Partial Content", content.Length - from, $"Content-Range: bytes {from}-{content.Length - 1}/{content.Length}\r\n");
                        }
                        else
                        {
                            from = 0;
                            await WriteHead(stream, "200 OK", content.Length, null);
                        }

                        if (parts[0] == "HEAD")
                            return;
                        _Fetched.Enqueue(path);
                        content.Position = from;
                        var buffer = new byte[ChunkSize];
                        int read;
                        while ((read = content.Read(buffer, 0, buffer.Length)) > 0 && !_Stop.IsCancellationRequested)
                        {
                            await stream.WriteAsync(buffer, 0, read);
                            if (ChunkDelay > TimeSpan.Zero)
                                await Task.Delay(ChunkDelay);
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static Task WriteHead(Stream stream, string status, long length, string extra)
        {
            var head = $"HTTP/1.1 {status}\r\nContent-Length: {length}\r\nAccept-Ranges: bytes\r\nContent-Type: application/octet-stream\r\n{extra}Connection: close\r\n\r\n";
            var bytes = Encoding.ASCII.GetBytes(head);
            return stream.WriteAsync(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _Stop.Cancel();
            _Listener.Stop();
        }
    }
}
