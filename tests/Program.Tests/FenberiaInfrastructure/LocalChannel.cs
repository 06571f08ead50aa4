using System.Collections.Concurrent;
using Fenberia.Infrastructure;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Program.Tests.FenberiaInfrastructure
{
    /// <summary>
    /// Keeps the telemetry the AppInsights client sends, in place of the network channel.
    /// </summary>
    public class LocalChannel : ITelemetryChannel
    {
        public readonly ConcurrentQueue<ITelemetry> Items = new ConcurrentQueue<ITelemetry>();
        public bool? DeveloperMode { get; set; }
        public string EndpointAddress { get; set; }
        public void Send(ITelemetry item) => Items.Enqueue(item);
        public void Flush() { }
        public void Dispose() { }

        /// <summary>Points the client AppInsights.Init creates at a new local channel.</summary>
        public static LocalChannel Capture(string appVersion = "1.0.0")
        {
            var channel = new LocalChannel();
#pragma warning disable CS0618
            TelemetryConfiguration.Active.TelemetryChannel = channel;
#pragma warning restore CS0618
            AppInsights.Init("00000000-0000-0000-0000-000000000000", appVersion);
            return channel;
        }
    }
}
