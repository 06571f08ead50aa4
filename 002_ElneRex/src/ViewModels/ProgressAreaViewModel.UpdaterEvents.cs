/*
 * Turns updater events for the game held by GameUpdater into view state: status text, UpdateState,
 * button state and the progress ring. Events for other launchers or game ids are dropped before
 * anything changes.
 */
using Fenberia.Controls;
using Fenberia.Data;
using ElneRex.Controls;
using ElneRex.Utility;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        private async void Launcher_GameUpdateStatusChanged(object sender, StatusChangedArgs e)
        {
            // Launchers are compared, not games, so an event for any game on the same launcher
            // passes; when GameUpdater or its Game is null, only events with no launcher pass.
            if (GameUpdater?.Game?.Launcher != e.Game?.Launcher)
            {
                return;
            }
            // Status and sub-status are stored before the reload is awaited, so they are current even
            // while UpdateStatusAsync is still running.
            Status = e.Status;
            SubStatus = e.SubStatus;
            await UpdateStatusAsync();
        }

        private async void Launcher_GameUpdateProgressChanged(object sender, CommonEventArgs e)
        {
            string text = GameUpdater?.Game?.GameId;
            CommonParameterType commonParameterType = e.What;
            // Game ids are compared by value; a null GameUpdater gives null text, which matches
            // only events with a null GameId.
            if (text != e.GameId)
            {
                return;
            }
            commonParameterType = e.What;
            switch (commonParameterType)
            {
            case CommonParameterType.CanPlayGameCommonParameter:
                // UpdateState stores the name of Ready, not of CanPlayGameCommonParameter.
                UpdateState = CommonParameterType.Ready.ToString();
                UpdateButtonState();
                break;
            // Completion reloads the whole status instead of only the buttons.
            case CommonParameterType.UpdateCompleted:
                UpdateState = CommonParameterType.Completed.ToString();
                await UpdateStatusAsync();
                break;
            // UpdateState and the buttons are left unchanged on an error.
            case CommonParameterType.UpdateError:
            {
                string message = LocalizationManager.Strings.GameUpdateErrorEmptyVersion;
                await ConfirmWindow.ShowAsync(message, "", "", "");
                break;
            }
            }
        }

        /// <summary>
        /// The progress ring is shown only when RefreshDownloadState returns true.
        /// </summary>
        private async Task RefreshAsync()
        {
            UpdateButtonState();
            ShowProgressRing = RefreshDownloadState();
        }
    }
}
