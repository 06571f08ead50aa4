/*
 * Turns the game updater's Status and SubStatus into two button states for the launcher's progress
 * area. RefreshMainButton logs the updater state, clears the play-game button to None and then
 * sets CurrentButton through a switch on Status, with nested switches on SubStatus for
 * UpdateNeeded, End and Updating. Some branches also write GameUpdateEndMessage. The play-game
 * button is recomputed by UpdateButtonState from Status, CanStartGame and whether the process runs
 * on Linux. GetCommonParameterName separately maps the installed flag and the status to a
 * parameter name string.
 */
using Fenberia.Data;
using AldeNo;
using ElneRex.Enums;
using System;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Returns the New parameter only when both hold: the game is installed and the updater
        /// status is UpdateNeeded. Any other combination gives the Unknown
        /// value.
        /// </summary>
        private string GetCommonParameterName(IGameUpdater gameUpdater)
        {
            // The short-circuit means Status is read only when CheckInstalled returns true. For
            // example, an installed game with status End gives Unknown.
            if (!gameUpdater.CheckInstalled() || gameUpdater.Status != UpdaterStatus.UpdateNeeded)
            {
                return CommonParameterType.CommonParamaeterTypeUnknown.ToString();
            }
            else
            {
                // ToString on an enum member gives the member's name, so the result is the text
                // "CommonParameterTypeNew" rather than a number.
                return CommonParameterType.CommonParameterTypeNew.ToString();
            }
        }

        /// <summary>
        /// Each call reads the live GameUpdater values. It assumes GameUpdater is not null, which
        /// RefreshMainButton checks before calling it.
        /// </summary>
        private void UpdateButtonState()
        {
            // The main game button depends on the updater status, whether the game can start and
            // the system it runs on.
            CurrentPlayGameStatusButton = GetMainGameButtonStatus(GameUpdater.Status, GameUpdater.CanStartGame, OperatingSystem.IsLinux());
        }

        private void RefreshMainButton()
        {
            // A null updater returns before anything is logged. CurrentPlayGameStatusButton is
            // then not reset to None, so both buttons keep their earlier values.
            if (ReferenceEquals(GameUpdater, null)) return;

            Logger.Instance.Info(string.Format("updater status: {0}, {1}", GameUpdater.Status, GameUpdater.SubStatus));
            // CurrentPlayGameStatusButton is cleared before the switch. Only the Idle, End, Updating
            // and GeneratingCache cases recompute it through UpdateButtonState. UpdateNeeded,
            // Paused and Failed leave it at None, and so does any status with no case.
            CurrentPlayGameStatusButton = MainGameButtonStatus.None;

            // Only the Failed case and one path of the End case write GameUpdateEndMessage. Every
            // other path leaves it as it was.
            switch (GameUpdater.Status)
            {
                case UpdaterStatus.Idle:
                    {
                        // Idle does not assign CurrentButton, so it keeps whatever an earlier
                        // refresh set.
                        UpdateButtonState();
                        break;
                    }
                case UpdaterStatus.UpdateNeeded:
                    {
                        // This branch never calls UpdateButtonState, so the play-game button stays
                        // None whatever the substatus.
                        switch (GameUpdater.SubStatus)
                        {
                            case UpdaterSubStatus.NeedToInstall:
                                CurrentButton = MainButtonStatus.StartInstall;
                                break;
                            case UpdaterSubStatus.NeedToDownloadHotfix:
                            case UpdaterSubStatus.NeedToDownloadSome:
                            case UpdaterSubStatus.NeedToDownloadMajority:
                            case UpdaterSubStatus.Downloading:
                            case UpdaterSubStatus.FileDownloaded:
                            case UpdaterSubStatus.PatchUpdating:
                            case UpdaterSubStatus.UpdateFinishedNeedReVerify:
                                // For example, NeedToDownloadSome or Downloading under
                                // UpdateNeeded offers StartUpdate.
                                CurrentButton = MainButtonStatus.StartUpdate;
                                break;
                            case UpdaterSubStatus.Paused:
                                CurrentButton = MainButtonStatus.ResumeUpdate;
                                break;
                            case UpdaterSubStatus.GeneratingCache:
                                CurrentButton = MainButtonStatus.StopUpdate;
                                break;
                            // FileCheckError has no case in this switch, so under UpdateNeeded it
                            // lands here and gives StartInstall. Under End the same
                            // substatus gives StartUpdate.
                            default:
                                CurrentButton = MainButtonStatus.StartInstall;
                                break;
                        }
                        break;
                    }
                case UpdaterStatus.End:
                    {
                        // The same substatus can give a different button here than under
                        // UpdateNeeded. For example, FileCheckError gives StartUpdate and unlisted
                        // substatuses give Stable.
                        switch (GameUpdater.SubStatus)
                        {
                            case UpdaterSubStatus.NeedToInstall:
                                CurrentButton = MainButtonStatus.StartInstall;
                                break;
                            case UpdaterSubStatus.NeedToDownloadHotfix:
                            case UpdaterSubStatus.NeedToDownloadSome:
                            case UpdaterSubStatus.NeedToDownloadMajority:
                            case UpdaterSubStatus.Downloading:
                            case UpdaterSubStatus.FileDownloaded:
                            case UpdaterSubStatus.PatchUpdating:
                            case UpdaterSubStatus.UpdateFinishedNeedReVerify:
                            case UpdaterSubStatus.FileCheckError:
                                CurrentButton = MainButtonStatus.StartUpdate;
                                break;
                            case UpdaterSubStatus.Paused:
                                CurrentButton = MainButtonStatus.ResumeUpdate;
                                // The cancelled end message is set only when a paused download is
                                // seen under End and the game is installed. A paused first
                                // install leaves GameUpdateEndMessage unchanged.
                                if (GameUpdater.CheckInstalled())
                                {
                                    GameUpdateEndMessage = CommonParameterType.CommonParameterTypeCancelled.ToString();
                                }
                                break;
                            case UpdaterSubStatus.GeneratingCache:
                                CurrentButton = MainButtonStatus.StopUpdate;
                                break;
                            // Any substatus not listed above, FileCheckError excluded, counts as
                            // ready to play under End and shows Stable.
                            default:
                                CurrentButton = MainButtonStatus.Stable;
                                break;
                        }
                        // The play-game button is recomputed after CurrentButton is chosen, for
                        // every End substatus.
                        UpdateButtonState();
                        break;
                    }
                case UpdaterStatus.Updating:
                    {
                        // Under Updating, the download-needed substatuses (Hotfix, Some, Majority)
                        // and FileCheckError have no case. They fall to the default and show
                        // StopUpdate.
                        switch (GameUpdater.SubStatus)
                        {
                            case UpdaterSubStatus.NeedToInstall:
                                CurrentButton = MainButtonStatus.StartInstall;
                                break;
                            case UpdaterSubStatus.Downloading:
                            case UpdaterSubStatus.FileDownloaded:
                            case UpdaterSubStatus.PatchUpdating:
                            case UpdaterSubStatus.UpdateFinishedNeedReVerify:
                                CurrentButton = MainButtonStatus.StopUpdate;
                                break;
                            case UpdaterSubStatus.Paused:
                                // A Paused substatus shows ResumeUpdate even though the top-level
                                // status is still Updating.
                                CurrentButton = MainButtonStatus.ResumeUpdate;
                                break;
                            case UpdaterSubStatus.GeneratingCache:
                                CurrentButton = MainButtonStatus.StopUpdate;
                                break;
                            default:
                                CurrentButton = MainButtonStatus.StopUpdate;
                                break;
                        }
                        UpdateButtonState();
                        break;
                    }
                case UpdaterStatus.GeneratingCache:
                    {
                        // The substatus is ignored here: a GeneratingCache status always shows
                        // StopUpdate.
                        CurrentButton = MainButtonStatus.StopUpdate;
                        UpdateButtonState();
                        break;
                    }
                case UpdaterStatus.Paused:
                    {
                        // The substatus is ignored, and UpdateButtonState is not called, so the
                        // play-game button stays None.
                        CurrentButton = MainButtonStatus.ResumeUpdate;
                        break;
                    }
                case UpdaterStatus.Failed:
                    {
                        // Failed always offers StartUpdate whatever the substatus. The error
                        // message replaces any earlier end message, and the play-game button stays
                        // None.
                        CurrentButton = MainButtonStatus.StartUpdate;
                        GameUpdateEndMessage = CommonParameterType.GameUpdateEndError.ToString();
                        break;
                    }
            }

            // This reads Status and SubStatus from GameUpdater again, so the log shows the values
            // as they are after the buttons were set.
            Logger.Instance.Info(string.Format("status: {0}, {1}", GameUpdater.Status, GameUpdater.SubStatus));
        }
    }
}
