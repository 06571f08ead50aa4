using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using GameUpdateService.Updaters;
using Program.Tests.GameUpdateService;
using Xunit;

namespace Program.Tests.SelfUpdater
{
    /// <summary>
    /// These tests share the launcher's process-wide state (AppArgs.Instance): they run alone.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class US4InfoClientCollection
    {
        public const string Name = "US4 info client";
    }

    [Collection(US4InfoClientCollection.Name)]
    public class US4SelfUpdateHandlerTests
    {
        private static readonly Dictionary<string, string> Launcher1 = new Dictionary<string, string>
        {
            { "QuavaVel.exe", "launcher v1 " + new string('l', 2000) },
            { "QuavaVel.dll", "library v1 " + new string('b', 3000) },
            { "SelfUpdater.exe", "self updater" }
        };

        private static readonly Dictionary<string, string> Launcher2 = new Dictionary<string, string>(Launcher1)
        {
            ["QuavaVel.dll"] = "library v2 " + new string('c', 3000),
            ["Skins.dat"] = "added in v2"
        };

        private static US4SelfUpdateHandler Handler(US4Repository repo, string launcherId = US4Repository.GameId) =>
            new US4SelfUpdateHandler(new Launcher { Id = launcherId }, $"127.0.0.1:{repo.Info.Port}", null);

        private static string VersionInfo(US4Repository repo) => Path.Combine(repo.InstallPath, $"VersionInfo_{US4Repository.GameId}.ini");

        [Fact]
        public void CheckReportsUpdateNeededForAnOlderVersionAndNoneForTheCurrentOneOrAnUnknownLauncher()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Launcher1);
            repo.Publish(2, Launcher2);
            Directory.CreateDirectory(repo.InstallPath);
            US4SelfUpdateHandler.LauncherPath = repo.InstallPath;

            IniHelper.WriteIniFile("VersionInfo", "GlobalVersion", "1", VersionInfo(repo));
            Assert.True(Handler(repo).CheckNeedUpdate());

            IniHelper.WriteIniFile("VersionInfo", "GlobalVersion", "2", VersionInfo(repo));
            Assert.False(Handler(repo).CheckNeedUpdate());
            // A launcher the server knows no version of needs no update.
            Assert.False(Handler(repo, "L404").CheckNeedUpdate());
        }

        [Fact]
        public async Task UpdateBringsTheFolderFromTheOldToTheNewLauncherFiles()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Launcher1);
            repo.Publish(2, Launcher2);
            Assert.True(await Handler(repo).UpdateAsync(repo.InstallPath, "1"));
            foreach (var file in Launcher1)
                Assert.Equal(file.Value, repo.ReadInstalled(file.Key));

            var handler = Handler(repo);
            var progress = new List<int>();
            handler.ProgressChanged += progress.Add;
            Assert.True(await handler.UpdateAsync(repo.InstallPath));

            foreach (var file in Launcher2)
                Assert.Equal(file.Value, repo.ReadInstalled(file.Key));
            Assert.Equal("2", IniHelper.ReadIniFile("VersionInfo", "GlobalVersion", VersionInfo(repo)));
            Assert.NotEmpty(progress);
        }

        [Fact]
        public async Task UpdateToAVersionTheServerDoesNotHaveFails()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Launcher1);

            Assert.False(await Handler(repo).UpdateAsync(repo.InstallPath, "3"));
        }

        [Fact]
        public async Task UpdateOfALauncherTheServerDoesNotKnowFails()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Launcher1);

            Assert.False(await Handler(repo, "L404").UpdateAsync(repo.InstallPath));
            Assert.False(File.Exists(Path.Combine(repo.InstallPath, "QuavaVel.exe")));
        }

        [Fact]
        public void TheUpdateIsHandedToTheSelfUpdaterOnlyWhenItLiesBesideTheLauncher()
        {
            var folder = Directory.CreateTempSubdirectory("launcher-").FullName;
            try
            {
                US4SelfUpdateHandler.LauncherPath = folder;
                var handler = new US4SelfUpdateHandler(new Launcher { Id = "L1" }, "127.0.0.1:1", null);
                Assert.True(handler.ApplySelfUpdate(false, string.Empty));
                Assert.False(handler.ApplySelfUpdate(true, string.Empty));

                File.WriteAllText(Path.Combine(folder, US4SelfUpdateHandler.UpdaterFileName), "updater");
                Assert.True(handler.ApplySelfUpdate(true, string.Empty));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RemainingOperationsRemoveTheOldVersionFoldersHandedOver()
        {
            var folder = Directory.CreateTempSubdirectory("launcher-").FullName;
            try
            {
                US4SelfUpdateHandler.LauncherPath = folder;
                File.WriteAllText(Path.Combine(folder, US4SelfUpdateHandler.UpdaterFileName), "updater");
                foreach (var name in new[] { "rc_1.0zip", "rc_2.0zip", "Skins" })
                    Directory.CreateDirectory(Path.Combine(folder, name));
                Directory.SetLastWriteTimeUtc(Path.Combine(folder, "rc_1.0zip"), System.DateTime.UtcNow.AddDays(-1));

                var versions = US4SelfUpdateHandler.CalcVersionsList();
                Assert.Equal(new[] { "rc_2.0zip\\", "rc_1.0zip\\" }, versions);

                Assert.True(new US4SelfUpdateHandler(new Launcher { Id = "L1" }, "127.0.0.1:1", null).ApplySelfUpdate(true, ";" + versions[1]));
                US4SelfUpdateHandler.ProcessRemainingOperations();

                Assert.False(Directory.Exists(Path.Combine(folder, "rc_1.0zip")));
                Assert.True(Directory.Exists(Path.Combine(folder, "rc_2.0zip")));
                Assert.True(Directory.Exists(Path.Combine(folder, "Skins")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
