using System;
using System.Collections.Generic;
using Core;
using Formula.Services.ThirdPartySignIn.Data;
using Fenberia.Data;
using Fenberia.Data.Models.Login;
using GalaSoft.MvvmLight.Messaging;
using ElneRex.Enums;
using ElneRex.Models;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// A view model for the SignInWindow.xaml.
    /// </summary>
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Checks run in order. All three values set gives FACEBOOK_ONLY, an id without a pw gives
        /// TWITTER_ONLY, and a pw without an id gives GOOGLE_ONLY. Anything else, including both
        /// empty or both set without the flag, falls through to ALL.
        /// </summary>
        public string GetProperSocialLoginVisualState()
        {
            if (!string.IsNullOrEmpty(GetPro(SignInWindowModel.Variables.FaceBookSignInId)))
            {
                if (!string.IsNullOrEmpty(GetPro(SignInWindowModel.Variables.FaceBookSignInPw)))
                {
                    if (!string.IsNullOrEmpty(GetPro(SignInWindowModel.Variables.NpSocialFacebookFlag)))
                        return SignInWindowModel.Visual_SocialSignIn.FACEBOOK_ONLY;
                }
            }
            if (!string.IsNullOrEmpty(GetPro(SignInWindowModel.Variables.FaceBookSignInId)))
            {
                if (string.IsNullOrEmpty(GetPro(SignInWindowModel.Variables.FaceBookSignInPw)))
                {
                    return SignInWindowModel.Visual_SocialSignIn.TWITTER_ONLY;
                }
            }
            if (string.IsNullOrEmpty(GetPro(SignInWindowModel.Variables.FaceBookSignInId)))
            {
                if (!string.IsNullOrEmpty(GetPro(SignInWindowModel.Variables.FaceBookSignInPw)))
                {
                    return SignInWindowModel.Visual_SocialSignIn.GOOGLE_ONLY;
                }
            }
            return SignInWindowModel.Visual_SocialSignIn.ALL;
        }

        protected bool CanExecuteSNSLoginCommand()
        {
            // The bool is turned into 1 or 0 and compared with NormalGameUpdate, so the command is
            // enabled only when the update state matches that value.
            return (GetPro(MainWindowModel.Variables.IsGameUpdate) ? 1 : 0) == ElneRex.Models.MainWindowModel.NormalGameUpdate;
        }

        void StartThirdPartySignIn(ThirdPartyKind kind)
        {
            // Standby stays on until OnThirdPartySignInResult clears it in the Success, Failure or
            // Cancel branch.
            SetPro(SignInWindowModel.Variables.IsLoginStandby, ValueOn);
            // Clears the state left by any earlier attempt so this attempt starts with no error
            // shown.
            errorDialogShown = false;
            ResetMessageState();
            currentThirdPartyKind = kind;
            // The handler is registered before the dialog opens so a result sent while it is open
            // is not lost.
            Messenger.Default.Register<ThirdPartySignInResultParam>(this, OnThirdPartySignInResult);
            Fenberia.OCX.NProtectGameGuard.Restore();
            // This call blocks until the waiting window closes, and the provider's result arrives
            // through the handler during that time.
            DialogManager.ShowDialog(typeof(ThirdPartyAuthWaitingWindowViewModel), kind, ViewHolder.CurrentView);
            // Unregistering after the dialog closes means results are handled only while this
            // attempt's waiting window is open.
            Messenger.Default.Unregister<ThirdPartySignInResultParam>(this, OnThirdPartySignInResult);

        }
        void OnThirdPartySignInResult(ThirdPartySignInResultParam param)
        {
            var resultKind = ToEntity(param);
            switch (resultKind)
            {
                case ThirdPartySignInResultKind.Success:
                    // An unmatched kind leaves the section empty, and LoginAsync is still called
                    // with it.
                    string section = string.Empty;
                    switch (currentThirdPartyKind)
                    {
                        case ThirdPartyKind.Facebook:
                            section = "facebook";
                            break;
                        case ThirdPartyKind.Twitter:
                            section = "twitter";
                            break;
                        case ThirdPartyKind.Google:
                            section = "google";
                            break;
                        default:
                            break;
                    }
                    // Standby is cleared right after this call starts, without waiting for the
                    // login to finish.
                    LoginAsync(LoginType.SocialNetwork, null, param.Email, section);
                    SetPro(SignInWindowModel.Variables.IsLoginStandby, ValueOff);
                    break;
                case ThirdPartySignInResultKind.Failure:
                    int code = param.Code;
                    ShowMessageAsync(code.ToString(), ValidateMessageType.ERR_E2002);
                    SetPro(SignInWindowModel.Variables.IsLoginStandby, ValueOff);
                    break;
                case ThirdPartySignInResultKind.Cancel:
                    SetPro(SignInWindowModel.Variables.IsLoginStandby, ValueOff);
                    break;
                default:
                    // Any result kind not listed here is rejected instead of being ignored.
                    throw new NotSupportedException("제 3자 로그인");
            }

        }

        void DetachPropertyHandlers()
        {
            IDErrorPopup.Hide();
            PWErrorPopup.Hide();
            PolicyErrorPopup.Hide();
        }

        void ShowTopErrorMessage(string message, string buttonUrl = "")
        {
            // A null or empty message closes the popup instead of showing an empty one.
            if (string.IsNullOrEmpty(message))
            {
                SetPro(SignInWindowModel.Variables.IsErrorPopupOpen, ValueOff);
                return;
            }


            Log.E(message);

            SetPro(SignInWindowModel.Variables.IsErrorPopupOpen, ValueOn);
            SetPro(SignInWindowModel.Variables.ErrorText, message);
            // The link button can be selected only when a URL was given.
            SetPro(SignInWindowModel.Variables.LinkButtonSelectable, (!string.IsNullOrEmpty(buttonUrl) ?1:0) == ValueOn);
            SetPro(SignInWindowModel.Variables.ErrorButtonUrl, buttonUrl);

            // The field popups are hidden so that only the top error is visible.
            DetachPropertyHandlers();
        }

        void TrackSignInEvent(string id, string pw)
        {
            var dct = new Dictionary<string, string>();
            dct.Add("ACCOUNTID", id);
            dct.Add("ACCOUNTPW", pw);
            dct.Add("CHOSENKIND", currentThirdPartyKind.ToString());
            DialogManager.ShowDialog(typeof(NotConnectMessageWindowViewModel), dct, ViewHolder.CurrentView);
        }
    }
}
