using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GameUpdateService.Updaters.Lineage1;
using L1UpdateServer;
using PRIRAVIO.Lineage1;
using Xunit;

namespace Program.Tests.Lineage1
{
    public class L1UpdateManagerTests : L1ServerTestBase
    {
        private L1UpdateResult m_doneResult;

        private int ReadTimestamp(string fileName)
        {
            return BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(m_game, fileName)), 0);
        }

        private L1UpdateManager CreateManager()
        {
            var manager = new L1UpdateManager(ServerType.LIVE_KOREA);
            manager.Updater.SetUpdateHost("127.0.0.1:" + m_server.Port);
            return manager;
        }

        private L1SubscribeConfigurator Subscribers(Action onDownloadStarted = null)
        {
            var configurator = new L1SubscribeConfigurator();
            configurator.AddStateHandler(L1UpdatePhase.Downloading, new L1RelaySubscriber(_ => onDownloadStarted?.Invoke(), _ => { }, _ => { }));
            configurator.AddStateHandler(L1UpdatePhase.Recovering, null);
            configurator.AddStateHandler(L1UpdatePhase.Packing, null);
            configurator.AddStateHandler(L1UpdatePhase.Done, new L1RelaySubscriber(_ => { }, _ => { }, r => m_doneResult = r));
            return configurator;
        }

        [Fact]
        public async Task Recovery_RestoresEveryRecoveryFileWhateverItsTimestamp()
        {
            Serve("recovery", "client.bin", "restored", LocalTimestamp - 1000);
            var manager = CreateManager();

            await manager.StartAsync(m_game, true, Subscribers()).WaitAsync(Timeout);

            Assert.Equal(L1ResultState.Completed, m_doneResult.State);
            Assert.Equal("restored", File.ReadAllText(Path.Combine(m_game, "client.bin")));
            Assert.Equal(LocalTimestamp, ReadTimestamp("time.dat"));
        }

        [Fact]
        public async Task Update_ServerUnreachable_EndsInErrorWithConnectionFailure()
        {
            var manager = CreateManager();
            m_server.Dispose();

            await manager.StartAsync(m_game, false, Subscribers()).WaitAsync(Timeout);

            Assert.Equal(L1ResultState.Error, m_doneResult.State);
            Assert.Contains(m_doneResult.Exceptions, e => e.L1ExceptionCode == ExceptionCode.CONNECTION_FAILURE_UPDATED_IS_NOT_ABLABLE);
        }

        [Fact]
        public async Task ProgressController_CountsDownloadAndPackTargetFilesFromServer()
        {
            Serve("main", Path.Combine("data", "a.txt"), "new data", LocalTimestamp + 100);
            Serve("main", Path.Combine("data", "old.txt"), "old data", LocalTimestamp - 100);
            Serve("resource", Path.Combine("sprite", "1.spr"), "sprite", LocalTimestamp + 200);
            var manager = CreateManager();
            manager.WorkingPath = m_game;
            var controller = new L1UpdateProgressController(manager.Updater);

            Assert.True(await controller.HasUpdate().WaitAsync(Timeout));
            // two files to download, and the same two again as pack targets
            Assert.Equal(4, controller.UpdateCount);
        }

        [Fact]
        public void ReadPolicy_StopsWaitingOnceFailuresPassTheLimit()
        {
            var policy = new ReadSocketPolicy();
            for (var i = 0; i < 61; i++)
                policy.Fail();

            Assert.False(policy.IsWaiting(NetworkModule.DownloadMode.FILE));
        }
    }
}
