using System.Collections.Generic;
using System.Linq;
using Fenberia.Infrastructure;
using Microsoft.ApplicationInsights.DataContracts;
using Xunit;

namespace Program.Tests.FenberiaInfrastructure
{
    [Collection("AppInsights")]
    public class AppInsightsTests
    {
        [Fact]
        public void CallsReachTheClientItCreatesUntilFlush()
        {
            var channel = LocalChannel.Capture("1.2.3");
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
