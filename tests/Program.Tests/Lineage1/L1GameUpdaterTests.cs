using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Enums;
using GameUpdateService.Updaters.Lineage1;
using GameUpdateService.Updaters.Lineage1.Exceptions;
using L1UpdateServer;
using PRIRAVIO.Lineage1;
using Xunit;

namespace Program.Tests.Lineage1
{
    public class L1GameUpdaterTests : L1ServerTestBase
    {
        private void Serve(string name, string text, int timestamp)
        {
            Serve("main", Path.Combine("data", name), text, timestamp);
        }

        private IGameUpdater CreateUpdater()
        {
            var updater = new L1GameUpdater(new Game { GameId = "L1", InstallPath = m_game }, L1UpdateServerNetwork.LIVE_KOREA);
            updater.UpdateHost = "127.0.0.1:" + m_server.Port;
            return updater;
        }

        [Fact]
        public async Task UpdateWork_RunsThroughDownloadAndPackToEndAndLeavesNothingToUpdate()
        {
            Serve("a.txt", "new a", LocalTimestamp + 100);
            Serve("b.txt", "new b", LocalTimestamp + 200);
            IGameUpdater updater = CreateUpdater();
            var steps = new List<UpdaterSubStatus>();
            updater.StatusChanged += (s, e) => steps.Add(e.SubStatus);
            double lastProgress = 0;
            updater.ProgressChanged += (s, e) => lastProgress = e.CurrentDownloadSize;

            Assert.Equal(GameUpdateStatus.Update, await updater.CheckUpdateAsync().WaitAsync(Timeout));
            await updater.RunGameWorkAsync(UpdaterStatus.Update).WaitAsync(Timeout);

            Assert.Equal(new[] { UpdaterSubStatus.Prepare, UpdaterSubStatus.Download, UpdaterSubStatus.Install, UpdaterSubStatus.Complete, UpdaterSubStatus.None }, steps);
            Assert.Equal(UpdaterStatus.End, updater.Status);
            Assert.True(updater.CanStartGame);
            Assert.Equal(updater.DownloadTotalSize, lastProgress);
            Assert.Equal(LocalTimestamp + 200, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(m_game, "time.dat")), 0));
            Assert.Equal(GameUpdateStatus.Latest, await updater.CheckUpdateAsync().WaitAsync(Timeout));
        }

        [Fact]
        public async Task UpdateWork_ServerHalts_EndsErrorOccurredAndRaisesL1UpdateException()
        {
            Serve("a.txt", "new a", LocalTimestamp + 100);
            m_server.ProtocolVersion = 2;
            m_server.ServerId = 3;
            IGameUpdater updater = CreateUpdater();

            ErrorData reported = null;
            updater.ErrorDataEvent += (s, e) => reported = e;

            var error = await Assert.ThrowsAsync<L1UpdateException>(() => updater.UpdateGameAsync().WaitAsync(Timeout));

            Assert.Equal(ExceptionCode.MISMATCH_PROTOCOL, error.L1ExceptionCode);
            Assert.Same(error, reported.ExceptionInfo);
            Assert.Equal(UpdaterStatus.Update, updater.Status);
            Assert.Equal(UpdaterSubStatus.ErrorOccurred, updater.SubStatus);
        }

        [Fact]
        public async Task CheckWithItsServerDown_AnswersUpdateNotLatest()
        {
            IGameUpdater updater = CreateUpdater();
            m_server.Dispose();

            Assert.Equal(GameUpdateStatus.Update, await updater.CheckUpdateAsync().WaitAsync(Timeout));
        }

        [Fact]
        public async Task CancelDuringDownload_EndsInterruptedWithoutError()
        {
            for (int i = 1; i <= 3; i++)
                Serve(i + ".txt", "file " + i, LocalTimestamp + i);
            IGameUpdater updater = CreateUpdater();
            updater.StatusChanged += (s, e) =>
            {
                if (e.SubStatus == UpdaterSubStatus.Download)
                    updater.CancelCurrentActionAsync();
            };

            await updater.UpdateGameAsync().WaitAsync(Timeout);

            Assert.Equal(UpdaterStatus.None, updater.Status);
            Assert.Equal(UpdaterSubStatus.Interrupted, updater.SubStatus);
            Assert.Equal(LocalTimestamp, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(m_game, "time.dat")), 0));
        }

        [Fact]
        public async Task PauseDuringDownload_EndsPausedAndResumeRunsTheWorkToEnd()
        {
            for (int i = 1; i <= 3; i++)
                Serve(i + ".txt", "file " + i, LocalTimestamp + i);
            IGameUpdater updater = CreateUpdater();
            bool paused = false;
            updater.StatusChanged += (s, e) =>
            {
                if (e.SubStatus == UpdaterSubStatus.Download && !paused)
                {
                    paused = true;
                    updater.PauseCurrentActionAsync();
                }
            };

            await updater.UpdateGameAsync().WaitAsync(Timeout);
            Assert.Equal(UpdaterStatus.Update, updater.Status);
            Assert.Equal(UpdaterSubStatus.Paused, updater.SubStatus);

            await updater.ResumeCurrentActionAsync().WaitAsync(Timeout);
            Assert.Equal(UpdaterStatus.End, updater.Status);
            Assert.Equal(LocalTimestamp + 3, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(m_game, "time.dat")), 0));
        }
    }
}
