/*
 * Builds the OTP entry of the secondary-authentication status list. On load it sets the localized
 * name, asks the OTP service to load, and asks whether OTP is registered. It then picks a
 * localized title and description from the base class's IsActive flag. The two service calls are
 * awaited one after the other, never at the same time.
 */
using System;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;
using JetBrains.Annotations;

namespace ElneRex.ViewModels.SecondaryAuthentication
{
    public class OtpStatusViewModel : SecondaryAuthServiceStatusViewModelBase
    {
        private readonly IOtpAuthService _otpAuthService;

        #region Constructor / Destructor

        public OtpStatusViewModel(
            [NotNull] MainWindowViewModel mainWindowViewModel,
            [NotNull] IOtpAuthService otpAuthService)
            : base(mainWindowViewModel)
        {
            // A null service is rejected here, after the base constructor has already received
            // mainWindowViewModel.
            _otpAuthService = otpAuthService ?? throw new ArgumentNullException(nameof(otpAuthService));
        }

        #endregion Constructor / Destructor

        #region Override methods

        protected override async Task OnLoadedAsync()
        {
            // Name is assigned before the awaits, so it is set even while the service calls are
            // pending.
            Name = LocalizationManager.Strings.Item_Label_OTP;

            var loaded = await _otpAuthService.LoadAsync();
            // IsInUse comes from the registration query, while IsEnabled only reflects the boolean
            // returned by LoadAsync.
            IsInUse = await _otpAuthService.IsRegisteredAsync();

            IsEnabled = loaded;

            // IsActive is read only after IsInUse and IsEnabled are assigned; Title and
            // Description both branch on it, with their conditions written in opposite order.
            Title = IsActive
                ? LocalizationManager.Strings.Item_Label_OTPEnabled
                : LocalizationManager.Strings.Item_Label_OTPDisabled;

            Description = !IsActive
                ? LocalizationManager.Strings.Item_OTP_Description_Disabled
                : LocalizationManager.Strings.Item_OTP_Description_Enabled;
        }

        #endregion Override methods

        #region Private / protected fields

        /// <summary>
        /// Relative path strings, static and so shared by every instance.
        /// </summary>
        private static string PageViewNameOtpRegistration = "/2fa/enable-otp/2fa-precaution";
        private static string PageViewNameOtpUnregistration = "/2fa/disable-otp";

        #endregion Private / protected fields
    }
}
