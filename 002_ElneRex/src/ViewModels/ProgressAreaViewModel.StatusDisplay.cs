/*
 * Translates the updater's combined Status and SubStatus into what the launcher's progress area
 * shows: progress bar mode, main button, progress text and, in two cases, button strings. The
 * outer switch on Status picks the progress bar. An inner switch on SubStatus then picks the text
 * and sometimes the button, which can override the bar. Action flags are reset and the current
 * game is refreshed before any of this. After the switch, UpdateStatusAsync is awaited and
 * ApplySubStatus is called. Any Status or SubStatus value a branch does not list leaves the
 * earlier text and button in place.
 */
using GalaSoft.MvvmLight;
using Fenberia.Data;
using ElneRex;
using ElneRex.Enums;
using NP.Sdk;
using System;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Being async void, callers cannot await this handler. Control returns to the caller at
        /// the first await that does not complete at once, and the display assignments below have
        /// all been made by then.
        /// </summary>
        public async void OnUpdaterStatusEvent()
        {
            // Runs before any branch assigns a display property, so the reset cannot overwrite
            // what the switch sets below.
            ResetActionFlags();
            RefreshCurrentGame();

            // Status is read once here. Idle, Failed and End hide the bar (None), while Updating
            // and Paused show UpdateProgress. An unlisted Status changes nothing in this switch.
            switch (GameUpdater.Status)
            {
                #region NotReady
                case UpdaterStatus.None:
                    {
                        // Sets both the bar and the button to None but leaves ProgressText as it
                        // was.
                        CurrentProgressBar = MainProgressStatus.None;
                        CurrentButton = MainButtonStatus.None;
                    }
                    break;
                #endregion

                #region Ready
                case UpdaterStatus.Idle:
                    {
                        CurrentProgressBar = MainProgressStatus.None;

                        // Sub-states not listed here keep the previous text and button. Only the
                        // bar was changed above.
                        switch (GameUpdater.SubStatus)
                        {
                            case UpdaterSubStatus.None:
                                {
                                    // The only assignment of StartGameButtonString in this
                                    // handler. Every other state keeps whatever login text was
                                    // last set.
                                    StartGameButtonString = LocalizationManager.Strings.Login;
                                    ProgressText = String.Empty;
                                }
                                break;

                            // The same sub-state shows different text depending on the outer
                            // status. ChangeChildGame shows ParentUpdaterSubStatus1 here,
                            // ParentUpdaterSubStatus2 while Updating, and ParentUpdaterSubStatus7
                            // in Failed.
                            case UpdaterSubStatus.ChangeChildGame:
                                ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus1;
                                break;

                            case UpdaterSubStatus.ChildUpdating:
                                ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus4;
                                break;

                            case UpdaterSubStatus.ParentAndThenServerChange:
                                ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus3;
                                break;

                            case UpdaterSubStatus.RecoverFileCheck:
                                ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus6;
                                break;

                            case UpdaterSubStatus.DoneParentAndThenChildUpdate:
                                // Overrides the None bar set above, so the progress bar stays
                                // visible even though the outer status is Idle. The button becomes
                                // StopUpdate.
                                CurrentProgressBar = MainProgressStatus.UpdateProgress;
                                CurrentButton = MainButtonStatus.StopUpdate;
                                break;

                            // Both exception sub-states clear the text but leave the button as it
                            // was. The Failed branch, by contrast, also sets StartUpdate.
                            case UpdaterSubStatus.ErrorOccurred:
                            case UpdaterSubStatus.ChildUpdaterException:
                                ProgressText = String.Empty;
                                break;
                        }
                    }
                    break;
                #endregion

                #region Updating
                case UpdaterStatus.Updating:
                    {
                        CurrentProgressBar = MainProgressStatus.UpdateProgress;

                        switch (GameUpdater.SubStatus)
                        {
                            case UpdaterSubStatus.None:
                                {
                                    ProgressText = String.Empty;
                                }
                                break;

                            // All three parent-updating sub-states share ParentUpdaterSubStatus1
                            // while updating. In the Failed branch the same three share
                            // ParentUpdaterSubStatus5.
                            case UpdaterSubStatus.ParentUpdating:
                            case UpdaterSubStatus.ServerChangingAndThenParentUpdating:
                            case UpdaterSubStatus.AfterAdminUpdateCheckAndThenParentUpdating:
                                {
                                    ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus1;
                                }
                                break;

                            case UpdaterSubStatus.ChangeChildGame:
                            case UpdaterSubStatus.ChildUpdating:
                            case UpdaterSubStatus.ParentAndThenChildUpdating:
                                {
                                    ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus2;
                                }
                                break;

                            case UpdaterSubStatus.ParentAndThenServerChange:
                                {
                                    ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus3;
                                    // The only place StartLauncherButtonStatus is set. Enum
                                    // ToString on a defined member yields the member's name as
                                    // text, not its number.
                                    StartLauncherButtonStatus = CommonParameterType.NewServerSsr.ToString();
                                }
                                break;

                            case UpdaterSubStatus.SuccessRetryCheck:
                                {
                                    // The same string the Failed branch uses for the
                                    // parent-updating sub-states, so a retry check and a parent
                                    // failure read alike.
                                    ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus5;
                                }
                                break;

                            // The text is left unchanged here, unlike the Failed case for this
                            // sub-state, which also sets ParentUpdaterSubStatus9.
                            case UpdaterSubStatus.DoneParentAndThenChildUpdate:
                                {
                                    CurrentButton = MainButtonStatus.StartUpdate;
                                }
                                break;
                        }
                    }
                    break;
                #endregion

                #region Pause
                case UpdaterStatus.Paused:
                    {
                        // Paused keeps the bar at UpdateProgress, as in Updating, so pausing does
                        // not hide the progress shown so far.
                        CurrentProgressBar = MainProgressStatus.UpdateProgress;

                        switch (GameUpdater.SubStatus)
                        {
                            case UpdaterSubStatus.None:
                                {
                                    ProgressText = String.Empty;
                                }
                                break;

                            case UpdaterSubStatus.ChangeChildGame:
                                ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus1;
                                break;

                            case UpdaterSubStatus.ChildUpdating:
                                // Paused child updating uses ParentUpdaterSubStatus7, the same
                                // text Failed uses for child sub-states. Paused ChangeChildGame
                                // above uses ParentUpdaterSubStatus1, as Idle does.
                                ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus7;
                                break;

                            case UpdaterSubStatus.ParentAndThenServerChange:
                                ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus3;
                                break;

                            case UpdaterSubStatus.PauseAndStandByRetryUpdate:
                                // Only the button changes. The text stays at whatever an earlier
                                // event set.
                                CurrentButton = MainButtonStatus.CancelStandby;
                                break;
                        }
                    }
                    break;
                #endregion

                #region Error
                case UpdaterStatus.Failed:
                    {
                        // A failure hides the bar. The button is set only by the
                        // DoneParentAndThenChildUpdate, Cancelled and ErrorOccurred sub-states
                        // below.
                        CurrentProgressBar = MainProgressStatus.None;

                        switch (GameUpdater.SubStatus)
                        {
                            case UpdaterSubStatus.None:
                                {
                                    ProgressText = String.Empty;
                                }
                                break;

                            case UpdaterSubStatus.ParentUpdating:
                            case UpdaterSubStatus.ServerChangingAndThenParentUpdating:
                            case UpdaterSubStatus.AfterAdminUpdateCheckAndThenParentUpdating:
                                {
                                    ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus5;
                                }
                                break;

                            case UpdaterSubStatus.ChangeChildGame:
                            case UpdaterSubStatus.ChildUpdating:
                            case UpdaterSubStatus.ParentAndThenChildUpdating:
                                {
                                    ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus7;
                                }
                                break;

                            case UpdaterSubStatus.ParentAndThenServerChange:
                                {
                                    // Failed server change gets its own text,
                                    // ParentUpdaterSubStatus8. In Idle, Updating and Paused the
                                    // same sub-state shows ParentUpdaterSubStatus3.
                                    ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus8;
                                }
                                break;

                            case UpdaterSubStatus.DoneParentAndThenChildUpdate:
                                {
                                    ProgressText = LocalizationManager.Strings.ParentUpdaterSubStatus9;
                                    CurrentButton = MainButtonStatus.StartUpdate;
                                }
                                break;

                            // Cancel and exception both end with empty text and StartUpdate.
                            // ChildUpdaterException is not listed here, so it leaves both
                            // unchanged.
                            case UpdaterSubStatus.Cancelled:
                            case UpdaterSubStatus.ErrorOccurred:
                                {
                                    ProgressText = String.Empty;
                                    CurrentButton = MainButtonStatus.StartUpdate;
                                }
                                break;
                        }
                    }
                    break;
                #endregion

                #region Complete
                case UpdaterStatus.End:
                    {
                        this.CurrentProgressBar = MainProgressStatus.None;

                        // Only the None sub-state clears the text on completion. Any other
                        // sub-state keeps the last text and button.
                        if (GameUpdater.SubStatus == UpdaterSubStatus.None)
                        {
                            this.ProgressText = String.Empty;
                        }
                    }
                    break;
                #endregion
            }

            // Awaited only after every display property has been assigned, so the status update
            // sees this event's values.
            await UpdateStatusAsync();
            // SubStatus is read again after the await, so ApplySubStatus gets the value current at
            // that moment, which may differ from the one the switch used.
            ApplySubStatus(GameUpdater.SubStatus);
        }
    }
}
