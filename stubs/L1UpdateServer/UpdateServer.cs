// Stand-in for the L1 update server that PRIRAVIO.Lineage1's NetworkModule talks to over TCP.
// Listens on 127.0.0.1 (port 0 = any free port) and serves the files of a folder:
//   <root>/main/...      main list        (asked for with the time.dat timestamp)
//   <root>/resource/...  resource list    (asked for with the restime.dat timestamp)
//   <root>/recovery/...  recovery list    (asked for with timestamp 0)
// A file's timestamp is its last write time in Unix seconds; a list holds the files newer than the
// timestamp the client sent, oldest first. Names go out relative to the list folder with the local
// path separator.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace L1UpdateServer
{
    public class UpdateServer : IDisposable
    {
        private readonly string m_root;
        private TcpListener m_listener;

        public UpdateServer(string root)
        {
            m_root = root;
        }

        /// <summary>Compression byte as on the wire: 0 brotli, 1 gzip.</summary>
        public byte Compression { get; set; }

        /// <summary>When above 0, every list starts with -(ServerId &lt;&lt; 16 | ProtocolVersion).</summary>
        public int ProtocolVersion { get; set; }

        /// <summary>A server with an id announces only its version and id, and sends no list.</summary>
        public int ServerId { get; set; }

        public int Port { get; private set; }

        public int Start(int port = 0)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            // Own threads, not the thread pool: the client gives up after a 3 s receive timeout,
            // and a pool busy with blocking work elsewhere could start the reply later than that.
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return Port;
        }

        public void Dispose()
        {
            m_listener?.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    int listIndex = 0;
                    byte[] head;
                    while ((head = ReadExact(stream, 4)) != null)
                    {
                        if (head[0] == 0xFF)
                        {
                            // Count request: 0xFF, type, trailer size; the trailer holds the timestamp and,
                            // for pack targets, a length-prefixed folder name.
                            byte[] trailer = ReadExact(stream, ReadShort(head, 2));
                            string folder = trailer.Length > 6 ? Encoding.ASCII.GetString(trailer, 6, ReadShort(trailer, 4) - 1) : null;
                            int count = Count(head[1], ReadInt(trailer, 0), folder);
                            var reply = new MemoryStream();
                            reply.WriteByte(head[1]);
                            WriteInt(reply, 4);
                            WriteInt(reply, count);
                            stream.Write(reply.ToArray());
                        }
                        else
                        {
                            int timestamp = ReadInt(head, 0);
                            // The main list comes first on a connection, the resource list second.
                            SendList(stream, timestamp == 0 ? "recovery" : listIndex++ == 0 ? "main" : "resource", timestamp);
                        }
                    }
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }

        private int Count(byte type, int timestamp, string folder)
        {
            switch (type)
            {
                case 1: return Files("main", timestamp).Count;
                case 2: return Files("resource", timestamp).Count;
                case 3: return Files("recovery", 0).Count;
                case 4: return Files("main", timestamp).Count(f => InFolder(f.Name, folder));
                case 5: return Files("resource", timestamp).Count(f => InFolder(f.Name, folder));
                default: return 0;
            }
        }

        private static bool InFolder(string name, string folder)
        {
            return name.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private void SendList(NetworkStream stream, string list, int timestamp)
        {
            var header = new MemoryStream();
            if (ProtocolVersion > 0)
            {
                WriteInt(header, -((ServerId << 16) | ProtocolVersion));
                if (ServerId != 0)
                {
                    stream.Write(header.ToArray());
                    return;
                }
            }
            List<(string Name, string Path, int Timestamp)> files = Files(list, timestamp);
            WriteInt(header, files.Count);
            stream.Write(header.ToArray());

            foreach (var file in files)
            {
                byte[] name = Encoding.UTF8.GetBytes(file.Name);
                byte[] data = Compress(File.ReadAllBytes(file.Path));
                var item = new MemoryStream();
                item.WriteByte(Compression);
                item.WriteByte((byte)name.Length);
                item.Write(name);
                WriteInt(item, data.Length);
                item.Write(data);
                WriteInt(item, file.Timestamp);
                stream.Write(item.ToArray());
            }
        }

        private List<(string Name, string Path, int Timestamp)> Files(string list, int timestamp)
        {
            string folder = Path.Combine(m_root, list);
            if (!Directory.Exists(folder))
                return new List<(string, string, int)>();
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(p => (Name: Path.GetRelativePath(folder, p), Path: p,
                              Timestamp: (int)new DateTimeOffset(File.GetLastWriteTimeUtc(p)).ToUnixTimeSeconds()))
                .Where(f => f.Timestamp > timestamp)
                .OrderBy(f => f.Timestamp).ThenBy(f => f.Name, StringComparer.Ordinal)
                .ToList();
        }

        private byte[] Compress(byte[] data)
        {
            var output = new MemoryStream();
            using (Stream zip = Compression == 1
                       ? new GZipStream(output, CompressionLevel.Optimal, true)
                       : new BrotliStream(output, CompressionLevel.Optimal, true))
            {
                zip.Write(data);
            }
            return output.ToArray();
        }

        private static byte[] ReadExact(Stream stream, int length)
        {
            byte[] buffer = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(buffer, read, length - read);
                if (n == 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        private static int ReadInt(byte[] buffer, int index)
        {
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, index));
        }

        private static short ReadShort(byte[] buffer, int index)
        {
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, index));
        }

        private static void WriteInt(Stream stream, int value)
        {
            stream.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value)));
        }
    }
}
