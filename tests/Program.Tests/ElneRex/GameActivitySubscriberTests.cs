using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElneRex.Services.GameActivity;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Infrastructure;
using GameUpdateService.Updaters.Lineage1;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Program.Tests.Lineage1;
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
        private class LocalChannel : ITelemetryChannel
        {
            public readonly ConcurrentQueue<ITelemetry> Items = new ConcurrentQueue<ITelemetry>();
            public bool? DeveloperMode { get; set; }
            public string EndpointAddress { get; set; }
            public void Send(ITelemetry item) => Items.Enqueue(item);
            public void Flush() { }
            public void Dispose() { }
        }

        private class Configuration : IGameAcitivityConfiguration
        {
            public IGameActivityLogger Logger { get; } = new GameActivityLogger();
            public IEnumerable<GameActivitySpecification> Specifications { get; } = new[]
            {
                new GameActivitySpecification("UpdateStart", d => d.Status == UpdaterStatus.Update && d.SubStatus == UpdaterSubStatus.Prepare),
                new GameActivitySpecification("UpdateEnd", d => d.Status == UpdaterStatus.Update && d.SubStatus == UpdaterSubStatus.Complete),
            };
        }

        private readonly LocalChannel m_channel = new LocalChannel();
        private readonly Game m_gameInfo;

        public GameActivitySubscriberTests()
        {
#pragma warning disable CS0618
            TelemetryConfiguration.Active.TelemetryChannel = m_channel;
#pragma warning restore CS0618
            AppInsights.Init("00000000-0000-0000-0000-000000000000", "1.0.0");
            Serve("main", Path.Combine("data", "a.txt"), "new a", LocalTimestamp + 100);
            m_gameInfo = new Game { GameId = "L1", GameName = "Lineage", InstallPath = m_game };
            m_gameInfo.Updater = new L1GameUpdater(m_gameInfo, L1UpdateServerNetwork.LIVE_KOREA) { UpdateHost = "127.0.0.1:" + m_server.Port };
        }

        private string[] Events() => m_channel.Items.OfType<EventTelemetry>().Select(e => e.Name + ":" + e.Properties["GameCode"]).ToArray();

        [Fact]
        public async Task UpdateOfATrackedGameRecordsItsStartAndEnd()
        {
            var subscriber = new GameActivitySubscriber(new Configuration());
            subscriber.AddSubjects(new[] { m_gameInfo, m_gameInfo });

            await m_gameInfo.Updater.RunGameWorkAsync(UpdaterStatus.Update).WaitAsync(Timeout);

            Assert.Equal(new[] { "UpdateStart:L1", "UpdateEnd:L1" }, Events());
        }

        [Fact]
        public async Task RemovedGameIsNoLongerRecorded()
        {
            var subscriber = new GameActivitySubscriber(new Configuration());
            subscriber.AddSubjects(new[] { m_gameInfo });
            subscriber.RemoveSubjects(new[] { m_gameInfo });

            await m_gameInfo.Updater.RunGameWorkAsync(UpdaterStatus.Update).WaitAsync(Timeout);

            Assert.Empty(subscriber.Subjects);
            Assert.Empty(Events());
        }
    }
}
