using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AldeNo;
using Fenberia.Data;
using Fenberia.Data.Models.Update;

namespace GameUpdateService.Updaters
{
    /// <summary>
    /// The launcher's own update. The launcher is a game of the US4 info server under its id: the
    /// version the server announces is compared with the VersionInfo file in the launcher's folder,
    /// and the files are brought to the new version by the US4 patch updater. While the launcher
    /// runs its files are in use, so the update is handed to the SelfUpdater program, which
    /// restarts the launcher when done.
    /// </summary>
    public class US4SelfUpdateHandler
    {
        public const string UpdaterFileName = "SelfUpdater.exe";
        public const string LauncherFileName = "QuavaVel.exe";

        private static readonly TimeSpan InfoTimeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// The folder the launcher runs from (and the SelfUpdater lies in).
        /// </summary>
        public static string LauncherPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The handler whose update StartUpdater and UpdateLauncherAsync carry out.
        /// </summary>
        private static US4SelfUpdateHandler s_Current;

        /// <summary>
        /// Old version folders (relative to the launcher's folder) to remove before the launcher ends.
        /// </summary>
        private static readonly List<string> s_RemainingOperations = new List<string>();

        private readonly Launcher _Launcher;
        private readonly string _UpdateServer;
        private readonly string _RepositoryUrl;

        /// <param name="updateServer">the US4 info server as "host" or "host:port"</param>
        /// <param name="repositoryUrl">the file repository, used when the info server names none</param>
        public US4SelfUpdateHandler(Launcher launcher, string updateServer, string repositoryUrl)
        {
            _Launcher = launcher;
            _UpdateServer = updateServer;
            _RepositoryUrl = repositoryUrl;
        }

        /// <summary>
        /// The update's progress in percent.
        /// </summary>
        public event Action<int> ProgressChanged;

        public bool CheckNeedUpdate()
        {
            return NeedsUpdate(_Launcher);
        }

