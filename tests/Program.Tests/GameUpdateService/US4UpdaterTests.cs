using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.Models.Update;
using GameUpdateService.Helpers;
using GameUpdateService.Updaters.SetupFileDownloader;
using Xunit;

namespace Program.Tests.GameUpdateService
{
    public class US4UpdaterTests
    {
        private static readonly Dictionary<string, string> Version1 = new Dictionary<string, string>
        {
            { "game.exe", "executable v1 " + new string('x', 3000) },
            { "data.pak", "data v1 " + new string('d', 5000) },
            { "readme.txt", "readme" }
        };

        private static string VersionInfo(US4Repository repo) => Path.Combine(repo.InstallPath, $"VersionInfo_{US4Repository.GameId}.ini");

        [Fact]
        public async Task UpdateToNextVersionChangesExactlyTheChangedFiles()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Version1);
            Assert.Equal("complete", (await repo.RunAsync(await repo.GetGameAsync())).Result);
            var unchanged = File.GetLastWriteTimeUtc(Path.Combine(repo.InstallPath, "game.exe"));

            var version2 = new Dictionary<string, string>(Version1) { ["data.pak"] = "data v2 " + new string('e', 5000), ["new.dat"] = "added in v2" };
            repo.Publish(2, version2);
            var fetchedBefore = repo.Repository.Fetched.Count;

            var run = await repo.RunAsync(await repo.GetGameAsync());

