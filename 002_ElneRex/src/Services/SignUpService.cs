using Core;
using JetBrains.Annotations;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ElneRex.Messaging;
using ElneRex.Models;
using ElneRex.Views;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using ElneRex.CefHandlers;
using Fenberia.Data;

namespace ElneRex.Services
{
    /// <summary>
    /// 회원가입 서비스입니다.
    /// </summary>
    public class SignUpService : IDisposable
    {
        /// <summary>
        /// 회원가입 세션을 가져옵니다.
        /// </summary>
        private readonly string _signUpSession;

        /// <summary>
        /// 완료를 결정하는 객체를 가져옵니다.
        /// </summary>
        private readonly TaskCompletionSource<SignUpResult> _completion;

        /// <summary>
        /// 객체 삭제 여부를 가져오거나 설정합니다.
        /// </summary>
        private bool _disposed;

        /// <summary>The window SignUpAsync shows; closed when the result arrives.</summary>
        private WebContentWindow _window;

        /// <summary>
        /// <see cref="SignUpService"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="signUpSession">회원가입 세션</param>
        /// <exception cref="ArgumentNullException"><paramref name="signUpSession"/>이 null입니다.</exception>
        public SignUpService(string signUpSession)
        {
            // An empty session is rejected with the same exception as null, because it cannot
            // build a sign-up address.
            if (string.IsNullOrEmpty(signUpSession))
            {
                throw new ArgumentNullException("signUpSession");
            }

            _signUpSession = signUpSession;
            _completion = new TaskCompletionSource<SignUpResult>();

            // Subscribing here means a result message can arrive before SignUpAsync is called; the
            // handler keeps this instance alive until Dispose unregisters it.
            Messenger.Default.Register<SignUpResultMessage>(this, OnSignUpResult);
        }

        /// <summary>
        /// 웹 콘텐츠 윈도우를 가져옵니다.
        /// </summary>
        public WebContentWindow WebContentWindow => CreateWebContentWindow();

        /// <summary>
        /// 회원가입을 비동기적으로 수행하여 결과를 가져옵니다.
        /// </summary>
        public Task<SignUpResult> SignUpAsync()
        {
            // Each read of WebContentWindow builds a new browser and window, so the value is read
            // once and kept for the result to close.
            var window = _window = WebContentWindow;

            // 닫기 이벤트 처리
            window.Dispatcher.InvokeAsync(() => window.ShowDialog()).Task.ContinueWith((task) =>
            {
                // ShowDialog returns false when the dialog is closed without a true result; a
                // sign-up without a result then counts as cancelled and the subscription is released.
                if (task.Result == false)
                {
                    SetCanceledForCompletion();
                    Dispose();
                }
            });

            // The task finishes only when a result message sets it.
            return _completion.Task;
        }

        /// <summary>
        /// 회원가입 결과 메시지 이벤트률 처리합니다.
        /// </summary>
        /// <param name="message">회원가입 결과 메시지</param>
        private void OnSignUpResult(SignUpResultMessage message)
        {
            // 메인 스레드가 아닌 곳에서 결과가 넘어오는 경우가 있기 때문에 
            // 메인 스레드에서 동기화 시킴
            DispatcherHelper.RunAsync(() =>
            {
                // This check runs on the dispatcher, so the exception is raised there and not to
                // the sender.
                if (message == null)
                {
                    throw new ArgumentNullException("message");
                }

                // Only the first result counts; later messages for an already completed sign-up
                // are dropped.
                if (_completion == null || _completion.Task.IsCompleted)
                {
                    return;
                }

                // A message without a token keeps its error text as a failure, while any other
                // message counts as completed and carries its token.
                var result = !message.IsSuccess
                    ? new SignUpResult(SignUpResultCode.Failed, message.Error)
                    : new SignUpResult(message.Token);

                _completion.SetResult(result);
                _window?.Close();

                // Dispose runs after the result is set, so the awaiting caller sees the result
                // even though the subscription is gone.
                this.Dispose();
            });
        }

        private WebContentWindow CreateWebContentWindow()
        {
            var webBrowser = new CefSharp.WinForms.ChromiumWebBrowser();
            // The browser gets this custom context menu handler.
            webBrowser.MenuHandler = new MainContextMenuHandler();

            var window = new WebContentWindow(webBrowser);
            // With no close button, the dialog is meant to end through a result message.
            window.CloseButton.Visibility = Visibility.Collapsed;
            window.WebContentUrl = Launcher.Instance.Settings.SignUpUrl + Uri.EscapeDataString(_signUpSession);
            window.Language = XmlLanguage.GetLanguage(LocalizationManager.LanguageCode ?? string.Empty);
            window.Resources[nameof(LocalizationManager.Strings)] = LocalizationManager.Strings;

            return window;
        }

        /// <summary>
        /// 취소로 인해 완료 처리합니다.
        /// </summary>
        private void SetCanceledForCompletion()
        {
            if (_completion != null && !_completion.Task.IsCompleted)
            {
                _completion.SetResult(new SignUpResult(SignUpResultCode.Canceled, string.Empty));
            }
        }

        #region System.IDisposable

        /// <summary>
        /// 이 인스턴스에서 사용되는 관리되지 않은 모든 리소스를 해제하고, 선택적으로 관리되는 리소스를 해제합니다.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 이 인스턴스에서 사용되는 관리되지 않은 리소스를 해제하고, 선택적으로 관리되는 리소스를 해제합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 해제하려면 <c>true</c>, 관리되지 않는 리소스만 해제하려면 <c>false</c></param>
        private void Dispose(bool disposing)
        {
            // https://docs.microsoft.com/ko-kr/dotnet/standard/garbage-collection/implementing-dispose

            if (_disposed)
            {
                // Repeated calls do nothing, so both the dialog-close path and the result path can
                // call Dispose.
                return;
            }

            if (disposing)
            {
                // 완료 이벤트 제거
                Messenger.Default.Unregister<SignUpResultMessage>(this, OnSignUpResult);
            }

            // The flag is set even when disposing is false, so a later Dispose(true) would skip
            // unregistering.
            _disposed = true;
        }

        #endregion
    }

    /// <summary>The error codes of a sign-up that ended without a token.</summary>
    public static class SignUpResultCode
    {
        public const int Canceled = 1;

        public const int Failed = 2;
    }
}
