using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElneRex.Helpers;
using ElneRex.ViewModels;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.Games;
using GameUpdateService;
using GameUpdateService.Updaters.Lineage1.Exceptions;
using L1UpdateServer;
using Program.Tests.GameUpdateService;
using Xunit;

namespace Program.Tests.ElneRex
{
    /// <summary>
    /// Game works run the updater the launcher creates for their game (GameUpdaterRepository),
    /// against the US4 and L1 update stand-ins.
    /// </summary>
    [Collection(Program.Tests.SelfUpdater.US4InfoClientCollection.Name)]
    public class GameWorkTests : IDisposable
    {
        private const int LocalTimestamp = 1600000000;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private readonly string m_root = Path.Combine(Path.GetTempPath(), "gw-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            try { Directory.Delete(m_root, true); } catch (IOException) { }
        }

        private static GameWork CreateWork(Game game, params UpdaterStatus[] steps)
        {
            return new GameWork
            {
                InstalledGame = game,
                GameProductId = game.GameId,
                Statuses = steps.ToList(),
                Updater = GameUpdaterRepository.CreateGameUpdaterInstance(game)
            };
        }

        /// <summary>Completes when the work's updater reports the given status.</summary>
        private static Task WhenStatus(GameWork work, UpdaterStatus status)
        {
            var reached = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            work.StatusChanged += (s, e) =>
            {
                if (e.Status == status)
                    reached.TrySetResult(true);
            };
            return reached.Task;
        }

        private Game ServeL1Game(int files, out UpdateServer server)
        {
            string folder = Directory.CreateDirectory(Path.Combine(m_root, "l1")).FullName;
            File.WriteAllBytes(Path.Combine(folder, "time.dat"), BitConverter.GetBytes(LocalTimestamp));
            File.WriteAllBytes(Path.Combine(folder, "restime.dat"), BitConverter.GetBytes(LocalTimestamp));
            File.WriteAllBytes(Path.Combine(folder, "serverid.dat"), BitConverter.GetBytes(0));
            server = new UpdateServer(Path.Combine(m_root, "server"));
            server.Start();
            for (int i = 1; i <= files; i++)
            {
                string path = Path.Combine(m_root, "server", "main", "data", i + ".txt");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "file " + i);
                File.SetLastWriteTimeUtc(path, DateTimeOffset.FromUnixTimeSeconds(LocalTimestamp + i).UtcDateTime);
            }
            return new Game
            {
                GameId = "L1",
                InstallPath = folder,
                L1UpdateServerNetwork = L1UpdateServerNetwork.LIVE_KOREA,
                UpdateServerAddress = "127.0.0.1:" + server.Port
            };
        }

        private int L1Timestamp(Game game) => BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(game.InstallPath, "time.dat")), 0);

        [Fact]
        public async Task Us4GameFilledFromTheInfoServerDownloadsItsSetupThenItsUpdateInstallsTheGame()
        {
            using var repo = new US4Repository();
            repo.Publish(1, new Dictionary<string, string> { { "game.exe", "executable " + new string('x', 2000) }, { "data.pak", "data" } });
            Directory.CreateDirectory(Path.Combine(repo.RepositoryFolder, "setup"));
            File.WriteAllText(Path.Combine(repo.RepositoryFolder, "setup", "setup.exe"), "setup program");
            File.AppendAllLines(Path.Combine(repo.InfoFolder, US4Repository.GameId + ".info"), new[] { $"FullDownloadUrl=http://{repo.Repository.Address}/setup/setup.exe", "FullDownloadType=1" });
            var game = new Game { GameId = US4Repository.GameId, InstallPath = repo.InstallPath };
            await GameUpdaterRepository.FillUS4GameAsync(game, "127.0.0.1:" + repo.Info.Port);

            var install = CreateWork(game, UpdaterStatus.Install);
            // What the install options dialog sets on the updater.
            install.Updater.DownloadPath = Path.Combine(m_root, "download");
            install.Updater.AppLanguage = Fenberia.Data.AppLanguages.AppLanguage.Languages[0];
            var update = new GameWork { InstalledGame = game, GameProductId = game.GameId, Statuses = new List<UpdaterStatus> { UpdaterStatus.Update }, Updater = install.Updater };
            var setupRun = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            install.Updater.ErrorDataEvent += (s, e) => setupRun.TrySetResult(e.ErrorCode);
            var ended = WhenStatus(update, UpdaterStatus.End);
            var manager = new GameWorkManager();

            manager.AddGameWork(install, false, true);
            // The downloaded setup program is started; no machine here can run it (nor has the
            // registry it would be found in), so the install waits until it is cancelled.
            Assert.Equal(12, await setupRun.Task.WaitAsync(Timeout));
            Assert.Equal("setup program", File.ReadAllText(Path.Combine(m_root, "download", "setup.exe")));
            Assert.Equal(UpdaterSubStatus.Finalize, install.Updater.SubStatus);
            await manager.CancelGameWorkAsync(game.GameId, true);
            manager.AddGameWork(update, false, true);
            await ended.WaitAsync(Timeout);

            Assert.Same(update, manager.CurrentGameWork);
            Assert.True(update.Updater.CanStartGame);
            Assert.Equal("data", repo.ReadInstalled("data.pak"));
        }

        [Fact]
        public async Task RetryAfterAFailedStepRunsTheStepAgain()
        {
            var game = ServeL1Game(1, out var server);
            using (server)
            {
                server.ProtocolVersion = 2;
                server.ServerId = 3;
                var work = CreateWork(game, UpdaterStatus.Update);
                work.Status = UpdaterStatus.Update;
                ErrorData reported = null;
                work.Updater.ErrorDataEvent += (s, e) => reported = e;
                var error = await Assert.ThrowsAsync<L1UpdateException>(() => work.Start().WaitAsync(Timeout));
                Assert.Equal(UpdaterSubStatus.ErrorOccurred, work.Updater.SubStatus);
                // The error reaches the main window's error handler (HandleL1UpdateExceptionAsync).
                Assert.Same(error, reported.ExceptionInfo);

                server.ProtocolVersion = 0;
                server.ServerId = 0;
                work.Updater.Retry();
                Assert.Equal(UpdaterSubStatus.None, work.Updater.SubStatus);
                await work.Start().WaitAsync(Timeout);

                Assert.Equal(UpdaterStatus.End, work.Updater.Status);
                Assert.Equal(LocalTimestamp + 1, L1Timestamp(game));
            }
        }
    }
}
