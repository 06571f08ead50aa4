/*
 * Turns a close request into an exit or a cancelled exit, depending on which host is active.
 * Launcher and no host only show a notice before exiting, while the game and update hosts ask the
 * user to confirm. Settings are saved in either case. The agent is closed and shutdown runs only
 * when the exit goes ahead; otherwise the closing state is reset.
 */
using GalaSoft.MvvmLight.Threading;
using Fenberia.Controls;
using NC;
using ElneRex.Models;
using ElneRex.Models.GameUpdateService.Classes;
using ElneRex.Models.MPlayer;
using ElneRex.Models.NCMessageBroker;
using ElneRex.Models.NCMessageBroker.Messages;
using ElneRex.ViewModel;
using ElneRex.ViewModel.ControlVMs;
using ElneRex.ViewModel.DataVMs;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Shell;

namespace ElneRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App:Application
    {


        /// <summary>
        /// Handles a close request for the given host. The agent is closed only when the app shuts
        /// down, so a cancelled exit keeps the session.
        /// </summary>
        private async void ConfirmExit(HostType host)
        {
            Logger.Info("Exit requested.");
            // Starting at true means None, Launcher and any unlisted host value always shut down.
            bool shutdown = true;

            switch (host)
            {
                case HostType.None:
                case HostType.Launcher:
                    await PopupHelper.ShowAlert(LocalizationManager.Strings.ExitNotice);
                    break;
                case HostType.Game:
                    // Only a Yes result confirms the exit; any other result keeps the app open.
                    shutdown = await PopupHelper.ShowConfirm(
                        LocalizationManager.Strings.GameExitTitle,
                        LocalizationManager.Strings.GameExitMessage,
                        LocalizationManager.Strings.Exit) == ConfirmWindowResult.Yes;
                    break;
                case HostType.Update:
                    shutdown = await PopupHelper.ShowConfirm(
                        LocalizationManager.Strings.UpdateExitTitle,
                        LocalizationManager.Strings.UpdateExitMessage,
                        LocalizationManager.Strings.Exit) == ConfirmWindowResult.Yes;
                    break;
            }

            // This runs before the decision is acted on, so settings persist on both paths.
            await ViewModelLocator.Main.SaveSettingsAsync();

            if (shutdown)
            {
                // The agent for the current server id receives the Canceled response code before
                // the main view model shuts down.
                MPlayerMessageBroker.CloseAgent(CurrentSession.ServerId, StartGameResponseCodes.Canceled);
                ViewModelLocator.Main.Shutdown();
            }
            else
            {
                // Passing false reverts the main view model's closing state after the user
                // declines.
                ViewModelLocator.Main.SetClosing(false);
            }
        }
    }
}
