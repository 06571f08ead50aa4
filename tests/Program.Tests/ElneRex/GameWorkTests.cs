using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElneRex.ViewModels;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.Games;
using GameUpdateService;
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
        public async Task UpdateWorkOfAUs4GameRunsToEndAndInstallsTheGame()
        {
            using var repo = new US4Repository();
            repo.Publish(1, new Dictionary<string, string> { { "game.exe", "executable " + new string('x', 2000) }, { "data.pak", "data" } });
            var work = CreateWork(await repo.GetGameAsync(), UpdaterStatus.Update);
            Assert.IsType<US4GameUpdater>(work.Updater);
            Assert.Equal(UpdaterStatus.Idle, work.Status);
            var ended = WhenStatus(work, UpdaterStatus.End);

            work.Status = work.Statuses.First();
            await work.Start();
            await ended.WaitAsync(Timeout);

            Assert.False(work.IsWorking);
            Assert.Equal(UpdaterSubStatus.None, work.Updater.SubStatus);
            Assert.True(work.Updater.CanStartGame);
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
                await Assert.ThrowsAnyAsync<Exception>(() => work.Start().WaitAsync(Timeout));
                Assert.Equal(UpdaterSubStatus.ErrorOccurred, work.Updater.SubStatus);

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
