/*
 * Drives a FIDO second-factor sign-in window. A wait for the security key's answer starts on load,
 * or after a resend returns a new token, and runs through the launcher service locator while a
 * one-second UI timer counts down RemainingTime. When the wait ends, the FIDO window is told to
 * close and polled until gone. The result then becomes a broadcast response code, a popup and a
 * focus message for the main view. A confirmed cancel, from the button or Escape, cancels the
 * session at the service, sets _isCancel so the pending result is skipped, and cancels the wait's
 * token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using Fenberia.Controls;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;

using Core;
using AldeNo;

using ElneRex.Dialogs.SecondaryAuthentication;
using ElneRex.Helpers;
using ElneRex.Models.MPlayer;


using static ElneRex.LocalizationManager;

namespace ElneRex.ViewModels
{
    public class FidoViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Ticks once per second on the UI dispatcher; it is replaced on each StartAuthentication
        /// and nulled when stopped, so null means no countdown is running.
        /// </summary>
        DispatcherTimer _WarnSecondaryAuthenticationTimeoutTimer;
        static int _SecondaryAuthenticationTimeout;
        /// <summary>
        /// Cancels the current wait for the key; a new start and a confirmed cancel both cancel and
        /// drop the old source.
        /// </summary>
        private CancellationTokenSource _maxTimeCancellation;
        /// <summary>
        /// Set only after the service confirms a cancel; StartAuthentication reads it once the FIDO
        /// window has closed, clears it and returns without any result popup.
        /// </summary>
        private bool _isCancel = false;
        /// <summary>
        /// Counts Canceled results being handled at once; changed with Interlocked and decremented
        /// again on every path, so it returns to its prior value.
        /// </summary>
        private int _countOfResentAuthRequest;
        private string _sessionId;

        private string _remainingTime;
        /// <summary>
        /// Seconds left, reset from a resource value on each StartAuthentication; the tick handler
        /// lowers it and the Timeout branch compares it against a threshold.
        /// </summary>
        private int _remainingSecond = ResourceReader.ReadInt32(2592);

        public event EventHandler AuthenticationRequestResent;

        /// <summary>
        /// 重新發送認證請求指令。<br/>
        /// 觸發 <see cref="AuthenticationRequestResent"/> 事件。
        /// </summary>
        public FidoViewModel()
        {
            ResendRequestAuthenticationCommand = new RelayCommand(ResendRequestAuthenticationHandler);
        }

        /// <summary>
        /// 向認證服務重新要求新認證請求
        /// </summary>
        public ICommand ResendRequestAuthenticationCommand { get; set; }

        /// <summary>
        /// 剩餘的秒數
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
                // Raises the change notification so the bound countdown text refreshes on every
                // tick.
                RaisePropertyChanged(() => RemainingTime);
            }
        }

        /// <summary>
        /// 認證流程Session ID。
        /// </summary>
        public string SessionId
        {
            get
            {
                return _sessionId;
            }
            set
            {
                // Unlike RemainingTime, no change notification is raised here.
                _sessionId = value;
            }
        }

        /// <summary>
        /// 取得第二認證服務。
        /// </summary>
        public SecondaryAuthService SecondaryAuthService => GetService<SecondaryAuthService>();

        /// <summary>
        /// The sign-in services; they wait for the security key's answer.
        /// </summary>
        private LauncherServiceLocator Locator => (LauncherServiceLocator)GetService<ILauncherServiceProvider>();

        /// <summary>
        /// 重新發送認證請求的處理方式。
        /// </summary>
        private async void ResendRequestAuthenticationHandler()
        {
            // Asks for a new request in the same session with an empty AuthRequest; the returned
            // token, not the session id, feeds the new wait.
            TokenResult authRequestResult = await SecondaryAuthService.ResendAuthRequest(new SecAuthSession
            {
                AuthRequest = "",
                SessionId = SessionId
            });

            if (!string.IsNullOrEmpty(authRequestResult?.Token))
            {
                // StartAuthentication is async void and not awaited, so the event below fires once
                // it reaches its first await, long before the key answers.
                StartAuthentication(authRequestResult?.Token);
                OnAuthRequestResent();
            }
            else
            {
                // Without a token the attempt ends: the empty value is logged and focus returns to
                // the main view.
                Logger.Instance.Info("獲取認證Token碼" + authRequestResult?.Token);
                MessengerInstance.Send<string>(Constants.MainViewFocus);
            }
        }

        /// <summary>
        /// 按下取消按鈕。
        /// </summary>
        public override async void ExecuteCancelCommand()
        {
            await ConfirmCancelAuthentication();
        }

        /// <summary>
        /// 視窗基本信息按鍵按下。
        /// </summary>
        /// <param name="obj"></param>
        public override async void ExecuteWindowKeyDownCommand(object obj)
        {
            // Only Escape leads to the cancel confirmation; other keys and non-key arguments are
            // ignored.
            if (obj is System.Windows.Input.KeyEventArgs ex)
            {
                if (ex.Key == Key.Escape)
                {
                    await ConfirmCancelAuthentication();
                }
            }
        }

        /// <summary>
        /// 確認是否取消認證。
        /// </summary>
        /// <returns></returns>
        private async Task ConfirmCancelAuthentication()
        {
            string title = Strings.FidoCancelTitle;
            string message = Strings.FidoCancelMessage;
            string buttonText = Strings.FidoCancelButton;

            // The confirmation and its follow-up run through DispatcherHelper on the UI thread,
            // since they show windows and stop the timer.
            await DispatcherHelper.RunAsync(async () =>
            {
                ConfirmWindowResult result = await PopupHelper.ShowConfirmWindow(title, message, buttonText,
                    ResourceReader.ReadInt32(24452) != 0,
                    ResourceReader.ReadInt32(24456) != 0,
                    ResourceReader.ReadInt32(24460) != 0);

                switch (result)
                {
                    case ConfirmWindowResult.Yes:
                        // The countdown stops and the cancel code is broadcast on the default
                        // messenger before the service call.
                        StopWarnSecondaryAuthTimeOutTimer();
                        Messenger.Default.Send(StartGameResponseCodes.SecondaryAuthFIDOCancel);

                        if (await SecondaryAuthService.CancelSecAuth(SessionId))
                        {
                            // Lets the pending StartAuthentication skip its own result popup.
                            _isCancel = true;
                            MessengerInstance.Send<string>(Constants.MainViewFocus);
                        }
                        else
                        {
                            // The failure popup shows the locator's last error code, or nothing
                            // when there is none.
                            ErrorResult error = Locator.LastError;
                            await PopupHelper.ShowErrorPopup(NCLauncherError.SecondaryAuthCancelFailed, error?.ErrorCode.ToString(), ResourceReader.ReadInt32(24492) != 0, null);
                            MessengerInstance.Send<string>(Constants.MainViewFocus);
                        }

                        // The wait is cancelled whether or not the service accepted the cancel.
                        if (_maxTimeCancellation != null)
                        {
                            _maxTimeCancellation.Cancel();
                            _maxTimeCancellation = null;
                        }
                        break;
                    case ConfirmWindowResult.No:
                        // Declining only sends a message read from embedded strings; the countdown
                        // and the wait go on.
                        MessengerInstance.Send<string>(EmbeddedStrings.ReadString(29427));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        /// <summary>
        /// 開始 FIDO 認證。
        /// </summary>
        /// <param name="token"></param>
        private async void StartAuthentication(string token)
        {
            // Any earlier countdown is stopped so only one timer ticks, and the remaining seconds
            // are reset before the new timer's first tick.
            StopWarnSecondaryAuthTimeOutTimer();
            _remainingSecond = ResourceReader.ReadInt32(10776);
            _WarnSecondaryAuthenticationTimeoutTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, WarnSecondaryAuthTimeOutTimer_Tick, DispatcherHelper.UIDispatcher);
            _WarnSecondaryAuthenticationTimeoutTimer.Start();

            // A still-pending earlier wait is cancelled before a fresh source guards this one.
            if (_maxTimeCancellation != null)
            {
                _maxTimeCancellation.Cancel();
                _maxTimeCancellation = null;
            }
            _maxTimeCancellation = new CancellationTokenSource();

            SecAuthResult authResult = SecAuthResult.None;
            try
            {
                // The locator waits with a time limit read from resources and this call's token; a
                // TaskCanceledException from the wait is reported as Canceled.
                authResult = await Locator.RequestAuthenticateFidoAsync(token, ResourceReader.ReadInt32(10796), _maxTimeCancellation.Token);
            }
            catch (TaskCanceledException)
            {
                authResult = SecAuthResult.Canceled;
            }

            Logger.Instance.Info(string.Format(EmbeddedStrings.ReadString(42887), authResult));
            // The wait is over: the FIDO window is told to close, so the outcome below is handled.
            MessengerInstance.Send<string>("closing-second-factor-auth");

            // Result popups appear only after the FIDO window is gone.
            await WaitUntilFidoWindowClosed();

            if (_isCancel)
            {
                _isCancel = false;
                return;
            }

            switch (authResult)
            {
                // Each failure branch stops the countdown, broadcasts a response code on the
                // default messenger, awaits a popup and returns focus to the main view.
                case SecAuthResult.DeviceNotFound:
                    StopWarnSecondaryAuthTimeOutTimer();
                    Messenger.Default.Send(StartGameResponseCodes.SecondaryAuthFIDOConnectError);
                    await PopupHelper.ShowMessageAsync(Strings.FidoDeviceNotFound);
                    MessengerInstance.Send<string>(Constants.MainViewFocus);
                    break;
                case SecAuthResult.Timeout:
                case SecAuthResult.AuthenticationTimeout:
                    StopWarnSecondaryAuthTimeOutTimer();
                    // While the countdown is at or above a resource threshold, the timeout is not
                    // reported as a failure: only an embedded-string message is sent and no popup
                    // appears.
                    if (_remainingSecond >= ResourceReader.ReadInt32(10940))
                    {
                        MessengerInstance.Send<string>(EmbeddedStrings.ReadString(10444));
                        break;
                    }
                    Messenger.Default.Send(StartGameResponseCodes.SecondaryAuthFIDOError);
                    await PopupHelper.ShowMessageAsync(Strings.FidoAuthenticationFailed);
                    MessengerInstance.Send<string>(Constants.MainViewFocus);
                    break;
                case SecAuthResult.InvalidDevice:
                    StopWarnSecondaryAuthTimeOutTimer();
                    Messenger.Default.Send(StartGameResponseCodes.SecondaryAuthFIDOReject);
                    await PopupHelper.ShowMessageAsync(Strings.FidoInvalidDevice);
                    MessengerInstance.Send<string>(Constants.MainViewFocus);
                    break;
                case SecAuthResult.DeviceError:
                    StopWarnSecondaryAuthTimeOutTimer();
                    Messenger.Default.Send(StartGameResponseCodes.SecondaryAuthFIDOError);
                    await PopupHelper.ShowMessageAsync(Strings.FidoAuthenticationFailed);
                    MessengerInstance.Send<string>(Constants.MainViewFocus);
                    break;
                case SecAuthResult.Canceled:
                    // Raising the count first lets overlapping Canceled results beyond the
                    // resource limit skip the popup: with a limit of 1, the first raises it to 1
                    // and shows the popup, while a second arriving before that popup closes raises
                    // it to 2, undoes its step and breaks.
                    if (Interlocked.Increment(ref _countOfResentAuthRequest) > ResourceReader.ReadInt32(11256))
                    {
                        Interlocked.Decrement(ref _countOfResentAuthRequest);
                        break;
                    }
                    StopWarnSecondaryAuthTimeOutTimer();
                    Messenger.Default.Send(StartGameResponseCodes.SecondaryAuthFIDOCancel);
                    await PopupHelper.ShowMessageAsync(Strings.FidoCanceled);
                    MessengerInstance.Send<string>(Constants.MainViewFocus);
                    // The count drops only after the popup is awaited, so results arriving while
                    // it is open are counted against the limit.
                    Interlocked.Decrement(ref _countOfResentAuthRequest);
                    break;
                case SecAuthResult.Success:
                // Nothing is done on success; the countdown timer is not stopped here.
                case SecAuthResult.Authenticated:
                    break;
                default:
                    // Any other result is a service error; the popup shows the locator's last
                    // error code, or an empty string when there is none.
                    ErrorResult error = Locator.LastError;
                    StopWarnSecondaryAuthTimeOutTimer();
                    Messenger.Default.Send(StartGameResponseCodes.SecondaryAuthFIDOServiceError);
                    await PopupHelper.ShowErrorPopup(NCLauncherError.SecondaryAuthFailed, error == null ? string.Empty : error.ErrorCode.ToString(), ResourceReader.ReadInt32(11380) != 0, null);
                    MessengerInstance.Send<string>(Constants.MainViewFocus);
                    break;
            }
        }

        /// <summary>
        /// 等待 FIDO 視窗關閉。
        /// </summary>
        /// <returns></returns>
        private static async Task WaitUntilFidoWindowClosed()
        {
            // Polls at an interval read from resources, so it returns up to one interval after the
            // window closes.
            while (PopupHelper.HasChildWindow<FidoWindow>())
            {
                await Task.Delay(ResourceReader.ReadInt32(11400));
            }
        }

        /// <summary>
        /// 關閉計時器。
        /// </summary>
        private void StopWarnSecondaryAuthTimeOutTimer()
        {
            // Does nothing when no timer runs, so result branches may call it even after a cancel
            // already stopped it.
            if (_WarnSecondaryAuthenticationTimeoutTimer != null)
            {
                _WarnSecondaryAuthenticationTimeoutTimer.Stop();
                _WarnSecondaryAuthenticationTimeoutTimer = null;
            }
        }

        /// <summary>
        /// 計時器調整。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WarnSecondaryAuthTimeOutTimer_Tick(object sender, EventArgs e)
        {
            // Once the count is below zero the handler stops changing it.
            if (_remainingSecond < 0) return;

            // For example, 65 seconds left becomes 64 and shows as 01:04.
            _remainingSecond -= 1;
            RemainingTime = TimeSpan.FromSeconds(_remainingSecond).ToString(@"mm\:ss");
        }

        /// <summary>
        /// 窗體加載。
        /// </summary>
        protected override void OnLoaded()
        {
            // The session id itself is passed as the token for the first wait; a resend later
            // supplies a token from the service.
            if (!string.IsNullOrEmpty(SessionId))
            {
                StartAuthentication(SessionId);
                return;
            }

            // With no session id no wait starts; the empty value is logged and focus returns to
            // the main view.
            Logger.Instance.Info("獲取認證Token碼" + SessionId);
            MessengerInstance.Send<string>(Constants.MainViewFocus);
        }

        /// <summary>
        /// 重發驗證請求發送後。
        /// </summary>
        private void OnAuthRequestResent()
        {
            // Raised after each resend that returned a token, once the new wait has started.
            AuthenticationRequestResent?.Invoke(this, EventArgs.Empty);
        }
    }
}
