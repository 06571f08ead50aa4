/*
 * Queues an update job for the installed game when its progress area is clicked. A busy flag is
 * claimed under a lock. The handler then refreshes the download state, showing a localized message
 * if that fails, and stops if another game job is in progress, the game is running, or it has no
 * updater. Otherwise it builds one update work item and passes it to the shared work manager. Each
 * return after the flag is claimed clears IsBusy again.
 */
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
using ElneRex.Helpers;

namespace ElneRex.ViewModels
{
    /// <summary>
    ///  描述遊戲進度條的相關變數
    /// </summary>
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        private async void MetroClick(object sender, MouseButtonEventArgs e)
        {
            var game = this.GameUpdater?.Game;

            if (!this.GameUpdater.CheckInstalled())
            {
                return;
            }

            // Checking and setting the flag together under the lock stops two quick clicks from
            // both getting past this point.
            lock (this)
            {
                if (this.IsBusy)
                {
                    return;
                }

                this.IsBusy = true;
            }

            this.HasUpdateError = false;

            if (!this.RefreshDownloadState())
            {
                // The dialog is awaited before the flag is cleared, so clicks are ignored while it
                // is open.
                var result = await ConfirmWindow.ShowAsync((string)LocalizationManager.Strings.UpdateUnavailableMessage, string.Empty, string.Empty, string.Empty);
                this.IsBusy = false;
                return;
            }

            if (GameWorkManager.Instance.IsWorking)
            {
                this.IsBusy = false;
                return;
            }

            if (GameRunningManager.Instance.IsRunningGame(game.GameId))
            {
                this.IsBusy = false;
                return;
            }

            if (game.Updater == null)
            {
                this.IsBusy = false;
                return;
            }

            // The work carries only the Update status and reuses the game's own updater.
            var work = new GameWork
            {
                InstalledGame = game, GameProductId = game.GameId, Type = GameWorkType.Update, Updater = game.Updater,
                Statuses = new UpdaterStatus[] { UpdaterStatus.Update }
            };

            GameWorkManager.Instance.AddGameWork(work, true, false);
            this.IsBusy = false;
        }
    }
}
