using Core;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using ElneRex.Enums;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Game = Fenberia.Data.Game;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Dispatches on the name of the changed property; async void, so an exception thrown after
        /// an await is not returned to the event raiser.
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
                Log.Instance.Info(EmbeddedStrings.ReadString(48762));
                this.IsProgressVisible = this.RefreshDownloadState();
                this.DownloadProgress = this.GameUpdater.Progress;
                this.DownloadSpeed = this.GameUpdater.Speed;
                // The main button is refreshed only after the task finishes, so it reflects the
                // state left by that task.
                await this.RunTaskAsync();
                this.RefreshMainButton();
            }
            else if (text == EmbeddedStrings.ReadString(48609))
            {
                if (this.SelectedGame == null)
                {
                    return;
                }
                // Returns without changing anything when the selection matches no game in the
                // group.
                Game game = this.GameGroup.Games.FirstOrDefault(this.IsCurrentGame);
                if (game == null)
                {
                    return;
                }
                this.GameGroup.CurrentGame = game;
                this.RefreshCurrentGame();
                GameGroup gameGroup = this.GameGroup;
                string gamePath = game.GamePath;
                // The path is saved to user settings and to the group, so both keep the same last
                // game.
                UserSettings.SetLastGamePath(gamePath);
                gameGroup.LastGamePath = gamePath;
                this.CurrentGameName = game.Name;
                this.RefreshStatusAsync();
                // Recomputed after the status refresh starts because the parameter name depends on
                // the updater for the new game.
                this.CommonParameterName = this.GetCommonParameterName(this.GameUpdater);
                await this.LoadAsync();
            }
            else if (text == EmbeddedStrings.ReadString(48646))
            {
                this.MainButtonCommand.RaiseCanExecuteChanged();
            }
            else if (text == EmbeddedStrings.ReadString(48673))
            {
                this.MainButtonCommand.RaiseCanExecuteChanged();
            }
            else if (text == EmbeddedStrings.ReadString(48692))
            {
                Log.Instance.Info(string.Format(EmbeddedStrings.ReadString(48833), (object)this.InstallStatus));
            }
            else if (text == EmbeddedStrings.ReadString(48729))
            {
                if (this.IsUpdating)
                {
                    // Cancel is allowed only while updating, and only when the stored resource
                    // value is nonzero.
                    this.CanCancel = ResourceReader.ReadInt32(17008) != 0;
                }
            }
        }

        public async Task RestartUpdateCheckAsync()
        {
            // Stops the running updater before the button goes to waiting, so its progress no
            // longer changes the state while the status is checked again.
            this.GameUpdater.Stop();
            this.MainButtonStatus = MainButtonStatus.BTN_WAITING;
            await this.UpdateStatusAsync();
        }

        public async Task UpdateStatusAsync()
        {
            // Captured before the await so the path can be compared once the status arrives.
            string lastGamePath = this.GameUpdater.Game.GamePath;
            // Only when nothing is launching or the launch is ready is the update status queried;
            // otherwise the button is rebuilt from current state.
            if (this.LaunchState == LaunchState.None || this.LaunchState == LaunchState.Ready)
            {
                this.MainGameButtonStatus = MainGameButtonStatus.BTN_WAITING;
                GameUpdateStatus gameUpdateStatus = await this.GameUpdater.GetUpdateStatusAsync();
                Log.Instance.Info(string.Format(EmbeddedStrings.ReadString(48882), (object)gameUpdateStatus));
                // The await can outlast a game switch; if the updater now points at another game
                // path, this result is stale and must not overwrite the button state.
                if (this.GameUpdater.Game.GamePath != lastGamePath)
                {
                    return;
                }
                this.CommonParameterName = this.GetCommonParameterName(this.GameUpdater);
                switch (gameUpdateStatus)
                {
                    case GameUpdateStatus.Ready:
                        this.MainButtonStatus = MainButtonStatus.BTN_START;
                        break;
                    case GameUpdateStatus.Updatable:
                        // Other updater statuses leave the main button as it was.
                        switch (this.UpdaterStatus)
                        {
                            case UpdaterStatus.DOWNLOAD_AVAILABLE:
                                this.MainButtonStatus = MainButtonStatus.BTN_DOWNLOAD;
                                break;
                            case UpdaterStatus.UPDATE_COMPLETE:
                            case UpdaterStatus.UPDATE_DOWNLOAD_CANCELLED:
                                this.MainButtonStatus = MainButtonStatus.BTN_INSTALL;
                                break;
                            case UpdaterStatus.INTEGRATING_BLOCK_PROGRESS:
                                this.MainButtonStatus = MainButtonStatus.BTN_UPDATING;
                                break;
                        }
                        break;
                    case GameUpdateStatus.UpToDate:
                        this.MainButtonStatus = MainButtonStatus.BTN_START;
                        break;
                    case GameUpdateStatus.Unknown:
                        this.MainButtonStatus = MainButtonStatus.BTN_WAITING;
                        // An unknown status clears the parameter name so no stale one stays shown.
                        this.CommonParameterName = CommonParameterType.None.ToString();
                        break;
                    case GameUpdateStatus.Downloading:
                        this.UpdateButtonState();
                        if (this.InstallState == 0)
                        {
                            this.RefreshMainButton();
                        }
                        else
                        {
                            this.MainButtonStatus = MainButtonStatus.BTN_PLAY;
                        }
                        break;
                }
            }
            else
            {
                this.RefreshMainButton();
            }
        }
    }
}
