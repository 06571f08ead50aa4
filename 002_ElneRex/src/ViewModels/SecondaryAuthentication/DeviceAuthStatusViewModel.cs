/*
 * View model for the device-authentication status panel, built on the shared secondary-auth status
 * base. On load it reads the registration status and counts from DeviceAuthService, and sets the
 * authenticated flag, message and page view name from whether this device is registered. Opening
 * an auth service either defers to the base implementation or, when the base check rejects the
 * URI, runs a chain of dialogs: a confirmation gate, a guide that yields a backup token, a signup
 * form that yields an email, the registration call, and a result dialog. Each step returns early
 * on a false or empty result, so later dialogs appear only after earlier ones succeed.
 */
using Core;
using Fenberia.Controls;
using Fenberia.Data;
using JetBrains.Annotations;
using Fenberia.Data.Models.NPData.DeviceAuth;
using Fenberia.Infrastructure;
using MvvmDialogs;
using ElneRex.Models;
using System;
using System.Threading.Tasks;

namespace ElneRex.ViewModels.SecondaryAuthentication {

    public class DeviceAuthStatusViewModel : SecondaryAuthServiceStatusViewModelBase {

        /// <summary>
        /// Page view names chosen in OnLoadedAsync: registration for an unregistered device,
        /// management for a registered one.
        /// </summary>
        private const string PageViewNameDeviceRegistration = "DeviceRegistration";
        private const string PageViewNameDeviceManagement = "DeviceManagement";

        private readonly IDialogService _dialogService;
        private readonly Launcher _launcher;
        private readonly DeviceAuthService _deviceAuthService;

        /// <summary>
        /// Cached from the status call in OnLoadedAsync; the count and limit decide whether
        /// ShowRegisterDeviceConfirmWindow lets registration proceed.
        /// </summary>
        private bool _isRegisteredDevice;
        private int _registeredDeviceCount;
        private int _registerationCountLimit;

        public DeviceAuthStatusViewModel([NotNull] MainWindowViewModel mainWindowViewModel, [NotNull] IDialogService dialogService, [NotNull] Launcher launcher, [NotNull] DeviceAuthService deviceAuthService) : base(mainWindowViewModel) {

            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _launcher = launcher ?? throw new ArgumentNullException(nameof(launcher));
            _deviceAuthService = deviceAuthService ?? throw new ArgumentNullException(nameof(deviceAuthService));
        }

        /// <summary>
        /// 登録済みデバイスかどうか。
        /// </summary>
        public bool IsRegisteredDevice {
            get => _isRegisteredDevice;
            set => Set(() => IsRegisteredDevice, ref _isRegisteredDevice, value);
        }

        /// <summary>
        /// 登録デバイス数
        /// </summary>
        public int RegisteredDeviceCount {
            get => _registeredDeviceCount;
            set => Set(() => RegisteredDeviceCount, ref _registeredDeviceCount, value);
        }

        /// <summary>
        /// 登録デバイス数上限
        /// </summary>
        public int RegisterationCountLimit {
            get => _registerationCountLimit;
            set => Set(() => RegisterationCountLimit, ref _registerationCountLimit, value);
        }

        /// <summary>
        /// All three URIs must pass the base class's CanOpenAuthService, not this class's null-only
        /// override, so a null AuthInfo or any rejected URI throws ArgumentException.
        /// </summary>
        protected override void ValidateAuthInfo(AuthInfo authInfo) {

            if (authInfo == null) throw new ArgumentException(nameof(authInfo));
            if (!base.CanOpenAuthService(authInfo.DeviceManagementUri)) throw new ArgumentException("DependedAuthServicesStatus is invalid. ");
            if (!base.CanOpenAuthService(authInfo.DeviceRegistrationUri)) throw new ArgumentException("Smile is invalid. ");
            if (!base.CanOpenAuthService(authInfo.DeviceAuthGuideUri)) throw new ArgumentException("SmPushNotificationStatus is invalid. ");
        }

        protected override async Task OnLoadedAsync() {

            Title = (string)LocalizationManager.Strings.DeviceRegistration;

            var status = await _deviceAuthService.GetStatusAsync();
            IsRegisteredDevice = status.IsRegisteredDevice;
            // IsInUse mirrors registration, so an unregistered device is never reported in use.
            IsInUse = IsRegisteredDevice;
            RegisteredDeviceCount = status.RegisteredDeviceCount;
            RegisterationCountLimit = status.RegisterationCountLimit;

            if (IsRegisteredDevice) {

                // Only a registered device calls AuthenticateAsync; the else branch sets false
                // without a service call.
                IsAuthenticated = await _deviceAuthService.AuthenticateAsync();
                Message = (string)LocalizationManager.Strings.DeviceAuthRegistered;
                PageViewName = PageViewNameDeviceManagement;

            } else {
                IsAuthenticated = false;
                Message = (string)LocalizationManager.Strings.DeviceAuthNotRegistered;
                PageViewName = PageViewNameDeviceRegistration;
            }
        }

