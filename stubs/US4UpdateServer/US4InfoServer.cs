// Stand-in for the US4 update info server: answers the launcher's protobuf requests over TCP on
// 127.0.0.1 from "{folder}/{gameId}.info" ("Property=value" lines named like the acknowledgement's
// properties) and "{folder}/Company.info". An unknown game gets result 1 (invalid id).
// Requests are [u16 length][u16 command][body], replies [u16 length][u16 command][i32 result][body].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UpdateServerToWelvelioLauncher;
using WelvelioLauncherToUpdateServer;

namespace US4UpdateServer
{
    public sealed class US4InfoServer : IDisposable
    {
        private const int InvalidId = 1, InvalidPacketParams = 3;

        private static readonly (Type Request, Type Acknowledgement)[] Commands =
        {
            (typeof(CompanyInfoRequest), typeof(CompanyInfoAcknowledgement)),
            (typeof(ServiceInfoGameListRequest), typeof(ServiceInfoGameListAcknowledgement)),
            (typeof(GameInfoLaunchRequest), typeof(GameInfoLaunchAcknowledgement)),
            (typeof(GameInfoUpdateRequest), typeof(GameInfoUpdateAcknowledgement)),
            (typeof(GameInfoExeEnableRequest), typeof(GameInfoExeEnableAcknowledgement)),
            (typeof(ServiceInfoDisplayRequest), typeof(ServiceInfoDisplayAcknowledgement)),
            (typeof(VersionInfoReleaseRequest), typeof(VersionInfoReleaseAcknowledgement)),
            (typeof(VersionInfoForwardRequest), typeof(VersionInfoForwardAcknowledgement)),
            (typeof(GameInfoLanguageRequest), typeof(GameInfoLanguageAcknowledgement)),
            (typeof(GameInfoLevelUpdateRequest), typeof(GameInfoLevelUpdateAcknowledgement)),
        };

        private readonly string _Folder;
        private readonly TcpListener _Listener;
        private readonly CancellationTokenSource _Stop = new CancellationTokenSource();

        public US4InfoServer(string folder, int port = 0)
        {
            _Folder = folder;
            _Listener = new TcpListener(IPAddress.Loopback, port);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            // Own threads, not the thread pool, so a pool busy with blocking work elsewhere
            // doesn't hold the answers back.
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port { get; }

        private void AcceptLoop()
        {
            while (!_Stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = _Listener.AcceptTcpClient();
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
            using (var stream = client.GetStream())
            {
                try
                {
                    var header = new byte[4];
                    while (ReadExactly(stream, header))
                    {
                        var length = BitConverter.ToUInt16(header, 0);
                        var command = BitConverter.ToUInt16(header, 2);
                        var body = new byte[Math.Max(0, length - 4)];
                        if (!ReadExactly(stream, body))
                            return;
                        var reply = Answer(command, body);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private byte[] Answer(ushort command, byte[] body)
        {
            var result = 0;
            var ackBody = new MemoryStream();
            if (command >= Commands.Length)
            {
                result = InvalidPacketParams;
            }
            else
            {
                var request = ProtoBuf.Serializer.NonGeneric.Deserialize(Commands[command].Request, new MemoryStream(body));
                var gameId = Commands[command].Request.GetProperty("GameId")?.GetValue(request) as string;
                var values = Load(gameId == null ? "Company" : gameId);
                if (values == null)
                {
                    result = InvalidId;
                }
                else
                {
                    var ack = Activator.CreateInstance(Commands[command].Acknowledgement);
                    foreach (var property in ack.GetType().GetProperties().Where(p => p.CanWrite))
                    {
                        if (property.Name == "GameId")
                            property.SetValue(ack, gameId);
                        else if (values.TryGetValue(property.Name, out var value))
                            property.SetValue(ack, Convert.ChangeType(value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    ProtoBuf.Serializer.NonGeneric.Serialize(ackBody, ack);
                }
            }

            var reply = new MemoryStream();
            reply.Write(BitConverter.GetBytes((ushort)(8 + ackBody.Length)), 0, 2);
            reply.Write(BitConverter.GetBytes(command), 0, 2);
            reply.Write(BitConverter.GetBytes(result), 0, 4);
            ackBody.WriteTo(reply);
            return reply.ToArray();
        }

        private Dictionary<string, string> Load(string name)
        {
            var path = Path.Combine(_Folder, name + ".info");
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(path))
                return null;
            return File.ReadAllLines(path)
                .Select(line => line.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1]);
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }

        public void Dispose()
        {
            _Stop.Cancel();
            _Listener.Stop();
        }
    }
}
