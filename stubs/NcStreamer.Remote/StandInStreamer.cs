// Stand-in for the streamer program: runs in-process (Run, Exit), holds the microphones, webcams and qualities it was
// given, applies the settings the launcher sends to its own state and reports a device it does not have as an error.
// "default" names its first microphone. StartStreaming/UpdateMetadata stand for the user going on air in the program.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NcStreamer.Remote
{
    public class StandInStreamer
    {
        public const string StreamingStatus = "streaming";
        public const string IdleStatus = "idle";
        public const string DefaultDevice = "default";
        public const int UnknownMicrophone = 1;
        public const int UnknownWebcam = 2;

        private readonly List<string> _Microphones;
        private readonly List<string> _Webcams;
        private readonly List<string> _Qualities;
        private NcStreamerRemote _Remote;

        private StandInStreamer(IEnumerable<string> microphones, IEnumerable<string> webcams, IEnumerable<string> qualities)
        {
            _Microphones = microphones.ToList();
            _Webcams = webcams.ToList();
            _Qualities = qualities.ToList();
            Quality = _Qualities.FirstOrDefault();
        }

        public static StandInStreamer Running { get; private set; }

        public static StandInStreamer Run(IEnumerable<string> microphones, IEnumerable<string> webcams, IEnumerable<string> qualities)
        {
            Running?.Exit();
            return Running = new StandInStreamer(microphones, webcams, qualities);
        }

        public bool UsesMicrophone { get; private set; }
        public string Microphone { get; private set; }
        public int MicrophoneVolume { get; private set; }
        public bool UsesWebcam { get; private set; }
        public string Webcam { get; private set; }
        /// <summary>Left, top, width and height of the webcam picture.</summary>
        public float[] WebcamArea { get; private set; }
        public bool UsesChromaKey { get; private set; }
        public uint ChromaKeyColor { get; private set; }
        public int ChromaKeySimilarity { get; private set; }
        public string Quality { get; private set; }
        public string StreamingUrl { get; private set; }
        public bool OnAir { get; private set; }

        public void Exit()
        {
            if (Running == this)
                Running = null;
            OnAir = false;
            var remote = _Remote;
            _Remote = null;
            remote?.OnExited();
        }

        /// <summary>Goes on air on the given channel; the remote gets the channel as unpadded base64 and the values.</summary>
        public void StartStreaming(string channel, params string[] values)
        {
            OnAir = true;
            _Remote?.OnStarted(Convert.ToBase64String(Encoding.UTF8.GetBytes(channel)).TrimEnd('='), values);
        }

        public void UpdateMetadata(string metadata)
        {
            _Remote?.OnMetadataUpdated(metadata);
        }

        internal void Attach(NcStreamerRemote remote)
        {
            _Remote = remote;
        }

        internal bool MicOn(string deviceId, int volume)
        {
            var device = deviceId == DefaultDevice ? _Microphones.FirstOrDefault() : _Microphones.FirstOrDefault(m => m == deviceId);
            if (device == null)
                return Fail(ErrorCategory.Device, UnknownMicrophone, "No microphone " + deviceId);
            UsesMicrophone = true;
            Microphone = device;
            MicrophoneVolume = volume;
            return true;
        }

        internal bool MicOff()
        {
            UsesMicrophone = false;
            return true;
        }

        internal bool WebcamOn(string deviceId, float left, float top, float width, float height)
        {
            if (!_Webcams.Contains(deviceId))
                return Fail(ErrorCategory.Device, UnknownWebcam, "No webcam " + deviceId);
            UsesWebcam = true;
            Webcam = deviceId;
            WebcamArea = new[] { left, top, width, height };
            return true;
        }

        internal bool WebcamOff()
        {
            UsesWebcam = false;
            return true;
        }

        internal bool ChromaKeyOn(uint color, int similarity)
        {
            UsesChromaKey = true;
            ChromaKeyColor = color;
            ChromaKeySimilarity = similarity;
            return true;
        }

        internal bool ChromaKeyOff()
        {
            UsesChromaKey = false;
            return true;
        }

        /// <summary>Only a quality the program offers is taken.</summary>
        internal bool SetQuality(string quality)
        {
            if (!_Qualities.Contains(quality))
                return false;
            Quality = quality;
            return true;
        }

        internal void SetStreamingUrl(string url)
        {
            StreamingUrl = url;
        }

        private bool Fail(ErrorCategory category, int error, string reason)
        {
            _Remote?.OnError(category, error, reason);
            return false;
        }
    }
}
