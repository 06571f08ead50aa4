using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models.Update;
using US4UpdateServer;
using InfoClient = GameUpdateService.US4Updater;
using PatchUpdater = GameUpdateService.Updaters.US4Updater.US4Updater;

namespace Program.Tests.GameUpdateService
{
    /// <summary>
    /// A temp folder with the US4 info server and HTTP repository stand-ins serving it, game
    /// versions published into it, and an install folder.
    /// </summary>
    internal sealed class US4Repository : IDisposable
    {
        public const string GameId = "G100";

        private readonly string _Root = Path.Combine(Path.GetTempPath(), "us4-" + Guid.NewGuid().ToString("N"));

        public US4Repository()
        {
            Directory.CreateDirectory(InfoFolder);
            Directory.CreateDirectory(RepositoryFolder);
            Info = new US4InfoServer(InfoFolder);
            Repository = new US4RepositoryServer(RepositoryFolder);
            InstallPath = Path.Combine(_Root, "install");
        }

        public string InfoFolder => Path.Combine(_Root, "info");
        public string RepositoryFolder => Path.Combine(_Root, "repository");
        public string InstallPath { get; }
        public US4InfoServer Info { get; }
        public US4RepositoryServer Repository { get; }

        /// <summary>
        /// Writes the files as version N of the game (compared with version N-1 if published) and
        /// makes the info server announce it.
        /// </summary>
        public string Publish(int version, IDictionary<string, string> files, bool sequential = false)
        {
            var folder = Path.Combine(_Root, "source", version.ToString());
            Directory.CreateDirectory(folder);
            foreach (var file in files)
                File.WriteAllText(Path.Combine(folder, file.Key), file.Value);
            var previous = Path.Combine(_Root, "source", (version - 1).ToString());
            US4RepositoryPublisher.Publish(RepositoryFolder, GameId, version, folder, Directory.Exists(previous) ? previous : null);
            File.WriteAllLines(Path.Combine(InfoFolder, GameId + ".info"), new[]
            {
                "GameName=Test game",
                $"GlobalVersion={version}",
                $"RepositoryServerAddress={Repository.Address}",
                $"MultiVersionUpdateMode={(sequential ? 1 : 0)}",
                "SequentialUpdateThreshold=5"
            });
            return folder;
        }

        /// <summary>
        /// The game as the launcher's info client reads it from the info server.
        /// </summary>
        public async Task<Game> GetGameAsync()
        {
            var game = new Game { GameId = GameId, InstallPath = InstallPath };
            var client = new InfoClient { Port = Info.Port };
            client.Initialize(game, "127.0.0.1");
            try
            {
                await client.GetGameAsync(GameId, new CancellationTokenSource(TimeSpan.FromSeconds(20)).Token, UpdateInfoType.NormalInfoType);
            }
            finally
            {
                client.Release();
            }
            return game;
        }

        /// <summary>
        /// Runs the patch updater until it completes, reports an error, or stops.
        /// </summary>
        public async Task<UpdateRun> RunAsync(Game game, Action<PatchUpdater, UpdateRun> whileRunning = null)
        {
            var updater = new PatchUpdater();
            var run = new UpdateRun();
            updater.Init(game, InstallPath, null);
            updater.UpdateComplete += () => run.Finished.TrySetResult("complete");
            updater.UpdateError += (sender, error) =>
            {
                run.Errors.Add(error);
                run.Finished.TrySetResult("error");
            };
            updater.UpdateStop += () => run.Stopped.TrySetResult(true);
            updater.UpdateProgress += (progress, size) => run.Progress.TrySetResult(true);
            updater.Start();
            whileRunning?.Invoke(updater, run);
            run.Result = await run.Finished.Task.WaitAsync(TimeSpan.FromSeconds(60));
            return run;
        }

        public string ReadInstalled(string name) => File.ReadAllText(Path.Combine(InstallPath, name));

        public void Dispose()
        {
            Info.Dispose();
            Repository.Dispose();
            try
            {
                Directory.Delete(_Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    internal sealed class UpdateRun
    {
        public readonly TaskCompletionSource<string> Finished = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        public readonly TaskCompletionSource<bool> Stopped = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        public readonly TaskCompletionSource<bool> Progress = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        public readonly List<UpdateErrorData> Errors = new List<UpdateErrorData>();
        public string Result { get; set; }
    }
}
