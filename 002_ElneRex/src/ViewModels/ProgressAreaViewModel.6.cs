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
        /// <summary>
        /// Async void event handler: exceptions thrown after an await are not returned to the
        /// raiser and surface on the calling synchronization context.
        /// </summary>
        private async void Launcher_GameUpdateStatusChanged(object sender, StatusChangedArgs e)
        {
            // Events raised for any launcher other than this game's are ignored.
            if (Game.Launcher != e.Launcher)
            {
                return;
            }
            // Status and message are stored before the reload is awaited, so they are current even
            // while LoadAsync is still running.
            UpdateStatusRaw = e.Status;
            UpdateStatusMessage = e.Message;
            await LoadAsync();
        }

        private async void Launcher_GameUpdateProgressChanged(object sender, CommonEventArgs e)
        {
            string text = GameId;
            CommonParameterType commonParameterType = e.Parameter;
            if (text != commonParameterType.ToString())
            {
                return;
            }
            commonParameterType = e.Parameter;
            switch (commonParameterType)
            {
            case CommonParameterType.UpdateReady:
                // UpdateState stores the name of Ready, not of UpdateReady.
                UpdateState = CommonParameterType.Ready.ToString();
                UpdateButtonState();
                break;
            case CommonParameterType.UpdateCompleted:
                UpdateState = CommonParameterType.Completed.ToString();
                await UpdateStatusAsync();
                break;
            case CommonParameterType.UpdateError:
            {
                string message = StringResources.Current.GameUpdateErrorEmptyVersion;
                // The three empty strings are passed as the remaining arguments.
                await ConfirmWindow.ShowAsync(message, "", "", "");
                break;
            }
            }
        }

        /// <summary>
        /// Contains no await, so it finishes synchronously.
        /// </summary>
        private async Task RefreshAsync()
        {
            UpdateButtonState();
            DownloadState = RefreshDownloadState();
        }
    }
}
