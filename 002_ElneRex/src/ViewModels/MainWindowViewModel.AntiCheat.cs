namespace ElneRex.ViewModels
{
    using GalaSoft.MvvmLight.Command;
    using Fenberia.Controls;
    using Fenberia.Data;
    using Fenberia.Infrastructure;
    using ElneRex.Helpers;
    using ElneRex.Models;
    using ElneRex.Models.MPlayer;
    using ElneRex.MPlayerAgent;
    using Newtonsoft.Json.Linq;
    using RestSharp;
    using System;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Class MainWindowViewModel.
    /// </summary>
    /// <seealso cref="ElneRex.ViewModels.LauncherViewModelBase" />
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Handles the cancel eacy anti cheat async.
        /// </summary>
        /// <param name="payload">The owner passed to the popup.</param>
        /// <returns>Task.</returns>
        private async Task HandleCancelEacyAntiCheatAsync(object payload)
        {
            // The agent is told of the failure before the popup, so it gets the error code whether
            // or not the user confirms.
            MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.GameStatusFailExeFile;

            var confirmWindowResult = await PopupHelper.ShowMessageAsync(payload, (string)LocalizationManager.Strings.NoticeEacyErrorSubject, (string)LocalizationManager.Strings.NoticeEacyError);

            switch (confirmWindowResult)
            {
                case ConfirmWindowResult.Ok:
                    // Appending an empty string turns a null SupportUrl into an empty string
                    // before navigation.
                    await this.NavigateAsync(this.launcher.SupportUrl + "");
                    break;
                case ConfirmWindowResult.Cancel:
                    break;
                default:
                    // Any result other than Ok or Cancel throws, faulting the returned task.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Handles the set report for eac asynca.
        /// </summary>
        /// <param name="messageCommand">The message command.</param>
        private async void HandleReportForEacAsync(string messageCommand)
        {
            // The failure code from the caller is shown inside square brackets after the code
            // notice text.
            var confirmWindowResult = await this.DialogService.ShowMessageAsync($"{LocalizationManager.Strings.NoticeEacyFail}", $"{LocalizationManager.Strings.NoticeEacyFailCode}[{messageCommand}]");

            if (confirmWindowResult == ConfirmWindowResult.Ok)
            {
                // The report is sent only when the user confirms; a cancelled dialog sends
                // nothing.
                var rv = await this.HandleSendEacReportAsync();
            }
        }

        /// <summary>
        /// Sends the anti-cheat failure report through the launcher's telemetry; true once it is
        /// handed over.
        /// </summary>
        private Task<bool> HandleSendEacReportAsync()
        {
            AppInsights.TrackEvent("EacReport", new System.Collections.Generic.Dictionary<string, string> { { "GameCode", launcher?.GameCode } });
            return Task.FromResult(true);
        }
    }
}
