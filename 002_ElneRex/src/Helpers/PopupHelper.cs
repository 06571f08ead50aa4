/*
 * Shows the launcher's modal popups (alerts, confirms, extension confirms, error windows and
 * windows resolved by type) and keeps a stack of the ones currently open. Each public method
 * resolves a window from the service locator, fills it in, and passes it to OpenDialog. OpenDialog
 * makes the topmost stacked window the owner, disables that owner, blocks in ShowDialog, then
 * re-enables it and pops the stack. Button and error texts go through the GetString lookup.
 * Messenger string tokens can close or hide the window last opened by OpenDialogOnMainAsync, and
 * CloseAllPopup empties the stack by closing every stacked window.
 */
#region Using Directives

using Fenberia.Controls;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

#endregion

namespace ElneRex.Helpers
{
    public static class PopupHelper
    {
        /// <summary>
        /// Window most recently opened through OpenDialogOnMainAsync, which ClosePopUp closes or
        /// hides. OpenDialog, PushDialog and PopDialog take a parameter with the same name, so
        /// inside them the name means the parameter, not this field.
        /// </summary>
        private static Window m_window;
        /// <summary>
        /// Completed by SendToken with the payload of a matching CommonData message, then cleared
        /// so that only one result is delivered.
        /// </summary>
        private static TaskCompletionSource<object> _taskCompletionSource = null;
        /// <summary>
        /// Dialogs currently open, newest on top. FirstOrDefault on a Stack returns the top, so the
        /// newest dialog owns the next one.
        /// </summary>
        private static Stack<Window> _windows = new Stack<Window>();

        #region Alert Window Methods

        public static async Task<ConfirmWindowResult> OpenAlertWindowAsync(string message, string okButtonText = "", string hyperlinkText = "", string hyperlinkUri = "", string title = "")
        {
            // Each call asks the locator with a fresh GUID key.
            AlertWindow confirmWindow = ServiceLocator.Current.GetInstance<AlertWindow>(Guid.NewGuid().ToString());

            confirmWindow.SetMessage(message);
            confirmWindow.txtTitle.Text = title;

            // An empty button text gives the literal "OK". Any other text is used as a lookup key
            // and translated.
            confirmWindow.SetOkText(string.IsNullOrEmpty(okButtonText) ? "OK" : await GetString(okButtonText));

            confirmWindow.SetHyperlinkText(hyperlinkText);
            confirmWindow.SetHyperlinkUri(hyperlinkUri);

            // Passes the same lookup to the window so it can translate its own texts.
            confirmWindow.Translate = GetString;

            bool? result = OpenDialog(confirmWindow);

            // Only an explicit true from ShowDialog counts as OK. False and null (closed any other
            // way) both give Close.
            return (result == true) ? ConfirmWindowResult.ClickOk : ConfirmWindowResult.Close;
        }

        #endregion

        #region Confirm window

        /// <summary>
        /// Opens the confirm window
        /// </summary>
        /// <returns></returns>
        public static async Task<ConfirmWindowResult> OpenConfirmWindowAsync(string message, string ok, string cancel = "", bool isNotAskAnymore = false, bool allowDonAskAnymore = false, bool isCountdown = false)
        {
            var confirmWindow = ServiceLocator.Current.GetInstance<ConfirmWindow>(Guid.NewGuid().ToString());
            confirmWindow.SetMessage(message);
            confirmWindow.SetOk(ok);
            confirmWindow.SetCancel(cancel);
            confirmWindow.SetAllowShowDonAskAnymore(allowDonAskAnymore);
            confirmWindow.SetNotAskAnymoreStatus(isNotAskAnymore);
            confirmWindow.IsCountdown = isCountdown;
            OpenDialog(confirmWindow);


            // The value returned by OpenDialog is discarded here, and the window's own Result
            // property decides.
            bool? result = (confirmWindow.Result);

            // A countdown confirm always reports Close, even when Result is true.
            return (result == true && isCountdown == false) ? ConfirmWindowResult.ClickOk : ConfirmWindowResult.Close;
        }

        #endregion

        #region Short names the callers use

