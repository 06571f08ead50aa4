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
        /// Handles one updater status event by mapping the updater's status and sub-state onto the
        /// progress area, status text and buttons. Being async void, the caller does not wait for
        /// it, and an exception thrown after the await is not returned to the caller.
        /// </summary>
        public async void OnUpdaterStatusEvent()
        {
            // Flags are reset and the current game refreshed before the switch, so every branch
            // below starts from the same state.
            ResetActionFlags();
            RefreshCurrentGame();

            // A status or sub-state with no matching case leaves the earlier progress text and
            // button state unchanged. Each branch therefore sets only the fields it needs.
            switch (Updater.UpdaterStatus)
            {
                #region NotReady
                case UpdaterStatus.NotReady:
                    {
                        // NotReady never looks at the sub-state, so the progress text keeps
                        // whatever it last held.
                        ProgressAreaStatus = MainProgressStatus.NotReady;
                        ButtonStatus = MainButtonStatus.PlayButtonStatus1;
                    }
                    break;
                #endregion

                #region Ready
                case UpdaterStatus.Ready:
                    {
                        ProgressAreaStatus = MainProgressStatus.Ready;

                        switch (Updater.UpdaterSubStatus)
                        {
                            case UpdaterSubStatus.None:
                                {
                                    // Only the idle Ready state sets the login caption. The other
                                    // Ready sub-states keep the caption they already had.
                                    Button1Text = Updater.Language.GetText((int)StaticTextKey.ButtonLogin);
                                    ProgressText = String.Empty;
                                }
                                break;

                            // The same sub-state shows different text depending on the outer
                            // status. ChangeChildGame shows ParentUpdaterSubStatus1 here,
                            // ParentUpdaterSubStatus2 while Updating, and ParentUpdaterSubStatus7
                            // in Error.
                            case UpdaterSubStatus.ChangeChildGame:
                                ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus1;
                                break;

                            case UpdaterSubStatus.ChildUpdating:
                                ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus4;
                                break;

                            case UpdaterSubStatus.ParentAndThenServerChange:
                                ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus3;
                                break;

                            case UpdaterSubStatus.DirIntegrityExamine:
                                ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus6;
                                break;

                            case UpdaterSubStatus.DoneParentAndThenChildUpdate:
                                // This overrides the Ready progress state set above, so the area
                                // shows Updating even though the outer status is Ready.
                                ProgressAreaStatus = MainProgressStatus.Updating;
                                ButtonStatus = MainButtonStatus.PlayButtonStatus2;
                                break;

                            // Both exception sub-states clear the text but leave the button as it
                            // was. The Error branch, by contrast, also sets PlayButtonStatus4.
                            case UpdaterSubStatus.UpdaterException:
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
                        ProgressAreaStatus = MainProgressStatus.Updating;

                        switch (Updater.UpdaterSubStatus)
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
                                    ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus1;
                                }
                                break;

                            case UpdaterSubStatus.ChangeChildGame:
                            case UpdaterSubStatus.ChildUpdating:
                            case UpdaterSubStatus.ParentAndThenChildUpdating:
                                {
                                    ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus2;
                                }
                                break;

                            case UpdaterSubStatus.ParentAndThenServerChange:
                                {
                                    ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus3;
                                    // Only this sub-state writes StartLauncherButtonStatus. It
                                    // stores the enum member's name as a string, so renaming
                                    // NewServerSsr changes the stored value.
                                    StartLauncherButtonStatus = CommonParameterType.NewServerSsr.ToString();
                                }
                                break;

                            case UpdaterSubStatus.SuccessRetryCheck:
                                {
                                    ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus5;
                                }
                                break;

                            // The text is left unchanged here, unlike the Error case for this
                            // sub-state, which also sets ParentUpdaterSubStatus9.
                            case UpdaterSubStatus.DoneParentAndThenChildUpdate:
                                {
                                    ButtonStatus = MainButtonStatus.PlayButtonStatus3;
                                }
                                break;
                        }
                    }
                    break;
                #endregion

                #region Pause
                case UpdaterStatus.Pause:
                    {
                        ProgressAreaStatus = MainProgressStatus.Pause;

                        switch (Updater.UpdaterSubStatus)
                        {
                            case UpdaterSubStatus.None:
                                {
                                    ProgressText = String.Empty;
                                }
                                break;

                            case UpdaterSubStatus.ChangeChildGame:
                                ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus1;
                                break;

                            case UpdaterSubStatus.ChildUpdating:
                                ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus7;
                                break;

                            case UpdaterSubStatus.ParentAndThenServerChange:
                                ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus3;
                                break;

                            // Only the button changes. The progress text stays as it was before
                            // the pause.
                            case UpdaterSubStatus.PauseAndStandByRetryUpdate:
                                ButtonStatus = MainButtonStatus.PlayButtonStatus5;
                                break;
                        }
                    }
                    break;
                #endregion

                #region Error
                case UpdaterStatus.Error:
                    {
                        ProgressAreaStatus = MainProgressStatus.Error;

                        switch (Updater.UpdaterSubStatus)
                        {
                            case UpdaterSubStatus.None:
                                {
                                    ProgressText = String.Empty;
                                }
                                break;

                            // These three parent-update sub-states share ParentUpdaterSubStatus5.
                            // While Updating they share ParentUpdaterSubStatus1 instead.
                            case UpdaterSubStatus.ParentUpdating:
                            case UpdaterSubStatus.ServerChangingAndThenParentUpdating:
                            case UpdaterSubStatus.AfterAdminUpdateCheckAndThenParentUpdating:
                                {
                                    ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus5;
                                }
                                break;

                            case UpdaterSubStatus.ChangeChildGame:
                            case UpdaterSubStatus.ChildUpdating:
                            case UpdaterSubStatus.ParentAndThenChildUpdating:
                                {
                                    ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus7;
                                }
                                break;

                            case UpdaterSubStatus.ParentAndThenServerChange:
                                {
                                    ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus8;
                                }
                                break;

                            case UpdaterSubStatus.DoneParentAndThenChildUpdate:
                                {
                                    ProgressText = LanguageHelper.Strings.ParentUpdaterSubStatus9;
                                    ButtonStatus = MainButtonStatus.PlayButtonStatus3;
                                }
                                break;

                            // Cancel and exception both end with empty text and PlayButtonStatus4.
                            // ChildUpdaterException is not listed here, so it leaves both
                            // unchanged.
                            case UpdaterSubStatus.UpdaterCanceled:
                            case UpdaterSubStatus.UpdaterException:
                                {
                                    ProgressText = String.Empty;
                                    ButtonStatus = MainButtonStatus.PlayButtonStatus4;
                                }
                                break;
                        }
                    }
                    break;
                #endregion

                #region Complete
                case UpdaterStatus.Complete:
                    {
                        this.ProgressAreaStatus = MainProgressStatus.Complete;

                        // Any sub-state other than None keeps the previous progress text on
                        // completion.
                        if (Updater.UpdaterSubStatus == UpdaterSubStatus.None)
                        {
                            this.ProgressText = String.Empty;
                        }
                    }
                    break;
                #endregion
            }

            // The sub-state is applied only after the status refresh finishes. The sub-state is
            // read again at that point, so it may differ from the value the switch used.
            await UpdateStatusAsync();
            ApplySubStatus(Updater.UpdaterSubStatus);
        }
    }
}
