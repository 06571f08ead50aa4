/*
 * Drives the social part of the sign-in window: it picks which social sign-in buttons to show from
 * app settings, runs a third-party sign-in through a modal waiting dialog, and turns the result
 * into a login call, an error message or nothing on cancel. StartThirdPartySignIn stores the
 * chosen provider in currentThirdPartyKind and listens for result messages only while the dialog
 * is open. The result handler reads that field to pick the login section. IsBusy is shared by
 * these steps and decides whether the social sign-in command can run. ShowTopErrorMessage fills
 * the top error banner and closes the field error tips.
 */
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
        /// Checks the settings in a fixed order and returns the first match. Id, password and flag
        /// all set gives FACEBOOK_ONLY. Id set with no password gives TWITTER_ONLY. No id with a
        /// password gives GOOGLE_ONLY. Anything else gives ALL, including id and password set
        /// without the flag. Empty and missing settings count the same.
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
            // The busy flag is turned into 1 or 0 and compared with ValueOff, so the command is
            // enabled only while no sign-in runs.
            return (IsBusy ? 1 : 0) == ValueOff;
        }

        /// <summary>
        /// Blocks until the waiting dialog closes, because ShowDialog is modal, so one call covers
        /// one whole sign-in attempt.
        /// </summary>
        void StartThirdPartySignIn(ThirdPartyKind kind)
        {
            // Standby stays on until OnThirdPartySignInResult clears it in the Success, Failure or
            // Cancel branch, or the waiting window closes without an answer.
            IsBusy = true;
            errorDialogShown = false;
            ResetMessageState();
            // The result handler uses this field, not the message, to choose the login section, so
            // it must be set before the dialog opens.
            currentThirdPartyKind = kind;
            // Registering just before the dialog and unregistering right after it means this
            // handler gets results only while this attempt is waiting.
            Messenger.Default.Register<ThirdPartySignInResultParam>(this, OnThirdPartySignInResult);
            Fenberia.OCX.NProtectGameGuard.Restore();
            // The provider kind is the dialog parameter, which DialogManager hands to the view
            // model if it implements IParams.
            DialogManager.ShowDialog(typeof(ThirdPartyAuthWaitingWindowViewModel), kind, ViewHolder.CurrentView);
            Messenger.Default.Unregister<ThirdPartySignInResultParam>(this, OnThirdPartySignInResult);
            // Clears the busy flag even when no result arrived, so the command is enabled again
            // once the dialog is gone.
            IsBusy = false;
        }
        // The result arrives on a pool thread, so it is handled on the UI thread.
        void OnThirdPartySignInResult(ThirdPartySignInResultParam param) => GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => HandleThirdPartySignInResult(param));
        void HandleThirdPartySignInResult(ThirdPartySignInResultParam param)
        {
            var resultKind = param.Result;
            switch (resultKind)
            {
                case ThirdPartySignInResultKind.Success:
                    string section = string.Empty;
                    // Maps the stored provider to the section name given to LoginAsync, and an
                    // unknown kind leaves it empty. For example, a successful Twitter sign-in
                    // calls LoginAsync with the token and "twitter".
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
                    LoginAsync(LoginType.SocialNetwork, null, param.Token, section);
                    IsBusy = false;
                    break;
                case ThirdPartySignInResultKind.Failure:
                    // The numeric error code is shown as text with the E2002 message type, so
                    // error 5 is passed as "5".
                    int code = param.Error;
                    ShowMessageAsync(code.ToString(), ValidateMessageType.ERR_E2002);
                    IsBusy = false;
                    break;
                case ThirdPartySignInResultKind.Cancel:
                    IsBusy = false;
                    break;
                // Any other result kind throws NotSupportedException inside the UI-thread
                // callback.
                default:
                    throw new NotSupportedException("제 3자 로그인");
            }

        }

        void DetachPropertyHandlers()
        {
            IDErrorPopup.Hide();
            PWErrorPopup.Hide();
            PolicyErrorPopup.Hide();
        }

        /// <summary>
        /// A null or empty message only hides the banner and leaves the earlier text, button and
        /// URL as they were.
        /// </summary>
        void ShowTopErrorMessage(string message, string buttonUrl = "")
        {
            if (string.IsNullOrEmpty(message))
            {
                IsShowErrorMessage = false;
                return;
            }


            AldeNo.Logger.Instance.Error(message);

            IsShowErrorMessage = true;
            ErrorMessage = message;
            // The URL test becomes 1 or 0 and is compared with ValueOn, so the button shows only
            // for a non-empty URL.
            IsShowErrorButton = (!string.IsNullOrEmpty(buttonUrl) ?1:0) == ValueOn;
            NavigateErrorUrl = buttonUrl;

            DetachPropertyHandlers();
        }

        /// <summary>
        /// Puts the given id and password and the chosen provider name under three fixed keys and
        /// passes that dictionary to a modal dialog.
        /// </summary>
        void TrackSignInEvent(string id, string pw)
        {
            var dct = new Dictionary<string, string>();
            dct.Add("ACCOUNTID", id);
            dct.Add("ACCOUNTPW", pw);
            dct.Add("CHOSENKIND", currentThirdPartyKind.ToString());
            DialogManager.ShowDialog(typeof(NotConnectMessageWindowViewModel), dct, ViewHolder.CurrentView);
        }

        /// <summary>
        /// ValueOn and ValueOff are the 1 and 0 that boolean tests are turned into before
        /// comparison.
        /// </summary>
        private const int ValueOn = 1;
        private const int ValueOff = 0;

        /// <summary>The field error tips of the window (id, password, policy).</summary>
        public ErrorTip IDErrorPopup { get; } = new ErrorTip();
        public ErrorTip PWErrorPopup { get; } = new ErrorTip();
        public ErrorTip PolicyErrorPopup { get; } = new ErrorTip();

        /// <summary>The social sign-in values the launcher is configured with (app.config).</summary>
        private static string GetPro(string name) => System.Configuration.ConfigurationManager.AppSettings[name];

        /// <summary>A field error tip: open with its text until hidden.</summary>
        public sealed class ErrorTip : GalaSoft.MvvmLight.ObservableObject
        {
            private bool isOpen;
            /// <summary>
            /// Set raises PropertyChanged only when the value changes, so a bound tip updates when
            /// Hide closes it.
            /// </summary>
            public bool IsOpen { get => isOpen; set => Set(() => IsOpen, ref isOpen, value); }
            public void Hide() => IsOpen = false;
        }

        /// <summary>
        /// Every key and state name equals its own identifier through nameof. For example,
        /// Variables.FaceBookSignInId is "FaceBookSignInId", so app setting keys must be spelled
        /// exactly the same.
        /// </summary>
        private static class SignInWindowModel
        {
            internal static class Variables
            {
                internal const string FaceBookSignInId = nameof(FaceBookSignInId);
                internal const string FaceBookSignInPw = nameof(FaceBookSignInPw);
                internal const string NpSocialFacebookFlag = nameof(NpSocialFacebookFlag);
            }

            internal static class Visual_SocialSignIn
            {
                internal const string ALL = nameof(ALL);
                internal const string FACEBOOK_ONLY = nameof(FACEBOOK_ONLY);
                internal const string TWITTER_ONLY = nameof(TWITTER_ONLY);
                internal const string GOOGLE_ONLY = nameof(GOOGLE_ONLY);
            }
        }

        /// <summary>Shows the window of a dialog view model (found by the naming convention) modally over the owner view.</summary>
        private static class DialogManager
        {
            /// <summary>
            /// Builds the view model, finds its window type through the locator, sets DataContext
            /// and then the parameter, and returns ShowDialog's result. The parameter only reaches
            /// view models that implement IParams. A null owner leaves the window unowned.
            /// </summary>
            internal static bool? ShowDialog(Type viewModelType, object parameter, System.Windows.FrameworkElement owner)
            {
                // The type needs a public parameterless constructor and must implement
                // INotifyPropertyChanged, or creation or the cast throws.
                var viewModel = (System.ComponentModel.INotifyPropertyChanged)Activator.CreateInstance(viewModelType);
                var window = (System.Windows.Window)Activator.CreateInstance(new ElneRex.DialogLocators.DialogNamingConventionTypeLocator().Locate(viewModel));
                window.DataContext = viewModel;
                (viewModel as IParams)?.SetParam(parameter);
                window.Owner = owner == null ? null : System.Windows.Window.GetWindow(owner);
                return window.ShowDialog();
            }
        }
    }
}
