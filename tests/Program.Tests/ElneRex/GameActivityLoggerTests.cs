using System.Collections.Generic;
using System.Linq;
using ElneRex.Services.GameActivity;
using Fenberia.Data;
using Fenberia.Infrastructure;
using Microsoft.ApplicationInsights.DataContracts;
using Program.Tests.FenberiaInfrastructure;
using Xunit;

namespace Program.Tests.ElneRex
{
    [Collection("AppInsights")]
    public class GameActivityLoggerTests
    {
        [Fact]
        public void StartAndEndOfAGameAreRecordedWithTheGameAndActivity()
        {
            var channel = LocalChannel.Capture();
            var game = new Game { GameId = "G100", GameName = "Test game" };
            IGameActivityLogger logger = new GameActivityLogger();

            logger.Log("Launch", "act-1", game);
            logger.Log("Terminate", "act-1", game, new Dictionary<string, string> { { "GameName", "renamed" }, { "ExitCode", "0" } });

            var events = channel.Items.OfType<EventTelemetry>().ToList();
            Assert.Equal(new[] { "Launch", "Terminate" }, events.Select(e => e.Name));
            Assert.All(events, e => Assert.Equal("G100", e.Properties["GameCode"]));
            Assert.All(events, e => Assert.Equal("act-1", e.Properties["AcivityId"]));
            Assert.Equal("Test game", events[0].Properties["GameName"]);
            Assert.Equal("renamed", events[1].Properties["GameName"]);
            Assert.Equal("0", events[1].Properties["ExitCode"]);
        }

        [Fact]
        public void ErrorWithoutAGameIsRecordedWithAnEmptyGameCode()
        {
            var channel = LocalChannel.Capture();

            new GameActivityLogger().ErrorLog(new ErrorData { UserId = 7, ActivityId = "act-2", Info = "download", Reason = "disk full", UpdaterStatus = UpdaterStatus.Updating });

            var ev = channel.Items.OfType<EventTelemetry>().Single();
            Assert.Equal("ErrorLogger", ev.Name);
            Assert.Equal("", ev.Properties["GameCode"]);
            Assert.Equal("7", ev.Properties["userID"]);
            Assert.Equal("disk full", ev.Properties["Reason"]);
            Assert.Equal("Updating", ev.Properties["UpdaterStatus"]);
        }
    }
}
