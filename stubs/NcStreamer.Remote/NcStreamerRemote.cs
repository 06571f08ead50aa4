// Stand-in for the streamer's remoting client: the launcher's side of the link to the running streamer program
// (StandInStreamer). Requests go to the program, which applies them and answers through the events below.
using System;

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
        private static NcStreamerRemote _Remote;

        /// <summary>True while a streamer program runs that the remote can reach.</summary>
        public static bool IsRemotingServerAvailable => StandInStreamer.Running != null;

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

        /// <summary>Connects when started and a streamer program runs; otherwise nothing happens.</summary>
        public void Connect()
        {
            var streamer = StandInStreamer.Running;
            if (Status != RemoteStatus.Started || streamer == null)
                return;
            streamer.Attach(this);
            Status = RemoteStatus.Connected;
            StreamerConnectedEventReceived?.Invoke();
        }

        private StandInStreamer Streamer => Status == RemoteStatus.Connected ? StandInStreamer.Running : null;

        public void RequestStatus()
        {
            var s = Streamer;
            if (s != null)
                StreamerStatusRequestResultReceived?.Invoke(s.OnAir ? StandInStreamer.StreamingStatus : StandInStreamer.IdleStatus, s.Quality, "0", "0");
        }

        public void RequestExit()
        {
            Streamer?.Exit();
        }

        public void RequestMicOn(string deviceId, int volume)
        {
            if (Streamer?.MicOn(deviceId, volume) == true)
                MicOnResponseReceived?.Invoke();
        }

        public void RequestMicOff()
        {
            if (Streamer?.MicOff() == true)
                MicOffResponseReceived?.Invoke();
        }

        public void RequestWebcamOn(string deviceId, float left, float top, float width, float height)
        {
            if (Streamer?.WebcamOn(deviceId, left, top, width, height) == true)
                WebcamOnResponseReceived?.Invoke();
        }

        public void RequestWebcamOff()
        {
            if (Streamer?.WebcamOff() == true)
                WebcamOffResponseReceived?.Invoke();
        }

        public void RequestChromaKeyOn(uint color, int similarity)
        {
            if (Streamer?.ChromaKeyOn(color, similarity) == true)
                ChromaKeyOnResponseReceived?.Invoke();
        }

        public void RequestChromaKeyOff()
        {
            if (Streamer?.ChromaKeyOff() == true)
                ChromaKeyOffResponseReceived?.Invoke();
        }

        public void SetStreamingQuality(string quality)
        {
            var s = Streamer;
            if (s != null)
                StreamingQualityChangedEventReceived?.Invoke(s.SetQuality(quality));
        }

        public void SendBRADELIOStreamingUrl(string url)
        {
            Streamer?.SetStreamingUrl(url);
        }

        internal void OnExited()
        {
            Status = RemoteStatus.Started;
            StreamerExitEventReceived?.Invoke();
        }

        internal void OnError(ErrorCategory category, int error, string reason)
        {
            StreamerErrorReceived?.Invoke(category, error, reason);
        }

        internal void OnStarted(string channel, string[] values)
        {
            var v = new string[10];
            Array.Copy(values, v, Math.Min(values.Length, 10));
            StreamerStartedEventReceived?.Invoke(channel, v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8], v[9]);
        }

        internal void OnMetadataUpdated(string metadata)
        {
            StreamerMetadataUpdateEventReceived?.Invoke(metadata);
        }
    }
}
