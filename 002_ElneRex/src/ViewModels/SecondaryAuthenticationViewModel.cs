/*
 * Runs the secondary-authentication step of sign-in. When the window loads with a session id, or
 * when the user asks to resend, the code sets the session token, starts a one-second countdown
 * from 120 seconds and awaits a server request for secondary authentication. When that request
 * returns, the code waits for any child windows to close, then shows a popup or sends a messenger
 * notification that matches the result. Escape or the cancel command opens a confirm dialog;
 * confirming it stops the countdown, logs out and cancels the pending request through the shared
 * token source, and a flag tells the waiting request to ignore its result.
 */
using Fenberia.Controls;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using ElneRex.Dialogs;
using ElneRex.Enums;
using ElneRex.Helpers;
using AldeNo;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElneRex.ViewModels
{
    public class SecondaryAuthenticationViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Ticks once per second while a request is pending. A new instance is created for each
        /// request, and the field is null whenever the timer is stopped.
        /// </summary>
        private DispatcherTimer _checkTimer;
        private static int _SecondaryAuthenticationTimeout;
        /// <summary>
        /// Token for the server request that is pending. It is cancelled when a new request starts
        /// or when the user confirms cancellation, and it is null after a confirmed cancel.
        /// </summary>
        private CancellationTokenSource _secAuthDelayTokenSource;
        /// <summary>
        /// Set only after a successful logout during cancellation. The pending request reads it and
        /// clears it, so the result that request gets back is not shown.
        /// </summary>
        private bool _isAuthenticationCanceled;
        /// <summary>
        /// Used with Interlocked so that only one "already requested" popup can be handled at a
        /// time.
        /// </summary>
        private int _secAuthRequestCounter;
        private string _sessionId;
        private string _remainingTime;
        /// <summary>
        /// Seconds left in the countdown. It is reset to 120 for each request, and the tick handler
        /// stops it at -1.
        /// </summary>
        private int _remainingSeconds = 120;

        public event EventHandler AuthenticationRequestResent;

        public SecondaryAuthenticationViewModel()
        {
            ResendRequestAuthenticationCommand = new RelayCommand(ExecuteResendRequestAuthenticationCommand);
        }

        public ICommand ResendRequestAuthenticationCommand { get; set; }

        /// <summary>
        /// The countdown formatted as m:ss for display. Setting it raises a change notification for
        /// bindings.
        /// </summary>
        public string RemainingTime
        {
            get
            {
                return _remainingTime;
            }

            set
            {
                _remainingTime = value;
                RaisePropertyChanged(() => RemainingTime);
            }
        }

        /// <summary>
        /// Must be set before the window loads, because OnLoaded reads it once. Setting it raises
        /// no change notification.
        /// </summary>
        public string SessionId
        {
            get
            {
                return _sessionId;
            }

            set
            {
                _sessionId = value;
            }
        }

        /// <summary>
        /// Gets a new token for the logged-in account. The request restarts only when that token is
        /// non-empty; otherwise the code logs the skip and returns focus to the password field.
        /// </summary>
        private async void ExecuteResendRequestAuthenticationCommand()
        {
            var result = await App.ServerService.TokenRequestAsync(App.ServerService.LoginResult.Account.Id, string.Empty);
            string sessionToken = result != null ? result.SessionToken : null;
            if (!string.IsNullOrEmpty(sessionToken))
            {
                RequestAuthentication(sessionToken);
                OnAuthenticationRequestResent();
            }
            else
            {
                Logger.Instance.Info(string.Format("Requesting authentication skipped, SessionToken: {0}", sessionToken));
                MessengerInstance.Send("focusPassword");
            }
        }

        public override async void ExecuteCancelCommand()
        {
            await ShowCancelConfirmDialogAsync();
        }

        public override async void ExecuteWindowKeyDownCommand(object obj)
        {
            KeyEventArgs k = obj as KeyEventArgs;
            if (k == null)
            {
                return;
            }

            if (k.Key == Key.Escape)
            {
                await ShowCancelConfirmDialogAsync();
            }
        }

        /// <summary>
        /// Shows the dialog on the UI dispatcher. The left button confirms cancellation and the
        /// right button resumes waiting. Any other dialog result throws.
        /// </summary>
        private async Task ShowCancelConfirmDialogAsync()
        {
            string message = LocalizationManager.Strings.SecAuthCancelConfirmMessage;
            string leftButtonText = LocalizationManager.Strings.SecAuthCancelConfirmYes;
            string rightButtonText = LocalizationManager.Strings.SecAuthCancelConfirmNo;

            await DispatcherHelper.RunAsync(async () =>
            {
                var dialogResult = await WindowFactory.CreateConfirmDialogAsync(message, leftButtonText,
                rightButtonText, ConfirmViewTypes.ErrorConfirmMessageType, true, false, false);
                switch (dialogResult)
                {
                    case ConfirmWindowResult.Left:
                        StopTimer();
                        // If logout fails, the canceled flag stays false, so the pending request's
                        // result is still handled when it arrives.
                        if (!await App.ServerService.LogoutRequestAsync(App.ServerService.AuthToken))
                        {
                            ErrorResult lastError = App.ServerService.LastErrorResult;
                            string errorData = lastError != null ? lastError.ErrorCode.ToString() : null;
                            await WindowFactory.CreateErrorDialogAsync(NCLauncherError.SecAuthCancelFailed, errorData, true, null);
                            MessengerInstance.Send("focusPassword");
                        }
                        else
                        {
                            _isAuthenticationCanceled = true;
                            MessengerInstance.Send("focusPassword");
                        }

                        // The pending request is cancelled whether the logout succeeded or failed.
                        if (_secAuthDelayTokenSource != null)
                        {
                            _secAuthDelayTokenSource.Cancel();
                            _secAuthDelayTokenSource = null;
                        }
                        break;
                    case ConfirmWindowResult.Right:
                        MessengerInstance.Send("resumeSecAuth");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        /// <summary>
        /// Declared async void, so callers continue without waiting for the server result. Each
        /// call replaces the timer, the countdown and the token source of the previous call.
        /// </summary>
        private async void RequestAuthentication(string sessionToken)
        {
            // Stopping the old timer first keeps a single timer ticking. The new timer is bound to
            // the current thread's dispatcher, so this method must be called on the UI thread.
            StopTimer();
            _remainingSeconds = 120;
            _checkTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Render, CheckTimer_Tick, Dispatcher.CurrentDispatcher);
            _checkTimer.Start();
            // Signals the earlier request to cancel before a fresh source is created for this one.
            if (_secAuthDelayTokenSource != null)
            {
                _secAuthDelayTokenSource.Cancel();
                _secAuthDelayTokenSource = new CancellationTokenSource();
            }
            else
            {
                _secAuthDelayTokenSource = new CancellationTokenSource();
            }
            App.ServerService.SetToken(sessionToken);

            // The 120 passed here matches the countdown's starting value.
            SecAuthResult result = await App.ServerService.SecAuthRequestAsync(App.ServerService.AuthToken, 120, _secAuthDelayTokenSource.Token);
            Logger.Instance.Info(string.Format("Authentication requested result is {0}", (object)result));
            // Delays handling the result until child windows, such as the cancel confirm dialog,
            // have closed, so two dialogs are never shown at once.
            await WaitForChildWindowClosedAsync();
            if (_isAuthenticationCanceled)
            {
                _isAuthenticationCanceled = false;
                return;
            }

            switch (result)
            {
                case SecAuthResult.Rejected:
                    StopTimer();
                    await PopupHelper.CreateMessagePopupDialogAsync(LocalizationManager.Strings.SecAuthRejectedMessage);
                    MessengerInstance.Send("focusPassword");
                    break;
                case SecAuthResult.Approved:
                    StopTimer();
                    // An approval that arrives after the countdown has expired is treated as a
                    // timeout. For example, after 121 ticks the counter goes 120, 119, …, 0, -1,
                    // and then it stays at -1.
                    if (_remainingSeconds >= 0)
                    {
                        MessengerInstance.Send("secAuthApproved");
                        break;
                    }

                    await PopupHelper.CreateMessagePopupDialogAsync(LocalizationManager.Strings.SecAuthTimeoutMessage);
                    MessengerInstance.Send("focusPassword");
                    break;
                case SecAuthResult.Blocked:
                    StopTimer();
                    await PopupHelper.CreateMessagePopupDialogAsync(LocalizationManager.Strings.SecAuthBlockedMessage);
                    MessengerInstance.Send("focusPassword");
                    break;
                case SecAuthResult.Timeout:
                    StopTimer();
                    await PopupHelper.CreateMessagePopupDialogAsync(LocalizationManager.Strings.SecAuthTimeoutMessage);
                    MessengerInstance.Send("focusPassword");
                    break;
                case SecAuthResult.AlreadyRequested:
                    // When another completion is already showing this popup, the counter goes
                    // above 1 and this one leaves at once. In that case the timer is not stopped.
                    if (Interlocked.Increment(ref _secAuthRequestCounter) > 1)
                    {
                        Interlocked.Decrement(ref _secAuthRequestCounter);
                        break;
                    }

                    StopTimer();
                    await PopupHelper.CreateMessagePopupDialogAsync(LocalizationManager.Strings.SecAuthAlreadyRequestedMessage);
                    MessengerInstance.Send("focusPassword");
                    Interlocked.Decrement(ref _secAuthRequestCounter);
                    break;
                // Leaves the timer and the UI as they are, with no popup.
                case SecAuthResult.Canceled:
                    break;
                default:
                    // Any other result shows a generic failure dialog. It includes the server's
                    // last error code when there is one, or an empty string when there is not.
                    ErrorResult lastError = App.ServerService.LastErrorResult;
                    StopTimer();
                    string errorData = lastError != null ? lastError.ErrorCode.ToString() : string.Empty;
                    await WindowFactory.CreateErrorDialogAsync(NCLauncherError.SecAuthRequestFailed, errorData, true, null);
                    MessengerInstance.Send("focusPassword");
                    break;
            }
        }

        /// <summary>
        /// Polls every 500 ms, so the wait can outlast the moment the window actually closes by up
        /// to that long.
        /// </summary>
        private async Task WaitForChildWindowClosedAsync()
        {
            while (PopupHelper.HasChildWindow<SecondaryAuthenticationWindow>())
            {
                await Task.Delay(500);
            }
        }

        /// <summary>
        /// Safe to call more than once, because the null check turns later calls into no-ops.
        /// </summary>
        private void StopTimer()
        {
            if (_checkTimer != null)
            {
                _checkTimer.Stop();
                _checkTimer = null;
            }
        }

        private void CheckTimer_Tick(object d, EventArgs e)
        {
            // This guard keeps the counter from dropping below -1 if the timer ticks after the
            // countdown has run out.
            if (_remainingSeconds < 0)
            {
                return;
            }

            _remainingSeconds--;
            TimeSpan t = TimeSpan.FromSeconds(_remainingSeconds);
            // Starting from 120, the first tick shows "1:59".
            RemainingTime = t.ToString(@"m\:ss");
        }

        protected override void OnLoaded()
        {
            // An empty session id skips the request and sends focus back to the password field.
            if (!string.IsNullOrEmpty(SessionId))
            {
                RequestAuthentication(SessionId);
                return;
            }

            Logger.Instance.Info(string.Format("Requesting authentication skipped, SessionToken: {0}", SessionId));
            MessengerInstance.Send("focusPassword");
        }

        private void OnAuthenticationRequestResent()
        {
            // Does nothing when no handler is subscribed.
            if (AuthenticationRequestResent == null)
                return;
            AuthenticationRequestResent(this, EventArgs.Empty);
        }
    }
}
