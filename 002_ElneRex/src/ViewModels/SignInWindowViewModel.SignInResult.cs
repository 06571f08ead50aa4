/*
 * Turns a validation result into a sign-in outcome. A failed result returns false. A result with
 * no second factor stores the login result and session and starts authorization. An IP auth-code
 * result opens a modal dialog, and the result that dialog returns is validated again.
 * SetLoadingStateAsync runs the post-sign-in check, then clears the busy flag and resets the
 * title.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using ElneRex.Dialogs;
using Fenberia.Data;
using Fenberia.Data.Enums;
using ElneRex.Helpers;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        private async Task<bool> SignIn(ValidateResult validateResult)
        {
            if (validateResult == null)
            {
                throw new Exception(nameof(validateResult));
            }

            if (validateResult.Status != ValidateResultStatus.Succeeded)
            {
                return false;
            }

            // SetLoadingStateAsync is async void and is not awaited, so this branch returns true
            // before the authorization check finishes.
            if (validateResult.SecondaryAuthType == SecondaryAuthType.None)
            {
                // The sign-in the platform answered; CheckValidation below reads the locator's back from the holder.
                Locator.LoginResult = Core.LoginResultHolder.LastLoginResult = validateResult.LoginResult;
                // The role lookups ask for the launcher's app with the session's token.
                Fenberia.Data.Models.CommonData.SetSession(ElneRex.Settings.AppSettings.AppId, validateResult.LoginResult?.SessionId);
                OnValidateResult(validateResult);
                SetLoadingStateAsync(true, true);
                return true;
            }

            // 判斷是2階段驗證
            if (validateResult.SecondaryAuthType != SecondaryAuthType.IpAuthCode)
            {
                // Any second-factor type other than the IP auth code returns false without calling
                // CancelSignIn.
                return false;
            }

            VerifyIpAuthCodeWindow window = new VerifyIpAuthCodeWindow();
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the dialog closes, so LoginResult is read only after the
            // user has finished with it.
            window.ShowDialog();

            // A missing result after the dialog closes means no verified result came back, so
            // sign-in is cancelled.
            var verifiedResult = window.LoginResult;
            if (verifiedResult == null)
            {
                CancelSignIn();
                return false;
            }

            // The dialog's result is not trusted as is: HandleLoginValidationAsync decides the
            // final outcome.
            return await HandleLoginValidationAsync(verifiedResult);
        }

        /// <summary>
        /// If requiresAuth is false, this only clears IsBusy and resets the title.
        /// </summary>
        private async void SetLoadingStateAsync(bool requiresAuth, bool requiresConfirm)
        {
            if (requiresAuth)
            {
                if (!await Locator.CheckValidation())
                {
                    AldeNo.Logger.Instance.Info("Authorization after sign-in failed.");
                }

                if (requiresConfirm)
                {
                    // SignInAsync is started without being awaited.
                    SignInAsync();
                }
            }

            // These lines run on every path, so the busy state clears even when authorization
            // fails.
            IsBusy = false;
            Title = (string)LocalizationManager.Strings.Text4;
        }

        private string title;

        /// <summary>The window's title.</summary>
        public string Title
        {
            get => title;
            set => Set(() => Title, ref title, value);
        }
    }
}
