using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core;
using ElneRex.Services;
using Fenberia.Data.Models.NPData;
using Fenberia.Infrastructure;
using Microsoft.ApplicationInsights.DataContracts;
using Program.Tests.FenberiaInfrastructure;
using Xunit;

namespace Program.Tests.ElneRex
{
    [Collection("AppInsights")]
    public class AnalyticsErrorHandlerTests
    {
        private class FailingAppInsights : IAppInsights
        {
            public void TrackPageView(string pageViewName) { }
            public void TrackPageView(string pageViewName, IEnumerable<KeyValuePair<string, string>> values) { }
            public void TrackEvent(string eventName, IDictionary<string, string> properties = null) => throw new InvalidOperationException("offline");
            public void TrackException(Exception ex, IDictionary<string, string> properties = null) { }
            public void SetCustomProperty(string name, string value) { }
        }

        [Fact]
        public async Task FailedGateCallIsTrackedWithItsTextAndLevel()
        {
            var channel = LocalChannel.Capture();
            var gate = new ApiGate("launcher", null, 0, "hw-1", null, null, 0, null, null, null);
            gate.ErrorHandler = new AnalyticsErrorHandler(new AppInsights());

            await gate.GetUserProfileAsync("nobody");

            var ev = channel.Items.OfType<EventTelemetry>().Single();
            string text = $"GetUserProfileAsync: {(int)NPErrorCode.InvalidSession} InvalidSession";
            Assert.Equal(text, ev.Name);
            Assert.Equal(text, ev.Properties["error_str"]);
            Assert.Equal("Log", ev.Properties["error_level"]);
        }

        [Fact]
        public async Task FailingTelemetryDoesNotFailTheCaller()
        {
            var context = new ErrorResultContext("GetBanResult", new ErrorResult(NPErrorCode.UnderMaintenance), ErrorViewLevel.Log);

            await new AnalyticsErrorHandler(new FailingAppInsights()).Handle(context);
        }
    }
}
