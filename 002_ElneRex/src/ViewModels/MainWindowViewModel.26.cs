using Core;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// No await inside, so this runs synchronously on the caller's thread. Any getter that
        /// throws, or a duplicate key in Add, skips the whole event and is only logged.
        /// </summary>
        private async Task LogAppStartCompleted()
        {
            try
            {
                var param = new Dictionary<string, string>();

                param.Add(TrackingConst.LAUNCHER_VERSION, CommonUtil.GetVersionString());

                param.Add(TrackingConst.OS_VERSION, CommonUtil.GetOsVersion());

                param.Add(TrackingConst.OS_BIT, CommonUtil.GetOsBit());

                param.Add(TrackingConst.CPU, CommonUtil.GetCpuName());

                param.Add(TrackingConst.MEMORY, CommonUtil.GetMemorySize());

                param.Add(TrackingConst.GPU, CommonUtil.GetGpuName());

                param.Add(TrackingConst.DOTNET_VERSION, CommonUtil.GetDotNetVersion());

                param.Add(TrackingConst.LANGUAGE, CommonUtil.GetLanguage());

                param.Add(TrackingConst.INSTALL_PATH, this.GetInstallPath());

                param.Add(TrackingConst.MACHINE_ID, CommonUtil.GetMachineId());

                TrackingManager.TrackEvent(TrackingConst.APP_START_COMPLETED, param);
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e, LogHelper.Category);
            }

        }

        private async Task RefreshAsync()
        {
            try
            {
                // Failures are logged and swallowed, so a refresh never throws to its caller.
                var isAuthenticated = await GetService<DeviceAuthService>().CheckAuthenticationAsync();
                LogHelper.Logger.Info(string.Format("Device authentication checked: {0}", isAuthenticated));
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e, LogHelper.Category);
            }
        }

        private async void SetGameUpdateStatusAsync()
        {
            var gameWorkList = GameDataWork.GetGameList();
            foreach (var groups in CurrentGameGroups)
            {
                // ToList snapshots the group, so changes to Games while each check is awaited do
                // not break the loop. Checks run one game at a time.
                foreach (var g in groups.Games.ToList())
                {
                    var status = await GameUpdateChecker.GetNewVersionAsync(g.GameId);

                    if (status == GameUpdateStatus.NewGame)
                    {
                        var g1 = new GameWork();
                        g1.UpdateContents(g.GameId);
                        // A new game gets a fresh work item marked NotInstalled with Default as
                        // its second status, then joins the list that is started at the end.
                        g1.Status = new Fenberia.Data.UpdaterStatus[2]
                        {
                            Fenberia.Data.UpdaterStatus.NotInstalled,
                            Fenberia.Data.UpdaterStatus.Default
                        };
                        gameWorkList.Add(g1);
                    }
                }
            }

            var disposeGameId = Properties.Settings.Default.DisposeGameId;

            if (!string.IsNullOrEmpty(disposeGameId))
            {
                var disposeGame = gameWorkList.FirstOrDefault(g => g.GameId == disposeGameId);

                if (disposeGame != null)
                {
                    // Removed from the download manager before the list, so nothing already queued
                    // for this game carries on. Only the first work item with a matching id is
                    // removed.
                    DownloadManager.Instance.Remove(disposeGame, true, true);
                    gameWorkList.Remove(disposeGame);
                }
            }

            var werfGameId = GameTimes.GetWerfGameIds();

            // A null result means there are no excluded ids. Only the first matching work item per
            // id is removed.
            if (werfGameId != null)
            {
                foreach (var wId in werfGameId)
                {
                    var s = gameWorkList.FirstOrDefault(g => g.GameId == wId);

                    if (s != null)
                    {
                        DownloadManager.Instance.Remove(s, true, true);
                        gameWorkList.Remove(s);
                    }
                }
            }

            // Runs only after both removal passes, so disposed and excluded games are never
            // started.
            gameWorkList.ForEach(StartGameWork);
        }

        private async void RefreshSelectedGameAsync()
        {
            // Without game information there is no id to refresh, so nothing happens.
            if (SelectedGame.GameInformation == null)
            {
                return;
            }

            await DownloadManager.Instance.RefreshAsync(SelectedGame.GameInformation.GameId, false);
        }
    }
}