        public static Task<ConfirmWindowResult> ShowAlert(string message) => OpenAlertWindowAsync(message);

        public static Task<ConfirmWindowResult> ShowAlertAsync(string title, string message) => ConfirmWindow.ShowAsync(title, message, string.Empty, false, false, false);

        public static Task<ConfirmWindowResult> ShowConfirm(string message, string okText, string hyperlinkText, string hyperlinkUri) => ConfirmWindow.ShowAsync(message, okText, hyperlinkText, hyperlinkUri);

        public static Task<ConfirmWindowResult> ShowConfirm(string title, string message, string detail) => ConfirmWindow.ShowAsync(title, message, detail, true, false, false);

        public static Task<ConfirmWindowResult> ShowConfirmWindow(string title, string message, string detail, bool showCancel = true, bool isNotAskAnymore = false, bool allowDonAskAnymore = false) => ConfirmWindow.ShowAsync(title, message, detail, showCancel, isNotAskAnymore, allowDonAskAnymore);

        public static Task<ConfirmWindowResult> ShowConfirmResult(string title, string message, string detail) => ConfirmWindow.ShowAsync(title, message, detail, true, false, false);

        public static Task<ConfirmWindowResult> ShowMessageAsync(string message) => OpenAlertWindowAsync(message);

        public static Task<ConfirmWindowResult> ShowAsync(string message) => OpenAlertWindowAsync(message);

        /// <summary>An alert with a title whose button shows the given text; the address is offered as a link.</summary>
        public static Task<ConfirmWindowResult> ShowAsync(string title, string message, string button, string url) => OpenAlertWindowAsync(message, button, url, url, title);

        public static Task ShowErrorPopup(NCLauncherError error, string extErrorMessage, bool needRestart, FrameworkElement parent) => ShowLauncherErrorAsync(error, extErrorMessage, needRestart, parent);

        public static Task<ConfirmWindowResult> ShowMessageAsync(object owner, string title, string message) => ConfirmWindow.ShowAsync(title, message, string.Empty, false, false, false);

        #endregion

        #region Extension Confirm Window Methods

        public static async Task<ConfirmWindowResult> OpenExtensionConfirmWindowAsync(string message, string additionalMessage, string positiveButtonText, string negativeButtonText = "", bool isNotAskAnymore = false, bool allowDonAskAnymore = false, bool isCountdown = false, string additionalMessageTitle = "", string externalPopupUri = "")
        {
            ExtensionConfirmWindow confirmWindow = ServiceLocator.Current.GetInstance<ExtensionConfirmWindow>(Guid.NewGuid().ToString());

            confirmWindow.SetMessage(message);
            confirmWindow.SetPositiveButtonText(positiveButtonText);
            confirmWindow.SetNegativeButtonText(negativeButtonText);
            confirmWindow.SetAllowShowDonAskAnymore(allowDonAskAnymore);
            confirmWindow.SetNotAskAnymoreStatus(isNotAskAnymore);
            confirmWindow.IsCountdown = isCountdown;
            confirmWindow.SetAdditionalMessageTitle(additionalMessageTitle);
            confirmWindow.SetAdditionalMessage(additionalMessage);
            confirmWindow.SetExternalPopupUri(externalPopupUri);

            bool? result = OpenDialog(confirmWindow);

            // Broadcasts the outcome to Messenger subscribers before returning. The broadcast uses
            // the window's Result and ignores the countdown flag, so with isCountdown set,
            // listeners can receive ClickOk while the caller gets Close.
            Messenger.Default.Send<ConfirmWindowResult>(confirmWindow.Result == true ? ConfirmWindowResult.ClickOk : ConfirmWindowResult.Close);

            // Same rule as the plain confirm: only a true dialog result without a countdown gives
            // ClickOk.
            return (result == true && isCountdown == false) ? ConfirmWindowResult.ClickOk : ConfirmWindowResult.Close;
        }

        #endregion

        #region OpenDialogOnMainAsync

