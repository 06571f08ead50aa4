using System.Collections.Generic;
using System.IO;
using ElneRex;
using ElneRex.Models;
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using GameUpdateService.Updaters;
using Program.Tests.GameUpdateService;
using Xunit;

namespace Program.Tests.ElneRex
{
    [Collection(Program.Tests.SelfUpdater.US4InfoClientCollection.Name)]
    public class SelfUpdateCheckerTests
    {
        [Fact]
        public void TheLauncherIdOfTheCommandLineNamesTheLauncherToTheCheck()
        {
            using var repo = new US4Repository();
            repo.Publish(1, new Dictionary<string, string> { { "QuavaVel.exe", "v1" } });
            repo.Publish(2, new Dictionary<string, string> { { "QuavaVel.exe", "v2" } });
            Directory.CreateDirectory(repo.InstallPath);
            US4SelfUpdateHandler.LauncherPath = repo.InstallPath;
            IniHelper.WriteIniFile("VersionInfo", "GlobalVersion", "1", Path.Combine(repo.InstallPath, $"VersionInfo_{US4Repository.GameId}.ini"));
            // As the shipped launcher data: no id.
            var launcher = new Launcher();
            var handler = new US4SelfUpdateHandler(launcher, $"127.0.0.1:{repo.Info.Port}", null);

            AppArgs.Instance.ParseCommandLine(new string[0]);
            Assert.False(SelfUpdateChecker.NeedSelfupdate(handler, launcher));

            AppArgs.Instance.ParseCommandLine(new[] { "/LauncherId:" + US4Repository.GameId });
            Assert.True(SelfUpdateChecker.NeedSelfupdate(handler, launcher));
        }
    }
}
