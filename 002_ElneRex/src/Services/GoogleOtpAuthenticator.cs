/*
 * Starts the Google OTP step by asking the secondary auth service for the session's state. On
 * first-time setup it has the returned URL opened. In every successful case it then broadcasts a
 * SetTop action on the MVVM Light messenger.
 */
namespace ElneRex.Services
{
    #region Using Directives

    using System;
    using System.Threading.Tasks;

    using Core;

    using JetBrains.Annotations;
    using Fenberia.Data.Enums;

    using GalaSoft.MvvmLight.Messaging;

    using ElneRex.Common;
    using ElneRex.Dialogs.SecondaryAuthentication;

    #endregion

    public class GoogleOtpAuthenticator : AuthenticatorBase<SecondaryAuthService>
    {
        public GoogleOtpAuthenticator([NotNull] SecondaryAuthService secondaryAuthService) : base(secondaryAuthService)
        {
        }

        public override SecondaryAuthType AuthType => SecondaryAuthType.GoogleOTP;

        /// <summary>
        /// Reports that this step offers no move on to another authentication type.
        /// </summary>
        public override bool CanNext => false;

        public override async Task<bool> AuthenticateAsync(SecondaryAuthContext context)
        {
            try
            {
                var result = await this.NPService.SecondaryGetAuthAsync(context.SessionId);
                // The URL message goes out only on the initial state; later calls skip it but
                // still send SetTop below.
                if (result.IsInitial)
                {
                    MessagesHelper.Instance.Send<OpenUrlMessage>(new OpenUrlMessage { Url = result.Url });
                }

                Messenger.Default.Send<SecondaryAuthMessage>(new SecondaryAuthMessage
                                                                 {
                                                                     Action =
                                                                         SecondaryAuthAction
                                                                             .SetTop
                                                                 });
                // Returns true once the request succeeded and the messages were sent; no OTP value
                // is checked in this method.
                return true;
            }
            catch (Exception e)
            {
                // Any failure, including from the service call, shows a localized error box with a
                // retry label and reports false instead of rethrowing.
                MessageBoxWindow.ShowDialog((string)LocalizationManager.Strings.System_Error, (string)LocalizationManager.Strings.Retry);
                return false;
            }
        }
    }
}
