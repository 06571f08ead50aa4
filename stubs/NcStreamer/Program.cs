// Stand-in for the streamer program (the launcher reaches it through NcStreamer.Remote): reads its devices, qualities
// and the broadcast it goes on air with from NcStreamer.data.json beside it, listens on 127.0.0.1 (port: first argument,
// else the NCSTREAMER_PORT setting, else NcStreamerRemote.DefaultPort) and takes the user's commands on its console:
// "live" goes on air, "metadata TEXT" updates the broadcast, "exit" (or Ctrl+C) quits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using NcStreamer.Remote;

namespace NcStreamer
{
    public class StreamerData
    {
        public List<string> Microphones { get; set; } = new List<string>();
        public List<string> Webcams { get; set; } = new List<string>();
        public List<string> Qualities { get; set; } = new List<string>();
        /// <summary>The game window it broadcasts.</summary>
        public string Channel { get; set; }
        /// <summary>The broadcast's values by name (user page, privacy, service provider, access token ...).</summary>
        public Dictionary<string, string> Broadcast { get; set; } = new Dictionary<string, string>();
    }

    public static class Program
    {
        /// <summary>Names of the ten values the program sends when it goes on air, in their order on the link.</summary>
        private static readonly string[] ValueOrder = { "UserPage", "Privacy", "Description", null, "ServiceProvider", null, "PostUrl", "ChannelId", "VideoId", "AccessToken" };

        public static void Main(string[] args)
        {
            var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip };
            var data = JsonSerializer.Deserialize<StreamerData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "NcStreamer.data.json")), options);
            var streamer = new StandInStreamer(data.Microphones, data.Webcams, data.Qualities);
            var port = streamer.Listen(args.Length > 0 ? int.Parse(args[0]) : NcStreamerRemote.Port);
            Console.WriteLine($"Streamer listening on 127.0.0.1:{port}");
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; streamer.ExitRequested.Set(); };
            new Thread(() => ReadCommands(streamer, data)) { IsBackground = true }.Start();
            streamer.ExitRequested.Wait();
            streamer.Exit();
        }

        private static void ReadCommands(StandInStreamer streamer, StreamerData data)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line == "live")
                    streamer.StartStreaming(data.Channel, ValueOrder.Select(n => n != null && data.Broadcast.TryGetValue(n, out var v) ? v : null).ToArray());
                else if (line.StartsWith("metadata "))
                    streamer.UpdateMetadata(line.Substring(9));
                else if (line == "exit")
                    streamer.ExitRequested.Set();
            }
        }
    }
}
