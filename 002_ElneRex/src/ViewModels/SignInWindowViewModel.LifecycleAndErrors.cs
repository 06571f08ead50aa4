/*
 * Handles the sign-in window's lifecycle, restores a saved account into the form, and turns
 * validation and error results into tracked events or messages. OnLoaded registers for CommonData
 * messages and OnUnloaded unregisters them, so OnCommonDataReceived only runs while the window is
 * loaded. OnValidateResult passes results through HandleErrorResult while errorDialogShown is set,
 * and shows a message for any code that handler does not take. The auto-login fields and the
 * QQ-variant check drive which inputs are shown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Login;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using ElneRex.Helpers;
using NP.Sdk.Core;
using NP.Sdk.SignIn.Interface.Messages;
using AldeNo;
using Newtonsoft.Json.Linq;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        public override void Cleanup()
        {
            // Detaches the handler that hides IDErrorPopup on UserId changes.
            PropertyChanged -= OnViewModelPropertyChanged;
        }

        protected override void OnLoaded()
        {
            // Signalled before any early return below, so windowLoaded is completed on every load
            // path.
            windowLoaded.TrySetResult(true);
            MessengerInstance.Register<CommonData>(this, OnCommonDataReceived);
            // The QQ variant skips the saved-account restore entirely and switches the form into
            // auto-login mode.
            if (INTEGRATION_SDK.GetIsQQVersion())
            {
                IsAutoLogining = true;
                Placeholder = QQ_AUTO_LOGIN_TEXT;
                ShowPlacehoderIcon = false;
                IsAutoSaveCheckBoxShow = false;
                return;
            }
            var list = AccountManager.GetSavedAccountIds();
            // A null list leaves UserId untouched, while an empty list clears it.
            if (list == null)
            {
                return;
            }
            if (list.Count == 0)
            {
                UserId = string.Empty;
                return;
            }
            // The last saved entry fills the form; its account type is matched by name ignoring
            // case.
            var item = list.Last();
            SelectedAccountType = AccountTypes.FirstOrDefault((CommonData d) => string.Compare(d.Name, item.ServerName, StringComparison.OrdinalIgnoreCase) == 0);
            var publishContinentData = PublishContinents.FirstOrDefault((PublishContinentData d) => string.Equals(d.CountryName, item.PublishContinentData?.CountryName));
            // If the saved continent is absent or unknown, the first continent is used, so
            // PublishContinents must not be empty here.
            if (publishContinentData == null)
            {
                publishContinentData = PublishContinents.First();
            }

            SelectedPublishContinent = publishContinentData;
            UserId = item.AccessTokenOrAccountKey;
            LoginName = item.AccessTokenOrAccountKey;
            IsSaveUserId = true;
            // A single saved id only moves focus; two or more also run InitializeAsync.
            if (list.Count == 1)
            {
                MessengerInstance.Send(NPMessenger.ValidateSetFocusMessage);
                return;
            }
            InitializeAsync();
        }

        protected override void OnUnloaded()
        {
            MessengerInstance.Unregister<CommonData>(this, OnCommonDataReceived);
        }

        private void OnCommonDataReceived(CommonData commonData)
        {
            // Sent by SelectLoginIdDialog / SelectAccountWindow: the remembered id picked there,
            // or none when the last one was deleted.
            if (commonData.Name == null)
            {
                if (commonData.TryGetValue(nameof(SavedUserId), out var picked) && picked is SavedUserId savedId)
                {
                    UserId = savedId.AccessTokenOrAccountKey;
                    LoginName = savedId.AccessTokenOrAccountKey;
                }
                return;
            }

            // Names containing either of these markers are ignored.
            if (commonData.Name.Contains("-test-"))
            {
                return;
            }

            if (commonData.Name.Contains("-正式-"))
            {
                return;
            }

            if (commonData.Name.Contains("-pre-"))
            {
                // Takes the first saved id whose ServerName appears in the message's ServerList;
                // with no match nothing changes.
                var savedUserId = AccountManager.GetSavedAccountIds()?.FirstOrDefault(d => d.ServerName != null && commonData.ServerList?.Contains(d.ServerName) == true);
                if (savedUserId == null) return;
                // This name match is case-sensitive.
                SelectedAccountType = AccountTypes.FirstOrDefault(d => d.Name.Equals(savedUserId.ServerName));
                var publishContinentData = PublishContinents.FirstOrDefault(d => string.Equals(d.CountryName, savedUserId.PublishContinentData?.CountryName)) ?? PublishContinents.First();
                SelectedPublishContinent = publishContinentData;
                UserId = savedUserId.AccessTokenOrAccountKey;
                LoginName = savedUserId.AccessTokenOrAccountKey;
                MessengerInstance.Send(NPMessenger.ValidateSetFocusMessage);
            }
        }

        /// <summary>
        /// Returns true only for the five listed codes, each of which is tracked as a sign-in event
        /// with a localized tip and the trimmed detail text; every other code returns false.
        /// </summary>
        private bool HandleErrorResult(ErrorResult d)
        {
            if (d == null)
            {
                return false;
            }
            var errorResultDetail = d.ErrorResultDetail;
            string source;
            if (errorResultDetail == null)
            {
                source = string.Empty;
            }
            else
            {
                source = errorResultDetail.LocalizationMmessage();
            }
            
            // The text is empty when there is no detail or the localized message is null.
            var text = source?.Trim() ?? string.Empty;
            var handled = false;

            var num = (NCPlatformErrorCodes)d.GetCode();

            switch (num)
            {
                case NCPlatformErrorCodes.AccountIsFreezed:
                    TrackSignInEvent((string)LocalizationManager.Strings.Fenberia_Common_ExceptionMessage_UserFreezingTip, text);
                    handled = true;
                    break;

                case NCPlatformErrorCodes.AccountQQViaUsernameKick:
                    TrackSignInEvent((string)LocalizationManager.Strings.Fenberia_Common_ExceptionMessage_CommonTip, text);
                    handled = true;
                    break;

                case NCPlatformErrorCodes.UserIdNameWordComplianceCheckFailed:
                case NCPlatformErrorCodes.UserIdNameHamardCheckFailed:
                case NCPlatformErrorCodes.UserIdNameUseExistUserIdName:
                    TrackSignInEvent((string)LocalizationManager.Strings.Fenberia_SignUp_UserIdNameWordComplianceCheckFailed, text);
                    handled = true;
                    break;
            }

            return handled;
        }

        private void ResetMessageState()
        {
            // Clears the typed id and hides the error message together.
            UserId = string.Empty;
            IsShowErrorMessage = false;
        }

        private void OnValidateResult(ValidateResult d)
        {
            var message = d.GetMessage();
            if (message == null)
            {
                return;
            }

            // While errorDialogShown is set, a result handled by HandleErrorResult is not shown
            // again; the flag is cleared either way, so only one result is checked per set.
            if (errorDialogShown)
            {
                var isUserIdNotExist = HandleErrorResult(d.GetMessage());
                errorDialogShown = false;
                if (isUserIdNotExist)
                {
                    return;
                }
            }
            var code = message.GetCode();
            // Results not handled above are shown by their numeric code plus the message type.
            ShowMessageAsync(code.ToString(), d.GetMessageType());
        }

        private void OnViewModelPropertyChanged(object o, PropertyChangedEventArgs PropertyChangedEventArgs_0)
        {
            if (PropertyChangedEventArgs_0.PropertyName == nameof(UserId))
            {
                // Hides the id error as soon as the id changes, so it does not linger over new
                // input.
                IDErrorPopup.Hide();
            }
        }

        /// <summary>The placeholder shown while the QQ variant signs in by itself.</summary>
        private static readonly string QQ_AUTO_LOGIN_TEXT = string.Empty;
        /// <summary>
        /// Both flags below start true, and in this code only the QQ path in OnLoaded turns them
        /// off.
        /// </summary>
        private bool isAutoLogining;
        private string placeholder;
        private bool showPlacehoderIcon = true;
        private bool isAutoSaveCheckBoxShow = true;

        /// <summary>
        /// Set raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsAutoLogining { get => isAutoLogining; set => Set(() => IsAutoLogining, ref isAutoLogining, value); }

        public string Placeholder { get => placeholder; set => Set(() => Placeholder, ref placeholder, value); }

        public bool ShowPlacehoderIcon { get => showPlacehoderIcon; set => Set(() => ShowPlacehoderIcon, ref showPlacehoderIcon, value); }

        public bool IsAutoSaveCheckBoxShow { get => isAutoSaveCheckBoxShow; set => Set(() => IsAutoSaveCheckBoxShow, ref isAutoSaveCheckBoxShow, value); }

        /// <summary>The launcher's build variant, as app.config names it ("IsQQVersion").</summary>
        private static class INTEGRATION_SDK
        {
            /// <summary>
            /// A missing key or any value other than a true/false string gives false; "True" and
            /// "true" both give true.
            /// </summary>
            internal static bool GetIsQQVersion() => bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["IsQQVersion"], out var isQQ) && isQQ;
        }
    }
}
