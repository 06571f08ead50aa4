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
        public async Task CheckWithItsServerDown_AnswersUpdateNotLatest()
        {
            IGameUpdater updater = CreateUpdater();
            m_server.Dispose();

            Assert.Equal(GameUpdateStatus.Update, await updater.CheckUpdateAsync().WaitAsync(Timeout));
        }
    }
}
