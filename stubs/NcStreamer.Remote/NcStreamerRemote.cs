// Stand-in for the streamer's remoting client: the launcher's side of the link to the running streamer program (the
// stand-in in stubs/NcStreamer), over a local channel on 127.0.0.1 (Port). Requests go to the program, which applies
// them and answers through the events below; its answers arrive on the link's own thread.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

namespace NcStreamer.Remote
{
    public enum RemoteStatus
    {
        Stopped,
        Started,
        Connected
    }

    public enum ErrorCategory
    {
        Unknown,
        Connection,
        Device,
        Streaming
    }

    public delegate void StatusRequestResultHandler(string status, string qualityLevel, string currentInputOrder, string totalInputOrderLength);

    public delegate void StreamerStartedHandler(string channel, string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8, string value9, string value10);

    public delegate void StreamerErrorHandler(ErrorCategory category, int error, string reason);

    public class NcStreamerRemote
    {
        public const int DefaultPort = 47310;

        private static NcStreamerRemote _Remote;
        private StreamWriter _Writer;

        /// <summary>Port of the streamer program on 127.0.0.1: the NCSTREAMER_PORT setting, else DefaultPort.</summary>
        public static int Port { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("NCSTREAMER_PORT"), out var port) ? port : DefaultPort;

        /// <summary>True while a streamer program listens on 127.0.0.1:Port.</summary>
        public static bool IsRemotingServerAvailable
        {
            get { return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == Port && IPAddress.Loopback.Equals(e.Address)); }
        }

        public static void Initialize()
        {
            _Remote = _Remote ?? new NcStreamerRemote();
        }

        /// <summary>Null until Initialize.</summary>
        public static NcStreamerRemote Get()
        {
            return _Remote;
        }

        public RemoteStatus Status { get; private set; }

        public event Action StreamerConnectedEventReceived;
        public event Action StreamerExitEventReceived;
        public event StatusRequestResultHandler StreamerStatusRequestResultReceived;
        public event StreamerStartedHandler StreamerStartedEventReceived;
        public event Action<string> StreamerMetadataUpdateEventReceived;
        public event StreamerErrorHandler StreamerErrorReceived;
        public event Action<bool> StreamingQualityChangedEventReceived;
        public event Action MicOnResponseReceived;
        public event Action MicOffResponseReceived;
        public event Action WebcamOnResponseReceived;
        public event Action WebcamOffResponseReceived;
        public event Action ChromaKeyOnResponseReceived;
        public event Action ChromaKeyOffResponseReceived;

        public void Start()
        {
            if (Status == RemoteStatus.Stopped)
                Status = RemoteStatus.Started;
        }

        /// <summary>Connects when started and the streamer program answers; otherwise nothing happens.</summary>
        public void Connect()
        {
            if (Status != RemoteStatus.Started)
                return;
            var client = new TcpClient();
            try
            {
                client.Connect(IPAddress.Loopback, Port);
                client.ReceiveTimeout = 2000;
                var stream = client.GetStream();
                var writer = new StreamWriter(stream) { AutoFlush = true };
                var reader = new StreamReader(stream);
                writer.WriteLine(JsonSerializer.Serialize(new[] { "Connect" }));
                if (reader.ReadLine() != JsonSerializer.Serialize(new[] { "Connected" }))
                    throw new IOException("The streamer did not take the connection.");
                client.ReceiveTimeout = 0;
                _Writer = writer;
                Status = RemoteStatus.Connected;
                new Thread(() => Receive(client, reader)) { IsBackground = true }.Start();
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException)
            {
                client.Dispose();
                return;
            }
            StreamerConnectedEventReceived?.Invoke();
        }

        public void RequestStatus() => Send("Status");

        public void RequestExit() => Send("Exit");

        public void RequestMicOn(string deviceId, int volume) => Send("MicOn", deviceId, volume);

        public void RequestMicOff() => Send("MicOff");

        public void RequestWebcamOn(string deviceId, float left, float top, float width, float height) => Send("WebcamOn", deviceId, left, top, width, height);

        public void RequestWebcamOff() => Send("WebcamOff");

        public void RequestChromaKeyOn(uint color, int similarity) => Send("ChromaKeyOn", color, similarity);

        public void RequestChromaKeyOff() => Send("ChromaKeyOff");

        public void SetStreamingQuality(string quality) => Send("Quality", quality);

        public void SendBRADELIOStreamingUrl(string url) => Send("StreamingUrl", url);

        /// <summary>Sends one request line (a JSON array of strings) while connected.</summary>
        private void Send(params object[] parts)
        {
            var writer = _Writer;
            if (writer == null)
                return;
            lock (writer)
            {
                try { writer.WriteLine(JsonSerializer.Serialize(parts.Select(p => Convert.ToString(p, CultureInfo.InvariantCulture)).ToArray())); }
                catch (IOException) { }
            }
        }

        /// <summary>
        /// Raises the program's answers until it says it exits or the link drops; the exit event is raised before the
        /// link is closed, since the program keeps listening until then.
        /// </summary>
        private void Receive(TcpClient client, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null && Dispatch(JsonSerializer.Deserialize<string[]>(line)))
                {
                }
            }
            catch (IOException) { }
            _Writer = null;
            Status = RemoteStatus.Started;
            StreamerExitEventReceived?.Invoke();
            client.Dispose();
        }

        private bool Dispatch(string[] m)
        {
            switch (m[0])
            {
                case "Exited": return false;
                case "Status": StreamerStatusRequestResultReceived?.Invoke(m[1], m[2], m[3], m[4]); break;
                case "Started": StreamerStartedEventReceived?.Invoke(m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11]); break;
                case "Metadata": StreamerMetadataUpdateEventReceived?.Invoke(m[1]); break;
                case "Error": StreamerErrorReceived?.Invoke((ErrorCategory)Enum.Parse(typeof(ErrorCategory), m[1]), int.Parse(m[2]), m[3]); break;
                case "QualityChanged": StreamingQualityChangedEventReceived?.Invoke(bool.Parse(m[1])); break;
                case "MicOn": MicOnResponseReceived?.Invoke(); break;
                case "MicOff": MicOffResponseReceived?.Invoke(); break;
                case "WebcamOn": WebcamOnResponseReceived?.Invoke(); break;
                case "WebcamOff": WebcamOffResponseReceived?.Invoke(); break;
                case "ChromaKeyOn": ChromaKeyOnResponseReceived?.Invoke(); break;
                case "ChromaKeyOff": ChromaKeyOffResponseReceived?.Invoke(); break;
            }
            return true;
        }
    }
}
