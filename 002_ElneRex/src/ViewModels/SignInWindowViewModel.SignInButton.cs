using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Login;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using Fenberia.Infrastructure;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Only sign-ins that pass their type's check, or need none, go on to SignInAsync; a failed
        /// check just returns, leaving the window as it was.
        /// </summary>
        private async void SignInBtnClicked(LoginType loginType, PasswordBox passwordBox, string userName, string password)
        {
            AldeNo.Logger.Instance.Debug("Start Sign in, type =");
            switch (loginType)
            {
                case LoginType.Normal:
                    // Normal sign-in reads the LoginName property and the PasswordBox, not the
                    // userName and password arguments.
                    bool signInSucceed = await ValidateCredentialsAsync(LoginName, passwordBox.Password);
                    // The box is cleared on success and on failure alike, but not when validation
                    // throws.
                    passwordBox.Password = string.Empty;
                    if (!signInSucceed)
                    {
                        return;
                    }

                    // Telemetry is recorded only for successful Normal sign-ins.
                    AppInsights.TrackEvent(nameof(SignInBtnClicked));
                    AppInsights.SetAuthenticatedId(LoginName);
                    break;
                case LoginType.Auto:
                    // Auto sign-in checks the userName and password arguments passed in.
                    if (!await ValidatePasswordAsync(userName, password))
                    {
                        return;
                    }

                    break;
                // Google, Facebook and Apple sign-ins skip local validation here.
                case LoginType.Google:
                case LoginType.Facebook:
                case LoginType.Apple:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(loginType), loginType, nameof(SignInBtnClicked) + "->Unknown Login Type");
            }

            // SignInAsync is queued on the UI dispatcher.
            DispatcherHelper.RunAsync(SignInAsync);
        }

        private async Task<bool> ValidateCredentialsAsync(string userName, string password)
        {
            // Blank input throws before any login call is made.
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("SignInUserNameIsBlank");
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentException("SignInPasswordIsBlank");
            }

            ValidateResult validateResult = await Locator.LoginAsync(userName, password);
            // A canceled login returns false at once; every other result goes to
            // HandleValidateResultAsync.
            if (validateResult.ResultType == ValidateResultType.Canceled)
            {
                return false;
            }

            return await HandleValidateResultAsync(validateResult);
        }
    }
}
