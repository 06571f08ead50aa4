/*
 * Reacts to property changes on the main window view model, with one branch per change. One branch
 * sets up the browser control: it registers event handlers, sizes popups to the current window,
 * routes launcher links, loads the current URL and adds load, download and context-menu handlers.
 * Another branch switches the selected game group, sometimes after an awaited update check. It
 * then disposes the browser, prefetches the theme background, and records the choice in the
 * launcher service, settings, log and messenger. A third branch shows the launcher notice. Browser
 * load and error events feed back into the IsLoading and error-text properties.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;
using Core;
using Fenberia.Data;
using Fenberia.Infrastructure;
using GameUpdateService.Updaters.Lineage1.Exceptions;
using MPlayerAgentRemoteNet;
using ElneRex.CefHandlers;
using ElneRex.Helpers;
using ElneRex.Settings;
using AldeNo;
using L1ExceptionCode = PRIRAVIO.Lineage1.ExceptionCode;

namespace ElneRex.ViewModels {
    public partial class MainWindowViewModel : LauncherViewModelBase {
        /// <summary>
        /// Returns true only when the error dialog was shown, meaning the exception is an error
        /// and the Lineage1 code is a failed or lost connection to the update server. Any other
        /// combination returns false and is left to the caller.
        /// </summary>
        private async Task<bool> HandleL1UpdateExceptionAsync(L1UpdateException updateException)
        {
            // Any level other than ERROR returns false before the code is examined, so lower-level
            // exceptions are never shown here.
            if (updateException.Level != PRIRAVIO.Lineage1.ExceptionLevel.ERROR)
            {
                return false;
            }
            switch (updateException.L1ExceptionCode)
            {
                case L1ExceptionCode.CONNECTION_FAILURE_UPDATED_IS_NOT_ABLABLE:
                case L1ExceptionCode.DISCONNECTION_FROM_UPDATED:
                    await PopupHelper.ShowAlertAsync((string)LocalizationManager.Strings.Message, "");
                    return true;
                default:
                    return false;
            }
        }

        private async void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (propertyName == "")
            {
                if (WebBrowser == null)
                {
                    return;
                }
                // Removing each handler before adding it means a browser that passes through this
                // branch twice still gets only one subscription per event.
                WebBrowser.LoadError -= OnLoadErrorAsync;
                WebBrowser.LoadError += OnLoadErrorAsync;
                WebBrowser.LoadingStateChanged -= OnLoadingStateChanged;
                WebBrowser.LoadingStateChanged += OnLoadingStateChanged;
                // The active window is used, or the main window when none is active. Item1 gives
                // the popup's position and Item2 its size; Math.Floor rounds down before
                // converting, so an X of 10.7 becomes 10.
                Tuple<Rect, Rect, Rect, Rect> windowRects = CommonHelper.GetRects(Application.Current.Windows.OfType<Window>().FirstOrDefault((Window w) => w.IsActive) ?? Application.Current.MainWindow);
                CefSharp.Structs.Rect popupRect = new CefSharp.Structs.Rect(
                    Convert.ToInt32(Math.Floor(windowRects.Item1.X)),
                    Convert.ToInt32(Math.Floor(windowRects.Item1.Y)),
                    Convert.ToInt32(Math.Floor(windowRects.Item2.Width)),
                    Convert.ToInt32(Math.Floor(windowRects.Item2.Height)));
                WebBrowser.LifeSpanHandler = new PopupHandler { WindowRect = popupRect };
                // Launcher protocol calls raised by the page go to NavigateToUrlAsync, which
                // forwards them to NavigateAsync.
                NavigationRequestHandler requestHandler = new NavigationRequestHandler(WebBrowser);
                requestHandler.LauncherProtocolCalled -= NavigateToUrlAsync;
                requestHandler.LauncherProtocolCalled += NavigateToUrlAsync;
                WebBrowser.RequestHandler = requestHandler;
                // Because the method is async void, the caller resumes here. The load, download
                // and menu handlers below are assigned only after this await completes.
                Launcher launcher = await LauncherService.Instance.GetLauncherAsync();
                MainLoadHandler mainLoadHandler = new MainLoadHandler(null);
                mainLoadHandler.FrameLoadEnded -= OnFrameLoadEnd;
                mainLoadHandler.FrameLoadEnded += OnFrameLoadEnd;
                WebBrowser.LoadHandler = mainLoadHandler;
                WebBrowser.DownloadHandler = new FileDownloadHandler();
                WebBrowser.MenuHandler = new MainContextMenuHandler();
                // Without a stored URL the handlers stay in place but nothing is loaded.
                if (string.IsNullOrEmpty(currentUrl))
                {
                    return;
                }
                WebBrowser.Load(currentUrl);
            }
            else if (propertyName == "")
            {
                if (SelectedGameGroup == null)
                {
                    return;
                }
                // Saves the group chosen at this moment, so that after the awaited update check a
                // change made in the meantime can be detected.
                GameGroup checkedGroup = SelectedGameGroup;
                IGameUpdater updater = SelectedGameGroup.Game?.Updater;
                if (updater != null && updater.Status == UpdaterStatus.UpdateNeeded
                    && SelectedGameGroup.Game != null && SelectedGameGroup.Game.IsInstalled)
                {
                    // Stops if the check returns false or a different group was selected while it
                    // ran, so a superseded selection is never saved or broadcast.
                    if (!await CheckForUpdatesAsync() || !ReferenceEquals(SelectedGameGroup, checkedGroup))
                    {
                        return;
                    }
                }
                else
                {
                    // The view state is reset here only when no installed game is waiting for an
                    // update.
                    InitializeViewState();
                }
                // Reads SelectedGameGroup.Theme and SelectedGameGroup.Game without null checks, so
                // this path requires both to be set.
                DisposeWebBrowser();
                PrefetchImage(SelectedGameGroup.Theme.BackgroundUrl);
                LauncherService.Instance.SetSelectedGameGroup(SelectedGameGroup);
                AppSettings.LastSelectedGameId = SelectedGameGroup.Game.GameId;
                Logger.Instance.Info(string.Concat("", SelectedGameGroup.Game.GameName));
                // Broadcasts the new group to any messenger listeners.
                MessengerInstance.Send<GameGroup>(SelectedGameGroup);
            }
            else if (propertyName == "")
            {
                // The notice is skipped while the window is minimized or when there is no notice
                // text.
                if (MainWindowState == WindowState.Minimized || string.IsNullOrEmpty(launcher?.Notice))
                {
                    return;
                }
                UpdateBackgroundImage();
                // Not awaited, so the handler returns while the dialog is still open.
                PopupHelper.ShowMessageAsync(this, SelectedGameGroup.Game.GameName, launcher.Notice);
            }
        }

        /// <summary>
        /// A page that failed to load shows its error text; loading has ended.
        /// </summary>
        private void OnLoadErrorAsync(object sender, LoadErrorEventArgs e)
        {
            BrowserLoadErrorTooltipText = e.ErrorText;
            ShowErrorText = true;
            IsLoading = false;
        }

        private void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // Mirrors the browser's loading flag; OnLoadErrorAsync also clears it when a load
            // fails.
            IsLoading = e.IsLoading;
        }

        /// <summary>
        /// A launcher link the page called opens in the main browser.
        /// </summary>
        private async void NavigateToUrlAsync(object sender, string url)
        {
            await NavigateAsync(url);
        }

        /// <summary>
        /// Loads the image once, so the background shows from the cache when it is switched to.
        /// </summary>
        private static void PrefetchImage(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            // RelativeOrAbsolute accepts both kinds of address; a string that is not a valid URI
            // throws here.
            image.UriSource = new Uri(url, UriKind.RelativeOrAbsolute);
            // OnLoad makes the image load fully when EndInit runs instead of waiting until it is
            // first drawn.
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.EndInit();
        }
    }
}
