using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Fenberia.Infrastructure;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Xunit;

namespace Program.Tests.FenberiaInfrastructure
{
    [Collection("AppInsights")]
    public class AppInsightsTests
    {
        private class LocalChannel : ITelemetryChannel
        {
            public readonly ConcurrentQueue<ITelemetry> Items = new ConcurrentQueue<ITelemetry>();
            public bool? DeveloperMode { get; set; }
            public string EndpointAddress { get; set; }
            public void Send(ITelemetry item) => Items.Enqueue(item);
            public void Flush() { }
            public void Dispose() { }
        }

        [Fact]
        public void CallsReachTheClientItCreatesUntilFlush()
        {
            var channel = new LocalChannel();
#pragma warning disable CS0618
            TelemetryConfiguration.Active.TelemetryChannel = channel;
#pragma warning restore CS0618

            AppInsights.Init("00000000-0000-0000-0000-000000000000", "1.2.3");
            AppInsights.SetCustomProperty("Region", "A");
            AppInsights.SetCustomProperty("Region", "B");
            IAppInsights wrapper = new AppInsights();
            wrapper.TrackEvent("Started");
            wrapper.TrackPageView("Main", new Dictionary<string, string> { ["From"] = "Splash" });
            AppInsights.Flush();
            AppInsights.TrackEvent("AfterFlush");

            var ev = channel.Items.OfType<EventTelemetry>().Single();
            Assert.Equal("Started", ev.Name);
            Assert.Equal("1.2.3", ev.Context.Component.Version);
            Assert.Equal("B", ev.Properties["Region"]);
            var page = channel.Items.OfType<PageViewTelemetry>().Single();
            Assert.Equal("Splash", page.Properties["From"]);
        }
    }
}
