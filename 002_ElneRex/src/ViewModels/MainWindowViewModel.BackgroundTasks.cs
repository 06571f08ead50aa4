/*
 * Runs the main window's background startup work. It sends one app-start telemetry event
 * describing the machine and launcher, and it checks device authentication and logs the result. It
 * also builds the game update work list from the game work manager's current items, plus a new
 * Install item for each game whose update check reports Install. Before each remaining item goes
 * back to the manager, it drops the game id stored in settings for disposal and every hidden game.
 */
using Core;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AldeNo;
using ElneRex.Helpers;
using Fenberia.Infrastructure;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Names of the app-start telemetry event and of its values.
        /// </summary>
        private static class TrackingConst
        {
            public const string APP_START_COMPLETED = "AppStartCompleted";
            public const string LAUNCHER_VERSION = "LauncherVersion";
            public const string OS_VERSION = "OsVersion";
            public const string OS_BIT = "OsBit";
            public const string CPU = "Cpu";
            public const string MEMORY = "Memory";
            public const string GPU = "Gpu";
            public const string DOTNET_VERSION = "DotNetVersion";
            public const string LANGUAGE = "Language";
            public const string INSTALL_PATH = "InstallPath";
            public const string MACHINE_ID = "MachineId";
        }

        /// <summary>
        /// Builds one dictionary with a distinct key per value and sends it as a single
        /// AppStartCompleted event. If any value lookup or the send throws, the exception is logged
        /// and no event is tracked.
        /// </summary>
        private async Task LogAppStartCompleted()
        {
            try
            {
                var param = new Dictionary<string, string>();

                param.Add(TrackingConst.LAUNCHER_VERSION, LauncherInfo.Version);

                param.Add(TrackingConst.OS_VERSION, Environment.OSVersion.VersionString);

                // This reports the operating system's bitness, which can differ from the bitness
                // of the running process.
                param.Add(TrackingConst.OS_BIT, Environment.Is64BitOperatingSystem ? "64bit" : "32bit");

                param.Add(TrackingConst.CPU, DeviceHelper.GetCpuName());

                param.Add(TrackingConst.MEMORY, DeviceHelper.GetTotalMemory());

                param.Add(TrackingConst.GPU, DeviceHelper.GetVga());

                param.Add(TrackingConst.DOTNET_VERSION, Environment.Version.ToString());

                param.Add(TrackingConst.LANGUAGE, LocalizationManager.LanguageCode);

                param.Add(TrackingConst.INSTALL_PATH, this.GetInstallPath());

                param.Add(TrackingConst.MACHINE_ID, Environment.MachineName);

                AppInsights.TrackEvent(TrackingConst.APP_START_COMPLETED, param);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
            }

        }

        /// <summary>
        /// Only the IsSuccess flag of the device authentication status is used; it is logged and
        /// not stored. A failing service call is logged instead of being thrown.
        /// </summary>
        private async Task RefreshAsync()
        {
            try
            {
                var isAuthenticated = (await GetService<DeviceAuthService>().GetDeviceAuthStatusAsync()).IsSuccess;
                Logger.Instance.Info(string.Format("Device authentication checked: {0}", isAuthenticated));
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
            }
        }

        /// <summary>
        /// Callers cannot await this method, so the work list may still be growing after they
        /// return. Games are checked one at a time in group order, each after the previous check
        /// finishes.
        /// </summary>
        private async void SetGameUpdateStatusAsync()
        {
            // Works on a copy, so adding and removing items here does not touch the manager's own
            // collection until the end.
            var gameWorkList = GameWorkManager.Instance.GameWorks.ToList();
            foreach (var groups in GameGroups)
            {
                // Enumerates a snapshot of the group's games, so a change to the collection during
                // an awaited check does not disturb this loop.
                foreach (var g in groups.Games.ToList())
                {
                    var status = await g.Updater.CheckUpdateAsync();

                    if (status == GameUpdateStatus.Install)
                    {
                        var g1 = new GameWork();
                        g1.UpdateContents(g.GameId);
                        g1.InstalledGame = g;
                        g1.Updater = g.Updater;
                        // A new game gets a fresh work item marked Install with None as its second
                        // status, then joins the list that is started at the end.
                        g1.Statuses = new Fenberia.Data.UpdaterStatus[2]
                        {
                            Fenberia.Data.UpdaterStatus.Install,
                            Fenberia.Data.UpdaterStatus.None
                        };
                        gameWorkList.Add(g1);
                    }
                }
            }

            // A null or empty setting skips the disposal step entirely.
            var disposeGameId = Properties.Settings.Default.DisposeGameId;

            if (!string.IsNullOrEmpty(disposeGameId))
            {
                var disposeGame = gameWorkList.FirstOrDefault(g => g.GameProductId == disposeGameId);

                if (disposeGame != null)
                {
                    // Removed from the game work manager before the list, so nothing already queued
                    // for this game carries on. Only the first work item with a matching id is
                    // removed.
                    GameWorkManager.Instance.RemoveGameWork(disposeGame.GameProductId);
                    gameWorkList.Remove(disposeGame);
                }
            }

            // This query is lazy and runs when the loop below enumerates it. For example, if one
            // game has HideFlag 1 and another has 0, only the first game's id is yielded.
            var werfGameId = GameGroups?.SelectMany(gg => gg.Games).Where(hg => hg.HideFlag != 0).Select(hg => hg.GameId);

            // The excluded ids are the hidden games; with no game groups there are none. Only the
            // first matching work item per id is removed.
            if (werfGameId != null)
            {
                foreach (var wId in werfGameId)
                {
                    var s = gameWorkList.FirstOrDefault(g => g.GameProductId == wId);

                    if (s != null)
                    {
                        GameWorkManager.Instance.RemoveGameWork(s.GameProductId);
                        gameWorkList.Remove(s);
                    }
                }
            }

            // Every surviving item, whether it came from the manager or was created above, is
            // handed to the manager with the same two flags.
            gameWorkList.ForEach(w => GameWorkManager.Instance.AddGameWork(w, false, true));
        }

        /// <summary>
        /// Returns at once when no game is selected. The update status from the check is discarded,
        /// so only the check's own effects matter.
        /// </summary>
        private async void RefreshSelectedGameAsync()
        {
            if (SelectedGame == null)
            {
                return;
            }

            await SelectedGame.Updater.CheckUpdateAsync();
        }
    }
}
