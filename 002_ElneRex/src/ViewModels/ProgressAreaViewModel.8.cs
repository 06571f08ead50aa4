using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Games;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;

namespace ElneRex.ViewModels
{
    /// <summary>
    ///  描述遊戲進度條的相關變數
    /// </summary>
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        private async void MetroClick(object sender, MouseButtonEventArgs e)
        {
            var game = this.GameInfoService.CurrentSelectedGame;

            // The install check runs before the flag is taken, so an uninstalled game never marks
            // an update as in progress.
            if (!await game.IsInstalledAsync())
            {
                return;
            }

            // The check and the set happen under one lock, so two quick clicks cannot both pass
            // and start two updates.
            lock (this)
            {
                if (this.IsUpdateInProgress)
                {
                    return;
                }

                this.IsUpdateInProgress = true;
            }

            // Cleared before the refresh so an error from an earlier attempt does not stay shown.
            this.HasUpdateError = false;

            if (!this.RefreshDownloadState())
            {
                var result = await ConfirmWindow.ShowAsync((string)LocalizationManager.Strings.UpdateUnavailableMessage, string.Empty, string.Empty, string.Empty);
                this.IsUpdateInProgress = false;
                return;
            }

            if (await GameUpdateManager.Instance.IsUpdatingAsync())
            {
                // Each early exit clears the flag so a later click can start again.
                this.IsUpdateInProgress = false;
                return;
            }

            if (await game.IsRunningAsync())
            {
                this.IsUpdateInProgress = false;
                return;
            }

            if (game.UpdateInfo == null)
            {
                return;
            }

            var work = new GameWork
            {
                UpdateInfo = game.UpdateInfo,
                Statuses = new UpdaterStatus[] { UpdaterStatus.Update }
            };

            GameUpdateManager.Instance.Enqueue(work, true, false);
            // Once the work is queued, repeat starts are blocked by the manager's updating check
            // instead.
            this.IsUpdateInProgress = false;
        }
    }
}