        /// <summary>
        /// Runs the window modally on the calling thread and returns only after it closes, keeping
        /// _windows in step with the open dialogs.
        /// </summary>
        private static bool? OpenDialog(Window m_window)
        {
            if (m_window == null)
                throw new ArgumentNullException("window");
            // With no dialog on the stack, the window falls back to being its own owner candidate.
            var dialogOwner = _windows.FirstOrDefault() ?? m_window;

            try
            {
                m_window.Owner = dialogOwner;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
            {
                // WPF does not let a window own itself, so that case is retried with the main
                // window. Any other owner is assigned again unchanged.
                m_window.Owner = (dialogOwner == m_window) ? Application.Current.MainWindow : dialogOwner;
            }
            // Centres on the owner when there is one, otherwise on the screen.
            m_window.WindowStartupLocation = m_window.Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            // Re-reads Owner so the window that gets disabled and re-enabled below is the one
            // actually assigned.
            dialogOwner = m_window.Owner;

            // Pushed before ShowDialog so that a dialog opened from inside this one is owned by
            // it.
            PushDialog(m_window);
            // The window that owns the dialog (not the dialog) takes no input until ShowDialog
            // returns.
            if (dialogOwner != null)
                dialogOwner.IsEnabled = false;

            // Blocks until the window closes. Any nested dialog opened meanwhile pushes and pops
            // above this entry.
            bool? result = m_window.ShowDialog();

            if (dialogOwner != null)
                dialogOwner.IsEnabled = true;

            PopDialog(m_window);
            return result;
        }

        /// <summary>
        /// Pops only when the given window is on top, so a window that is no longer on top leaves
        /// the stack unchanged.
        /// </summary>
        private static void PopDialog(Window m_window)
        {
            if (m_window == null)
                return;
            var top = _windows.FirstOrDefault();
            if (top == null)
                return;
            if (top == m_window)
                _windows.Pop();
        }
        /// <summary>
        /// Removes the top dialog and closes it. Throws if the stack is empty, so callers check
        /// Count first.
        /// </summary>
        private static void DoPop()
        {
            _windows.Pop().Close();
        }
        private static void PushDialog(Window m_window)
        {
            if (m_window == null)
              return;
            _windows.Push(m_window);
        }

        /// <summary>
        /// Despite the Task return type, the dialog runs synchronously, and the returned task is
        /// already complete.
        /// </summary>
        public static Task<bool?> OpenDialogOnMainAsync(Type type, object parameter = null, FrameworkElement windowDialog = null)
        {
            FrameworkElement frameworkElement = null;
            // An element the caller supplies takes precedence over resolving the type from the
            // locator.
            if (windowDialog!=null)
                frameworkElement = windowDialog;
            else
            frameworkElement = ServiceLocator.Current.GetInstance(type, Guid.NewGuid().ToString()) as FrameworkElement;

            if (frameworkElement == null)
                return null;
            Window window = frameworkElement as Window;
            if (window != null)
            {
                if (window.DataContext != null)
                {
                    // The handler is attached before the window is shown, so the view model's
                    // OnLoadedAsync runs once the window loads. It is bound at run time through
                    // dynamic and is not awaited.
                    window.Loaded += (sender, e) => ((dynamic)window.DataContext).OnLoadedAsync();

                    // The parameter is assigned only when the caller gives one.
                    if (parameter != null)
                        ((dynamic)window.DataContext).Parameter = parameter;
                }

                // Subscribes ClosePopUp to string messages with the application as recipient, so
                // messages can close or hide this window later.
                Messenger.Default.Register<string>(Application.Current, ClosePopUp);

                // Remembered in the static field so that ClosePopUp can act on it.
                m_window = window;
                return Task.FromResult(OpenDialog(window));
            }

            // An element that is not a Window is never shown, and the caller gets a completed task
            // holding null.
            bool? closeResult = default(bool?);

            return Task.FromResult(closeResult);
        }

        #endregion

        #region ShowInfoError

        public static async Task ShowInfoErrorAsync(NCInfoError error, string extErrorMessage = "", bool needRestart = false, FrameworkElement parent = null)
        {
            // Builds the lookup key from the enum's numeric value. For example, a value of 5 gives
            // "ERROR_INFO_5".
            string errorMessage = "ERROR_INFO_" + (int)error;

            ElneRex.Controls.ErrorWindow window = ServiceLocator.Current.GetInstance<ElneRex.Controls.ErrorWindow>(Guid.NewGuid().ToString());

            errorMessage = await GetString(errorMessage);

            // Packs the error for the window: the enum name, the translated text, the extra
            // message and the restart flag, in that order.
            Fenberia.Data.Models.CommonData errorData = new Fenberia.Data.Models.CommonData();

            errorData.CommonCode = error.ToString();
            errorData.CommonData1 = errorMessage;
            errorData.CommonData2 = extErrorMessage;
            errorData.CommonData3 = needRestart;

            Fenberia.Data.Models.CommonData data = errorData;

            window?.SetErrorInfo(data);

            // The dialog result is not used. The task completes once the window closes.
            bool? result = OpenDialog(window);
        }

        #endregion

        #region ShowUpdaterError

        public static async Task ShowUpdaterErrorAsync(NCUpdaterError error, string extErrorMessage = "", bool needRestart = false, FrameworkElement parent = null)
        {
            // Same key scheme with the updater prefix. The rest of the method matches
            // ShowInfoErrorAsync.
            string errorMessage = "ERROR_UPDATER_" + (int)error;
            ElneRex.Controls.ErrorWindow window = ServiceLocator.Current.GetInstance<ElneRex.Controls.ErrorWindow>(Guid.NewGuid().ToString());

            errorMessage = await GetString(errorMessage);

            Fenberia.Data.Models.CommonData errorData = new Fenberia.Data.Models.CommonData();

            errorData.CommonCode = error.ToString();
            errorData.CommonData1 = errorMessage;
            errorData.CommonData2 = extErrorMessage;
            errorData.CommonData3 = needRestart;

            Fenberia.Data.Models.CommonData data = errorData;

            window?.SetErrorInfo(data);

            bool? result = OpenDialog(window);
        }

        #endregion

        #region ShowLauncherError
        public static async Task ShowLauncherErrorAsync(NCLauncherError error, string extErrorMessage = "", bool needRestart = false, FrameworkElement parent = null)
        {
            // Same key scheme with the launcher prefix. ShowErrorPopup forwards here.
            string errorMessage = "ERROR_LAUNCHER_" + (int)error;
            ElneRex.Controls.ErrorWindow window = ServiceLocator.Current.GetInstance<ElneRex.Controls.ErrorWindow>(Guid.NewGuid().ToString());

            errorMessage = await GetString(errorMessage);

            Fenberia.Data.Models.CommonData errorData = new Fenberia.Data.Models.CommonData();

            errorData.CommonCode = error.ToString();
            errorData.CommonData1 = errorMessage;
            errorData.CommonData2 = extErrorMessage;
            errorData.CommonData3 = needRestart;

            Fenberia.Data.Models.CommonData data = errorData;

            window?.SetErrorInfo(data);

            bool? result = OpenDialog(window);
        }

        #endregion

        #region Show downloaderError

        public static async Task ShowdownloaderErrorAsync(SetupFileDownloaderError error, string extErrorMessage = "", bool needRestart = false, FrameworkElement parent = null)
        {
            // Unlike the other error keys, this code is formatted as at least two uppercase hex
            // digits. For example, 10 gives "ERROR_DOWNLOADER_0A".
            string errorMessage = "ERROR_DOWNLOADER_" + ((int)error).ToString("X2");
            ElneRex.Controls.ErrorWindow window = ServiceLocator.Current.GetInstance<ElneRex.Controls.ErrorWindow>(Guid.NewGuid().ToString());

            errorMessage = await GetString(errorMessage);

            Fenberia.Data.Models.CommonData errorData = new Fenberia.Data.Models.CommonData();

            errorData.CommonCode = error.ToString();
            errorData.CommonData1 = errorMessage;
            errorData.CommonData2 = extErrorMessage;
            errorData.CommonData3 = needRestart;

            Fenberia.Data.Models.CommonData data = errorData;

            window?.SetErrorInfo(data);

            bool? result = OpenDialog(window);
        }

        #endregion
        #region Common Token
        

        /// <summary>
        /// Handles a CommonData message by its CommonCode. Each of the three known tokens completes
        /// the pending task with a different payload: CommonData1, true, or null.
        /// </summary>
        private static void CommonData(Fenberia.Data.Models.CommonData commonData)
        {
            bool isFirst = true;
            string token = commonData.CommonCode;

            if (token == CommonMessageToken.CLOSED_POPUP_TOKEN)
            {
                SendToken(commonData.CommonData1);
                isFirst = false;
            }
            else if (token == CommonMessageToken.CLOSE_POPUP_TOKEN)
            {
                SendToken(true);
                isFirst = false;
            }
            else if (token == CommonMessageToken.SHOW_REQUIRED_TERMS_TOKEN)
            {
                SendToken(null);
                isFirst = false;
            }

            // Any other token unregisters this handler for the application, so later CommonData
            // messages are no longer handled here.
            if (isFirst)
                Messenger.Default.Unregister<Fenberia.Data.Models.CommonData>(Application.Current, CommonData);
        }
        private static void SendToken(object data)
        {
            // Without a pending task there is nobody to notify, and the data is dropped.
            if (_taskCompletionSource == null)
                return;

            _taskCompletionSource.TrySetResult(data);
            _taskCompletionSource = null;
        }
        /// <summary>
        /// Handles the string tokens registered in OpenDialogOnMainAsync. The closed token closes
        /// and forgets the remembered window, and the hide token only hides it.
        /// </summary>
        private static void ClosePopUp(string data)
        {
            bool isFirst = true;

            if (data.Equals(CommonMessageToken.CLOSED_POPUP_TOKEN))
            {
                if (m_window != null)
                {

                    m_window.Close();
                    // Cleared so that a later hide or close token does nothing instead of acting
                    // on a closed window.
                    m_window = null;
                }
                isFirst = false;
            }
            else if (data.Equals(CommonMessageToken.HIDE_POPUP_TOKEN))
            {
                // The window is hidden but stays in m_window, so a later closed token can still
                // close it.
                if (m_window != null)
                    m_window.Hide();
                isFirst = false;
            }
            // An unrecognised string unregisters this handler, so later close or hide messages are
            // ignored until OpenDialogOnMainAsync registers it again.
            if (isFirst)
                Messenger.Default.Unregister<string>(Application.Current, ClosePopUp);
        }
        #endregion
        #region Translate String 

        /// <summary>
        /// Translates a key through LocalizationManager. When the lookup gives null, an empty
        /// string, or the key itself, the key is returned as the text. For example, a missing
        /// "OK_BUTTON" is shown as "OK_BUTTON".
        /// </summary>
        private static Func<string, Task<string>> GetString = async s =>
        {
            string Text = LocalizationManager.GetString(s);

            if (string.IsNullOrEmpty(Text) || s == Text)
            {
                Text = s;
            }

            return Text;
        };

        #endregion

        #region HasChildWindow

        public static bool HasChildWindow<T>() where T : Window
        {
            if (_windows != null)
            {
                // Matches the exact runtime type, so subclasses of T are not found. Only the
                // topmost match is checked.
                Window window = _windows.FirstOrDefault((Func<Window, bool>)(d => d.GetType() == typeof(T)));
                // A match that is the main window itself is not treated as a child.
                if (window != null && Application.Current.MainWindow.GetHashCode() != window.GetHashCode())
                    return true;
            }
            return false;
        }

        #endregion

        #region CloseAllPopup

        /// <summary>
        /// Closes all opened popups(windows).
        /// </summary>
        public static void CloseAllPopup()
        {
            try
            {
                // Closes from the top down, so each nested dialog closes before its owner.
                while (_windows.Count > 0)
                    DoPop();
            }
            catch (Exception ex)
            {
                // The first failure stops the loop and is wrapped. Windows still on the stack stay
                // open and stacked.
                throw new Exception("Failed to close window on main", ex);
            }
        }

        #endregion
    }
}