        /// <summary>
        /// This override accepts any non-null URI, while OpenAuthService below deliberately asks
        /// the base check instead.
        /// </summary>
        protected override bool CanOpenAuthService(UriInfo uriInfo) => uriInfo != null;
        protected override async Task OpenAuthService(UriInfo uriInfo) {

            // The explicit base call bypasses the override above; a URI the base check rejects
            // starts the registration guide rather than opening a page.
            if (base.CanOpenAuthService(uriInfo)) {
                await base.OpenAuthService(uriInfo);
            } else {
                // Sent once before the dialogs, whether or not the user finishes the guide.
                SendPageView();
                await ShowDeviceAuthGuide();
            }
        }

        private async Task ShowDeviceAuthGuide() {

            // Each step returns on a false or empty result, so cancelling any dialog ends the flow
            // without calling RegisterAsync.
            if (!await ShowRegisterDeviceConfirmWindow()) return;

            var registerCode = await GetIncompleteRegisteredDeviceNickname();
            if (string.IsNullOrEmpty(registerCode)) return;

            var eMailInput = ShowDeviceAuthSignupGuideWindow();
            if (string.IsNullOrEmpty(eMailInput)) return;

            var signupResult = await SendRegisterCodeAsync(registerCode, eMailInput);
            ShowDeviceSignupResultWindow(signupResult);
        }

        private async Task<string> GetIncompleteRegisteredDeviceNickname() {

            var dialogModel = new DeviceAuthGuideViewModel(_dialogService, AuthInfo);
            var result = _dialogService.ShowDialog(MainWindowViewModel, dialogModel);
            // Only an explicit false cancels silently; a null dialog result falls through to the
            // token check, and an empty token shows the register-code-empty message before
            // returning empty.
            if (result == false) {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(dialogModel.BackupToken)) {
                return dialogModel.BackupToken;
            }

            await ConfirmWindow.ShowAsync((string)LocalizationManager.Strings.DeviceAuthRegisterCodeEmpty, "", "", "");
            return string.Empty;
        }

        private string ShowDeviceAuthSignupGuideWindow() {

            var dialogModel = new DeviceAuthSignupViewModel();
            var result = _dialogService.ShowDialog(MainWindowViewModel, dialogModel);

            // GetValueOrDefault turns a null dialog result into false, so here a dialog closed
            // without a result counts as a cancel, unlike the guide dialog above.
            if (result.GetValueOrDefault() == false || string.IsNullOrEmpty(dialogModel.EMailInput)) {
                return string.Empty;
            }
            else {
                return dialogModel.EMailInput;
            }
        }

        private void ShowDeviceSignupResultWindow(DeviceSignupResult signupResult) {

            _dialogService.ShowDialog(MainWindowViewModel, new DeviceAuthSignupResultViewModel(signupResult, GetService<IAppInsights>()));
        }

        /// <summary>
        /// Maps the service's registration response onto the model shown by the result dialog; the
        /// device name comes from the launcher, not from the user.
        /// </summary>
        private async Task<DeviceSignupResult> SendRegisterCodeAsync(string registerCode, string eMailInput) {

            var result = await _deviceAuthService.RegisterAsync(registerCode, eMailInput);
            DeviceSignupResult signupResult = new DeviceSignupResult();
            signupResult.IsSuccess = result.Success;
            // A refusal's code from the service: shown by the result view and the key of its help page.
            signupResult.ErrorCode = signupResult.ResultCode = result.ErrorCode;
            signupResult.DeviceId = eMailInput;
            signupResult.Uuid = result.Data.Uuid;
            signupResult.DeviceName = _launcher.DeviceName;

            return signupResult;
        }

        /// <summary>
        /// Returns true only when registration may go ahead; every refusal first shows its own
        /// message.
        /// </summary>
        private async Task<bool> ShowRegisterDeviceConfirmWindow() {

            // An internet cafe PC (a restricted environment) blocks registration before the device count is even
            // considered.
            if (ElneRex.Settings.AppSettings.IsInternetCafe) {

                await ConfirmWindow.ShowAsync((string)LocalizationManager.Strings.DeviceAuthRegistrationUnavailable, "", "", "");
                return false;
            }

            // Strict comparison: with 2 registered and a limit of 3 this returns true; at 3 of 3
            // it shows the limit message with a link to the device-management URI and returns
            // false.
            if (RegisteredDeviceCount < RegisterationCountLimit) return true;

            string message = (string)LocalizationManager.Strings.DeviceAuthRegistrationLimitExceeded;
            string linkText = (string)("" + LocalizationManager.Strings.DeviceManagementLink + "");
            string linkUri = AuthInfo.DeviceManagementUri.Url;
            await ConfirmWindow.ShowAsync(message, "", linkText, linkUri);
            return false;
        }
    }
}
