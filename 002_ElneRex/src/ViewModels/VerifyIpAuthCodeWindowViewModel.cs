/*
 * A view model for a dialog that asks the server to send an IP authentication code, lets the user
 * enter it, and verifies it. When the window loads it sends a code automatically, and a retry is
 * refused if it comes within the throttle window after the previous successful send. Busy flags
 * and the code-sent flag decide when each command may run, and both commands are re-evaluated when
 * an operation finishes. A successful verification re-runs login validation, can save the current
 * IP, and then closes the view.
 */
using Core;
using Fenberia.Data;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using ElneRex.Messaging;
using ElneRex.Services;
using AldeNo;
using NP.Sdk.Core;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// Progress is broadcast through the default messenger as VerifyIpAuthCodeMessage events,
    /// FormInitialized before each send and AuthCodeError after a rejected code.
    /// </summary>
    public class VerifyIpAuthCodeWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// The minimum gap in milliseconds between a successful send and the next attempt.
        /// </summary>
        public static readonly int SendIpAuthCodeRetryDuration = 5000;

        public ICommand CloseCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Set only after a successful verification, from a fresh validation call made before the
        /// view closes.
        /// </summary>
        public ValidateResult LoginResult { get; set; }

        public ICommand SendIpAuthCodeCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Becomes true only after a successful send and is cleared at the start of each new send,
        /// so verification waits for a fresh code.
        /// </summary>
        private bool _IpAuthCodeSent = false;

        public ICommand VerifyIpAuthCodeCommand
        {
            get;
            set;
        }

        public string IpAuthCode
        {
            get
            {
                return _IpAuthCode;
            }
            set
            {
                Set(() => IpAuthCode, ref _IpAuthCode, value);
            }
        }

        public bool ShouldSaveMyIp
        {
            get
            {
                return _ShouldSaveMyIp;
            }
            set
            {
                Set(() => ShouldSaveMyIp, ref _ShouldSaveMyIp, value);
            }
        }

        public string NotificationMessage
        {
            get
            {
                return _NotificationMessage;
            }
            set
            {
                Set(() => NotificationMessage, ref _NotificationMessage, value);
            }
        }

        /// <summary>
        /// Updated only on a successful send, so failed sends do not restart the throttle window.
        /// </summary>
        DateTime lastSendIpAuthCodeTime = DateTime.MinValue;

        public VerifyIpAuthCodeWindowViewModel()
        {
            CloseCommand = new RelayCommand(() => this.CloseView());
            SendIpAuthCodeCommand = new RelayCommand(OnSendIpAuthCode, CanSendIpAuthCode);
            VerifyIpAuthCodeCommand = new RelayCommand(OnVerifyIpAuthCode, CanVerifyIpAuthCode);
        }

        /// <summary>
        /// Sends the first code as soon as the window loads, without waiting for the user.
        /// </summary>
        protected override void OnLoaded()
        {
            OnSendIpAuthCode();
        }

        private void ClearNotificationMessage()
        {
            this.NotificationMessage = "";
        }

        /// <summary>
        /// Runs as async void because it is a command handler, so any exception thrown here is not
        /// observed by a caller.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2007:DoNotDirectlyAwaitATask")]
        async void OnSendIpAuthCode()
        {
            AppLogger.Log("Try OnSendIpAuthCode");
            ClearNotificationMessage();

            _isSendingIpAuthCode = true;

            // The check is skipped until one send has succeeded. For example, after a success at
            // time T, a click at T+3s gives 3000 ms, which is under 5000, so the retry is refused.
            if (this.sendIpAuthCodeAttemptCount >= 1)
            {
                TimeSpan elapsed = DateTime.Now - this.lastSendIpAuthCodeTime;
                if (elapsed.TotalMilliseconds < VerifyIpAuthCodeWindowViewModel.SendIpAuthCodeRetryDuration)
                {
                    AppLogger.Log("OnSendIpAuthCode - Retry too soon");
                    this.NotificationMessage = L("IpAuthCodeRetryTooSoon");
                    _isSendingIpAuthCode = false;
                    return;
                }
            }

            // Resets the entered code and the sent flag before the request so that an old code
            // cannot be verified against the new one.
            _IpAuthCodeSent = false;
            this.IpAuthCode = "";
            Messenger.Default.Send<VerifyIpAuthCodeMessage>(new VerifyIpAuthCodeMessage(VerifyIpAuthCodeMessage.VerifyIpAuthCodeEvent.FormInitialized));

            var result = await LauncherServiceLocatorReader.Invoke().SendIpAuthCodeAsync();
            switch (result.Status)
            {
                case ApiResultStatus.Failure:
                    AppLogger.Log(string.Format("OnSendIpAuthCode - Failure : {0}", result.Error?.Code));
                    var message = L("IP Auth Code 전송 에러.");
                    this.NotificationMessage = string.Format("{0} : {1}", message, result.Error?.Code);
                    break;

                case ApiResultStatus.Exception:
                    AppLogger.Log("OnSendIpAuthCode - Exception");
                    this.NotificationMessage = string.Format("{0}", L("IP Auth Code 전송 에러."));
                    break;

                // Any status other than Failure or Exception counts as success here.
                default:
                    AppLogger.Log("OnSendIpAuthCode - Success");
                    this.lastSendIpAuthCodeTime = DateTime.Now;
                    this.sendIpAuthCodeAttemptCount++;
                    // From the fifth successful send onward, a warning is shown. The code is still
                    // marked as sent, so verification stays available.
                    if (this.sendIpAuthCodeAttemptCount > 4 )
                    {
                        this.NotificationMessage = L("IpAuthCodeTooManyRequests");
                    }
                    _IpAuthCodeSent = true;
                    break;
            }

            // Busy flags are cleared before the commands re-query their guards, so the buttons
            // become enabled again.
            _isSendingIpAuthCode = false;
            (SendIpAuthCodeCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (VerifyIpAuthCodeCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        async void OnVerifyIpAuthCode()
        {
            AppLogger.Log("Try OnVerifyIpAuthCode");
            ClearNotificationMessage();

            // Format errors from TooShort through InvalidCharacters, in enum order, show a
            // message. Any other non-valid result returns without a message.
            var validation = IpAuthCodeValidator.Validate(this.IpAuthCode);
            if (validation != IpAuthCodeValidation.Valid)
            {
                if (validation >= IpAuthCodeValidation.TooShort && validation <= IpAuthCodeValidation.InvalidCharacters)
                {
                    this.NotificationMessage = L("IpAuthCodeInvalidFormat");
                }
                return;
            }

            // Stays set for the whole server round trip, which disables both verification and a
            // second verify click.
            _isVerifyingIpAuthCode = true;
            var result = await LauncherServiceLocatorReader.Invoke().VerifyIpAuthCodeAsync(this.IpAuthCode);
            if (result == null)
            {
                return;
            }

            switch (result.Status)
            {
                case ApiResultStatus.Failure:
                    {
                        int? errorCode = result.Error?.Code;
                        AppLogger.Log(string.Format("OnVerifyIpAuthCode - Failure : {0}", errorCode));

                        string message;
                        // A missing error code becomes 0 and goes to the shared send-error text
                        // unless 0 matches one of the named cases.
                        switch ((NCPlatformErrorCodes)errorCode.GetValueOrDefault())
                        {
                            case NCPlatformErrorCodes.IpAuthCodeMismatch:
                                message = L("IpAuthCodeMismatch");
                                break;
                            case NCPlatformErrorCodes.IpAuthCodeExpired:
                                message = L("IpAuthCodeExpired");
                                break;
                            default:
                                message = L("IP Auth Code 전송 에러.");
                                break;
                        }

                        this.NotificationMessage = string.Format("{0} : {1}", message, result.Error?.Code);
                        // Failure is also broadcast so that listeners can react to a rejected
                        // code.
                        Messenger.Default.Send<VerifyIpAuthCodeMessage>(new VerifyIpAuthCodeMessage(VerifyIpAuthCodeMessage.VerifyIpAuthCodeEvent.AuthCodeError));
                        break;
                    }

                case ApiResultStatus.Exception:
                    AppLogger.Log("OnVerifyIpAuthCode - Exception");
                    this.NotificationMessage = string.Format("{0}", L("IP Auth Code 전송 에러."));
                    break;

                default:
                    {
                        AppLogger.Log("OnVerifyIpAuthCode - Success");
                        // After the code is accepted, login is validated again, and the result is
                        // kept in LoginResult for whoever opened the window.
                        this.LoginResult = await LauncherServiceLocatorReader.Invoke().ValidateAsync();

                        NPResponse err = LoginResult.Error;
                        // The IP is saved only when the validation result carries a non-null Error
                        // whose code is 200 and the user ticked the save option.
                        if (err != null && (int)err.Code == 200 && this.ShouldSaveMyIp)
                        {
                            await SaveMyIpAsync();
                        }
                        // The view closes on success whether or not the save was attempted.
                        this.CloseView();
                        break;
                    }
            }

            _isVerifyingIpAuthCode = false;
            (SendIpAuthCodeCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (VerifyIpAuthCodeCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Saving is best effort: every outcome is only logged, and a null result is ignored, so a
        /// failed save never blocks closing.
        /// </summary>
        private async Task SaveMyIpAsync()
        {
            var result = await LauncherServiceLocatorReader.Invoke().SaveMyIpAsync();
            if (result == null)
            {
                return;
            }

            switch (result.Status)
            {
                case ApiResultStatus.Failure:
                    AppLogger.Log(string.Format("SaveMyIp - Failure : {0}", result.Error?.Code));
                    break;
                case ApiResultStatus.Exception:
                    AppLogger.Log("SaveMyIp - Exception");
                    break;
                default:
                    AppLogger.Log("SaveMyIp - Success");
                    break;
            }
        }

        private string _IpAuthCode;
        private bool _ShouldSaveMyIp = false;
        private string _NotificationMessage;
        private bool _isSendingIpAuthCode = false;
        private bool _isVerifyingIpAuthCode = false;

        /// <summary>
        /// Sending is blocked only while a send is in progress, and the time throttle is enforced
        /// inside the handler instead.
        /// </summary>
        private bool CanSendIpAuthCode()
        {
            return this._isSendingIpAuthCode == false;
        }

        /// <summary>
        /// Verification needs a completed send, no send or verify in flight, and a non-null code.
        /// An empty string passes here and is then rejected by the validator.
        /// </summary>
        private bool CanVerifyIpAuthCode()
        {
            if (this._isSendingIpAuthCode || this._IpAuthCodeSent == false || this._isVerifyingIpAuthCode || this.IpAuthCode == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>The text of a resource name in the chosen language.</summary>
        private static string L(string name)
        {
            return LocalizationManager.GetString(name);
        }

        /// <summary>
        /// Counts successful sends only. It starts the throttle after the first success and
        /// triggers the warning once it passes 4.
        /// </summary>
        private int sendIpAuthCodeAttemptCount = 0;
    }
}
