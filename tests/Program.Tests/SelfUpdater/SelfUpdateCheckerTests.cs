using System.Collections.Generic;
using System.IO;
using ElneRex.Models;
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using GameUpdateService.Updaters;
using Program.Tests.GameUpdateService;
using Xunit;

namespace Program.Tests.SelfUpdater
{
    [Collection(US4InfoClientCollection.Name)]
    public class SelfUpdateCheckerTests
    {
        [Fact]
        public void AnOlderLauncherNeedsAnUpdateAndOneTheServerDoesNotKnowNeedsNone()
        {
            using var repo = new US4Repository();
            repo.Publish(2, new Dictionary<string, string> { { "QuavaVel.exe", "launcher v2" } });
            Directory.CreateDirectory(repo.InstallPath);
            US4SelfUpdateHandler.LauncherPath = repo.InstallPath;
            IniHelper.WriteIniFile("VersionInfo", "GlobalVersion", "1", Path.Combine(repo.InstallPath, $"VersionInfo_{US4Repository.GameId}.ini"));

            foreach (var (id, needed) in new[] { (US4Repository.GameId, true), ("L404", false) })
            {
                var launcher = new Launcher { Id = id };
                var handler = new US4SelfUpdateHandler(launcher, $"127.0.0.1:{repo.Info.Port}", null);
                Assert.Equal(needed, SelfUpdateChecker.NeedSelfupdate(handler, launcher));
            }
        }
    }
}