            Assert.Equal("complete", run.Result);
            foreach (var file in version2)
                Assert.Equal(file.Value, repo.ReadInstalled(file.Key));
            Assert.Equal(unchanged, File.GetLastWriteTimeUtc(Path.Combine(repo.InstallPath, "game.exe")));
            var packedFiles = repo.Repository.Fetched.Skip(fetchedBefore).Where(p => !p.Contains("InfoMap") && !p.Contains("PatchFileInfo"));
            Assert.Equal(new[] { "/G100/2/Patch/data.pak.zip", "/G100/2/Patch/new.dat.zip" }, packedFiles.OrderBy(p => p));
            Assert.Equal("2", IniHelper.ReadIniFile("VersionInfo", "GlobalVersion", VersionInfo(repo)));
        }

        [Fact]
        public async Task SequentialUpdatePatchesChangedFilesByDeltaAndRemovesDroppedOnes()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Version1);
            Assert.Equal("complete", (await repo.RunAsync(await repo.GetGameAsync())).Result);

            var version2 = Version1.Where(f => f.Key != "readme.txt").ToDictionary(f => f.Key, f => f.Value);
            version2["data.pak"] = Version1["data.pak"].Insert(100, "inserted in v2");
            version2["new.dat"] = "added in v2";
            repo.Publish(2, version2, sequential: true);
            var fetchedBefore = repo.Repository.Fetched.Count;

            var run = await repo.RunAsync(await repo.GetGameAsync());

            Assert.True(run.Result == "complete", string.Join(";", run.Errors.Select(e => e.ErrorCode + " " + e.ErrorMessage + " " + e.ErrorException)));
            foreach (var file in version2)
                Assert.Equal(file.Value, repo.ReadInstalled(file.Key));
            Assert.False(File.Exists(Path.Combine(repo.InstallPath, "readme.txt")));
            var packedFiles = repo.Repository.Fetched.Skip(fetchedBefore).Where(p => !p.Contains("InfoMap") && !p.Contains("PatchFileInfo"));
            Assert.Equal(new[] { "/G100/2/Patch/data.pak.dlt.zip", "/G100/2/Patch/new.dat.zip" }, packedFiles.OrderBy(p => p));
        }

        [Fact]
        public async Task DeltaGivingAWrongHashFallsBackToTheFullFile()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Version1);
            Assert.Equal("complete", (await repo.RunAsync(await repo.GetGameAsync())).Result);
            var version2 = new Dictionary<string, string>(Version1) { ["data.pak"] = "data v2 " + new string('e', 5000) };
            repo.Publish(2, version2, sequential: true);
            var wrong = System.Text.Encoding.UTF8.GetBytes(version2["data.pak"].ToUpperInvariant());
            var delta = US4UpdateServer.US4RepositoryPublisher.VcDiffEncode(System.Text.Encoding.UTF8.GetBytes(Version1["data.pak"]), wrong);
            File.WriteAllBytes(Path.Combine(repo.RepositoryFolder, US4Repository.GameId, "2", "Patch", "data.pak.dlt.zip"), US4UpdateServer.US4RepositoryPublisher.Pack(delta));
            var fetchedBefore = repo.Repository.Fetched.Count;

            var run = await repo.RunAsync(await repo.GetGameAsync());

            Assert.Equal("complete", run.Result);
            Assert.Equal(version2["data.pak"], repo.ReadInstalled("data.pak"));
            Assert.Equal(new[] { "/G100/2/Patch/data.pak.dlt.zip", "/G100/2/Patch/data.pak.zip" }, repo.Repository.Fetched.Skip(fetchedBefore).Where(p => p.Contains("data.pak")));
        }

        [Fact]
        public async Task FileCheckRepairsACorruptedFile()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Version1);
            var game = await repo.GetGameAsync();
            Assert.Equal("complete", (await repo.RunAsync(game)).Result);
            var corrupted = Path.Combine(repo.InstallPath, "data.pak");
            File.WriteAllText(corrupted, Version1["data.pak"].ToUpperInvariant());
            var fetchedBefore = repo.Repository.Fetched.Count;

            var run = await repo.RunAsync(game);

            Assert.Equal("complete", run.Result);
            Assert.Equal(Version1["data.pak"], repo.ReadInstalled("data.pak"));
            Assert.Equal(new[] { "/G100/1/Patch/data.pak.zip" }, repo.Repository.Fetched.Skip(fetchedBefore).Where(p => p.EndsWith(".pak.zip") || p.EndsWith(".exe.zip") || p.EndsWith(".txt.zip")));
        }

        [Fact]
        public async Task PauseThenResumeFinishes()
        {
            using var repo = new US4Repository();
            var big = new Dictionary<string, string>(Version1) { ["big.bin"] = string.Concat(Enumerable.Range(0, 20000).Select(i => i.ToString("x5"))) };
            repo.Publish(1, big);
            // Each chunk is held back long enough that the download is still running when Stop comes,
            // however late the loaded machine runs the handler; Stop cancels the waiting read.
            repo.Repository.ChunkDelay = System.TimeSpan.FromSeconds(30);
            var game = await repo.GetGameAsync();

            var run = await repo.RunAsync(game, (updater, current) => Task.Run(async () =>
            {
                await current.Progress.Task;
                updater.Stop();
                await current.Stopped.Task;
                repo.Repository.ChunkDelay = System.TimeSpan.Zero;
                updater.Resume();
            }));

            Assert.True(run.Stopped.Task.IsCompleted);
            Assert.Equal("complete", run.Result);
            foreach (var file in big)
                Assert.Equal(file.Value, repo.ReadInstalled(file.Key));
        }

        [Fact]
        public async Task FileMissingFromTheRepositoryIsADownloadError()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Version1);
            File.Delete(Path.Combine(repo.RepositoryFolder, US4Repository.GameId, "1", "Patch", "data.pak.zip"));

            var run = await repo.RunAsync(await repo.GetGameAsync());

            Assert.Equal("error", run.Result);
            Assert.Equal((int)UpdateErrorCode.DownloadFile, run.Errors[0].ErrorCode);
            Assert.Equal("URL", run.Errors[0].Properties.Keys.Single());
        }

        [Fact]
        public async Task TruncatedPackedFileIsADecompressError()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Version1);
            var packed = Path.Combine(repo.RepositoryFolder, US4Repository.GameId, "1", "Patch", "data.pak.zip");
            File.WriteAllBytes(packed, File.ReadAllBytes(packed).Take(20).ToArray());

            var run = await repo.RunAsync(await repo.GetGameAsync());

            Assert.Equal("error", run.Result);
            Assert.Equal((int)UpdateErrorCode.LocalFileInfomationIOEixst, run.Errors[0].ErrorCode);
        }

        [Fact]
        public async Task UnreadableFileInfoMapIsAnEmptyFileError()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Version1);
            File.WriteAllBytes(Path.Combine(repo.RepositoryFolder, US4Repository.GameId, "1", "Patch", $"FileInfoMap_{US4Repository.GameId}_1.dat.zip"),
                US4UpdateServer.US4RepositoryPublisher.Pack(System.Text.Encoding.UTF8.GetBytes("game.exe\tnot-a-size\tAB\t1")));

            var run = await repo.RunAsync(await repo.GetGameAsync());

            Assert.Equal("error", run.Result);
            Assert.Equal((int)UpdateErrorType.EmptyFile, run.Errors[0].ErrorCode);
        }

        [Fact]
        public async Task TwoInfoClientsReadTheirOwnGamesAtTheSameTime()
        {
            using var first = new US4Repository();
            using var second = new US4Repository();
            first.Publish(1, Version1);
            second.Publish(2, Version1);

            var games = await Task.WhenAll(first.GetGameAsync(), second.GetGameAsync());

            Assert.Equal(new[] { 1, 2 }, games.Select(g => g.GlobalVersion));
        }

        [Fact]
        public async Task InfoReplyLongerThanOneReadIsReadWhole()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Version1);
            var info = Path.Combine(repo.InfoFolder, US4Repository.GameId + ".info");
            var longName = new string('n', 6000);
            File.WriteAllLines(info, File.ReadAllLines(info).Select(line => line.StartsWith("GameName=") ? "GameName=" + longName : line));

            var game = await repo.GetGameAsync();

            Assert.Equal(1, game.GlobalVersion);
            Assert.Equal(longName, game.GameName);
        }

        [Fact]
        public async Task LocalFilesLongerThanTheirSourceAreReplacedNotKeptAsTails()
        {
            using var repo = new US4Repository();
            repo.Publish(1, Version1);
            var packed = Path.Combine(repo.RepositoryFolder, US4Repository.GameId, "1", "Patch", "readme.txt.zip");
            Directory.CreateDirectory(repo.InstallPath);
            var download = Path.Combine(repo.InstallPath, "readme.txt.zip");
            var output = Path.Combine(repo.InstallPath, "readme.txt");
            File.WriteAllText(download, new string('z', 5000));
            File.WriteAllText(output, new string('z', 5000));

            await new HttpWebRequester().DownloadFileByHttpWebRequest(CancellationToken.None, download, $"http://{repo.Repository.Address}/{US4Repository.GameId}/1/Patch/readme.txt.zip", false);
            FilePatchHelper.DeCompressFiles(download, output);

            Assert.Equal(File.ReadAllBytes(packed), File.ReadAllBytes(download));
            Assert.Equal(Version1["readme.txt"], File.ReadAllText(output));
        }

        [Fact]
        public async Task SetupDownloadStoppedWhileItsSizeIsAskedStopsWithoutDownloading()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var folder = Path.Combine(Path.GetTempPath(), "setup-" + Guid.NewGuid().ToString("N"));
            var downloader = SetupDownloaderFactory.Creator(new Game { FullDownloadType = (int)InstallerDownloadType.NCUpdate });
            downloader.Init(new List<string> { $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/setup.exe" }, folder);
            var ended = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            downloader.InstallStop += () => ended.TrySetResult("stop");
            downloader.InstallComplete += () => ended.TrySetResult("complete");
            downloader.InstallError += (code, message) => ended.TrySetResult("error");

            downloader.Start();
            var sizeRequest = await listener.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(30));
            downloader.Stop();
            _ = Task.Run(async () =>
            {
                for (var client = sizeRequest; client != null; client = await listener.AcceptTcpClientAsync())
                    using (client)
                    {
                        var stream = client.GetStream();
                        await stream.ReadAsync(new byte[4096]);
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 5\r\nConnection: close\r\n\r\nsetup"));
                    }
            });

            Assert.Equal("stop", await ended.Task.WaitAsync(TimeSpan.FromSeconds(30)));
            Assert.False(File.Exists(Path.Combine(folder, "setup.exe")));
            listener.Stop();
        }
    }
}
