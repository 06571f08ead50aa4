using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElneRex.Helpers;
using ElneRex.ViewModels;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight.Messaging;
using L1UpdateServer;
using Xunit;

namespace Program.Tests.ElneRex
{
    /// <summary>
    /// GameWorkManager queues game works and runs them on the updater the launcher creates,
    /// against the L1 update stand-in.
    /// </summary>
    public class GameWorkManagerTests : IDisposable
    {
        private const int LocalTimestamp = 1600000000;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private readonly string m_root = Path.Combine(Path.GetTempPath(), "gwm-" + Guid.NewGuid().ToString("N"));
        private readonly UpdateServer m_server;

        public GameWorkManagerTests()
        {
            m_server = new UpdateServer(Path.Combine(m_root, "server"));
            m_server.Start();
            for (int i = 1; i <= 3; i++)
            {
                string path = Path.Combine(m_root, "server", "main", "data", i + ".txt");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "file " + i);
                File.SetLastWriteTimeUtc(path, DateTimeOffset.FromUnixTimeSeconds(LocalTimestamp + i).UtcDateTime);
            }
        }

        public void Dispose()
        {
            m_server.Dispose();
            try { Directory.Delete(m_root, true); } catch (IOException) { }
        }

        private GameWork CreateWork(string gameId)
        {
            string folder = Directory.CreateDirectory(Path.Combine(m_root, gameId)).FullName;
            foreach (var name in new[] { "time.dat", "restime.dat" })
                File.WriteAllBytes(Path.Combine(folder, name), BitConverter.GetBytes(LocalTimestamp));
            File.WriteAllBytes(Path.Combine(folder, "serverid.dat"), BitConverter.GetBytes(0));
            var game = new Game { GameId = gameId, GameName = gameId, InstallPath = folder, L1UpdateServerNetwork = L1UpdateServerNetwork.LIVE_KOREA, UpdateServerAddress = "127.0.0.1:" + m_server.Port };
            var work = new GameWork { Name = gameId, Type = GameWorkType.Update, InstalledGame = game, GameProductId = gameId, Updater = GameUpdaterRepository.CreateGameUpdaterInstance(game) };
            work.Statuses.Add(UpdaterStatus.Update);
            return work;
        }

        private static Task WhenSubStatus(GameWork work, Func<StatusChangedArgs, bool> reached)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            work.StatusChanged += (s, e) => { if (reached(e)) done.TrySetResult(true); };
            return done.Task.WaitAsync(Timeout);
        }

        private static int Timestamp(GameWork work) => BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(work.InstalledGame.InstallPath, "time.dat")), 0);

        [Fact]
        public async Task AddedWorkBecomesCurrentAndRunsItsFirstStepToEndThenMakesRoomForTheGamesNextWork()
        {
            var manager = new GameWorkManager();
            var work = CreateWork("A");
            var ended = WhenSubStatus(work, e => e.Status == UpdaterStatus.End);

            manager.AddGameWork(work, false, true);
            await ended;

            Assert.Same(work, manager.CurrentGameWork);
            Assert.Equal(new[] { work }, manager.GameWorks);
            Assert.Equal(UpdaterStatus.Update, work.Status);
            Assert.False(manager.IsWorking);
            Assert.Equal(LocalTimestamp + 3, Timestamp(work));

            var next = new GameWork { Name = "A", Type = GameWorkType.Update, InstalledGame = work.InstalledGame, GameProductId = "A", Updater = work.Updater };
            next.Statuses.Add(UpdaterStatus.Update);
            var nextEnded = WhenSubStatus(next, e => e.Status == UpdaterStatus.End);
            manager.AddGameWork(next, false, true);
            await nextEnded;
            Assert.Equal(new[] { next }, manager.GameWorks);
        }

        [Fact]
        public async Task SecondWorkIsQueuedBehindTheCurrentOne()
        {
            var manager = new GameWorkManager();
            var first = CreateWork("A");
            var second = CreateWork("B");
            bool secondStartedEarly = false;
            first.StatusChanged += (s, e) => { if (e.SubStatus == UpdaterSubStatus.Download && second.Status != UpdaterStatus.Idle) secondStartedEarly = true; };
            var firstEnded = WhenSubStatus(first, e => e.Status == UpdaterStatus.End);
            var secondEnded = WhenSubStatus(second, e => e.Status == UpdaterStatus.End);

            manager.AddGameWork(first, false, true);
            manager.AddGameWork(second, false, true);
            manager.AddGameWork(second, false, true);
            Assert.Equal(UpdaterStatus.Idle, second.Status);
            await firstEnded;
            await secondEnded;

            Assert.False(secondStartedEarly);
            Assert.Same(second, manager.CurrentGameWork);
            Assert.Equal(new[] { first, second }, manager.GameWorks);
        }

        [Fact]
        public async Task L1InstallWorkEndsInAnInstallErrorAndTheNextWorkRuns()
        {
            var manager = new GameWorkManager();
            var install = CreateWork("A");
            install.Statuses = new[] { UpdaterStatus.Install, UpdaterStatus.None };
            var next = CreateWork("B");
            var installError = WhenSubStatus(install, e => e.SubStatus == UpdaterSubStatus.InstallError);
            var nextEnded = WhenSubStatus(next, e => e.Status == UpdaterStatus.End);

            manager.AddGameWork(install, false, true);
            manager.AddGameWork(next, false, true);
            await installError;
            await nextEnded;

            Assert.Same(next, manager.CurrentGameWork);
            Assert.Equal(LocalTimestamp + 3, Timestamp(next));
        }

        [Fact]
        public async Task PausedWorkIsReportedAndResumesToEnd()
        {
            var manager = new GameWorkManager();
            var work = CreateWork("A");
            int updates = 0;
            Messenger.Default.Register<string>(this, m => { if (m == "GameWorkUpdated") updates++; });
            var paused = WhenSubStatus(work, e => e.SubStatus == UpdaterSubStatus.Paused);
            Task pausing = null;
            work.StatusChanged += (s, e) => { if (e.SubStatus == UpdaterSubStatus.Download && pausing == null) pausing = manager.PauseGameWorkAsync("A", false); };
            manager.AddGameWork(work, false, true);
            await paused;
            await pausing;
            Assert.Equal(2, updates);
            Assert.Equal(LocalTimestamp, Timestamp(work));

            var ended = WhenSubStatus(work, e => e.Status == UpdaterStatus.End);
            await manager.ResumeGameWorkAsync("A");
            await ended;
            Assert.Equal(LocalTimestamp + 3, Timestamp(work));
            Messenger.Default.Unregister(this);
        }

        [Fact]
        public async Task CancelledWorkEndsInterruptedLeavesTheGameAsItWasAndTheNextWorkRuns()
        {
            var manager = new GameWorkManager();
            var work = CreateWork("A");
            var next = CreateWork("B");
            var interrupted = WhenSubStatus(work, e => e.SubStatus == UpdaterSubStatus.Interrupted);
            var nextEnded = WhenSubStatus(next, e => e.Status == UpdaterStatus.End);
            work.StatusChanged += (s, e) => { if (e.SubStatus == UpdaterSubStatus.Download) manager.CancelGameWorkAsync("A", true); };
            manager.AddGameWork(work, false, true);
            manager.AddGameWork(next, false, true);
            await interrupted;
            await nextEnded;

            Assert.Equal(UpdaterStatus.None, work.Updater.Status);
            Assert.Equal(LocalTimestamp, Timestamp(work));
            Assert.Same(next, manager.CurrentGameWork);
            Assert.Equal(LocalTimestamp + 3, Timestamp(next));
        }
    }
}
