using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElneRex.Services.GameActivity;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Infrastructure;
using GameUpdateService.Updaters.Lineage1;
using Microsoft.ApplicationInsights.DataContracts;
using Program.Tests.Lineage1;
using Program.Tests.FenberiaInfrastructure;
using Xunit;

namespace Program.Tests.ElneRex
{
    /// <summary>
    /// The subscriber routes a tracked game's updater events to the activity logger (telemetry),
    /// while an L1 update runs against the stand-in server.
    /// </summary>
    [Collection("AppInsights")]
    public class GameActivitySubscriberTests : L1ServerTestBase
    {
        private readonly LocalChannel m_channel = LocalChannel.Capture();
        private readonly Game m_gameInfo;

        public GameActivitySubscriberTests()
        {
            Serve("main", Path.Combine("data", "a.txt"), "new a", LocalTimestamp + 100);
            m_gameInfo = new Game { GameId = "L1", GameName = "Lineage", InstallPath = m_game };
            m_gameInfo.Updater = new L1GameUpdater(m_gameInfo, L1UpdateServerNetwork.LIVE_KOREA) { UpdateHost = "127.0.0.1:" + m_server.Port };
        }

        private string[] Events() => m_channel.Items.OfType<EventTelemetry>().Select(e => e.Name + ":" + e.Properties["GameCode"]).ToArray();

        [Fact]
        public async Task UpdateOfATrackedGameRecordsItsStartAndEnd()
        {
            var subscriber = new GameActivitySubscriber(new GameAcitivityConfiguration());
            subscriber.AddSubjects(new[] { m_gameInfo, m_gameInfo });

            await m_gameInfo.Updater.RunGameWorkAsync(UpdaterStatus.Update).WaitAsync(Timeout);

            // The run starts with Prepare and ends with Complete; each matches every rule it satisfies,
            // and only the update's own rules, not another action's.
            Assert.Equal(new[] { "Update:L1", "Download:L1", "Update:L1", "Malfunction Detected:L1", "Download:L1" }, Events());
        }

        [Fact]
        public async Task RemovedGameIsNoLongerRecorded()
        {
            var subscriber = new GameActivitySubscriber(new GameAcitivityConfiguration());
            subscriber.AddSubjects(new[] { m_gameInfo });
            subscriber.RemoveSubjects(new[] { m_gameInfo });

            await m_gameInfo.Updater.RunGameWorkAsync(UpdaterStatus.Update).WaitAsync(Timeout);

            Assert.Empty(subscriber.Subjects);
            Assert.Empty(Events());
        }
    }
}
