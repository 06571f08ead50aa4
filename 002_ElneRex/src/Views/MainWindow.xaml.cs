/*
 * Code-behind for the launcher's main window: it restores the window's saved size and position at
 * startup and passes load, menu, list and key events to the view model taken from the service
 * locator. It also opens web popups and a custom-URL dialog. Whenever the window is disabled, a
 * dimmed overlay window is shown, and on each render frame it is kept over the main window's
 * bounds or state. Mouse presses outside the profile and secondary authentication views close all
 * sub-views. A window-procedure hook turns a custom destroy message into a messenger broadcast on
 * the UI thread, and the maximize state at close is saved for the next start.
 */
using System;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CefSharp;
using CefSharp.WinForms;
using Fenberia.Controls;
using Fenberia.Data;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using CommonServiceLocator;
using ElneRex.CefHandlers;
using ElneRex.Controls;
using ElneRex.Dialogs;
using ElneRex.Dialogs.Testing;
using ElneRex.Helpers;
using ElneRex.ViewModels;
using AldeNo;
using static ElneRex.Helpers.Win32Helper;
using WebSocketSharp;
using ElneRex.Dialogs.SecondaryAuthentication;
using ElneRex.Settings;
using Logger = AldeNo.Logger;

namespace ElneRex.Views
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow
    {
        private static double LowResolutionWidth;
        private static double LowResolutionHeight;
        private static double HighResolutionWidth;
        private static double HighResolutionHeight;
        private static double DeviceResolutionWidth;
        private static double DeviceResolutionHeight;
        private static double WebContentWindowMargin;
        private static double WebContentWindowTitleHeight;
        /// <summary>
        /// Fixed size, in device-independent units, given to the popup built in
        /// OpenBuffToonButton_OnClick.
        /// </summary>
        private static readonly Size BuffToonPopupSize = new Size(975, 735);

        /// <summary>
        /// Cached popup that later clicks reuse; BuffToonPopup_Closed sets it to null, so a closed
        /// window is never shown again and the next click builds a new browser and window.
        /// </summary>
        private WebContentWindow _buffToonPopup;
        /// <summary>
        /// Overlay shown while this window is disabled; it is null whenever the window is enabled.
        /// </summary>
        private Window _dimmedWindow;

        public MainWindow()
        {
            // A failure to load the icon is only logged, so the window is still built, just
            // without the icon.
            try
            {
                var uri = new Uri("/Resource/Images/CysaNo.ico", UriKind.RelativeOrAbsolute);
                Icon = BitmapFrame.Create(uri);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
            }

            InitializeComponent();

            IsEnabledChanged += MainWindow_IsEnabledChanged;
            // Rendering fires once per frame, which keeps the dimmed overlay aligned with the
            // window while it is dragged or resized.
            CompositionTarget.Rendering += CompositionTarget_Rendering;

            Title = "MainWindowStyle";
            Hide();

            TestButton.Visibility = Visibility.Collapsed;

            // Design-time rendering stops here, before any service locator lookups or
            // saved-settings reads.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            ProfilePopup.Closed += ProfilePopupOnClosed;
            AuthDashboardPopup.Closed += AuthDashboardViewOnClosed;
            MenuBox.ButtonClickedEvent += MenuBox_OnButtonClicked;
            AuthDashboardView.DataContext = ServiceLocator.Current.GetInstance<ElneRex.ViewModels.SecondaryAuthentication.SecondaryAuthDashboardViewModel>();

            // Runs in the constructor, before the window is first shown, because
            // WindowStartupLocation and the initial bounds only take effect at first show.
            ReflectWindowState();

            if (ViewModel != null)
                ViewModel.WebBrowserContentControl = ContentBorder;

            OpenBetaEventButton.Visibility = Visibility.Collapsed;
            OpenBetaEventSecondButton.Visibility = Visibility.Collapsed;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            ViewModel.OnMainWindowActivated();
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Deactivation is reported only in the normal state, so losing activation while
            // minimized or maximized sends nothing.
            if (WindowState == WindowState.Normal)
            {
                ViewModel.OnMainWindowDeactivated();
            }
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            OnRendering();
        }

        /// <summary>
        /// Disabling creates the overlay once and shows it, and enabling closes it, drops the
        /// reference and reactivates this window. A second disable while the overlay already exists
        /// reuses it.
        /// </summary>
        private void MainWindow_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsEnabled)
            {
                _dimmedWindow?.Close();
                _dimmedWindow = null;
                Activate();
            }
            else
            {
                if (_dimmedWindow == null)
                {
                    _dimmedWindow = new DimmedWindow
                    {
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                }
                // Sizing the overlay before Show places it over this window at once, instead of at
                // the center-owner location until the next rendering frame.
                OnRendering();
                _dimmedWindow.Show();
            }
        }

        /// <summary>
        /// Unchecks the toggle whenever the popup closes by any path, so the toggle and the popup
        /// stay in step.
        /// </summary>
        private void ProfilePopupOnClosed(object sender, EventArgs eventArgs)
        {
            if (ProfileToggle != null)
                ProfileToggle.IsChecked = false;
        }

        private void AuthDashboardViewOnClosed(object sender, EventArgs e)
        {
            if (AuthDashboardToggle != null)
                AuthDashboardToggle.IsChecked = false;
        }


        /// <summary>
        /// Resolved from the service locator on each access, not from DataContext; the constructor
        /// checks it for null before using it.
        /// </summary>
        public MainWindowViewModel ViewModel => ServiceLocator.Current.GetInstance<MainWindowViewModel>();

        /// <summary>
        /// launcher loaded callback
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The message goes out first, then the view model's initialize and loaded commands
            // run, in that order.
            Messenger.Default.Send<string>("Launcher_Loaded");
            ViewModel.InitializeCommand.Execute(null);
            ViewModel.LoadedCommand.Execute(null);
        }

        private async void TestButton_OnClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Preview runs before child controls see the press. Presses on either toggle, or inside
        /// the profile or secondary-auth views, leave sub-views open; any other press hides them
        /// and releases a hovered progress item.
        /// </summary>
        private void MainWindow_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsWithin(e.OriginalSource, d => d == ProfileToggle || d == AuthDashboardToggle))
                return;

            if (IsWithin(e.OriginalSource, d => d is ProfileView))
                return;

            if (IsWithin(e.OriginalSource, d => d is SecondaryAuthDashboardView))
                return;

            ViewModel.HideAllSubViews();

            ProgressArea.ReleaseHoveringItemIfActive();
        }

        /// <summary>
        /// Walks up from the source and returns true on the first node, itself included, that
        /// matches. Visual nodes use the visual tree and other nodes, such as a Run inside text,
        /// use the logical tree; a source that is not a DependencyObject returns false.
        /// </summary>
        private static bool IsWithin(object source, Func<DependencyObject, bool> match)
        {
            var current = source as DependencyObject;
            while (current != null)
            {
                if (match(current))
                    return true;
                current = current is Visual
                    ? VisualTreeHelper.GetParent(current)
                    : LogicalTreeHelper.GetParent(current);
            }
            return false;
        }

        private void MainWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (KeyboardHelper.IsScreenCaptureKey(e))
                ViewModel.ScreenCaptureCommand.Execute(null);

            // The key is left unhandled, so it still reaches other controls after a capture is
            // triggered.
            e.Handled = false;
        }

        private void MainWindow_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Both Ctrl and Alt must be held, and extra modifiers such as Shift do not block the
            // check. Example: Ctrl+Alt+Space and Ctrl+Alt+Shift+Space open the URL dialog, but
            // Ctrl+Space does not.
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) != (ModifierKeys.Control | ModifierKeys.Alt))
                return;

            if (e.Key == Key.Space)
            {
                Open_CustomWebViewUrl();
            }
        }

        private void Open_CustomWebViewUrl()
        {
            // The shortcut is ignored while the launcher configuration is still waiting to load.
            if (ViewModel.LauncherConfigLoadingState == LauncherConfigLoadingState.WaitingForLoading)
            {
                return;
            }

            var popup = new CustomWebViewUrlInputWindow();
            popup.Owner = this;
            popup.Topmost = true;
            // ShowDialog blocks until the dialog closes; only a true result with a non-empty URL
            // is used.
            var result = popup.ShowDialog();
            
            if (result == true && !popup.Url.IsNullOrEmpty())
            {
                // The typed URL is URL-decoded before loading, so a%3Fb becomes a?b and a plus
                // sign becomes a space.
                ViewModel?.WebBrowser?.Load(HttpUtility.UrlDecode(popup.Url));
            }

            popup.Topmost = false;
        }

        private async void OpenBuffToonButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks run in order: with no launcher data one message is shown, during a time
                // event another is shown, and only after both checks is the popup built or reused.
                var launcher = await LauncherManager.Instance.GetLauncher();

                if (launcher == null)
                {
                    MessageBoxHelper.ShowMessageBoxFromResources("alert_nia_titanmarketisdisapplied");
                    return;
                }

                if (launcher.IsTimeEvent())
                {
                    MessageBoxHelper.ShowMessageBoxFromResources("Notice_TimeEvent_Message", skipTitlePrefix: false);
                    return;
                }

                if (_buffToonPopup == null)
                {
                    // The browser and its handlers are created only together with a new popup, so
                    // a reused popup keeps its loaded page.
                    var buffToonWebBrowser = new ChromiumWebBrowser
                    {
                        RequestHandler = new CommonRequestHandler(),
                        LifeSpanHandler = new CommonLifeSpanHandler(),
                        DragHandler = new CustomDragHandler(),
                        MenuHandler = new MainContextMenuHandler()
                    };

                    _buffToonPopup = GetWebContentWindow(launcher.IngameStoreUrl, BuffToonPopupSize, buffToonWebBrowser);
                    _buffToonPopup.Closed += BuffToonPopup_Closed;
                }

                ViewModel.ScreenCaptureManager.ScreenCaptureRequest(this);
                
                AnalyticsHelper.SendForcedDaParamWhenWebViewLoadStartIfWindowIsPopup(ReservedUrlKey.BffToonLogin);

                _buffToonPopup.Show();
            }
            catch (Exception exception)
            {
                // Any failure, including one from the awaited lookup, is logged rather than
                // rethrown; an exception escaping an async void handler would otherwise go to the
                // dispatcher.
                Logger.Instance.Error(exception);
            }

        }

        /// <summary>
        /// The popup is owned by this window, so it stays above this window and closes with it; its
        /// size comes straight from the size argument.
        /// </summary>
        private WebContentWindow GetWebContentWindow(string url, Size size, ChromiumWebBrowser webBrowserInstance)
        {
            var popup = new WebContentWindow(webBrowserInstance)
            {
                Owner = this,
                WebContentUrl = url,
                Width = size.Width,
                Height = size.Height
            };
            return popup;
        }

        private async void OpenBetaEventButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The analytics event is sent before the launcher lookup, so it is recorded even when
            // the beta URL is empty and nothing opens.
            AnalyticsHelper.SendForcedDaParamWhenWebViewLoadStartIfWindowIsPopup(ReservedUrlKey.BetaEvent);

            Fenberia.Data.Launcher launcher = await LauncherManager.Instance.GetLauncher();

            if (string.IsNullOrEmpty(launcher.EventUrlBeta))
                return;

            // The returned task is discarded, so this handler neither waits for the load nor
            // observes its failures.
            _ = JscKeeperEventLogic.JscKeeperLoadUrl(launcher.EventUrlBeta);
        }

        /// <summary>
        /// Formats the primary screen's pixel bounds as width, X, height, for example 1920X1080,
        /// and returns Error when no screen is flagged primary.
        /// </summary>
        public static string GetPrimaryMonitorResolution()
        {
            var primaryScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(x => x.Primary);
            return primaryScreen != null
                ? $"{primaryScreen.Bounds.Width}X{primaryScreen.Bounds.Height}"
                : "Error";
        }

        /// <summary>
        /// Sets startup geometry in three tiers. It uses the saved bounds if their device-scaled
        /// rectangle fits inside one monitor, otherwise a centered 1280x800 window if it fits the
        /// display area, and otherwise a centered 1280x720 window.
        /// </summary>
        private void ReflectWindowState()
        {
            ViewModel.MainWindowState = AppSettings.MainWindowStateBeforeClose != WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;

            var displayAreaRect = SystemParameters.WorkArea;
            var position = AppSettings.MainWindowBounds;
            // The DPI scale must be set before ScaleRect converts the saved bounds, so they can be
            // compared with monitor bounds, which are in device pixels.
            GraphicsHelper.InitializeDpiScale(this);
            var positionInDevice = GraphicsHelper.ScaleRect(position);

            var monitors = System.Windows.Forms.Screen.AllScreens;
            foreach (var monitor in monitors)
            {
                var nowRect = new Rect
                {
                    X = monitor.Bounds.X,
                    Y = monitor.Bounds.Y,
                    Width = monitor.Bounds.Width,
                    Height = monitor.Bounds.Height
                };

                // The primary monitor's bounds, passed through RestoreRect, replace the work area
                // as the centering area; if no monitor is primary, the work area is kept.
                if (monitor.Primary)
                    displayAreaRect = GraphicsHelper.RestoreRect(nowRect);

                // Rect.Contains needs the whole saved rectangle on one monitor, so a window saved
                // across two monitors matches neither and falls through to the defaults.
                if (!position.IsEmpty && !positionInDevice.IsEmpty && nowRect.Contains(positionInDevice))
                {
                    WindowStartupLocation = WindowStartupLocation.Manual;
                    Width = position.Width;
                    Height = position.Height;
                    Left = position.Left;
                    Top = position.Top;
                    Logger.Instance.Info("window start position: saved");
                    return;
                }
            }

            // Example: a 1920x1080 area gives Left (1920-1280)/2 = 320 and Top (1080-800)/2 = 140.
            if (displayAreaRect.Width >= 1280 && displayAreaRect.Height >= 800)
            {
                Width = 1280;
                Height = 800;
                Left = (displayAreaRect.Width - Width) / 2;
                Top = (displayAreaRect.Height - Height) / 2;

                var windowRect = new Rect(Left, Top, Width, Height);
                if (!windowRect.IsEmpty && displayAreaRect.Contains(windowRect))
                {
                    Logger.Instance.Info("window start position: high resolution");
                    return;
                }
            }

            // Example: a 1366x768 area fails the 800-pixel height test, so the window becomes
            // 1280x720 at Left 43 and Top 24.
            Width = 1280;
            Height = 720;
            Left = (displayAreaRect.Width - Width) / 2;
            Top = (displayAreaRect.Height - Height) / 2;
            Logger.Instance.Info("window start position: low resolution");
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only Maximized or Normal is stored, so a minimized window is saved as Normal; these
            // are the two states ReflectWindowState reads back.
            AppSettings.MainWindowStateBeforeClose = WindowState == WindowState.Maximized
                ? WindowState.Maximized
                : WindowState.Normal;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only from SourceInitialized on, so the hook is added here
            // rather than in the constructor.
            var source = PresentationSource.FromVisual(this) as HwndSource;

            source?.AddHook(WndProc);
        }

        /// <summary>
        /// Never marks messages handled and always returns zero, so every message still gets
        /// default processing. The custom destroy message only adds a broadcast run on the UI
        /// thread.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            var message = (CustomWindowMessage)msg;

            if (message == CustomWindowMessage.CYSANO_DESTROY)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send<string>("OnLauncherDestructive"));
            }

            return IntPtr.Zero;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Any resize, including maximize and restore, hides the sub-views.
            ViewModel.HideAllSubViews();
        }

        /// <summary>
        /// In the normal state the overlay copies this window's position and actual size; when
        /// minimized or maximized it copies only the state and leaves its own bounds alone.
        /// </summary>
        private void OnRendering()
        {
            if (_dimmedWindow != null)
            {
                var mainWindowState = WindowState;
                if (mainWindowState == WindowState.Normal)
                {
                    _dimmedWindow.Left = Left;
                    _dimmedWindow.Top = Top;
                    _dimmedWindow.Width = ActualWidth;
                    _dimmedWindow.Height = ActualHeight;
                }
                else if (mainWindowState == WindowState.Minimized || mainWindowState == WindowState.Maximized)
                {
                    _dimmedWindow.WindowState = WindowState;
                }
            }
        }

        private void MainWindow_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // 다른 컨트롤에서 dbclick 처리를 했을 경우는 Maximized 작동 안하도록 함
            if (e.OriginalSource != TitleBarGrid)
                return;

            // SetCurrentValue changes the toggle without removing a binding on IsChecked, and it
            // is set before the state change so the two agree.
            if (WindowState == WindowState.Maximized)
            {
                MaximizeToggle.SetCurrentValue(ToggleButton.IsCheckedProperty, false); //flag to false to Normal.
                WindowState = WindowState.Normal;
            }
            else if (WindowState == WindowState.Normal)
            {
                MaximizeToggle.SetCurrentValue(ToggleButton.IsCheckedProperty, true); //flag to maximized.
                WindowState = WindowState.Maximized;
            }
        }

        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            // Only the horizontal scale is passed to the helper; it is updated before the base
            // handler runs.
            GraphicsHelper.UpdateDpiScale(newDpi.DpiScaleX);
            base.OnDpiChanged(oldDpi, newDpi);
        }

        private void ItemList_OnItemClick(object sender, object e)
        {
            // The list holds the game groups; menu pages come through MenuBox_OnButtonClicked.
            ViewModel.GameGroupChangedCommand.Execute(e);
        }

        private void MenuBox_OnButtonClicked(object sender, ElneRex.Events.ButtonClickedEventArg e)
        {
            // Forwards the menu item carried by the event args to the view model command.
            ViewModel.MenuItemClickedCommand.Execute(e.ClickedMenuItem);
        }

        private void BuffToonPopup_Closed(object sender, EventArgs args)
        {
            // The close analytics event is sent and the reference cleared, so the next button
            // click builds a new browser and window.
            AnalyticsHelper.SendForcedDaParamWhenWebViewLoadStartIfWindowIsPopup(ReservedUrlKey.BffToonClose);
            _buffToonPopup = null;
        }
    }
}
