/*
 * Handles the settings window's commands: checking for unfinished edits before a streamer settings
 * request, sending the current media settings to the streamer, reloading settings when a known
 * language name arrives, and opening or resetting the target and game editors.
 * RequestStreamerSetting first calls ApplyPendingChanges and stops if anything is unfinished.
 * Otherwise it runs the apply command and, when nothing listens for the manager's completion
 * event, clears its pending flag and sends the restart message itself.
 */
using ElneRex.Helpers;
using System;
using System.Linq;
using ElneRex.Settings;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Checks every section instead of stopping at the first hit, so each unfinished section
        /// shows its message in one pass; returns true if any is pending.
        /// </summary>
        private bool ApplyPendingChanges()
        {
            bool hasPendingChanges = false;

            // Target and game editing only block the request while the streamer section is
            // enabled.
            if (IsStreamerEnabled)
            {
                if (IsTargetEditing || IsGameSettingEditing)
                {
                    ValidationMessage = (string)LocalizationManager.Strings.EditingNotFinished;
                    hasPendingChanges = true;
                }
            }

            if (IsLanguageEnabled && languageChangeState != ChangeState.Completed)
            {
                LanguageMessage = (string)LocalizationManager.Strings.ChangeNotApplied;
                hasPendingChanges = true;
            }

            if (IsMicrophoneEnabled && microphoneStatus != ChangeState.Completed)
            {
                MicrophoneMessage = (string)LocalizationManager.Strings.ChangeNotApplied;
                hasPendingChanges = true;
            }

            if (hasPendingChanges)
            {
                // Switches to the first tab and reports a failed validation.
                SelectedTabIndex = 0;
                RaiseValidateCompleted(false);
            }

            return hasPendingChanges;
        }

        private void RequestStreamerSetting()
        {
            if (ApplyPendingChanges())
            {
                return;
            }

            streamerSettingPending = true;
            ApplyStreamerSettingCommand.Execute(null);

            Action<bool> requestCompleted = NcStreamerRemoteManager.Instance.StreamerSettingRequestCompleted;
            // If a completion handler is subscribed, the pending flag stays set here; with none,
            // it is cleared below and the restart message is sent at once.
            if (requestCompleted != null && requestCompleted.GetInvocationList().Length != 0)
            {
                return;
            }

            streamerSettingPending = false;
            MessengerInstance.Send<string>("need_restart_from_setting");
        }

        private void RegisterSettingsListeners()
        {
            // With no chroma key colour selected, the stored app setting is sent; otherwise the
            // selection goes through the numeric code reader. Both are cast to uint.
            NcStreamerRemoteManager.Instance.SendSettingsToStreamer(
                UseMicrophone,
                UseWebcam,
                SelectedWebcam?.Code,
                WebcamWidgetRect,
                UseChromaKey,
                (uint)(SelectedChromaKeyColor == null ? AppSettings.ChromaKeyColor : Core.CommonDataNumericCodeReader.Call(SelectedChromaKeyColor)),
                ChromaKeySimilarity,
                SelectedQuality?.Code);
        }

        private bool IsStreamerSettingEnabled()
        {
            return IsStreamerActive;
        }

        private void OnLanguageNameChanged(string languageName)
        {
            // This one name does not trigger a reload, nor does a string that names none of the
            // window's languages (game work, popup tokens and other messages).
            if (string.Equals(languageName, IgnoredLanguageName) || Languages?.Any(l => l.Code == languageName) != true)
            {
                return;
            }

            LoadSettingsAsync2();
        }

        private void ResetSelectedGame()
        {
            // The cancel command runs only during an edit, but the flag and text are cleared
            // either way.
            if (IsGameSettingEditing)
            {
                CancelGameSettingCommand.Execute(null);
            }

            IsGameSettingEditing = false;
            GameSettingText = string.Empty;
        }

        private void ResetGameSetting()
        {
            // Opens the game editor holding the current name and clears any earlier validation
            // message.
            IsGameSettingEditing = true;
            GameSettingText = GameSettingName;
            ValidationMessage = string.Empty;
        }

        private void ResetTargetGame()
        {
            if (IsTargetEditing)
            {
                CancelTargetCommand.Execute(null);
            }

            IsTargetEditing = false;
            TargetText = string.Empty;
        }

        private void ResetTargetLanguage()
        {
            // Mirrors ResetGameSetting for the target editor.
            IsTargetEditing = true;
            TargetText = TargetName;
            ValidationMessage = string.Empty;
        }

        private void SendCloseMessage()
        {
            // Sends the same message RequestStreamerSetting sends when no completion handler is
            // subscribed.
            MessengerInstance.Send<string>("need_restart_from_setting");
        }
    }
}
