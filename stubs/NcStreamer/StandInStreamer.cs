// Stand-in for the streamer program: listens on 127.0.0.1 for the launcher's remoting client (NcStreamer.Remote), holds
// the microphones, webcams and qualities it was given, applies the settings the launcher sends to its own state and
// reports a device it does not have as an error. "default" names its first microphone, an empty id its first webcam.
// StartStreaming/UpdateMetadata stand for the user going on air in the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using NcStreamer.Remote;

namespace NcStreamer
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
        private readonly ManualResetEventSlim _RemoteGone = new ManualResetEventSlim(true);
        private TcpListener _Listener;
        private StreamWriter _Remote;

        public StandInStreamer(IEnumerable<string> microphones, IEnumerable<string> webcams, IEnumerable<string> qualities)
        {
            _Microphones = microphones.ToList();
            _Webcams = webcams.ToList();
            _Qualities = qualities.ToList();
            Quality = _Qualities.FirstOrDefault();
        }

        /// <summary>Set when the launcher asks the program to exit.</summary>
        public ManualResetEventSlim ExitRequested { get; } = new ManualResetEventSlim();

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

        /// <summary>Listens on 127.0.0.1 (port 0 = any free port) and returns the port.</summary>
        public int Listen(int port)
        {
            _Listener = new TcpListener(IPAddress.Loopback, port);
            _Listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)_Listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// Tells the connected launcher first and stops listening only once it has let go of the link, so the launcher
        /// still finds the program when it hears of the exit.
        /// </summary>
        public void Exit()
        {
            OnAir = false;
            Send("Exited");
            _RemoteGone.Wait(TimeSpan.FromSeconds(5));
            _Listener.Stop();
        }

        /// <summary>Goes on air on the given channel; the remote gets the channel as unpadded base64 and ten values.</summary>
        public void StartStreaming(string channel, params string[] values)
        {
            OnAir = true;
            var v = new string[10];
            Array.Copy(values, v, Math.Min(values.Length, 10));
            Send(new[] { "Started", Convert.ToBase64String(Encoding.UTF8.GetBytes(channel)).TrimEnd('=') }.Concat(v).ToArray());
        }

        public void UpdateMetadata(string metadata)
        {
            Send("Metadata", metadata);
        }

        public override string ToString()
        {
            return $"microphone {(UsesMicrophone ? Microphone + " at " + MicrophoneVolume : "off")}, webcam {(UsesWebcam ? Webcam + " at " + string.Join(",", WebcamArea) : "off")}, " +
                $"chroma key {(UsesChromaKey ? ChromaKeyColor + " within " + ChromaKeySimilarity : "off")}, quality {Quality}, {(OnAir ? StreamingStatus : IdleStatus)}" +
                (StreamingUrl == null ? "" : ", url " + StreamingUrl);
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _Listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>A link that opens with "Connect" becomes the launcher's (the latest one wins); others are dropped.</summary>
        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream);
                var writer = new StreamWriter(stream) { AutoFlush = true };
                try
                {
                    var line = reader.ReadLine();
                    if (line == null || JsonSerializer.Deserialize<string[]>(line)[0] != "Connect")
                        return;
                    _RemoteGone.Reset();
                    _Remote = writer;
                    Send("Connected");
                    Console.WriteLine("Launcher connected.");
                    while ((line = reader.ReadLine()) != null)
                        Apply(JsonSerializer.Deserialize<string[]>(line));
                }
                catch (IOException) { }
                if (_Remote == writer)
                {
                    _Remote = null;
                    _RemoteGone.Set();
                    Console.WriteLine("Launcher gone.");
                }
            }
        }

        private void Apply(string[] request)
        {
            Console.WriteLine("Request: " + string.Join(" ", request));
            var culture = CultureInfo.InvariantCulture;
            switch (request[0])
            {
                case "Status": Send("Status", OnAir ? StreamingStatus : IdleStatus, Quality, "0", "0"); return;
                case "Exit": ExitRequested.Set(); return;
                case "MicOn": Answer(MicOn(request[1], int.Parse(request[2], culture)), "MicOn"); break;
                case "MicOff": UsesMicrophone = false; Send("MicOff"); break;
                case "WebcamOn": Answer(WebcamOn(request[1], request.Skip(2).Select(a => float.Parse(a, culture)).ToArray()), "WebcamOn"); break;
                case "WebcamOff": UsesWebcam = false; Send("WebcamOff"); break;
                case "ChromaKeyOn": ChromaKeyOn(uint.Parse(request[1], culture), int.Parse(request[2], culture)); Send("ChromaKeyOn"); break;
                case "ChromaKeyOff": UsesChromaKey = false; Send("ChromaKeyOff"); break;
                case "Quality": Send("QualityChanged", SetQuality(request[1]).ToString()); break;
                case "StreamingUrl": StreamingUrl = request[1]; break;
            }
            Console.WriteLine("Now: " + this);
        }

        private void Answer(bool applied, string response)
        {
            if (applied)
                Send(response);
        }

        private void Send(params string[] message)
        {
            var remote = _Remote;
            if (remote == null)
                return;
            lock (remote)
            {
                try { remote.WriteLine(JsonSerializer.Serialize(message)); }
                catch (IOException) { }
            }
        }

        private bool MicOn(string deviceId, int volume)
        {
            var device = deviceId == DefaultDevice ? _Microphones.FirstOrDefault() : _Microphones.FirstOrDefault(m => m == deviceId);
            if (device == null)
                return Fail(ErrorCategory.Device, UnknownMicrophone, "No microphone " + deviceId);
            UsesMicrophone = true;
            Microphone = device;
            MicrophoneVolume = volume;
            return true;
        }

        private bool WebcamOn(string deviceId, float[] area)
        {
            var device = string.IsNullOrEmpty(deviceId) ? _Webcams.FirstOrDefault() : _Webcams.FirstOrDefault(w => w == deviceId);
            if (device == null)
                return Fail(ErrorCategory.Device, UnknownWebcam, "No webcam " + deviceId);
            UsesWebcam = true;
            Webcam = device;
            WebcamArea = area;
            return true;
        }

        private void ChromaKeyOn(uint color, int similarity)
        {
            UsesChromaKey = true;
            ChromaKeyColor = color;
            ChromaKeySimilarity = similarity;
        }

        /// <summary>Only a quality the program offers is taken.</summary>
        private bool SetQuality(string quality)
        {
            if (!_Qualities.Contains(quality))
                return false;
            Quality = quality;
            return true;
        }

        private bool Fail(ErrorCategory category, int error, string reason)
        {
            Send("Error", category.ToString(), error.ToString(CultureInfo.InvariantCulture), reason);
            return false;
        }
    }
}
