/*
 * Reacts to property-change notifications on this view model and keeps the main button, progress
 * display and selected game in step with the game updater. The handler compares each changed
 * property's name with strings read from an embedded table and runs the first matching branch:
 * refreshing download progress and update status, switching the current game and saving it as last
 * selected, re-querying command availability, logging the status, or setting whether work can be
 * cancelled. UpdateStatusAsync asks the updater for the game's update status and maps it, with the
 * updater Status, onto a main button value. RestartUpdateCheckAsync cancels the updater's current
 * action before running that check again.
 */
using Core;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using ElneRex.Enums;
using ElneRex.Helpers;
using ElneRex.Settings;
using AldeNo;
using System.Windows.Input;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Game = Fenberia.Data.Game;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Being async void, the raiser does not wait for the awaited steps, so a later
        /// notification can run while an earlier branch is still awaiting.
        /// </summary>
        private async void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            string text = args.PropertyName;
            if (text == EmbeddedStrings.ReadString(48586))
            {
                if (this.GameUpdater == null)
                {
                    return;
                }
                Logger.Instance.Info(EmbeddedStrings.ReadString(48762));
                // ShowProgressRing takes whatever RefreshDownloadState returns.
                this.ShowProgressRing = this.RefreshDownloadState();
                this.DownloadProgress = this.GameUpdater.Progress;
                this.DownloadSpeed = this.GameUpdater.DownloadSpeed.ToString();
                await this.UpdateStatusAsync();
                // Runs after the status await, so the button is rebuilt from the freshly updated
                // status.
                this.RefreshMainButton();
            }
            else if (text == EmbeddedStrings.ReadString(48609))
            {
                if (this.SelectedGameGroup?.SelectedGame == null)
                {
                    return;
                }
                // The first game in the group that IsCurrentGame accepts becomes current; if none
                // matches, nothing changes.
                Game game = this.SelectedGameGroup.Games.FirstOrDefault(this.IsCurrentGame);
                if (game == null)
                {
                    return;
                }
                this.SelectedGameGroup.CurrentGame = game;
                this.RefreshCurrentGame();
                GameGroup gameGroup = this.SelectedGameGroup;
                string gamePath = game.InstallPath;
                // Saves the game id to settings and its install path as the group's last game
                // path.
                AppSettings.LastSelectedGameId = game.GameId;
                gameGroup.LastGamePath = gamePath;
                this.CurrentGameName = game.GameName;
                // Not awaited, so it runs alongside the steps below.
                this.RefreshAsync();
                this.CommonParameterName = this.GetCommonParameterName(this.GameUpdater);
                await this.UpdateStatusAsync();
            }
            else if (text == EmbeddedStrings.ReadString(48646))
            {
                CommandManager.InvalidateRequerySuggested();
            }
            else if (text == EmbeddedStrings.ReadString(48673))
            {
                CommandManager.InvalidateRequerySuggested();
            }
            else if (text == EmbeddedStrings.ReadString(48692))
            {
                Logger.Instance.Info(string.Format(EmbeddedStrings.ReadString(48833), (object)this.Status));
            }
            else if (text == EmbeddedStrings.ReadString(48729))
            {
                if (GameWorkManager.Instance.IsWorking)
                {
                    // A nonzero stored integer enables cancelling; when no work is running,
                    // CanCancel keeps its previous value.
                    this.CanCancel = ResourceReader.ReadInt32(17008) != 0;
                }
            }
        }

        public async Task RestartUpdateCheckAsync()
        {
            // Cancellation finishes before the button is cleared and the status check starts
            // again.
            await this.GameUpdater.CancelCurrentActionAsync();
            this.CurrentButton = MainButtonStatus.None;
            await this.UpdateStatusAsync();
        }

        public async Task UpdateStatusAsync()
        {
            // Captured before the await so a game switch during the check can be detected
            // afterwards.
            string lastGamePath = this.GameUpdater.Game.InstallPath;
            // Only while the game is not being played is the update status queried;
            // otherwise the button is rebuilt from current state.
            if (this.CurrentPlayGameStatusButton != MainGameButtonStatus.PlayingGame)
            {
                // Reset before the check so no earlier game button state carries over.
                this.CurrentPlayGameStatusButton = MainGameButtonStatus.None;
                GameUpdateStatus gameUpdateStatus = await this.GameUpdater.CheckUpdateAsync();
                Logger.Instance.Info(string.Format(EmbeddedStrings.ReadString(48882), (object)gameUpdateStatus));
                // The install path changed while awaiting, so this result belongs to the previous
                // game and is dropped without touching the button.
                if (this.GameUpdater.Game.InstallPath != lastGamePath)
                {
                    return;
                }
                this.CommonParameterName = this.GetCommonParameterName(this.GameUpdater);
                switch (gameUpdateStatus)
                {
                    case GameUpdateStatus.Update:
                        // UpdateNeeded, End and Cancelling all give StartUpdate, and Updating
                        // gives StopUpdate; any other Status leaves the button unchanged.
                        switch (this.Status)
                        {
                            case UpdaterStatus.UpdateNeeded:
                                this.CurrentButton = MainButtonStatus.StartUpdate;
                                break;
                            case UpdaterStatus.End:
                            case UpdaterStatus.Cancelling:
                                this.CurrentButton = MainButtonStatus.StartUpdate;
                                break;
                            case UpdaterStatus.Updating:
                                this.CurrentButton = MainButtonStatus.StopUpdate;
                                break;
                        }
                        break;
                    case GameUpdateStatus.Latest:
                        this.CurrentButton = MainButtonStatus.Stable;
                        break;
                    case GameUpdateStatus.Standby:
                        this.CurrentButton = MainButtonStatus.None;
                        // A standby status clears the parameter name so no stale one stays shown.
                        this.CommonParameterName = CommonParameterType.None.ToString();
                        break;
                    case GameUpdateStatus.Install:
                        // The button state is updated first; then an uninstalled game gets a
                        // refreshed main button, and an installed one gets Stable.
                        this.UpdateButtonState();
                        if (!this.GameUpdater.CheckInstalled())
                        {
                            this.RefreshMainButton();
                        }
                        else
                        {
                            this.CurrentButton = MainButtonStatus.Stable;
                        }
                        break;
                }
            }
            else
            {
                // While playing, no update check runs and CurrentPlayGameStatusButton stays
                // PlayingGame.
                this.RefreshMainButton();
            }
        }
    }
}
