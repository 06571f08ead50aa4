/*
 * Shows a localized close-confirmation dialog when the exit button's background is clicked, then
 * acts on the answer. Yes flags the settings as modified and resets language, game and server to
 * their first entries. No only logs the close.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Infrastructure;
using AldeNo;
using Newtonsoft.Json;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        private async void OnExitButtonBackgroundClicked()
        {
            string message = (string)LocalizationManager.Strings.dialog_close_details;
            string header = (string)LocalizationManager.Strings.header_close;
            string detail = (string)LocalizationManager.Strings.dialog_message_withGame;
            var dlg = await ConfirmWindow.ShowAsync(message, header, detail, true, false, false);
            // Any result other than Yes or No falls through the switch and does nothing.
            switch (dlg) {
                case ConfirmWindowResult.Yes:
                    IsModified = true;
                    // Languages, Games and Servers must each be non-empty, because First throws
                    // InvalidOperationException on an empty sequence.
                    SelectedLanguage = Languages.First();
                    SelectedGame = Games.First();
                    SelectedServer = Servers.First();
                    break;
                case ConfirmWindowResult.No:
                    Logger.Instance.Info("User: Close");
                    break;
            }
        }
    }
}