        /// <summary>
        /// True when the info server announces a version of the launcher other than the one in its
        /// folder. A server that cannot be reached or knows no version of it means no update.
        /// </summary>
        public bool NeedsUpdate(Launcher launcher)
        {
            try
            {
                // Waits on the caller's thread: the info request resumes on the thread pool.
                var game = GetLauncherInfoAsync(launcher, LauncherPath).GetAwaiter().GetResult();
                var remoteVersion = game.ForceGV > 0 ? game.ForceGV : game.GlobalVersion;

                var updater = new US4Updater.US4Updater();
                updater.Init(game, LauncherPath, null);
                Logger.Instance.Info($"[SelfUpdate] local {updater.LocalGlobalVersion}, server {remoteVersion}");
                return remoteVersion > 0 && remoteVersion != updater.LocalGlobalVersion;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Prepares the update for the SelfUpdater and keeps the given old version entries
        /// (';'-separated) for removal. True when no update is needed or the SelfUpdater is there
        /// to carry it out.
        /// </summary>
        public bool ApplySelfUpdate(bool needUpdate, string versions)
        {
            s_Current = this;
            if (!needUpdate) return true;

            if (!File.Exists(Path.Combine(LauncherPath, UpdaterFileName)))
            {
                Logger.Instance.Info("[SelfUpdate] no SelfUpdater beside the launcher");
                return false;
            }

            s_RemainingOperations.Clear();
            s_RemainingOperations.AddRange((versions ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            return true;
        }

        /// <summary>
        /// The version folders kept in the launcher's folder (named "&lt;version&gt;zip"), newest
        /// first, as "folder\" entries.
        /// </summary>
        public static IList<string> CalcVersionsList()
        {
            if (!Directory.Exists(LauncherPath)) return new List<string>();

            return new DirectoryInfo(LauncherPath).GetDirectories("*zip")
                .OrderByDescending(d => d.LastWriteTimeUtc)
                .Select(d => d.Name + "\\")
                .ToList();
        }

        /// <summary>
        /// Starts the SelfUpdater on the launcher's folder with the arguments its AppArgs reads:
        /// the launcher's own ServiceRegion and ServiceNetwork, its UI language, the folder, and
        /// the launcher id and info server the update was checked against.
        /// </summary>
        public static void StartUpdater()
        {
            var args = Environment.GetCommandLineArgs().Skip(1)
                .Where(a => IsArgument(a, "ServiceRegion") || IsArgument(a, "ServiceNetwork"))
                .Select(a => a.Contains(' ') ? $"\"{a}\"" : a)
                .ToList();
            args.Add($"/Locale:{CultureInfo.CurrentUICulture.Name}");
            args.Add($"\"/UpdatePath:{LauncherPath.TrimEnd('\\', '/')}\"");
            if (s_Current != null)
            {
                args.Add($"/LauncherId:{s_Current._Launcher?.Id}");
                args.Add($"/LUpdateAddress:{s_Current._UpdateServer}");
            }

            var updater = Path.Combine(LauncherPath, UpdaterFileName);
            Logger.Instance.Info($"[SelfUpdate] start {updater} {string.Join(" ", args)}");
            Process.Start(new ProcessStartInfo(updater, string.Join(" ", args))
            {
                UseShellExecute = false,
                WorkingDirectory = LauncherPath
            });
        }

        /// <summary>
        /// Removes the old version folders that ApplySelfUpdate kept.
        /// </summary>
        public static void ProcessRemainingOperations()
        {
            foreach (var entry in s_RemainingOperations)
            {
                var folder = Path.Combine(LauncherPath, entry.Split('\\')[0]);
                try
                {
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                }
            }
            s_RemainingOperations.Clear();
        }

        /// <summary>
        /// Updates the launcher's folder in place to the given version (the server's when none);
        /// it takes effect when the launcher restarts.
        /// </summary>
        public static Task<bool> UpdateLauncherAsync(string version)
        {
            if (s_Current == null) return Task.FromResult(false);
            return s_Current.UpdateAsync(LauncherPath, version);
        }

        /// <summary>
        /// Brings the launcher files in the folder to the server's version, or to the given one,
        /// through the US4 patch updater. False when the server announces no version of the
        /// launcher or the update ends in an error.
        /// </summary>
        public async Task<bool> UpdateAsync(string path, string version = null)
        {
            try
            {
                var game = await GetLauncherInfoAsync(_Launcher, path);
                if (int.TryParse(version, out var forcedVersion) && forcedVersion > 0)
                {
                    game.ForceGV = forcedVersion;
                }
                if (game.ForceGV <= 0 && game.GlobalVersion <= 0)
                {
                    Logger.Instance.Info($"[SelfUpdate] the server has no version of {game.GameId}");
                    return false;
                }

                var finished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                var updater = new US4Updater.US4Updater();
                updater.UpdateProgress += (progress, size) => ProgressChanged?.Invoke(progress);
                updater.UpdateComplete += () => finished.TrySetResult(true);
                updater.UpdateError += (sender, error) =>
                {
                    Logger.Instance.Error($"[SelfUpdate] update error {error.ErrorCode}");
                    finished.TrySetResult(false);
                };
                updater.Init(game, path, null);
                updater.Start();
                return await finished.Task;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }
        }

        private async Task<Game> GetLauncherInfoAsync(Launcher launcher, string path)
        {
            var game = new Game { GameId = launcher?.Id, InstallPath = path };
            await FillGameAsync(game, _UpdateServer).ConfigureAwait(false);

            if (string.IsNullOrEmpty(game.RepositoryUrl) && !string.IsNullOrEmpty(_RepositoryUrl))
            {
                game.RepositoryUrl = _RepositoryUrl.Replace("http://", string.Empty).TrimEnd('/');
            }
            return game;
        }

        /// <summary>
        /// Fills the game (version, repository, full download …) from the US4 info server at "host[:port]".
        /// </summary>
        public static async Task FillGameAsync(Game game, string updateServer)
        {
            var server = (updateServer ?? string.Empty).Split(':');
            var client = new GameUpdateService.US4Updater();
            if (server.Length > 1 && int.TryParse(server[1], out var port))
            {
                client.Port = port;
            }
            client.Initialize(game, server[0]);
            try
            {
                await client.GetGameAsync(game.GameId, new CancellationTokenSource(InfoTimeout).Token, UpdateInfoType.NormalInfoType).ConfigureAwait(false);
            }
            finally
            {
                client.Release();
            }
        }

        private static bool IsArgument(string argument, string key)
        {
            var text = argument.TrimStart('/', '-');
            return text.StartsWith(key, StringComparison.OrdinalIgnoreCase)
                   && text.Length > key.Length && (text[key.Length] == ':' || text[key.Length] == '=');
        }
    }
}
